using UnityEngine;

/// <summary>
/// A component whose per-frame work is OnUpdate(deltaTime), called from Update with the frame's
/// scaled delta time while the component is enabled. OnEnable is left to subclasses.
/// </summary>
public class UpdatableMonoBehaviour : MonoBehaviour
{
	protected virtual void OnEnable()
	{
	}

	private void Update()
	{
		OnUpdate(Time.deltaTime);
	}

	public virtual void OnUpdate(float deltaTime)
	{
	}
}

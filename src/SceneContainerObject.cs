using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes its GameObject findable from other scenes by a name (the object's name when none is
/// set), for as long as it exists.
/// </summary>
public class SceneContainerObject : MonoBehaviour
{
	private static readonly Dictionary<string, SceneContainerObject> references = new Dictionary<string, SceneContainerObject>();

	[SerializeField] private string referenceName;

	private string registeredName;

	public string ReferenceName
	{
		get { return string.IsNullOrEmpty(referenceName) ? gameObject.name : referenceName; }
	}

	private void Awake()
	{
		registeredName = ReferenceName;
		SceneContainerObject existing;
		if (references.TryGetValue(registeredName, out existing) && existing != null && existing != this)
		{
			Debug.LogWarning("SceneContainerObject: \"" + registeredName + "\" is registered twice; the newest is used.");
		}
		references[registeredName] = this;
	}

	private void OnDestroy()
	{
		SceneContainerObject existing;
		if (registeredName != null && references.TryGetValue(registeredName, out existing) && existing == this)
		{
			references.Remove(registeredName);
		}
	}

	/// <summary>
	/// The GameObject registered under name, or null.
	/// </summary>
	public static GameObject GetReference(string name)
	{
		SceneContainerObject container;
		if (name != null && references.TryGetValue(name, out container) && container != null)
		{
			return container.gameObject;
		}
		return null;
	}
}

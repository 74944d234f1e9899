/*
 * Holds one scene-bound instance per T, which each subclass must register from its Awake through
 * SetInstance. The first registration wins, and OnDestroy clears it only for that same object.
 */
using UnityEngine;

public abstract class SingleSceneSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _instance;

	public static T Instance
	{
		get
		{
			if (_instance == null)
			{
				Debug.LogWarning("SingleSceneSingleton::Instance is not set! Did you implement the SetSingleton function properly? It is called in Awake()");
			}
			return _instance;
		}
	}

	public static bool Exists => _instance != null;

	protected void SetInstance(T owner)
	{
		// Later calls are ignored while an instance exists, so a duplicate never replaces the
		// first.
		if (!Exists)
		{
			_instance = owner;
		}
	}

	protected abstract void Awake();

	protected virtual void OnDestroy()
	{
		if (_instance != this)
		{
			return;
		}
		_instance = null;
	}
}

/*
 * Lazily creates a GameObject carrying T the first time Instance is read, names it after the type
 * and keeps it across scene loads.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : Component
{
	private static T instance;

	private static bool applicationIsQuitting;

	public static T Instance
	{
		get
		{
			// ReferenceEquals bypasses Unity's overloaded null check, so a destroyed component
			// that is still stored here is not replaced.
			if (ReferenceEquals(instance, null) && !applicationIsQuitting)
			{
				Init();
			}
			return instance;
		}
	}

	public static bool Exists => !ReferenceEquals(instance, null);

	public virtual void OnDestroy()
	{
		// Once set, Instance stops creating new objects and returns whatever is stored.
		applicationIsQuitting = true;
	}

	public static void Init()
	{
		GameObject gameObject = new GameObject();
		instance = gameObject.AddComponent<T>();
		gameObject.name = typeof(T).ToString();
		Object.DontDestroyOnLoad(gameObject);
	}
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lets a scene's loaders hold back the splash screen: each registers a key with
/// WaitForCompletion and reports it with Complete. It registers with SplashScreenShower when it
/// wakes.
/// </summary>
public class SceneInitializer : MonoBehaviour
{
	private readonly HashSet<string> pending = new HashSet<string>();

	public bool IsInitialized
	{
		get { return pending.Count == 0; }
	}

	private void Awake()
	{
		SplashScreenShower.AddSceneInitializer(this);
	}

	public void WaitForCompletion(string key)
	{
		pending.Add(key);
	}

	public void Complete(string key)
	{
		pending.Remove(key);
	}
}

using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Scene loading and scene questions for the game, on top of the engine's SceneManager.
/// </summary>
public static class TSSceneManager
{
	/// <summary>
	/// Loads sceneName, asynchronously or not, and calls onSceneLoaded once it is loaded. A
	/// synchronous load, as in the engine, completes at the start of the next frame.
	/// </summary>
	public static void LoadScene(string sceneName, bool async, LoadSceneMode mode, Action onSceneLoaded = null)
	{
		if (string.IsNullOrEmpty(sceneName))
		{
			Debug.LogError("TSSceneManager: no scene name given.");
			return;
		}
		if (GameController.debugMessagesActive)
		{
			Debug.Log("TSSceneManager: loading scene " + sceneName + " (" + mode + (async ? ", async)" : ")"));
		}
		if (async)
		{
			AsyncOperation operation = SceneManager.LoadSceneAsync(sceneName, mode);
			if (operation == null)
			{
				Debug.LogError("TSSceneManager: could not load scene \"" + sceneName + "\".");
				return;
			}
			if (onSceneLoaded != null)
			{
				operation.completed += loaded => onSceneLoaded();
			}
			return;
		}
		if (onSceneLoaded != null)
		{
			UnityEngine.Events.UnityAction<Scene, LoadSceneMode> handler = null;
			handler = (scene, loadMode) =>
			{
				if (scene.name != sceneName)
				{
					return;
				}
				SceneManager.sceneLoaded -= handler;
				onSceneLoaded();
			};
			SceneManager.sceneLoaded += handler;
		}
		SceneManager.LoadScene(sceneName, mode);
	}

	/// <summary>
	/// Whether sceneName is the active scene.
	/// </summary>
	public static bool IsActiveScene(string sceneName)
	{
		return SceneManager.GetActiveScene().name == sceneName;
	}

	/// <summary>
	/// Whether a scene named sceneName is loaded (active or added).
	/// </summary>
	public static bool HasSceneLoaded(string sceneName)
	{
		Scene scene = SceneManager.GetSceneByName(sceneName);
		return scene.IsValid() && scene.isLoaded;
	}
}

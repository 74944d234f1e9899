using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Moves the game from one set of scenes to another behind a loading screen: the screen fades
/// in, the new scene is loaded and made active, the old scenes are unloaded, then the screen
/// fades out. While this runs IsLoading is set; IsLoadingFromOtherScene tells the new scene's
/// objects that they were reached from another scene and not started directly.
/// </summary>
public class LoadSceneLoader : MonoBehaviour
{
	[SerializeField] private CanvasGroup loadingScreen;
	[SerializeField] private float waitBeforeShowDuration;
	[SerializeField] private float fadeDuration = 0.25f;
	[SerializeField] private float waitAfterReadyDuration = 0.1f;

	private static LoadSceneLoader instance;

	public static bool IsLoading { get; private set; }

	public static bool IsLoadingFromOtherScene { get; private set; }

	public LoadSceneShowingState State { get; private set; }

	private void Awake()
	{
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		if (transform.parent == null)
		{
			DontDestroyOnLoad(gameObject);
		}
		if (loadingScreen != null)
		{
			loadingScreen.gameObject.SetActive(false);
		}
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	/// <summary>
	/// Loads sceneName as the active scene and unloads those of scenesToUnload that are loaded.
	/// showLoading shows the loading screen meanwhile. onLoaded is called when all is done. A
	/// load asked for while one runs is refused.
	/// </summary>
	public static bool LoadScene(string sceneName, string[] scenesToUnload, bool showLoading, Action onLoaded = null)
	{
		if (IsLoading)
		{
			Debug.LogWarning("LoadSceneLoader: already loading, " + sceneName + " is not loaded.");
			return false;
		}
		if (instance == null)
		{
			new GameObject("LoadSceneLoader").AddComponent<LoadSceneLoader>();
		}
		IsLoading = true;
		IsLoadingFromOtherScene = true;
		instance.StartCoroutine(instance.LoadRoutine(sceneName, scenesToUnload, showLoading, onLoaded));
		return true;
	}

	private IEnumerator LoadRoutine(string sceneName, string[] scenesToUnload, bool showLoading, Action onLoaded)
	{
		State = LoadSceneShowingState.Started;
		bool useScreen = showLoading && loadingScreen != null;
		if (useScreen)
		{
			State = LoadSceneShowingState.PopupWaitBeforeShow;
			yield return WaitRealtime(waitBeforeShowDuration);
			State = LoadSceneShowingState.PopupFadingIn;
			loadingScreen.gameObject.SetActive(true);
			yield return Fade(0f, 1f);
		}
		State = LoadSceneShowingState.PopupShowing;
		AsyncOperation loading = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
		if (loading != null)
		{
			yield return loading;
			Scene loaded = SceneManager.GetSceneByName(sceneName);
			if (loaded.IsValid())
			{
				SceneManager.SetActiveScene(loaded);
			}
		}
		else
		{
			Debug.LogError("LoadSceneLoader: could not load scene \"" + sceneName + "\".");
		}
		if (scenesToUnload != null)
		{
			for (int i = 0; i < scenesToUnload.Length; i++)
			{
				string unload = scenesToUnload[i];
				if (unload == sceneName || !TSSceneManager.HasSceneLoaded(unload))
				{
					continue;
				}
				AsyncOperation unloading = SceneManager.UnloadSceneAsync(unload);
				if (unloading != null)
				{
					yield return unloading;
				}
			}
		}
		State = LoadSceneShowingState.PopupDoneShowing;
		// The new scene's objects start on this frame.
		yield return null;
		if (useScreen)
		{
			State = LoadSceneShowingState.PopupFadingOut;
			yield return Fade(1f, 0f);
			loadingScreen.gameObject.SetActive(false);
		}
		State = LoadSceneShowingState.WaitAfterPopupReady;
		yield return WaitRealtime(waitAfterReadyDuration);
		State = LoadSceneShowingState.Done;
		IsLoading = false;
		IsLoadingFromOtherScene = false;
		if (onLoaded != null)
		{
			onLoaded();
		}
	}

	private IEnumerator Fade(float from, float to)
	{
		float elapsed = 0f;
		while (elapsed < fadeDuration)
		{
			loadingScreen.alpha = Mathf.Lerp(from, to, elapsed / fadeDuration);
			yield return null;
			elapsed += Time.unscaledDeltaTime;
		}
		loadingScreen.alpha = to;
	}

	private static IEnumerator WaitRealtime(float seconds)
	{
		float elapsed = 0f;
		while (elapsed < seconds)
		{
			yield return null;
			elapsed += Time.unscaledDeltaTime;
		}
	}
}

/*
 * Runs the splash-screen scene as a frame-by-frame state machine. It loads the next scene
 * additively in the background, makes that scene active, and then unloads the splash scene. Start
 * waits for the static IsWaitingToLoadNewScene flag to clear before it begins the load. Update
 * then advances UpdateShowAllLogos only while game data exists, no Facebook login or popup is in
 * progress, and the state is neither Off nor Done. Once every registered SceneInitializer reports
 * ready, the static completion flags are raised, the overlay group fades out and the splash scene
 * is unloaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SplashScreenShower : MonoBehaviour
{
	[Serializable]
	public class SplashScreenObject
	{
		public RawImage logoImage;

		public float showDuration;

		public float fadeDuration;
	}

	private enum ShowingLogoState
	{
		Off = 0,
		Started = 1,
		InitialWaiting = 2,
		SplashScreenStart = 3,
		SplashScreenWaitBeforeShow = 4,
		SplashScreenFadingIn = 5,
		SplashScreenShowing = 6,
		SplashScreenFadingOut = 7,
		SplashScreenFadedOut = 8,
		WaitForSceneLoad = 9,
		WaitForBlackOverlay = 10,
		Done = 11
	}

	[SerializeField]
	private CanvasGroup splashScreenGroup;

	[SerializeField]
	private SplashScreenObject[] logoImages;

	[SerializeField]
	private string nextScene;

	[SerializeField]
	private float waitBeforeShowDuration = 1f;

	[SerializeField]
	private float backgroundFadeDuration = 2f;

	/// <summary>
	/// Set in Awake whenever this component is loaded.
	/// </summary>
	public static bool DidStartFromSplashscreensScene = false;

	public static bool IsDoneWithSplashScreens = false;

	/// <summary>
	/// Starts true. Start polls it every frame and does not begin loading until it is false.
	/// </summary>
	public static bool IsWaitingToLoadNewScene = true;

	/// <summary>
	/// Objects registered through AddSceneInitializer. The splash finishes only after each of them
	/// reports IsInitialized.
	/// </summary>
	private static List<SceneInitializer> initializers = new List<SceneInitializer>();

	private AsyncOperation asyncLoading;

	private int currentLogoShowingIndex = -1;

	private string currentScene;

	private ShowingLogoState showingLogoState;

	/// <summary>
	/// Shared countdown in seconds. While it is positive, UpdateShowAllLogos only decrements it and
	/// returns, so setting it is how a state waits before its next step.
	/// </summary>
	private float waitingTimeRemaining;

	private Coroutine fadeRoutine;

	private SocialNetworkWrapper SocialNetworkWrapper
	{
		get
		{
			return Singleton<SocialNetworkWrapper>.Instance;
		}
	}

	private void Awake()
	{
		DidStartFromSplashscreensScene = true;
	}

	private IEnumerator Start()
	{
		// The state stays Off until this loop ends, and Update ignores Off, so nothing advances
		// before the flag clears.
		while (IsWaitingToLoadNewScene)
		{
			yield return null;
		}
		showingLogoState = ShowingLogoState.Started;
		currentScene = SceneManager.GetActiveScene().name;
		if (!string.IsNullOrEmpty(nextScene))
		{
			// Loaded additively so the splash scene stays on screen during the load. The splash
			// scene is unloaded later by the name saved in currentScene.
			asyncLoading = SceneManager.LoadSceneAsync(nextScene, LoadSceneMode.Additive);
			// LoadSceneAsync returns null for a scene that is not in the build settings. With
			// asyncLoading null, the later load checks are passed at once.
			if (asyncLoading == null)
			{
				Debug.LogError("Could not find scene \"" + nextScene + "\", did you add it to build settings?");
			}
		}
	}

	public static void AddSceneInitializer(SceneInitializer initializer)
	{
		initializers.Add(initializer);
	}

	private void UpdateShowAllLogos()
	{
		// SplashScreenShowing counts down in unscaled time and every other state in scaled time.
		// With timeScale at 0, only that state's wait keeps running.
		if (waitingTimeRemaining > 0f)
		{
			if (showingLogoState == ShowingLogoState.SplashScreenShowing)
			{
				waitingTimeRemaining -= Time.unscaledDeltaTime;
			}
			else
			{
				waitingTimeRemaining -= Time.deltaTime;
			}
			return;
		}
		// Started spends one extra frame before moving on to InitialWaiting.
		if (showingLogoState == ShowingLogoState.Started)
		{
			showingLogoState = ShowingLogoState.InitialWaiting;
			return;
		}
		if (showingLogoState == ShowingLogoState.InitialWaiting)
		{
			if (GameController.DataSheet == null || GameController.PlayerData == null)
			{
				return;
			}
			// Jumping to SplashScreenFadedOut skips the per-logo states. The code then falls
			// through, in this same frame, to the scene-load checks below.
			Singleton<SocialAuth>.Instance.Authenticate(forced: false, OnSocialAuthenticateComplete);
			showingLogoState = ShowingLogoState.SplashScreenFadedOut;
		}
		// Progress reaches 1 only when the load has completed, because activation is allowed by
		// default. This check holds every later state until then.
		if (asyncLoading != null && asyncLoading.progress < 1f)
		{
			return;
		}
		// Runs on every pass that gets past the load check, including the later states.
		Scene sceneByName = SceneManager.GetSceneByName(nextScene);
		if (sceneByName.IsValid())
		{
			SceneManager.SetActiveScene(sceneByName);
		}
		else
		{
			Debug.LogError("Unable to retrieve scene " + nextScene);
		}
		// Gives the newly active scene half a second before its initializers are checked.
		if (showingLogoState == ShowingLogoState.SplashScreenFadedOut)
		{
			waitingTimeRemaining = 0.5f;
			showingLogoState = ShowingLogoState.WaitForSceneLoad;
			return;
		}
		// Any initializer that is still pending keeps the splash waiting. With none registered,
		// this check passes at once.
		for (int i = 0; i < initializers.Count; i++)
		{
			if (!initializers[i].IsInitialized)
			{
				return;
			}
		}
		IsDoneWithSplashScreens = true;
		PlayerStatsViewController.CanPlayTransition = true;
		MainMenuViewController.CanShowDailyLogin = true;
		// The splash takes two passes to finish. The WaitForSceneLoad pass starts the music and
		// the overlay fade, then waits for the fade's duration. The WaitForBlackOverlay pass
		// unloads the splash scene and sets Done, which stops Update from calling in again.
		if (showingLogoState == ShowingLogoState.WaitForSceneLoad)
		{
			AudioController.PlayMusic("music_MainTheme");
			fadeRoutine = StartCoroutine(FadeAlpha(splashScreenGroup, 1f, 0f, backgroundFadeDuration));
			waitingTimeRemaining = backgroundFadeDuration;
			showingLogoState = ShowingLogoState.WaitForBlackOverlay;
		}
		else
		{
			RemoveSplashScreenScene();
			showingLogoState = ShowingLogoState.Done;
		}
	}

	/// <summary>
	/// Achievements load only after a successful sign-in. A failed sign-in is ignored and the
	/// splash continues regardless.
	/// </summary>
	private void OnSocialAuthenticateComplete(bool success)
	{
		if (success)
		{
			Singleton<SocialAchievements>.Instance.LoadAchievements();
		}
	}

	private void UpdateShowLogo()
	{
		switch (showingLogoState)
		{
		default:
			if (currentLogoShowingIndex >= 0)
			{
				logoImages[currentLogoShowingIndex].logoImage.gameObject.SetActive(value: false);
			}
			currentLogoShowingIndex++;
			if (currentLogoShowingIndex >= logoImages.Length)
			{
				showingLogoState = ShowingLogoState.SplashScreenFadedOut;
				break;
			}
			logoImages[currentLogoShowingIndex].logoImage.gameObject.SetActive(value: true);
			waitingTimeRemaining = waitBeforeShowDuration;
			showingLogoState = ShowingLogoState.SplashScreenWaitBeforeShow;
			break;
		case ShowingLogoState.SplashScreenWaitBeforeShow:
		{
			SplashScreenObject splashScreenObject = logoImages[currentLogoShowingIndex];
			fadeRoutine = StartCoroutine(FadeAlpha(splashScreenObject.logoImage, 0f, 1f, splashScreenObject.fadeDuration));
			waitingTimeRemaining = splashScreenObject.fadeDuration;
			showingLogoState = ShowingLogoState.SplashScreenFadingIn;
			break;
		}
		case ShowingLogoState.SplashScreenFadingIn:
			if (asyncLoading != null && asyncLoading.progress >= 0.9f)
			{
				asyncLoading.allowSceneActivation = true;
			}
			waitingTimeRemaining = logoImages[currentLogoShowingIndex].showDuration;
			showingLogoState = ShowingLogoState.SplashScreenShowing;
			break;
		case ShowingLogoState.SplashScreenShowing:
		{
			if (asyncLoading != null)
			{
				asyncLoading.allowSceneActivation = false;
			}
			SplashScreenObject splashScreenObject2 = logoImages[currentLogoShowingIndex];
			StopCoroutine(fadeRoutine);
			fadeRoutine = StartCoroutine(FadeAlpha(splashScreenObject2.logoImage, 1f, 0f, splashScreenObject2.fadeDuration));
			waitingTimeRemaining = splashScreenObject2.fadeDuration;
			showingLogoState = ShowingLogoState.SplashScreenFadingOut;
			break;
		}
		case ShowingLogoState.SplashScreenFadingOut:
			showingLogoState = ShowingLogoState.SplashScreenStart;
			break;
		}
	}

	/// <summary>
	/// Unloads by the name captured in Start, which was the active scene before SetActiveScene
	/// switched to nextScene.
	/// </summary>
	private void RemoveSplashScreenScene()
	{
		SceneManager.UnloadSceneAsync(currentScene);
	}

	private IEnumerator FadeAlpha(Image image, float sourceValue, float targetValue, float fadeDuration)
	{
		float startTime = Time.time;
		float endTime = startTime + fadeDuration;
		WaitForEndOfFrame waitForEndOfFrameObj = new WaitForEndOfFrame();
		while (Time.time < endTime)
		{
			float lerpValue = (Time.time - startTime) / fadeDuration;
			image.color = new Color(image.color.r, image.color.g, image.color.b, Mathf.Lerp(sourceValue, targetValue, lerpValue));
			yield return waitForEndOfFrameObj;
		}
	}

	/// <summary>
	/// Linear fade driven by scaled Time.time. For example, fading 1 to 0 over 2 s gives alpha 0.75
	/// after 0.5 s. A zero duration skips the loop, so nothing is written and the division is never
	/// reached.
	/// </summary>
	private IEnumerator FadeAlpha(CanvasGroup group, float sourceValue, float targetValue, float fadeDuration)
	{
		float startTime = Time.time;
		float endTime = startTime + fadeDuration;
		WaitForEndOfFrame waitForEndOfFrameObj = new WaitForEndOfFrame();
		while (Time.time < endTime)
		{
			float lerpValue = (Time.time - startTime) / fadeDuration;
			group.alpha = Mathf.Lerp(sourceValue, targetValue, lerpValue);
			yield return waitForEndOfFrameObj;
		}
	}

	private IEnumerator FadeAlpha(RawImage image, float sourceValue, float targetValue, float fadeDuration)
	{
		float startTime = Time.time;
		float endTime = startTime + fadeDuration;
		WaitForEndOfFrame waitForEndOfFrameObj = new WaitForEndOfFrame();
		while (Time.time < endTime)
		{
			float t = (Time.time - startTime) / fadeDuration;
			image.color = new Color(image.color.r, image.color.g, image.color.b, Mathf.Lerp(sourceValue, targetValue, t));
			yield return waitForEndOfFrameObj;
		}
	}

	private void Update()
	{
		// Progress is held while data is missing, a Facebook login is running or any popup is
		// open. During these holds waitingTimeRemaining does not count down either.
		if (GameController.DataSheet != null && GameController.PlayerData != null && !this.SocialNetworkWrapper.IsLoggingInToNetwork(TSSocialNetwork.Facebook) && !PopupUtil.IsShowingAnyPopup && showingLogoState != ShowingLogoState.Off && showingLogoState != ShowingLogoState.Done)
		{
			UpdateShowAllLogos();
		}
	}

	private IEnumerator SkipSplashscreenRoutine()
	{
		while (asyncLoading != null && asyncLoading.progress < 1f)
		{
			yield return null;
		}
		if (showingLogoState != ShowingLogoState.WaitForSceneLoad && showingLogoState != ShowingLogoState.Done)
		{
			PlayerStatsViewController.CanPlayTransition = true;
			MainMenuViewController.CanShowDailyLogin = true;
			RemoveSplashScreenScene();
		}
	}
}

/*
 * Tracks whether reward videos and interstitials can be shown, shows them, and gates banners, all
 * through one singleton instance. A request goes through RequestAvailable to
 * RequestAvailableInternal, which keeps the caller's callback in requestVideoCallback or
 * requestImageCallback; SetAdState later calls it once and clears it. A show goes through
 * ShowInternal, which keeps showVideoCallback or showInterstitialCallback for the close or reward
 * handlers. Those handlers restore the game through SetGameState and then ask for the next reward
 * video. In the editor a request reports the ad available after two seconds, and a show either
 * runs the cross-promo or reports success at once.
 */
using System;
using System.Collections.Generic;
using CoreSystems;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using Random = UnityEngine.Random;

using System.Collections;

/// <summary>
/// Manages all ad-related stuff in game, requesting ads and check their status. 
/// </summary>
public sealed class URAds_old : Singleton<URAds_old>
{
	/// <summary>
	/// Starts true and is changed only by SetGDPR. The ad requests log it.
	/// </summary>
	static bool showNonPersonalizedAds = true;
	static Dictionary<string, string> inmobiConsentObj = new Dictionary<string, string>();

	/// <summary>
	/// Raised from SetAdState when a reward video is reported available.
	/// </summary>
	public static event Action onVideoAdAvailable;
	/// <summary>
	/// The null check lets the event be raised safely when nobody has subscribed.
	/// </summary>
	static void TriggerOnVideoAdAvailable()
	{
		if (onVideoAdAvailable != null)
		{
			onVideoAdAvailable();
		}
	}

	public static event Action onVideoAdNotAvailable;
	static void TriggerOnVideoAdNotAvailable()
	{
		if (onVideoAdNotAvailable != null)
		{
			onVideoAdNotAvailable();
		}
	}

	/// <summary>
	/// True from SetGameState(false) until SetGameState(true), so other code can tell an ad is
	/// holding the game paused.
	/// </summary>
	public bool GamePausedByAds { get; private set; }

	public const float C_ADS_INPUTBLOCK_COOLDOWN_TIME = 5f;
	/// <summary>
	/// Minimum gap after the last interstitial opened or closed. For example, one closing at
	/// 12:00:00 blocks the next until after 12:00:30.
	/// </summary>
	public const int C_INTERSTITIAL_COOLDOWN_SECONDS = 30;

	private bool adsEnabled = true;
	private bool interstitalsEnabled = true;
	private bool bannerAdsEnabled = true;

	/// <summary>
	/// Set when a reward video or cross-promo is handed off, and cleared by the closed or rewarded
	/// handler. While it is set, ShowInternal will not start a cross-promo.
	/// </summary>
	private bool rewardVideoInitiated = false;
	private bool rewardVideoAlreadyRequested = false;
	/// <summary>
	/// Stays -1 until Start caches the real scale. SetGameState writes this value back to
	/// Time.timeScale on resume.
	/// </summary>
	private float adCachedTimeScale = -1f;
	/// <summary>
	/// Starts at the default DateTime, far in the past, so the first cooldown check passes.
	/// </summary>
	private DateTime lastInterstitial = new DateTime();

	/// <summary>
	/// Only one pending callback is held per kind, so a newer request or show replaces an older one
	/// that was never called.
	/// </summary>
	private Action<bool> requestVideoCallback;
	private Action<bool> requestImageCallback;
	private Action<bool> showVideoCallback;
	private Action<bool> showInterstitialCallback;

	private ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }
		
    public bool BannerAdsEnabled { get { return bannerAdsEnabled; } }

	/// <summary>
	/// Asks for a reward video as soon as the object is created, with no callback, so one may be
	/// ready before the first show.
	/// </summary>
	void Awake()
	{
		if (!adsEnabled) { return; }

        RequestAvailableInternal(adType.RewardVideo, null, InterstitialProvider.None);
    }

	/// <summary>
	/// Caches the scale that SetGameState will later write back when it resumes the game.
	/// </summary>
	void Start()
	{
		adCachedTimeScale = Time.timeScale;
	}

	/// <summary>
	/// Reward videos use IsVideoAdAvailable. An interstitial must first be past the cooldown, then
	/// the named provider is checked; with no provider, either provider counts. Any other type
	/// returns false.
	/// </summary>
	public bool IsAdAvailable(adType adType, bool refreshIfNotAvailable, InterstitialProvider optionalProvider = InterstitialProvider.None)
	{
		if (!adsEnabled) { return false; }

		switch (adType)
		{
			case adType.RewardVideo:
				{
					return IsVideoAdAvailable(refreshIfNotAvailable);
				}
			case adType.Interstitial:
				{
					if (!IsInterstitialAfterCooldownPeriod()) { return false; }

					switch (optionalProvider)
					{
						case InterstitialProvider.AdMob:
							{
								return IsAdmobInterstitialAvailable();
							}
						case InterstitialProvider.Chartboost:
							{
								return IsChartboostInterstitialAvailable();
							}
						default:
							{
								return IsInterstitialAdAvailable();
							}
					}
				}
		}
		
		return false;
	}

	private bool IsInterstitialAfterCooldownPeriod()
	{
		if (GameController.debugMessagesActive) { Debug.LogFormat("Current datetime = {0} , last interstitial time = {1} ", DateTime.UtcNow.ToShortTimeString(), lastInterstitial.ToShortTimeString()); }

		// Strictly greater than, so exactly 30 seconds after the last interstitial still counts as
		// inside the cooldown.
		return (DateTime.UtcNow > lastInterstitial.AddSeconds(C_INTERSTITIAL_COOLDOWN_SECONDS));
	}

	/// <summary>
	/// When no video is available and refreshIfNotAvailable is set, a new request is sent before
	/// false is returned.
	/// </summary>
	bool IsVideoAdAvailable(bool refreshIfNotAvailable)
	{
		if (!adsEnabled) { return false; }

		bool adMobAvailable = true;
        

		if (GameController.debugMessagesActive) { Debug.Log("IsVideoAdAvailable = " + adMobAvailable); }

		if (!adMobAvailable)
		{
			if (refreshIfNotAvailable)
				RequestAvailable(adType.RewardVideo, null);
		}

		return adMobAvailable;
	}

    public bool IsInterstitialAdAvailable()
	{
		if (!adsEnabled) { return false; }

		return (IsAdmobInterstitialAvailable() || IsChartboostInterstitialAvailable());
	}

	public bool IsAdmobInterstitialAvailable()
	{
		if (!adsEnabled) { return false; }

		return true;
	}

	public bool IsChartboostInterstitialAvailable()
	{
		if (!adsEnabled) { return false; }

		return true;
	}

    /// <summary>
    /// Calls the pending request callback once with the result and clears it, so a later report
    /// cannot call it again. Reward video reports also raise the matching static event.
    /// </summary>
    void SetAdState(adType adType, bool available)
    {
        switch (adType)
        {
            case adType.RewardVideo:
                if (requestVideoCallback != null)
                {
                    requestVideoCallback(available);
                    requestVideoCallback = null;
                }

                if (available)
                {
                    TriggerOnVideoAdAvailable();
                }
                else
                {
                    TriggerOnVideoAdNotAvailable();
                }
                break;
            case adType.Interstitial:
                if (requestImageCallback != null)
                {
                    requestImageCallback(available);
                    requestImageCallback = null;
                }
                break;
            default:
                break;
        }
    }

    public static void RequestAvailable(adType adType, Action<bool> callback, InterstitialProvider optionalProvider = InterstitialProvider.None)
    {
        Instance.RequestAvailableInternal(adType, callback, optionalProvider);
    }

    /// <summary>
    /// Checks run in this order: ads off reports false; an ad already available reports true at
    /// once; no network reports false; otherwise the callback is stored and the provider request
    /// starts. In the editor a coroutine then reports the ad available after two seconds.
    /// </summary>
    public void RequestAvailableInternal(adType adType, Action<bool> callback, InterstitialProvider optionalProvider)
    {
        if (!adsEnabled)
        {
            if (callback != null) { callback(false); }
            return;
        }

        if (GameController.debugMessagesActive) { Debug.Log("RequestAvailableInternal " + adType); }

        // Passes false for refresh so this check cannot start another request from inside a
        // request.
        bool adAvailable = IsAdAvailable(adType, false);

        if (adAvailable)
        {
            if (GameController.debugMessagesActive) { Debug.Log("RequestAvailableInternal: Ad was already requested!"); }
			if (callback != null) { callback(adAvailable); }
			return;
		}

		// Does not have anything to load
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			if (callback != null) { callback(false); }
			return;
		}

        switch (adType)
		{
			case adType.RewardVideo:
			{
				// Any earlier pending video callback is dropped without being called.
				requestVideoCallback = null;
				requestVideoCallback = callback;

                RequestAdMobRewardVideo();
                break;
			}
			case adType.Interstitial:
			{
                if (!interstitalsEnabled)
                {
                    if (callback != null) { callback(false); }
                    return;
                }

                // Cleared before the cooldown check, so a refusal for cooldown also drops an
                // earlier pending interstitial callback.
                requestImageCallback = null;

                if (!IsInterstitialAfterCooldownPeriod())
				{
					if (callback != null) { callback(false); }
					return;
				}

				requestImageCallback = callback;

				switch (optionalProvider)
				{
					case InterstitialProvider.AdMob:
					{
                        RequestAdMobInterstitial();
						break;
					}
					case InterstitialProvider.Chartboost:
					{
                        RequestChartboostInterstitial();
						break;
					}
					default:
					{
                        if (GameController.debugMessagesActive) { Debug.Log("Requesting both Admob & Chartboost interstitials!"); }
						
                        // Both providers are asked for an ad. The stored callback goes to
                        // whichever completes first; the Chartboost request completes it at once
                        // when Chartboost reports available.
                        RequestAdMobInterstitial();
                        RequestChartboostInterstitial();
						break;
					}
				}
                break;
			}
            default:
			{
				Debug.LogError("Unkown ad request!");
				break;
			}
		}

		// Completes any callback still pending two seconds later through OnAdAvailable.
		if (Constants.IS_EDITOR)
			StartCoroutine(EditorRequestAvailableRoutine(adType));
    }

    void RequestAdMobRewardVideo()
    { 
        // Only logs the personalization setting that SetGDPR stored.
        if (GameController.debugMessagesActive) { Debug.LogFormat("[URAds] Requesting admob ad with non personalized ads set = '{0}'", showNonPersonalizedAds); }
    }

    void RequestAdMobInterstitial()
    {
        if (GameController.debugMessagesActive) { Debug.LogFormat("[URAds] Requesting admob ad with non personalized ads set = '{0}'", showNonPersonalizedAds); }
    }

    /// <summary>
    /// When Chartboost reports available, the pending interstitial request is completed with true
    /// right away and then cleared.
    /// </summary>
    void RequestChartboostInterstitial()
    {
        if (IsChartboostInterstitialAvailable())
        {
            requestImageCallback(true);
            requestImageCallback = null;
        }
    }

    /// <summary>
    /// Stores the flag for later requests, which log it.
    /// </summary>
    public static void SetGDPR(bool showNonPersonalizedAds)
    {
        URAds_old.showNonPersonalizedAds = showNonPersonalizedAds;

        if (GameController.debugMessagesActive) { Debug.LogFormat("[URAds] Setting non personalized ads for Chartboost & InMobi : {0}", showNonPersonalizedAds); }
    }

	private IEnumerator EditorRequestAvailableRoutine(adType adType)
	{
		yield return CoroutineUtil.WaitForSeconds(2);
		OnAdAvailable(adType);
	}

	/// <summary>
	/// Static entry points forward to ShowInternal on the singleton instance. The AdMob and
	/// Chartboost variants fix the provider.
	/// </summary>
	public static void ShowRewardingAd(Action<bool> callback = null)
	{
		Instance.ShowInternal(adType.RewardVideo, callback);
	}

	public static void ShowInterstitial(Action<bool> callback = null)
    {
        Instance.ShowInternal(adType.Interstitial, callback);
    }

    internal static void ShowAdmobInterstitial(Action<bool> callback = null)
    {
        Instance.ShowInternal(adType.Interstitial, callback, InterstitialProvider.AdMob);
    }

    internal static void ShowChartboostInterstitial(Action<bool> callback = null)
    {
        Instance.ShowInternal(adType.Interstitial, callback, InterstitialProvider.Chartboost);
    }

    internal static void ShowBanner(string id, RectTransform referenceRectTransform, GameObject bannerParent, Image adMobBannerBlackOutline = null)
    {
        if (!GameController.ShouldShowBanners) { return; }
        if (!Instance.adsEnabled || !Instance.bannerAdsEnabled) { return; }
    }

    internal static void HideBanner(string id)
    {
        if (!Instance.adsEnabled || !Instance.bannerAdsEnabled) { return; }
    }

    internal static void HideAllBanners()
    {
        if (!Instance.adsEnabled || !Instance.bannerAdsEnabled) { return; }
    }

    /// <summary>
    /// Reward videos pass the ads-off check, so a rewarded show proceeds even when ads are off.
    /// Pending show callbacks are cleared first, so an earlier caller's callback never fires.
    /// </summary>
    void ShowInternal(adType adType, Action<bool> callback, InterstitialProvider optionalProvider = InterstitialProvider.None)
    {
		if (!adsEnabled && adType != adType.RewardVideo)
		{
			callback?.Invoke(false);
			return;
		}

		showVideoCallback = null;
		showInterstitialCallback = null;
		
		if (Constants.IS_EDITOR)
		{
			// In the editor with cross-promo on, a reward video plays the promo, and its result
			// goes to the rewarded or closed handler. Interstitials, or any show with cross-promo
			// off, report true at once.
			bool isCrossPromoVideosEnabled = CrossPromoVideosEnabled();
			if (isCrossPromoVideosEnabled)
			{
				if (adType == adType.RewardVideo)
				{
					if (SingleSceneSingleton<PromoScreenShower>.Exists)
					{
						showVideoCallback = callback;
						rewardVideoInitiated = true;
						SingleSceneSingleton<PromoScreenShower>.Instance.ShowRewardedPromo((success) => {
							if (success)
							{
								OnRewardVideoRewarded();
							}
							else
							{
								OnRewardVideoClosed();
							}
						});
					}
					else if (GameController.debugMessagesActive) { Debug.LogError("Could not show Rewarded Promo - no PromoScreenShower instance found"); }
				}
				else
				{
					if (callback != null) { callback(true); }
				}
			}
			else
			{
				if (callback != null) { callback(true); }
			}

			return;
		}

        // Passes true for refresh, so an unavailable reward video also sends a new request.
        if (IsAdAvailable(adType, true, optionalProvider))
        {
			switch (adType)
			{
				case adType.RewardVideo:
				{
					// The callback now waits for OnRewardVideoRewarded or OnRewardVideoClosed.
					showVideoCallback = callback;
					rewardVideoInitiated = true;
					break;
				}
				case adType.Interstitial:
				{
                    if (!interstitalsEnabled)
                    {
                        if (callback != null) { callback(false); }
                        return;
                    }

                    showInterstitialCallback = callback;
					
					switch (optionalProvider)
					{
						case InterstitialProvider.AdMob:
						{
							if (GameController.debugMessagesActive) { Debug.Log("Now showing an AdMob interstitial!"); }
							// Shown interstitials finish in OnInterstitialClosed, which calls the
							// stored callback with true.
							break;
						}
						case InterstitialProvider.Chartboost:
						{
							// The Chartboost and no-provider paths report false to the caller
							// right away.
							if (callback != null) { callback(false); }
							break;
						}
						default:
						{
							if (callback != null) { callback(false); }
							
							break;
						}
					}
					break;
				}
			}
		}
		else
		{
			// With no ad ready, a reward video that is not already running falls back to the
			// cross-promo if it is enabled. Every other case reports true.
			if (adType == adType.RewardVideo && !rewardVideoInitiated)
			{
				if (CrossPromoVideosEnabled())
				{
					if (SingleSceneSingleton<PromoScreenShower>.Exists)
					{
						showVideoCallback = callback;
						rewardVideoInitiated = true;
						SingleSceneSingleton<PromoScreenShower>.Instance.ShowRewardedPromo((success) => {
							if (success)
							{
								OnRewardVideoRewarded();
							}
							else
							{
								OnRewardVideoClosed();
							}
						});
					}
					else if (GameController.debugMessagesActive) { Debug.LogError("Could not show Rewarded Promo - no PromoScreenShower instance found"); }
				}
			}
			else
			{
				if (callback != null) { callback(true); }
			}
		}
    }

	public bool CrossPromoVideosEnabled()
	{
		// Read from the data sheet settings each time, so a newly loaded sheet takes effect at
		// once.
		return DataSheet.Settings.GetBool("show_cross_promo_ads");
	}

	/// <summary>
	/// Pausing mutes audio and pauses the game. Resuming resumes the game, writes the cached scale
	/// back and sets volume to 1. For example, a scale of 1.5 cached at pause comes back as 1.5
	/// after the ad.
	/// </summary>
	internal void SetGameState(bool enabled)
	{
		GamePausedByAds = !enabled;

		if (enabled)
		{
			GameController.ResumeGame();
			Time.timeScale = adCachedTimeScale;
			AudioListener.volume = 1;
		}
		else
		{
			// Caching only when the game is not already paused keeps a scale read during a pause
			// from replacing the one cached earlier.
			if (!GameController.IsPaused)
			{
				adCachedTimeScale = Time.timeScale;
				GameController.PauseGame();
			}
			AudioListener.volume = 0;
		}
	}

    /// <summary>
    /// This is the master switch read by the request, availability and banner checks.
    /// </summary>
    public static void SetActive(bool adsEnabled)
    {
        Debug.Log("Setting ads active = " + adsEnabled);

        Instance.adsEnabled = adsEnabled;
    }

    public static void SetBannerAdsEnabled(bool enabled)
    {
        Instance.bannerAdsEnabled = enabled;
    }

    public static void SetInterstitialAdsEnabled(bool enabled)
    {
        Instance.interstitalsEnabled = enabled;
    }

    void OnInterstitialLoaded()
    {
        if (GameController.debugMessagesActive) { Debug.Log("OnInterstitialLoaded"); }

        SetAdState(adType.Interstitial, true);
    }

    void OnInterstitialFailedToLoad()
    {
        if (GameController.debugMessagesActive) { Debug.Log("OnInterstitialFailedToLoad"); }

        SetAdState(adType.Interstitial, false);
    }

    void OnInterstitialAdOpened()
    {
        if (GameController.debugMessagesActive) { Debug.Log("OnInterstitialAdOpened"); }

        // The cooldown counts from both opening and closing. A 45-second interstitial closing at
        // 12:00:45 therefore blocks the next until after 12:01:15.
        lastInterstitial = DateTime.UtcNow;

        SetGameState(false);
    }

    void OnInterstitialClosed()
    {
        if (GameController.debugMessagesActive) { Debug.Log("OnInterstitialClosed"); }

        lastInterstitial = DateTime.UtcNow;
        SetGameState(true);

        if (showInterstitialCallback != null)
        {
            showInterstitialCallback(true);
        }
        showInterstitialCallback = null;
    }

    void OnAdOpened()
    {
        if (GameController.debugMessagesActive) { Debug.Log("OnAdMobRewardVideoOpening"); }
        SetGameState(false);
    }

	/// <summary>
	/// Reports false, meaning no reward, then clears the running flag so a later show can use the
	/// cross-promo, and asks for the next video.
	/// </summary>
	void OnRewardVideoClosed()
    {
        if (GameController.debugMessagesActive) { Debug.Log("OnAdMobRewardVideoClosed"); }
        SetGameState(true);

        if (showVideoCallback != null)
        {
            showVideoCallback(false);
        }
        showVideoCallback = null;
        
        rewardVideoInitiated = false;
        
        RequestAvailable(adType.RewardVideo, null);
    }

	/// <summary>
	/// Reports true to the show caller. It then marks the watched video as gone, which raises
	/// onVideoAdNotAvailable, before asking for the next one.
	/// </summary>
	void OnRewardVideoRewarded()
    {        
        if (GameController.debugMessagesActive) { Debug.Log("OnAdMobRewardVideoRewarded"); }
        SetGameState(true);

        if (showVideoCallback != null)
        {
            showVideoCallback(true);
        }
        showVideoCallback = null;
        
        rewardVideoInitiated = false;
        
        SetAdState(adType.RewardVideo, false);

        RequestAvailable(adType.RewardVideo, null);
    }

    void OnAdAvailable(adType adType)
    {
        if (GameController.debugMessagesActive) { Debug.Log("OnAdAvailable : " + adType); }

        SetAdState(adType, true);
    }

    /// <summary>
    /// After a failure for any type, a reward video is requested again.
    /// </summary>
    void OnAdNotAvailable(adType adType)
    {
        if (GameController.debugMessagesActive) { Debug.Log("OnAdNotAvailable reason : " + adType); }

        SetAdState(adType, false);

        RequestAvailable(adType.RewardVideo, null);
    }
}

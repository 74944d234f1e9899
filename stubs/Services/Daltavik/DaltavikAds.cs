// Stand-in for the publisher SDK's ads (DaltavikAds): no ad network; banners keep their shown state, rewarded ads report "not available / not rewarded" on a later frame unless a test arms one.
using System;
using System.Collections.Generic;
using SelriNex.Unity.Base.Implementations;
using UnityEngine;

/// <summary>
/// The SDK's ads. The component is the SDK's host object; the calls are static. Answers come on
/// the next frame, as an ad network's would.
/// </summary>
public class DaltavikAds : MonoBehaviour
{
	private class RewardedAdListener
	{
		public Action onAvailable;
		public Action onNotAvailable;
	}

	private static readonly List<RewardedAdListener> listeners = new List<RewardedAdListener>();

	private static int armedRewardedAds;

	/// <summary>
	/// Whether a banner is shown (ShowBanner until HideBanner).
	/// </summary>
	public static bool StandInIsBannerShown { get; private set; }

	/// <summary>
	/// Whether a rewarded ad can be shown now: only after a test armed one.
	/// </summary>
	public static bool StandInIsRewardedAdAvailable
	{
		get { return armedRewardedAds > 0; }
	}

	/// <summary>
	/// How many times a rewarded ad was asked for.
	/// </summary>
	public static int StandInRewardedAdsRequested { get; private set; }

	/// <summary>
	/// Registers the pair that hears whether a rewarded ad is available. The current state is
	/// reported on the next frame, and again whenever it changes.
	/// </summary>
	public static void RegisterRewardedAdCallbacks(Action onAvailable, Action onNotAvailable)
	{
		RewardedAdListener listener = new RewardedAdListener();
		listener.onAvailable = onAvailable;
		listener.onNotAvailable = onNotAvailable;
		listeners.Add(listener);
		EngineLoop.OnNextFrame(() => Notify(listener));
	}

	/// <summary>
	/// Removes a pair registered with the same callbacks.
	/// </summary>
	public static void UnregisterRewardedAdCallbacks(Action onAvailable, Action onNotAvailable)
	{
		int index = listeners.FindIndex(l => Equals(l.onAvailable, onAvailable) && Equals(l.onNotAvailable, onNotAvailable));
		if (index >= 0)
		{
			listeners.RemoveAt(index);
		}
	}

	/// <summary>
	/// Shows a rewarded ad. On the next frame onFinished hears whether it was watched to the end:
	/// false unless a test armed an ad, which this call then uses up.
	/// </summary>
	public static void ShowRewardedAd(Action<bool> onFinished)
	{
		StandInRewardedAdsRequested++;
		bool watched = armedRewardedAds > 0;
		if (watched)
		{
			armedRewardedAds--;
		}
		Debug.Log("[DaltavikAds] ShowRewardedAd: " + (watched ? "watched, rewarded" : "no ad available, not rewarded"));
		EngineLoop.OnNextFrame(() =>
		{
			if (onFinished != null)
			{
				onFinished(watched);
			}
			if (watched)
			{
				NotifyAll();
			}
		});
	}

	/// <summary>
	/// Shows a banner at the given edge. Nothing is drawn; the state is kept.
	/// </summary>
	public static void ShowBanner(DaltavikUnityImplementationBase.BannerPosition position, DaltavikUnityImplementationBase.BannerAdSize size)
	{
		StandInIsBannerShown = true;
		Debug.Log("[DaltavikAds] ShowBanner " + position + " " + size);
	}

	public static void HideBanner()
	{
		StandInIsBannerShown = false;
		Debug.Log("[DaltavikAds] HideBanner");
	}

	/// <summary>
	/// Stand-in's own, for tests: makes the next rewarded ad available and watched to the end.
	/// Registered listeners hear that an ad is available on the next frame.
	/// </summary>
	public static void StandInMakeNextRewardedAdWatched()
	{
		armedRewardedAds++;
		EngineLoop.OnNextFrame(NotifyAll);
	}

	/// <summary>
	/// Stand-in's own, for tests: back to the starting state (no listeners, no armed ads, no
	/// banner, nothing pending).
	/// </summary>
	public static void StandInReset()
	{
		listeners.Clear();
		armedRewardedAds = 0;
		StandInRewardedAdsRequested = 0;
		StandInIsBannerShown = false;
	}

	private static void NotifyAll()
	{
		foreach (RewardedAdListener listener in listeners.ToArray())
		{
			Notify(listener);
		}
	}

	/// <summary>
	/// Reports the current state to a listener that is still registered.
	/// </summary>
	private static void Notify(RewardedAdListener listener)
	{
		if (!listeners.Contains(listener))
		{
			return;
		}
		Action callback = StandInIsRewardedAdAvailable ? listener.onAvailable : listener.onNotAvailable;
		if (callback != null)
		{
			callback();
		}
	}
}

// Stand-in for the channel billing/banner SDK (UnityCallSDK): no store behind it; every purchase answers unpaid, and banners keep their shown state.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The channel SDK's bridge object. Purchases are not paid, so their callbacks are never called.
/// </summary>
public class UnityCallSDK : MonoBehaviour
{
	private static UnityCallSDK instance;

	private static readonly List<string> sentCalls = new List<string>();

	private static readonly Dictionary<string, string[]> callAnswers = new Dictionary<string, string[]>();

	/// <summary>
	/// The company name the channel reports; null while it reports none.
	/// </summary>
	public string companyName;

	/// <summary>
	/// The SDK's object, created (and kept across scene loads) when first asked for.
	/// </summary>
	public static UnityCallSDK Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<UnityCallSDK>();
			}
			if (instance == null)
			{
				GameObject host = new GameObject("UnityCallSDK");
				DontDestroyOnLoad(host);
				instance = host.AddComponent<UnityCallSDK>();
			}
			return instance;
		}
	}

	/// <summary>
	/// The codes sent with U3dCallSDK and U3dCallSDKReturnString, in order.
	/// </summary>
	public static IReadOnlyList<string> StandInSentCalls
	{
		get { return sentCalls; }
	}

	/// <summary>
	/// Whether the channel's banner is shown (ReOpenBanner until CloseBanner).
	/// </summary>
	public bool StandInIsBannerShown { get; private set; }

	/// <summary>
	/// Whether the timer for timed ads is running.
	/// </summary>
	public bool StandInIsAdsTimerRunning { get; private set; }

	private void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
	}

	/// <summary>
	/// Sends a code to the channel. Recorded only.
	/// </summary>
	public static void U3dCallSDK(string code)
	{
		sentCalls.Add(code);
		Debug.Log("[UnityCallSDK] U3dCallSDK " + code);
	}

	/// <summary>
	/// Asks the channel about a code: the answer a test set for it, else "0" (off).
	/// </summary>
	public static string[] U3dCallSDKReturnString(string code)
	{
		sentCalls.Add(code);
		string[] answer;
		if (!callAnswers.TryGetValue(code, out answer))
		{
			answer = new string[] { "0" };
		}
		Debug.Log("[UnityCallSDK] U3dCallSDKReturnString " + code + " = " + string.Join(",", answer));
		return (string[])answer.Clone();
	}

	public void CloseBanner()
	{
		StandInIsBannerShown = false;
		Debug.Log("[UnityCallSDK] CloseBanner");
	}

	public void ReOpenBanner()
	{
		StandInIsBannerShown = true;
		Debug.Log("[UnityCallSDK] ReOpenBanner");
	}

	/// <summary>
	/// Starts (or restarts) the timer for timed ads. No ad is ever shown.
	/// </summary>
	public void StartADsTimer()
	{
		StandInIsAdsTimerRunning = true;
		Debug.Log("[UnityCallSDK] StartADsTimer");
	}

	/// <summary>
	/// The game reports a failed game; the channel may show an ad then, none is shown here.
	/// </summary>
	public void GameFailed()
	{
		Debug.Log("[UnityCallSDK] GameFailed: no ad shown");
	}

	public void FreeGems(Action onPaid)
	{
		Purchase("FreeGems", onPaid);
	}

	public void DoubleReward(Action onPaid)
	{
		Purchase("DoubleReward", onPaid);
	}

	public void BuyGem_580()
	{
		Purchase("BuyGem_580", null);
	}

	public void BuyGem_1850()
	{
		Purchase("BuyGem_1850", null);
	}

	public void BuyGem_5300()
	{
		Purchase("BuyGem_5300", null);
	}

	public void BuyGem_12600()
	{
		Purchase("BuyGem_12600", null);
	}

	public void BuyUnlockAll(Action onPaid)
	{
		Purchase("BuyUnlockAll", onPaid);
	}

	public void BuySuperHeroPack(Action onPaid)
	{
		Purchase("BuySuperHeroPack", onPaid);
	}

	public void MechanicalPack(Action onPaid)
	{
		Purchase("MechanicalPack", onPaid);
	}

	public void BuyUnicornPack(Action onPaid)
	{
		Purchase("BuyUnicornPack", onPaid);
	}

	public void BuyNeonPack(Action onPaid)
	{
		Purchase("BuyNeonPack", onPaid);
	}

	public void BuyPinkPack(Action onPaid)
	{
		Purchase("BuyPinkPack", onPaid);
	}

	public void USAPack(Action onPaid)
	{
		Purchase("USAPack", onPaid);
	}

	public void BuyLigntPack(Action onPaid)
	{
		Purchase("BuyLigntPack", onPaid);
	}

	/// <summary>
	/// Stand-in's own, for tests: the answer U3dCallSDKReturnString gives for a code.
	/// </summary>
	public static void StandInSetCallAnswer(string code, params string[] answer)
	{
		callAnswers[code] = answer;
	}

	/// <summary>
	/// Logs the purchase: it is not paid, so onPaid is not called.
	/// </summary>
	private void Purchase(string product, Action onPaid)
	{
		Debug.Log("[UnityCallSDK] " + product + ": not paid");
	}
}

// Stand-in for the channel billing/banner SDK (UnityCallSDK): no store behind it; every purchase answers unpaid unless a test pays the next one, and banners keep their shown state.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The channel SDK's bridge object. Purchases are recorded in Purchases; a paid purchase calls
/// its callback on the next frame, an unpaid one never does.
/// </summary>
public class UnityCallSDK : MonoBehaviour
{
	/// <summary>
	/// A purchase that was asked for, by the name of the call that asked, and whether it was paid.
	/// </summary>
	public class PurchaseRecord
	{
		public PurchaseRecord(string product, bool paid)
		{
			Product = product;
			Paid = paid;
		}

		public string Product { get; private set; }

		public bool Paid { get; private set; }

		public override string ToString()
		{
			return Product + (Paid ? " (paid)" : " (unpaid)");
		}
	}

	private static UnityCallSDK instance;

	private static readonly List<string> sentCalls = new List<string>();

	private static readonly Dictionary<string, string[]> callAnswers = new Dictionary<string, string[]>();

	private readonly List<PurchaseRecord> purchases = new List<PurchaseRecord>();

	private int paidPurchasesArmed;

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
	public static IReadOnlyList<string> SentCalls
	{
		get { return sentCalls; }
	}

	/// <summary>
	/// Whether the channel's banner is shown (ReOpenBanner until CloseBanner).
	/// </summary>
	public bool IsBannerShown { get; private set; }

	/// <summary>
	/// Whether the timer for timed ads is running, and since when (unscaled seconds).
	/// </summary>
	public bool IsAdsTimerRunning { get; private set; }

	public float AdsTimerStartTime { get; private set; }

	/// <summary>
	/// How many times the game reported a failed game (the channel may show an ad then; none is
	/// shown here).
	/// </summary>
	public int GameFailedCount { get; private set; }

	/// <summary>
	/// Every purchase asked for, in order.
	/// </summary>
	public IReadOnlyList<PurchaseRecord> Purchases
	{
		get { return purchases; }
	}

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
		IsBannerShown = false;
		Debug.Log("[UnityCallSDK] CloseBanner");
	}

	public void ReOpenBanner()
	{
		IsBannerShown = true;
		Debug.Log("[UnityCallSDK] ReOpenBanner");
	}

	/// <summary>
	/// Starts (or restarts) the timer for timed ads. No ad is ever shown.
	/// </summary>
	public void StartADsTimer()
	{
		IsAdsTimerRunning = true;
		AdsTimerStartTime = Time.unscaledTime;
		Debug.Log("[UnityCallSDK] StartADsTimer");
	}

	public void GameFailed()
	{
		GameFailedCount++;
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
	/// Stand-in's own, for tests: the next purchase (any of the calls above that take a payment)
	/// is paid, and its callback runs on the next frame.
	/// </summary>
	public void StandInPayNextPurchase()
	{
		paidPurchasesArmed++;
	}

	/// <summary>
	/// Stand-in's own, for tests: the answer U3dCallSDKReturnString gives for a code.
	/// </summary>
	public static void StandInSetCallAnswer(string code, params string[] answer)
	{
		callAnswers[code] = answer;
	}

	/// <summary>
	/// Stand-in's own, for tests: forgets purchases, armed payments, sent codes and set answers, and
	/// hides the banner.
	/// </summary>
	public void StandInReset()
	{
		purchases.Clear();
		paidPurchasesArmed = 0;
		sentCalls.Clear();
		callAnswers.Clear();
		IsBannerShown = false;
		IsAdsTimerRunning = false;
		AdsTimerStartTime = 0f;
		GameFailedCount = 0;
		companyName = null;
	}

	/// <summary>
	/// Records the purchase. Unpaid unless a test armed a payment; a paid one calls onPaid on the
	/// next frame.
	/// </summary>
	private void Purchase(string product, Action onPaid)
	{
		bool paid = paidPurchasesArmed > 0;
		if (paid)
		{
			paidPurchasesArmed--;
		}
		purchases.Add(new PurchaseRecord(product, paid));
		Debug.Log("[UnityCallSDK] " + product + ": " + (paid ? "paid" : "not paid"));
		if (paid && onPaid != null)
		{
			StartCoroutine(CallNextFrame(onPaid));
		}
	}

	private static IEnumerator CallNextFrame(Action action)
	{
		yield return null;
		action();
	}
}

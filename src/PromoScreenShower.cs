/*
 * Picks which promotional popup to show and presents it over the main UI. DeterminePromoPopup
 * walks a configured rotation of promo types, skips entries that the player's state rules out, and
 * saves the next rotation position in player data. ShowRewardedPromo walks the same rotation but
 * accepts only cross-game promos. Several chosen types go to the ShowPromoInternal coroutine,
 * which fades in a shared background, pushes the matching view controller onto the promo
 * navigation controller, waits for it to be dismissed, then fades the background out and reports
 * completion.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TSGUI;
using UnityEngine;

public class PromoScreenShower : SingleSceneSingleton<PromoScreenShower>
{
	[SerializeField]
	private TSNavigationController mainNavigationController;

	[SerializeField]
	private TSNavigationController promoNavigationController;

	[Header("shared Background")]
	[SerializeField]
	private GameObject backgroundPanel;

	[SerializeField]
	private List<TSEffectsGroup> backgroundInEffects;

	[SerializeField]
	private List<TSEffectsGroup> backgroundOutEffects;

	[Header("ViewControllers")]
	[SerializeField]
	private AppPromoViewController crossAppPromo;

	[SerializeField]
	private TSViewController levelEditorTeaseViewController;

	[SerializeField]
	private TSViewController rateAppPromo;

	private PlayerData PlayerData
	{
		get
		{
			return GameController.PlayerData;
		}
	}

	private ParsedDataSheet DataSheet
	{
		get
		{
			return GameController.DataSheet;
		}
	}

	private GameController GameController
	{
		get
		{
			return Singleton<GameController>.Instance;
		}
	}

	public static bool IsShowingPreviewPopup { get; private set; }

	protected override void Awake()
	{
		SetInstance(this);
	}

	/// <summary>
	/// Picks the promo at rotation position index and recurses when an entry is unusable; tries
	/// counts the recursion steps and stops at 10 with Unkown, so a rotation with no usable entry
	/// ends. Example: index 2 gives Rate but the player already rated, so the call becomes
	/// DeterminePromoPopup(3, 1). Only the call that accepts an entry writes PromotypeToShowIndex
	/// and saves; the early Unkown return saves nothing.
	/// </summary>
	public PromoType DeterminePromoPopup(int index = 0, int tries = 0)
	{
		if (tries == 10 || !GameController.MayShowPromosOrPopups)
		{
			return PromoType.Unkown;
		}
		PromoType result = DataSheet.Settings.GetPromotypeForIndex(index);
		switch (result)
		{
		// An Unkown entry restarts the rotation at position 0 instead of advancing.
		case PromoType.Unkown:
			return DeterminePromoPopup(0, tries + 1);
		case PromoType.AnimatedPack:
		{
			// The pack position advances before each lookup into the packpreview_order_by_id list.
			PlayerData.PreviewPackToShowIndex++;
			int numberInCommaSeparatedString = DataSheet.Settings.GetNumberInCommaSeparatedString("packpreview_order_by_id", PlayerData.PreviewPackToShowIndex);
			// A -1 lookup resets the pack position to -1, so the next increment starts the list
			// again at 0, and the same rotation index is retried.
			if (numberInCommaSeparatedString == -1)
			{
				PlayerData.PreviewPackToShowIndex = -1;
				return DeterminePromoPopup(index, tries + 1);
			}
			DataIAPPack byId = DataSheet.IAPPacks.GetById(numberInCommaSeparatedString);
			// A pack id with no data, or a pack already bought, advances the pack position once
			// more and moves to the next rotation index.
			if (byId == null || PlayerData.Packs.DidBuyPack(byId.id))
			{
				PlayerData.PreviewPackToShowIndex++;
				return DeterminePromoPopup(index + 1, tries + 1);
			}
			if (GameController.debugMessagesActive)
			{
				Debug.Log("Showing pack preview!");
			}
			break;
		}
		case PromoType.Rate:
			if (PlayerData.DidUserRateApp || PlayerData.HasSeenUserRateAppToday)
			{
				return DeterminePromoPopup(index + 1, tries + 1);
			}
			// The day's view is marked before the popup opens, so a later call on the same day
			// skips Rate even if this popup is never finished.
			PlayerData.HasSeenUserRateAppToday = true;
			if (GameController.debugMessagesActive)
			{
				Debug.Log("Showing rate!");
			}
			StartCoroutine(ShowPromoInternal(PromoType.Rate));
			break;
		case PromoType.MyDolphinShow:
			if (PlayerData.purchasedAnyIAP.value)
			{
				return DeterminePromoPopup(index + 1, tries + 1);
			}
			if (Singleton<TSLocalization>.Instance.localizationSetting.value.languageString == "de-DE" || PlayerData.purchasedAnyIAP.value)
			{
				return DeterminePromoPopup(index + 1, tries + 1);
			}
			if (GameController.debugMessagesActive)
			{
				Debug.Log("Showing MDS!");
			}
			StartCoroutine(ShowPromoInternal(PromoType.MyDolphinShow));
			break;
		// This case is skipped during either daily mode or when the player is already headed to
		// the daily challenge; when accepted, no coroutine starts here and the caller acts on the
		// returned type.
		case PromoType.DailychallengePromo:
			if (GameController.GameMode == GameMode.DailyChallenge || GameController.GameMode == GameMode.DailyScoreChallenge || PlayerData.navigateToToken == NavigateToType.DailyChallenge)
			{
				return DeterminePromoPopup(index + 1, tries + 1);
			}
			if (GameController.debugMessagesActive)
			{
				Debug.Log("Showing Daily challenge promo!");
			}
			break;
		case PromoType.ThrillRushPromo:
			if (PlayerData.purchasedAnyIAP.value)
			{
				return DeterminePromoPopup(index + 1, tries + 1);
			}
			if (GameController.debugMessagesActive)
			{
				Debug.Log("Showing TR - ThrillRushPromo");
			}
			StartCoroutine(ShowPromoInternal(PromoType.ThrillRushPromo));
			break;
		case PromoType.UphillRush:
			if (PlayerData.purchasedAnyIAP.value)
			{
				return DeterminePromoPopup(index + 1, tries + 1);
			}
			if (GameController.debugMessagesActive)
			{
				Debug.Log("Showing UR - UphillRushPromo");
			}
			StartCoroutine(ShowPromoInternal(PromoType.UphillRush));
			break;
		case PromoType.UphillRushUSA:
			if (PlayerData.purchasedAnyIAP.value)
			{
				return DeterminePromoPopup(index + 1, tries + 1);
			}
			if (GameController.debugMessagesActive)
			{
				Debug.Log("Showing UR:USA - UphillRushPromo");
			}
			StartCoroutine(ShowPromoInternal(PromoType.UphillRushUSA));
			break;
		}
		// ShowRewardedPromo reads this same saved field as its starting position.
		PlayerData.PromotypeToShowIndex = index + 1;
		GameController.SavePlayerData();
		return result;
	}

	public void ShowPromo(PromoType promo)
	{
		StartCoroutine(ShowPromoInternal(promo));
	}

	/// <summary>
	/// Types with no mapped controller leave activeVC null, so nothing is shown and callback never
	/// runs; when it runs, it always receives true.
	/// </summary>
	private IEnumerator ShowPromoInternal(PromoType promo, Action<bool> callback = null, float delayInSeconds = 1f)
	{
		yield return CoroutineUtil.WaitForSeconds(delayInSeconds);
		TSViewController activeVC = null;
		switch (promo)
		{
		case PromoType.Rate:
			activeVC = rateAppPromo;
			break;
		case PromoType.MyDolphinShow:
			// All four cross-game types share crossAppPromo, so SetCrossGameType must run before
			// the push.
			crossAppPromo.SetCrossGameType(CrossGameType.MyDolphinShow);
			activeVC = crossAppPromo;
			break;
		case PromoType.ThrillRushPromo:
			crossAppPromo.SetCrossGameType(CrossGameType.ThrillRush);
			activeVC = crossAppPromo;
			break;
		case PromoType.UphillRush:
			crossAppPromo.SetCrossGameType(CrossGameType.Original);
			activeVC = crossAppPromo;
			break;
		case PromoType.UphillRushUSA:
			crossAppPromo.SetCrossGameType(CrossGameType.USA);
			activeVC = crossAppPromo;
			break;
		case PromoType.LevelEditor:
			activeVC = levelEditorTeaseViewController;
			break;
		}
		if (activeVC != null)
		{
			yield return EnableBackground(true);
			if (mainNavigationController != null)
			{
				yield return new WaitUntil(() => !mainNavigationController.IsInTransition);
			}
			Debug.Log("Disabling banners in PromoScreenShower");
			DaltavikAds.HideBanner();
			yield return promoNavigationController.PushViewController(activeVC, true);
			// The promo counts as closed once activeVC stops being the top of the promo stack,
			// checked each frame.
			while (promoNavigationController.LocalTopViewController == activeVC)
			{
				yield return null;
			}
			while (promoNavigationController.IsInTransition)
			{
				yield return null;
			}
			yield return StartCoroutine(EnableBackground(false));
			if (callback != null)
			{
				callback(true);
			}
		}
	}

	/// <summary>
	/// Does nothing when the panel is already in the requested state, so repeated calls do not
	/// replay effects.
	/// </summary>
	private IEnumerator EnableBackground(bool enabled)
	{
		if (backgroundPanel.activeSelf == enabled)
		{
			yield break;
		}
		if (enabled)
		{
			backgroundPanel.SetActive(true);
			// The in-effects start on the frame after the panel becomes active.
			yield return null;
			for (int i = 0; i < backgroundInEffects.Count; i++)
			{
				backgroundInEffects[i].Play();
			}
			yield break;
		}
		for (int j = 0; j < backgroundOutEffects.Count; j++)
		{
			backgroundOutEffects[j].Play();
		}
		// The realtime wait keeps the 0.5 s fade-out independent of Time.timeScale; the panel is
		// deactivated only afterwards.
		yield return CoroutineUtil.WaitForSecondsRealtime(0.5f);
		backgroundPanel.SetActive(false);
	}

	/// <summary>
	/// Walks the same rotation but accepts only the four cross-game types; any other entry moves to
	/// the next index with no wrap to 0, and after 20 steps the result is Unkown. Example:
	/// positions 4 and 5 hold Rate and MyDolphinShow, so index 4 returns MyDolphinShow and stores
	/// 6.
	/// </summary>
	private PromoType DetermineRewardedPromoPopup(int index = 0, int tries = 0)
	{
		if (tries == 20)
		{
			return PromoType.Unkown;
		}
		PromoType rewardedAdForIndex = DataSheet.Settings.GetRewardedAdForIndex(index);
		switch (rewardedAdForIndex)
		{
		case PromoType.MyDolphinShow:
		case PromoType.ThrillRushPromo:
		case PromoType.UphillRush:
		case PromoType.UphillRushUSA:
			PlayerData.PromotypeToShowIndex = index + 1;
			GameController.SavePlayerData();
			return rewardedAdForIndex;
		case PromoType.DailychallengePromo:
		default:
			return DetermineRewardedPromoPopup(index + 1, tries + 1);
		}
	}

	/// <summary>
	/// Shows a cross-game promo with no delay, starting from the saved rotation position. For
	/// Unkown nothing is shown and finishedCallback never runs, so the returned type tells callers
	/// whether it can fire.
	/// </summary>
	public PromoType ShowRewardedPromo(Action<bool> finishedCallback)
	{
		PromoType promoType = DetermineRewardedPromoPopup(PlayerData.PromotypeToShowIndex);
		switch (promoType)
		{
		case PromoType.MyDolphinShow:
			if (GameController.debugMessagesActive)
			{
				Debug.Log("Showing MDS - MyDolphinShowPromo");
			}
			StartCoroutine(ShowPromoInternal(promoType, finishedCallback, 0f));
			break;
		case PromoType.ThrillRushPromo:
			if (GameController.debugMessagesActive)
			{
				Debug.Log("Showing TR - ThrillRushPromo");
			}
			StartCoroutine(ShowPromoInternal(promoType, finishedCallback, 0f));
			break;
		case PromoType.UphillRush:
			if (GameController.debugMessagesActive)
			{
				Debug.Log("Showing UR - UphillRushPromo");
			}
			StartCoroutine(ShowPromoInternal(promoType, finishedCallback, 0f));
			break;
		case PromoType.UphillRushUSA:
			if (GameController.debugMessagesActive)
			{
				Debug.Log("Showing URUSA - UphillRushUSAPromo");
			}
			StartCoroutine(ShowPromoInternal(promoType, finishedCallback, 0f));
			break;
		default:
			if (GameController.debugMessagesActive)
			{
				Debug.LogError("Skipping RewardedPromo - invalid PromoType");
			}
			break;
		}
		return promoType;
	}
}

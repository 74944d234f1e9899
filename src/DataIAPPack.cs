using System;
using CodeStage.AntiCheat.ObscuredTypes;
using static RawDataSheet;

/// <summary>
/// One IAP pack row. While its limited offer runs (limitedOfferKey on cooldown), the pack sells
/// under limitedOfferIap and shows its normal iap as the old price.
/// </summary>
[Serializable]
public class DataIAPPack
{
	public int id;

	public string category = string.Empty;

	public string titleKey = string.Empty;

	public ObscuredString iap = string.Empty;

	public ObscuredString iapOldPrice = string.Empty;

	public string packRewardKey = string.Empty;

	public string limitedOfferKey = string.Empty;

	public ObscuredString limitedOfferIap = string.Empty;

	public bool display;

	public bool excludeFreeAwardCheck;

	public bool shouldShowBanner;

	public bool disableIfTimeIsOver;

	public SexSpecificType sexSpecificType = SexSpecificType.Both;

	public string flavorTextKey = string.Empty;

	public string ribbonTextKey = string.Empty;

	public string promotionalTextKey = string.Empty;

	public bool highlightCell;

	public bool showAnimatedPreview;

	public DataIAPPack()
	{
	}

	public DataIAPPack(RawDataIAPPack data)
	{
		id = data.id;
		category = data.category;
		titleKey = data.titleLocalizationKey;
		iap = data.iap;
		iapOldPrice = data.iapOldPrice;
		packRewardKey = data.packRewardKey;
		limitedOfferKey = data.limitedOfferKey;
		limitedOfferIap = data.limitedOfferIap;
		display = data.display;
		excludeFreeAwardCheck = data.excludeFreeAwardCheck;
		shouldShowBanner = data.shouldShowBanner;
		disableIfTimeIsOver = data.disableIfTimeIsOver;
		// An empty gender column means the pack is for both.
		sexSpecificType = string.IsNullOrEmpty(data.genderSpecific) ? SexSpecificType.Both : data.genderSpecific.ParseIdentifierEnum<SexSpecificType>();
		flavorTextKey = data.flavorTextKey;
		ribbonTextKey = data.ribbonTextKey;
		promotionalTextKey = data.promotionalTextKey;
		highlightCell = data.highlightCell;
		showAnimatedPreview = data.showAnimatedPreview;
	}

	/// <summary>
	/// Whether the pack sells under its limited offer now: it has one and its key is on cooldown.
	/// </summary>
	public bool IsLimitedOfferRunning
	{
		get { return !string.IsNullOrEmpty(limitedOfferIap) && GameController.DataSheet.IAPPacks.PackIsOnCooldown(this); }
	}

	/// <summary>
	/// The product the pack sells under now.
	/// </summary>
	public string GetNewIAPPrice()
	{
		return IsLimitedOfferRunning ? (string)limitedOfferIap : (string)iap;
	}

	/// <summary>
	/// The product whose price is shown struck through, empty when there is none.
	/// </summary>
	public string GetOldIAPPrice()
	{
		return IsLimitedOfferRunning ? (string)iap : (string)iapOldPrice;
	}

	public bool IsStarterPack()
	{
		return id == (int)PackType.StarterPackM || id == (int)PackType.StarterPackF;
	}

	/// <summary>
	/// Whether the pack is sold to the sex of the player's selected character.
	/// </summary>
	public bool GetIsEnabledForPlayerGender()
	{
		return sexSpecificType.IsEnabledForSex(GameController.PlayerData.CharacterSkinSelections.GetSelectedSex());
	}

	/// <summary>
	/// Whether the pack's reward key holds the item.
	/// </summary>
	public bool ContainsContent(string contentIdentifier)
	{
		return GameController.DataSheet.Rewards.RewardIsInRewardKey(packRewardKey, contentIdentifier);
	}
}

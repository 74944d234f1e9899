/*
 * Runs a popup that raises one numbered stat of a character or ride by one upgrade level, paid for
 * with gold or a rewarded ad. Show stores the item, its unlock record, the stat number and two
 * callbacks, and derives the selection type from the item's runtime class. It then fills titles,
 * levels and price, subscribes to ad availability changes, and starts the image load and show
 * animation. Ad availability swaps between the gold and ad buttons, or hides both once the stat is
 * maxed. Each purchase path saves player data, hides the view, moves the tutorial from step 12 to
 * 13 and invokes the purchase callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SelectionBoostView : BoostView
{
	[SerializeField]
	private Text textTitle;

	[SerializeField]
	private Text textMessage;

	[SerializeField]
	private Image imageSelected;

	[SerializeField]
	private GameObject containerStatNumbers;

	[SerializeField]
	private GameObject containerStatNumberMax;

	[SerializeField]
	private GameObject containerPurchaseButton;

	[SerializeField]
	private Text textLevelOld;

	[SerializeField]
	private Text textLevelNew;

	[SerializeField]
	private BoostView.StatUpgradeDescription statUpgradeOne;

	[SerializeField]
	private BoostView.StatUpgradeDescription statUpgradeTwo;

	[SerializeField]
	private GameObject buttonsContainerBuyWithGold;

	[SerializeField]
	private Text textGoldPriceOne;

	[SerializeField]
	private GameObject buttonsContainerWatchAd;

	private DataSelectable currentSelectable;

	private SelectionType currentType;

	private PlayerSelectableUnlock currentUnlock;

	/// <summary>
	/// Set after a successful gold purchase so further clicks do nothing; Show clears it again.
	/// </summary>
	private bool ignoreInput;

	/// <summary>
	/// Which stat the view edits. Values 1 to 3 pick the texts in SetNormalTexts, and the number is
	/// passed to every upgrade record lookup.
	/// </summary>
	private int currentStatNumber;

	private System.Action onPurchaseCallback;

	/// <summary>
	/// Receives the gold cost the player could not afford, called after the view has hidden.
	/// </summary>
	private Action<int> onNotEnoughGoldCallback;

	public event SelectionBoostView.BoostViewCloseHandler OnBoostViewCloseRequest;

	public void Show(DataSelectable selectable, PlayerSelectableUnlock unlock, int statNumber, System.Action onPurchaseCallback, Action<int> onNotEnoughGoldCallback)
	{
		// Anything that is neither a character nor a ride becomes None, which the ad handlers
		// treat as nothing to upgrade.
		if (selectable is DataCharacter)
		{
			this.currentType = SelectionType.Character;
		}
		else if (selectable is DataRide)
		{
			this.currentType = SelectionType.Ride;
		}
		else
		{
			this.currentType = SelectionType.None;
		}
		this.currentSelectable = selectable;
		this.currentUnlock = unlock;
		this.currentStatNumber = statNumber;
		this.onPurchaseCallback = onPurchaseCallback;
		this.onNotEnoughGoldCallback = onNotEnoughGoldCallback;
		// Texts are filled before the object is activated. ignoreInput is cleared last, so a view
		// reused after a gold purchase accepts clicks again.
		this.UpdateValues();
		DaltavikAds.RegisterRewardedAdCallbacks(new System.Action(this.AdBecameAvailable), new System.Action(this.AdBecameUnavailable));
		base.gameObject.SetActive(true);
		if (this.imageSelected != null)
		{
			base.StartCoroutine(this.LoadImage());
		}
		base.StartCoroutine(this.ShowRoutine());
		this.ignoreInput = false;
	}

	public override void Hide()
	{
		// Builds new delegates from the same instance methods Show registered; in C# such
		// delegates compare equal to the ones added earlier.
		DaltavikAds.UnregisterRewardedAdCallbacks(new System.Action(this.AdBecameAvailable), new System.Action(this.AdBecameUnavailable));
		base.Hide();
	}

	private void AdBecameAvailable()
	{
		this.UpdateAdUpgradable(true);
	}

	private void AdBecameUnavailable()
	{
		this.UpdateAdUpgradable(false);
	}

	public void UpdateAdUpgradable(bool adAvailable)
	{
		if (this.currentSelectable == null || this.currentType == SelectionType.None)
		{
			return;
		}
		bool isCharacter = this.currentType == SelectionType.Character;
		DataSelectableType type = (this.currentType != SelectionType.Character) ? DataSelectableType.Ride : DataSelectableType.Character;
		UpgradeRecord upgradeRecord = UpgradeModel.GetUpgradeRecord(this.currentSelectable.identifier, type, this.currentStatNumber);
		// At level 20 or higher the stat shows its max layout and both purchase button groups are
		// hidden, whatever the ad state.
		if (upgradeRecord.upgradeLevel >= 20)
		{
			if (this.containerStatNumbers != null)
			{
				this.containerStatNumbers.SetActive(false);
			}
			if (this.containerStatNumberMax != null)
			{
				this.containerStatNumberMax.SetActive(true);
			}
			if (this.buttonsContainerBuyWithGold != null)
			{
				this.buttonsContainerBuyWithGold.SetActive(false);
			}
			if (this.buttonsContainerWatchAd != null)
			{
				this.buttonsContainerWatchAd.SetActive(false);
			}
		}
		else
		{
			if (this.containerStatNumbers != null)
			{
				this.containerStatNumbers.SetActive(true);
			}
			if (this.containerStatNumberMax != null)
			{
				this.containerStatNumberMax.SetActive(false);
			}
			// The ad option is forced off during the tutorial and for records not marked
			// ad-upgradeable, so the gold and ad groups are always opposite. For example, level 5
			// with an ad ready, an ad-upgradeable record and no tutorial shows only the ad group.
			if (Tutorial.IsActive)
			{
				adAvailable = false;
			}
			if (!upgradeRecord.isAdUpgradeable)
			{
				adAvailable = false;
			}
			if (this.buttonsContainerBuyWithGold != null)
			{
				this.buttonsContainerBuyWithGold.SetActive(!adAvailable);
			}
			if (this.buttonsContainerWatchAd != null)
			{
				this.buttonsContainerWatchAd.SetActive(adAvailable);
			}
		}
	}

	private void UpdateValues()
	{
		this.SetNormalTexts();
		this.UpdateStatSpecificData();
	}

	private IEnumerator LoadImage()
	{
		string imagePath = this.currentSelectable.GetSmallImagePath();
		// An empty path clears the sprite. Otherwise the load is polled once per frame, and a
		// result that is not a Sprite leaves the previous image in place.
		if (string.IsNullOrEmpty(imagePath))
		{
			this.imageSelected.sprite = null;
			yield break;
		}
		ResourceRequest resourceReq = URResources.LoadAsync<Sprite>(ResourceType.IP_SPECIFIC, imagePath);
		while (!resourceReq.isDone)
		{
			yield return null;
		}
		Sprite uiImage = resourceReq.asset as Sprite;
		if (uiImage != null)
		{
			this.imageSelected.sprite = uiImage;
		}
		yield break;
	}

	private void UpdateStatSpecificData()
	{
		DataSelectableType type = (this.currentType != SelectionType.Character) ? DataSelectableType.Ride : DataSelectableType.Character;
		UpgradeRecord upgradeRecord = UpgradeModel.GetUpgradeRecord(this.currentSelectable.identifier, type, this.currentStatNumber);
		// When there is no next record the current one is reused, so old and new levels and both
		// sides of each stat row show the same values.
		UpgradeRecord upgradeRecord2 = (upgradeRecord.nextUpgradeRecord == null) ? upgradeRecord : upgradeRecord.nextUpgradeRecord;
		if (this.textLevelOld != null)
		{
			this.textLevelOld.text = upgradeRecord.upgradeLevel.ToString();
		}
		if (this.textLevelNew != null)
		{
			this.textLevelNew.text = upgradeRecord2.upgradeLevel.ToString();
		}
		if (this.textGoldPriceOne != null)
		{
			// The price shown is the current record's gold cost, the same value the gold purchase
			// checks.
			this.textGoldPriceOne.text = upgradeRecord.goldCost.ToString();
		}
		// Both stat rows must be assigned, or neither gets its values.
		if (this.statUpgradeOne == null || this.statUpgradeTwo == null)
		{
			return;
		}
		this.statUpgradeOne.SetValues(upgradeRecord.statValueOne, upgradeRecord2.statValueOne);
		this.statUpgradeTwo.SetValues(upgradeRecord.statValueTwo, upgradeRecord2.statValueTwo);
	}

	private void SetNormalTexts()
	{
		string title = string.Empty;
		string message = string.Empty;
		string attributeOne = string.Empty;
		string attributeTwo = string.Empty;
		// An unmatched stat number or a None type leaves every string empty, which blanks the
		// title, the message and both row titles. Character stat 3 sets no second attribute, so
		// row two's title is cleared.
		if (this.currentType == SelectionType.Character)
		{
			int statNumber = this.currentStatNumber;
			if (statNumber != 1)
			{
				if (statNumber != 2)
				{
					if (statNumber == 3)
					{
						title = TSLocalization.GetTranslation("menu_charselect_special_txt", true);
						message = TSLocalization.GetTranslation("menu_stat_special_description_txt", true);
						attributeOne = TSLocalization.GetTranslation("menu_stat_special_attribute_1_txt", false);
					}
				}
				else
				{
					title = TSLocalization.GetTranslation("menu_charselect_boost_txt", true);
					message = TSLocalization.GetTranslation("menu_stat_boost_description_txt", true);
					attributeOne = TSLocalization.GetTranslation("menu_stat_boost_attribute_1_txt", false);
					attributeTwo = TSLocalization.GetTranslation("menu_stat_boost_attribute_2_txt", false);
				}
			}
			else
			{
				title = TSLocalization.GetTranslation("menu_charselect_balancing_txt", true);
				message = TSLocalization.GetTranslation("menu_stat_balance_description_txt", true);
				attributeOne = TSLocalization.GetTranslation("menu_stat_balance_attribute_1_txt", false);
				attributeTwo = TSLocalization.GetTranslation("menu_stat_balance_attribute_2_txt", false);
			}
		}
		else if (this.currentType == SelectionType.Ride)
		{
			switch (this.currentStatNumber)
			{
			case 1:
				title = TSLocalization.GetTranslation("menu_rideselect_acceleration_txt", true);
				message = TSLocalization.GetTranslation("menu_stat_acceleration_description_txt", true);
				attributeOne = TSLocalization.GetTranslation("menu_stat_acceleration_attribute_1_txt", false);
				attributeTwo = TSLocalization.GetTranslation("menu_stat_acceleration_attribute_2_txt", false);
				break;
			case 2:
				title = TSLocalization.GetTranslation("menu_rideselect_speed_txt", true);
				message = TSLocalization.GetTranslation("menu_stat_speed_description_txt", true);
				attributeOne = TSLocalization.GetTranslation("menu_stat_speed_attribute_1_txt", false);
				attributeTwo = TSLocalization.GetTranslation("menu_stat_speed_attribute_2_txt", false);
				break;
			case 3:
				title = TSLocalization.GetTranslation("menu_rideselect_strength_txt", true);
				message = TSLocalization.GetTranslation("menu_stat_strength_description_txt", true);
				attributeOne = TSLocalization.GetTranslation("menu_stat_strength_attribute_1_txt", false);
				attributeTwo = TSLocalization.GetTranslation("menu_stat_strength_attribute_2_txt", false);
				break;
			}
		}
		if (this.textTitle != null)
		{
			this.textTitle.text = title;
		}
		if (this.textMessage != null)
		{
			this.textMessage.text = message;
		}
		if (this.statUpgradeOne != null)
		{
			this.statUpgradeOne.SetTitle(attributeOne);
		}
		if (this.statUpgradeTwo != null)
		{
			this.statUpgradeTwo.SetTitle(attributeTwo);
		}
	}

	protected override IEnumerator ShowRoutine()
	{
        // Waits for the base show animation before checking the tutorial, so step 12 appears only
        // after the view has finished showing.
        yield return base.ShowRoutine();
        if (Tutorial.Step == 11)
        {
            Singleton<Tutorial>.Instance.ShowStep("step_12", 12);
        }
        yield return null;
		yield break;
	}

	public void OnCloseRequest()
	{
		if (this.OnBoostViewCloseRequest != null)
		{
			this.OnBoostViewCloseRequest();
		}
	}

	private void NotEnoughGoldCallback(int upgradeGoldCost)
	{
		this.Hide();
		if (this.onNotEnoughGoldCallback != null)
		{
			this.onNotEnoughGoldCallback(upgradeGoldCost);
		}
	}

	public void OnPurchaseGoldButtonClick()
	{
		if (this.ignoreInput)
		{
			return;
		}
		DataSelectableType type = (this.currentType != SelectionType.Character) ? DataSelectableType.Ride : DataSelectableType.Character;
		UpgradeRecord upgradeRecord = UpgradeModel.GetUpgradeRecord(this.currentSelectable.identifier, type, this.currentStatNumber);
		// Affordability is checked before any purchase. A shortfall hides the view and forwards
		// the cost instead of attempting to buy.
		if (!this.PlayerData.Currencies.HasEnoughGoldForValue(upgradeRecord.goldCost))
		{
			this.NotEnoughGoldCallback(upgradeRecord.goldCost);
			return;
		}
		bool purchased = false;
		if (this.currentType == SelectionType.Character)
		{
			purchased = this.PlayerData.CharacterUnlocks.PurchaseStatWithGold(this.currentSelectable.identifier, upgradeRecord.characterStatType, DaltavikWalletUtil.Reason_ItemUpgrade, "Character Selection");
		}
		else if (this.currentType == SelectionType.Ride)
		{
			purchased = this.PlayerData.RideUnlocks.PurchaseStatWithGold(this.currentSelectable.identifier, upgradeRecord.rideStatType, DaltavikWalletUtil.Reason_ItemUpgrade, "Ride Selection");
		}
		// A false result, including the None type where no purchase is attempted, leaves the view
		// open and input enabled.
		if (purchased)
		{
			this.ignoreInput = true;
			Singleton<GameController>.Instance.SavePlayerData(false, null);
			this.Hide();
			// The tutorial advances only when it sits at step 12, and only after the save and
			// hide.
			if (Tutorial.Step == 12)
			{
				Singleton<Tutorial>.Instance.HideStep("step_12");
				Singleton<Tutorial>.Instance.ShowStep("step_13", 13);
			}
			if (this.onPurchaseCallback != null)
			{
				this.onPurchaseCallback();
			}
		}
	}

	public void OnPurchaseVideoButtonClick()
	{
		// The result arrives in OnWatchedVideoAd; the tracking call runs right after the request,
		// whatever the outcome.
		DaltavikAds.ShowRewardedAd(new Action<bool>(this.OnWatchedVideoAd));
		UREvents.TrackShowVideoAdEvent("Stat Upgrade");
	}

	private void OnWatchedVideoAd(bool success)
	{
		if (!success)
		{
			return;
		}
		// A failed ad, a missing unlock record or the None type grants nothing. Past this point,
		// every type other than Character is upgraded as a ride.
		if (this.currentUnlock == null || this.currentType == SelectionType.None)
		{
			return;
		}
		DataSelectableType type = (this.currentType != SelectionType.Character) ? DataSelectableType.Ride : DataSelectableType.Character;
		UpgradeRecord upgradeRecord = UpgradeModel.GetUpgradeRecord(this.currentSelectable.identifier, type, this.currentStatNumber);
		if (this.currentType == SelectionType.Character)
		{
			this.PlayerData.CharacterUnlocks.UpgradeStatWithRewardAd(this.currentSelectable.identifier, upgradeRecord.characterStatType, DaltavikWalletUtil.Reason_ItemUpgrade, "Character Selection");
		}
		else
		{
			this.PlayerData.RideUnlocks.UpgradeStatWithRewardAd(this.currentSelectable.identifier, upgradeRecord.rideStatType, DaltavikWalletUtil.Reason_ItemUpgrade, "Ride Selection");
		}
		Singleton<GameController>.Instance.SavePlayerData(false, null);
		this.Hide();
		// Unlike the gold path, this path sends a wallet event with the upgrade reason after
		// saving.
		DaltavikWalletUtil.SendWalletEvent(DaltavikWalletUtil.Reason_ItemUpgrade);
		if (Tutorial.Step == 12)
		{
			Singleton<Tutorial>.Instance.HideStep("step_12");
			Singleton<Tutorial>.Instance.ShowStep("step_13", 13);
		}
		if (this.onPurchaseCallback != null)
		{
			this.onPurchaseCallback();
		}
	}

	/// <summary>
	/// Signature for OnBoostViewCloseRequest, which OnCloseRequest raises only when a handler is
	/// subscribed.
	/// </summary>
	public delegate void BoostViewCloseHandler();
}

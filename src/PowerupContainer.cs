/*
 * Drives one powerup offer tile: it shows the powerup's name, icon and diamond price and picks
 * which option is visible (already active, free, watch ad, diamonds or in-app purchase). On enable
 * it subscribes to rewarded-ad availability and reads from LevelManager whether the powerup is
 * already active. Ad availability changes and purchases rerun SetContainers. The ad, diamond and
 * free paths end in ApplyPowerup, which asks LevelManager to use the powerup and stores the result
 * as the purchased state.
 */
using UnityEngine;
using UnityEngine.UI;

public class PowerupContainer : MonoBehaviour
{
	/// <summary>
	/// Diamond price for this tile, both shown in the cost text and deducted on purchase.
	/// </summary>
	protected const int DIAMOND_COST_POWERUP = 2;

	[SerializeField] private PowerupType powerupType;

	[Header("Popups")]
	[SerializeField] private IAPStoreView storeIAPPopupView;
	[SerializeField] private IAPInstantBuyCurrencyPopupView instantBuyDiamondsView;

	[Header("UI elements")]
	[SerializeField] private Text powerupNameText;
	[SerializeField] private Text diamondCostText;
	[SerializeField] private Image powerupImage;
	[SerializeField] private GameObject amountIndicator;
	[SerializeField] private Text amountIndicatorText;
	[SerializeField] private GameObject watchAdContainer;
	[SerializeField] private GameObject buyWithDiamondsContainer;
	[SerializeField] private GameObject getFreeContainer;
	[SerializeField] private GameObject buyIAPContainer;
	[SerializeField] private Text IAPPriceText;
	[SerializeField] private GameObject purchasedContainer;

	/// <summary>
	/// Mirrors LevelManager's active state for this type. It is set on enable and after each
	/// ApplyPowerup.
	/// </summary>
	private bool purchased = false;
	/// <summary>
	/// Starts true, so the watch-ad option shows until an unavailability callback arrives.
	/// </summary>
	private bool adAvailable = true;

	private PlayerData PlayerData
	{
		get { return GameController.PlayerData; }
	}

	private ParsedDataSheet DataSheet
	{
		get { return GameController.DataSheet; }
	}
	#region Unity functions

	private void OnEnable()
	{
		DaltavikAds.RegisterRewardedAdCallbacks(OnVideoAdAvailable, OnVideoAdNotAvailable);

		// Types other than the three listed keep the previous purchased value.
		switch (powerupType)
		{
			case PowerupType.CoinDoubler:
				purchased = SingleSceneSingleton<LevelManager>.Instance.CoinDoublerIsActive;
				break;
			case PowerupType.Shield:
				purchased = SingleSceneSingleton<LevelManager>.Instance.ShieldIsActive;
				break;
			case PowerupType.SuperHero:
				purchased = SingleSceneSingleton<LevelManager>.Instance.SuperHeroPowerupIsActive;
				break;
		}

		Refresh();
		SetContainers();
	}

	private void OnDisable()
	{
		DaltavikAds.UnregisterRewardedAdCallbacks(OnVideoAdAvailable, OnVideoAdNotAvailable);
	}

	#endregion Unity functions

	#region Private functions

	private void Refresh()
	{
		diamondCostText.text = DIAMOND_COST_POWERUP.ToString();
		powerupNameText.text = TSLocalization.GetTranslation(powerupType.GetPowerupTitleLocalizationKey(), true);
		powerupImage.sprite = powerupType.GetPowerupSprite();
	}

	/// <summary>
	/// Branches are tried in priority order: active, then free (only when a free container is
	/// assigned), then trial uses left, then an IAP identifier. If none matches, visibility stays
	/// as it was. Example: a powerup that is not active, not free, has a trial use left and no ad
	/// available shows the diamonds option.
	/// </summary>
	private void SetContainers()
	{
		if (purchased)
		{
			purchasedContainer.SetActive(true);
			watchAdContainer.SetActive(false);
			buyWithDiamondsContainer.SetActive(false);
			if (buyIAPContainer != null)
			{
				buyIAPContainer.SetActive(false);
			}

			if (getFreeContainer != null)
			{
				amountIndicator.SetActive(false);
				getFreeContainer.SetActive(false);
			}
		}
		else if (getFreeContainer != null && powerupType.IsFree())
		{
			getFreeContainer.SetActive(true);

			// The count is shown unless this is the SuperHero powerup and the player has unlocked
			// that ride.
			if (powerupType != PowerupType.SuperHero || !GameController.PlayerData.RideUnlocks.HasUnlocked("RI_SuperheroMan_Skin01"))
			{
				amountIndicator.SetActive(true);
				amountIndicatorText.text = PlayerData.Powerups.GetPowerupCount(powerupType).ToString();
			}

			purchasedContainer.SetActive(false);
			watchAdContainer.SetActive(false);
			buyWithDiamondsContainer.SetActive(false);

			if (buyIAPContainer != null)
			{
				buyIAPContainer.SetActive(false);
			}
		}
		else if (powerupType.HasTrialUsesLeft())
		{
			watchAdContainer.SetActive(adAvailable);
			buyWithDiamondsContainer.SetActive(!adAvailable);
			purchasedContainer.SetActive(false);

			if (getFreeContainer != null)
			{
				amountIndicator.SetActive(false);
				getFreeContainer.SetActive(false);
			}

			if (buyIAPContainer != null)
			{
				buyIAPContainer.SetActive(false);
			}
		} 
		else if (!string.IsNullOrEmpty(powerupType.IAPIdentifier()))
		{
			buyIAPContainer.SetActive(true);
			watchAdContainer.SetActive(false);
			purchasedContainer.SetActive(false);
			buyWithDiamondsContainer.SetActive(false);
			if (getFreeContainer != null)
			{
				amountIndicator.SetActive(false);
				getFreeContainer.SetActive(false);
			}
		}

		// Runs after the branches, so for CoinDoubler it overrides whichever ad or diamond choice
		// they made.
		if (powerupType == PowerupType.CoinDoubler)
		{
			watchAdContainer.SetActive(true);
			buyWithDiamondsContainer.SetActive(false);
		}
	}

	#endregion Private functions

	#region Callbacks

	private void OnVideoAdAvailable()
	{
		adAvailable = true;
		SetContainers();
	}

	private void OnVideoAdNotAvailable()
	{
		adAvailable = false;
		SetContainers();
	}

	public void OnPress_WatchAd()
	{
		UREvents.TrackShowVideoAdEvent("Powerup");
		// Only CoinDoubler has an ad flow; other types only log the event.
		switch (powerupType)
		{
			case PowerupType.CoinDoubler:
				// The reward callback grants one unit, applies it and hides the ad option.
				UnityCallSDK.Instance.DoubleReward(() =>
				{
					GivePowerup("Watched Ad");
					ApplyPowerup();
					watchAdContainer.SetActive(false);
				});
				break;
		}
	}

	public void OnPress_BuyWithDiamonds()
	{
		// On a shortfall: if the limited diamond offer is on cooldown, the store purchase for that
		// offer's IAP opens; otherwise the instant-buy popup asks for the diamond price.
		if (!PlayerData.Currencies.HasEnoughDiamondsForValue(DIAMOND_COST_POWERUP))
		{
			string IAPIdentifier = DataSheet.StoreItems.GetStoreIAPByLimitedOffeyKey("limited_offer_diamonds");

			if (PlayerData.CooldownTimes.IsOnCooldown("limited_offer_diamonds"))
			{
				storeIAPPopupView.ShowPurchaseButton(IAPIdentifier, "Powerup", null);
			}
			else
			{
				instantBuyDiamondsView.ShowBuyDiamondsPopup(DIAMOND_COST_POWERUP, null);
			}
		}
		else
		{
			// Passing a negative amount deducts diamonds. The powerup is granted and applied only
			// when the returned flag is true.
			bool status = PlayerData.Currencies.AddDiamonds(-DIAMOND_COST_POWERUP, DaltavikWalletUtil.Reason_ItemBought, "Powerup", powerupType.GetIdentifier(), true, false, true);

			if (status)
			{
				DaltavikWalletUtil.SendWalletEvent(DaltavikWalletUtil.Reason_ItemBought);
				Messager.Broadcast(GameEvent.GemsChange);

				GivePowerup("Powerup Used");
				ApplyPowerup();
			}
		}
	}

	/// <summary>
	/// Applies the powerup without adding a unit first, unlike the paid paths.
	/// </summary>
	public void OnPress_GetFree()
	{
		ApplyPowerup();
	}

	public void OnPress_BuyIAPForPowerup()
	{
		storeIAPPopupView.HandlePurchasingIAP(Callback_IAPPurchase);
	}

	private void Callback_IAPPurchase(TransactionResult transactionResult)
	{
		// A failed transaction shows an error popup and changes nothing.
		if (transactionResult != TransactionResult.Succesfull)
		{
			UnityIAP.ShowErrorPopupForMessage(transactionResult);
			return;
		}

		// The reward carries Constants.SUPERHERO_CH_SEX as its other prize and is granted through
		// RewardManager, after which the tile is redrawn.
		DataReward dataReward = new DataReward
		{
			otherPrizes = Constants.SUPERHERO_CH_SEX
		};

		UREvents.TrackIAPPurchase(powerupType.IAPIdentifier(), "Powerup", "IAP Store Popup");

		SingleSceneSingleton<RewardManager>.Instance.Reward(RewardSource.IAPPack, dataReward, "Powerup", string.Empty, null, 0, false);
		Refresh();
		SetContainers();
	}
	#endregion Callbacks

	#region Protected functions

	protected void GivePowerup(string reason)
	{
		PlayerData.Powerups.AddPowerupCount(powerupType.GetIdentifier(), 1, reason, "Powerup", true, false);
	}

	protected void ApplyPowerup()
	{
		// purchased takes OnPowerupUsed's return value, and the tile is redrawn right away.
		purchased = SingleSceneSingleton<LevelManager>.Instance.OnPowerupUsed(powerupType.GetIdentifier(), false);
		SetContainers();

		if (GameController.Instance.GameMode == GameMode.Normal)
		{
			// AFKing is true only when a LevelManager exists and its game time is still zero.
			bool AFKing = SingleSceneSingleton<LevelManager>.Exists && SingleSceneSingleton<LevelManager>.Instance.GameTime == 0;
			UREvents.TrackNormalGamePowerup(powerupType.ToString(), AFKing);
		}
	}
	#endregion Protected functions
}

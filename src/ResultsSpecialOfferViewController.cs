/*
 * Drives the results-screen special offer: each gift panel shows a reward for its tier, claimed by
 * watching a rewarded ad or by paying the tier's no-ads cost in gold or diamonds. Each tier's
 * offer is generated on first request and kept for the life of this component, so every refresh
 * and purchase sees the same gift. A claim grants the reward, records the tier as completed and
 * rebuilds the panels, which hides the claimed one. Ad availability callbacks are registered while
 * the component is enabled.
 */
using ExtensionMethods;

using TSGUI;

using UnityEngine;
using UnityEngine.UI;

public class ResultsSpecialOfferViewController : TSViewController
{
    [Header("Sprites")]
    [SerializeField] private Sprite diamondIconSprite;
    [SerializeField] private Sprite goldIconSprite;
    [Header("Texts")]
    [SerializeField] private Text goldText;
    [SerializeField] private Text diamondsText;
    [Header("External")]
    [SerializeField] private IAPInstantBuyCurrencyPopupView instantBuyCurrencyPopup;
    [Header("Panels")]
    [SerializeField] private System.Collections.Generic.List<GiftPanel> giftPanels = new System.Collections.Generic.List<GiftPanel>();

    /// <summary>
    /// Filled lazily by GetSpecialOfferForTier and never cleared here, so a tier keeps one
    /// generated offer across repeated appearances of this view.
    /// </summary>
    private System.Collections.Generic.Dictionary<SpecialOfferTier, DataSpecialOffer> tierDictionary = new System.Collections.Generic.Dictionary<SpecialOfferTier, DataSpecialOffer>();
    /// <summary>
    /// Tiers already claimed; their panels are hidden by UpdateGiftPanelRewards.
    /// </summary>
    private System.Collections.Generic.List<SpecialOfferTier> completedTiers = new System.Collections.Generic.List<SpecialOfferTier>();

    /// <summary>
    /// Looked up through the singleton on every access rather than stored.
    /// </summary>
    private GameController GameController
    {
        get { return Singleton<GameController>.Instance; }
    }

    private ParsedDataSheet DataSheet
    {
        get { return GameController.DataSheet; }
    }

    private PlayerData PlayerData
    {
        get { return GameController.PlayerData; }
    }

    public override void ViewWillAppear(bool animated)
    {
        base.ViewWillAppear(animated);
        
        for (int i = 0; i < giftPanels.Count; i++)
        {
            giftPanels[i].SetSpriteValues(diamondIconSprite, goldIconSprite);
        }

        UpdateGiftPanelRewards();
        UpdatePlayerValues();
    }

    public override void ViewWillDisappear(bool animated)
    {
        base.ViewWillDisappear(animated);
    }
    
    private void OnEnable()
    {
        DaltavikAds.RegisterRewardedAdCallbacks(OnRewardVideoAvailable, OnRewardVideoNotAvailable);
    }

    private void OnDisable()
    {
        DaltavikAds.UnregisterRewardedAdCallbacks(OnRewardVideoAvailable, OnRewardVideoNotAvailable);
    }

    /// <summary>
    /// Both availability callbacks refresh each panel's no-ads cost from its tier's offer.
    /// </summary>
    private void OnRewardVideoAvailable()
    {
        UpdateGiftPanelAds(true);
    }

    private void OnRewardVideoNotAvailable()
    {
        UpdateGiftPanelAds(false);
    }

    public override void ViewDidAppear(bool animated)
    {
        base.ViewDidAppear(animated);
        UREvents.SetCurrentScreen("Special Offer Overview");
        
        // Only the counts are compared, so this leaves at once when as many tiers have been
        // claimed as there are panels; a claim made while the view is visible is checked only when
        // the view next appears.
        if (giftPanels.Count == completedTiers.Count)
        {
            //All gifts were selected. Return to main menu
            OnClickedNextButton();
        }
    }

    /// <summary>
    /// Back behaves exactly like the Next button.
    /// </summary>
    public override void Back()
    {
        OnClickedNextButton();
    }

    private void UpdatePlayerValues()
    {
        if (goldText != null)
        {
            goldText.text = PlayerData.Currencies.currencyData.goldAmount.ToString();
        }

        if (diamondsText != null)
        {
            diamondsText.text = PlayerData.Currencies.currencyData.diamondAmount.ToString();
        }
    }

    private void UpdateGiftPanelAds(bool adsAreAvailable)
    {
        for (int i = 0; i < giftPanels.Count; i++)
        {
            GiftPanel currentPanel = giftPanels[i];
            //Update no ads button text
            if (currentPanel != null)
            {
                // Asking for the offer generates and stores it when missing, so an ad callback
                // that arrives before the view appears already fixes that tier's gift.
                DataSpecialOffer newSpecialOffer = GetSpecialOfferForTier(currentPanel.GiftTierType);
                if (newSpecialOffer != null)
                {
                    UnityEngine.Debug.LogError("调用时的数量"+newSpecialOffer.NoAdsCost.amount);
                    currentPanel.SetNoAdsCurrencyValues(newSpecialOffer.NoAdsCost);
                }
            }
        }
    }

    private DataReward GetRewardForTier(SpecialOfferTier tier)
    {
        DataSpecialOffer offer = GetSpecialOfferForTier(tier);
        DataReward chosenReward = null;
        if (offer != null)
        {
            chosenReward = offer.RewardData;
        }

        return chosenReward;
    }

    private DataSpecialOffer GetSpecialOfferForTier(SpecialOfferTier tier)
    {
        DataSpecialOffer tierGift = null;
        // Add follows a failed TryGetValue, so it never meets a duplicate key; if the model
        // returns null, that null is stored and the tier's reward stays null.
        if (!tierDictionary.TryGetValue(tier, out tierGift))
        {
            //Generate gift for tier that is stored for the lifetime of this view
            tierGift = DataSheet.SpecialOfferModel.GenerateRandomGiftBasedOnTier(tier);
            tierDictionary.Add(tier, tierGift);
        }

        return tierGift;
    }

    private void UpdateGiftPanelRewards()
    {
        for (int i = 0; i < giftPanels.Count; i++)
        {
            GiftPanel panel = giftPanels[i];
            DataReward rewardData = GetRewardForTier(panel.GiftTierType);
            // Panels whose tier has no offer or reward are hidden.
            if (rewardData == null)
            {
                panel.ParentObj.SetActive(false);
                continue;
            }

            if (panel.GiftTierType == SpecialOfferTier.None || !rewardData.IsSingleReward() || completedTiers.Contains(panel.GiftTierType))
            {
                //Panel is just for debugging purpose, or its reward is not single or already given, and should be hidden
                panel.ParentObj.SetActive(false);
                continue;
            }

            // Tier1 fills in a single reward directly. Tier2 and Tier3 treat otherPrizes as a
            // character or ride identifier, load its large image and apply that item's shading
            // material when the sprite arrives, either at once if cached or on a later
            // ResourceLoader update. Other tiers get nothing filled in.
            switch (panel.GiftTierType)
            {
                case SpecialOfferTier.Tier1:
                    SingleReward singleReward;
                    if (rewardData.TryGetSingleReward(out singleReward))
                    {
                        panel.SetReward(singleReward);
                    }
                    break;

                case SpecialOfferTier.Tier2:
                    string spritePath = DataSheet.Characters.GetLargeImagePath((string)rewardData.otherPrizes);
                    // panel and rewardData are declared inside the loop, so each callback captures
                    // its own panel rather than the last one.
                    Singleton<ResourceLoader>.Instance.LoadSprite(spritePath, (sprite) =>
                    {
                        ShadingType shadingType = DataSheet.Characters.GetOverrideMaterialForIdentfier((string)rewardData.otherPrizes);
                        panel.RewardImg.material = shadingType.GetMaterial();
                        panel.RewardImg.sprite = sprite;
                    });
                    break;

                case SpecialOfferTier.Tier3:
                    spritePath = DataSheet.Rides.GetLargeImagePath((string)rewardData.otherPrizes);
                    Singleton<ResourceLoader>.Instance.LoadSprite(spritePath, (sprite) =>
                    {
                        ShadingType shadingType = DataSheet.Rides.GetOverrideMaterialForIdentfier((string)rewardData.otherPrizes);
                        panel.RewardImg.material = shadingType.GetMaterial();
                        panel.RewardImg.sprite = sprite;
                    });
                    break;
            }
        }
    }

    private bool TryGetGiftPanel(int index, out GiftPanel panel)
    {
        panel = null;
        // Out-of-range indexes are logged and rejected, leaving panel null.
        if (!giftPanels.IsInRange(index))
        {
            Debug.LogErrorFormat("Panel at index {0} does not exist!", index);
            return false;
        }

        panel = giftPanels[index];
        return true;
    }

    /// <summary>
    /// Shared by the ad and purchase paths: grants the tier's reward, marks the tier completed and
    /// rebuilds the panels so its panel is hidden.
    /// </summary>
    private void GiveRewardAfterPurchase(SpecialOfferTier tier)
    {
        DataReward rewardChosen = GetRewardForTier(tier);
        SingleSceneSingleton<RewardManager>.Instance.Reward(RewardSource.SpecialOffer, rewardChosen, "Special Offer Results");
        completedTiers.Add(tier);
        UpdateGiftPanelRewards();
    }

    public void OnClickedWatchAd(int index)
    {
        GiftPanel panel = null;
        if (!TryGetGiftPanel(index, out panel))
        {
            return;
        }

        // The tier is read before the ad is shown so the callback grants the tier the clicked
        // panel had.
        SpecialOfferTier tierToGive = panel.GiftTierType;
        UREvents.TrackShowVideoAdEvent("Special Offer");
        // A false result leaves the tier unclaimed.
        DaltavikAds.ShowRewardedAd((succes) =>
        {
            if (succes)
            {
                GiveRewardAfterPurchase(tierToGive);
            }
        });
    }

    public void OnClickedBuy(int index)
    {
        GiftPanel panel = null;
        if (!TryGetGiftPanel(index, out panel))
        {
            return;
        }

        DataSpecialOffer specialOffer = null;
        SpecialOfferTier rewardTier = panel.GiftTierType;
        // Reads the cache directly without generating, so for a tier that was never shown the
        // click is logged and ignored.
        if (!tierDictionary.TryGetValue(rewardTier, out specialOffer))
        {
            Debug.LogErrorFormat("Unable to find gift tier {0}", rewardTier);
            return;
        }

        bool purchasedSuccesfully = false;
        int price = specialOffer.NoAdsCost.amount;
        CurrencyType currency = specialOffer.NoAdsCost.currencyType;
        // The price is deducted by passing a negative amount: a 50 gold cost calls AddGold(-50),
        // and a false result opens the gold instant-buy popup for 50 without granting anything.
        // Currencies other than gold and diamonds are neither charged nor rewarded.
        if (currency == CurrencyType.Gold)
        {
            //Check if player has enough gold. If not show purchase gold instant buy
            if (!PlayerData.Currencies.AddGold(-price, "Special Offer", "Special Offer Results"))
            {
                ShowInstantBuyGoldPopup(price);
            }
            else
            {
                purchasedSuccesfully = true;
            }
        }
        else if (currency == CurrencyType.Diamonds)
        {
            if (!PlayerData.Currencies.AddDiamonds(-price, "Special Offer", "Special Offer Results"))
            {
                ShowInstantBuyDiamondsPopup(price);
            }
            else
            {
                purchasedSuccesfully = true;
            }
        }

        if (purchasedSuccesfully)
        {
            GiveRewardAfterPurchase(rewardTier);
        }
    }

    /// <summary>
    /// Does nothing when no popup is assigned.
    /// </summary>
    private void ShowInstantBuyDiamondsPopup(int costAmount)
    {
        if (instantBuyCurrencyPopup == null)
        {
            return;
        }

        instantBuyCurrencyPopup.ShowBuyDiamondsPopup(costAmount, null);
    }

    private void ShowInstantBuyGoldPopup(int costAmount)
    {
        if (instantBuyCurrencyPopup == null)
        {
            return;
        }

        // No ad offer here; when the diamonds are short as well, the diamonds popup opens.
        instantBuyCurrencyPopup.ShowBuyGoldPopup(costAmount, false, ShowInstantBuyDiamondsPopup);
    }

    /// <summary>
    /// Returns to the main menu through GameController; Back and the all-claimed check in
    /// ViewDidAppear also use this.
    /// </summary>
    public void OnClickedNextButton()
    {
        GameController.NavigateToMainMenuFromGame();
    }
}

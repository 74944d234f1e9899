/*
 * Runs a popup that makes up a currency shortfall in one of two modes: buying the missing gold
 * with diamonds or a rewarded ad, or buying a diamond pack with real money. Each Show method first
 * sets the isBuyingGold flag and the callbacks, then activates the object, works out or loads the
 * offer, and starts ShowRoutine. UpdateTextAndImages reads that flag to choose which container and
 * texts are visible, so the flag must be set before it runs. The gold purchase, the ad reward and
 * both IAP callbacks finish by calling Hide, which plays the out-effects and invokes
 * onPopupClosed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using TSGUI;
using TSPlayerData;
using UnityEngine;
using UnityEngine.UI;

public class IAPInstantBuyCurrencyPopupView : MonoBehaviour
{
    /// <summary>
    /// Effect groups started with Play(true): ShowRoutine plays these when the popup appears, and
    /// Hide plays outEffects when it leaves.
    /// </summary>
    [SerializeField] private List<TSEffectsGroup> inEffects;
    [SerializeField] private List<TSEffectsGroup> outEffects;
    [SerializeField] private Text titleText;
    [SerializeField] private Text descriptionText;

    /// <summary>
    /// Root of the real-money layout; UpdateTextAndImages shows it only when isBuyingGold is false.
    /// </summary>
    [Header("Buy diamonds with real money objects.")]
    [SerializeField] private GameObject containerBuyWithMoney;
    [SerializeField] private IAPPackView.PurchaseButton buttonBuyWithMoney;
    /// <summary>
    /// Optional; it is shown only for the first product id in UpdateTextAndImages' switch, and the
    /// null check there lets it stay unassigned.
    /// </summary>
    [SerializeField] private GameObject m_VideoGroup;
    [SerializeField] private Text diamondAmountSubText;

    /// <summary>
    /// Root of the gold-for-diamonds layout, shown only when isBuyingGold is true.
    /// </summary>
    [Header("Buy gold with diamond objects.")]
    [SerializeField] private GameObject containerBuyWithDiamonds;
    [SerializeField] private Text goldAmountSubText;
    [SerializeField] private Text diamondAmountInButtonText;
    /// <summary>
    /// Its visibility is set only through the IsAdsAvailable setter.
    /// </summary>
    [SerializeField] private Button buyWithAdsButton;
    [SerializeField] private GameObject offerwallButton;

    [Header("Misc.")]
    [SerializeField] private GameObject objectPurchasingOverlay;
    [SerializeField] private TapjoyOfferwallHandler offerwallView;
    [SerializeField] private Image mainImage;
    [SerializeField] private Sprite goldSprite;
    [SerializeField] private StoreIcons storeIcons;

    /// <summary>
    /// These are read through GameController on every access, so LoadDiamondProductForCost can poll
    /// until they become non-null.
    /// </summary>
    private PlayerData PlayerData => GameController.PlayerData;
    private ParsedDataSheet DataSheet => GameController.DataSheet;

    /// <summary>
    /// Filled by GetNearestDiamondPack and later read by PurchaseDiamonds and
    /// OnDiamondIAPPurchaseCallback, so those only work after a diamond popup has loaded it.
    /// </summary>
    private StoreProductData diamondProduct;
    private Action<int> onNotEnoughDiamonds;
    private Action onAdRewardReceived;
    private Action onPopupClosed;

    /// <summary>
    /// Both are computed in LoadDiamondCostToPurchaseGold and reused by the button texts, the
    /// diamond check and deduction, and the ad reward.
    /// </summary>
    private int amountOfDiamondsToBuyGold;
    private int amountOfGoldToBuy;

    private bool isBuyingGold;
    public bool IsShowing { get; private set; }

    private void OnRewardAdAvailable() => IsAdsAvailable = true;
    private void OnRewardAdNotAvaiable() => IsAdsAvailable = false;

    /// <summary>
    /// Write-only: the button appears only when an ad is available and the popup is in gold mode,
    /// so a late availability callback in diamond mode keeps it hidden.
    /// </summary>
    private bool IsAdsAvailable
    {
        set
        {
            if (buyWithAdsButton != null)
            {
                buyWithAdsButton.gameObject.SetActive(value && isBuyingGold);
            }
        }
    }

    public void ShowBuyGoldPopup(int costOfProduct, bool needsToShowAds, Action<int> onNotEnoughDiamonds = null, Action onRewardAdCompleted = null, Action onPopupClosed = null)
    {
        isBuyingGold = true;
        this.onNotEnoughDiamonds = onNotEnoughDiamonds;
        this.onAdRewardReceived = onRewardAdCompleted;
        this.onPopupClosed = onPopupClosed;
        
        gameObject.SetActive(true);

        // The offerwall button's visibility is re-read from the wrapper flag on every gold popup.
        offerwallButton.SetActive(TapjoyWrapper.ShouldShowOfferwall);

        // Ad callbacks are registered only when asked for, but Hide unregisters them every time it
        // passes its IsShowing guard.
        if (needsToShowAds)
        {
            DaltavikAds.RegisterRewardedAdCallbacks(OnRewardAdAvailable, OnRewardAdNotAvaiable);
        }

        // Runs after isBuyingGold is set to true, so the text update below takes the gold layout.
        LoadDiamondCostToPurchaseGold(costOfProduct);
        StartCoroutine(ShowRoutine());
    }

    public void ShowBuyDiamondsPopup(int costOfProduct, Action onPopupClosed = null)
    {
        isBuyingGold = false;
        this.onPopupClosed = onPopupClosed;

        gameObject.SetActive(true);

        // Both coroutines start on the same frame, so the in-effects can play while the loader is
        // still waiting for data or store initialization.
        StartCoroutine(LoadDiamondProductForCost(costOfProduct));
        StartCoroutine(ShowRoutine());
    }

    public void Hide()
    {
        // The guard makes repeated calls do nothing: only the first call after a show unregisters
        // the ad callbacks, plays the out-effects and invokes onPopupClosed.
        if (IsShowing)
        {
            DaltavikAds.UnregisterRewardedAdCallbacks(OnRewardAdAvailable, OnRewardAdNotAvaiable);
            
            IsShowing = false;
            for (int i = 0; i < outEffects.Count; i++)
            {
                outEffects[i].Play(true);
            }

            if (onPopupClosed != null)
            {
                onPopupClosed();
            }
        }
    }

    /// <summary>
    /// Deactivates the object directly, with no out-effects, no unregistering of ad callbacks and
    /// no onPopupClosed; deactivation also stops this component's running coroutines.
    /// </summary>
    public void DisableGameObject()
    {
        IsShowing = false;
        gameObject.SetActive(false);
    }

    #region Showing and Hiding logic
    private IEnumerator ShowRoutine()
    {
        // If IsShowing is already true, nothing happens, so calling Show on a visible popup only
        // refreshes its content. Otherwise the routine waits one frame, then marks the popup as
        // showing and plays the in-effects.
        if (!IsShowing)
        {
            yield return null;

            IsShowing = true;
            for (int i = 0; i < inEffects.Count; i++)
            {
                inEffects[i].Play(true);
            }
        }
    }

    #endregion

    #region  Gold to Diamond buy logic.

    private void LoadDiamondCostToPurchaseGold(int goldCostOfProduct)
    {
        // The gold still missing: for a cost of 1250 with 1000 gold held, amountOfGoldToBuy is
        // 250.
        amountOfGoldToBuy = goldCostOfProduct - (int)PlayerData.Currencies.currencyData.goldAmount;

        // One diamond per 100 gold, rounded up: 250 / 100f = 2.5, and CeilToInt gives 3 diamonds.
        float divisionValue = amountOfGoldToBuy / 100f;
        amountOfDiamondsToBuyGold = Mathf.CeilToInt(divisionValue);
   
        UpdateTextAndImages();
    }

    /// <summary>
    /// Buys the no-ads product with the same overlay and callback pattern. When payments cannot be
    /// made, the callback runs at once with PurchasingUnavailable, which shows the error popup and
    /// then calls Hide.
    /// </summary>
    public void ShowDisableIAPPack()
    {
        if (UnityIAP.CanMakePayments)
        {
            ShowPurchaseOverlay();
            UnityIAP.Purchase(URIAPIds.NoAdsProduct, OnNoAdsIAPPurchaseCallback);
        }
        else
        {
            OnNoAdsIAPPurchaseCallback(TransactionResult.PurchasingUnavailable);
        }

    }

    #endregion


    #region Diamond to IAP buy logic

    /// <summary>
    /// Walks StoreItems in order, skips entries whose category is not "diamonds", and returns the
    /// first pack whose value is at least the cost, wrapped with its full-list index as a string
    /// and also stored in diamondProduct. For example, diamond values 100, 500 and 1200 with a cost
    /// of 300 give the 500 pack with index "1". Returns null when no diamond pack is large enough.
    /// </summary>
    private StoreProductData GetNearestDiamondPack(int diamondCostOfProduct)
    {
        var diamondPacks = DataSheet.StoreItems.data;

        for (var i = 0; i < diamondPacks.Count; i++)
        {
            var tempPack = diamondPacks[i];
            if (tempPack.category != "diamonds") continue;

            if (tempPack.value >= diamondCostOfProduct)
            {
                var diamondProductValue = i.ToString();
                var nextProductValue = i;

                if (nextProductValue < diamondPacks.Count)
                {
                    var premium = diamondPacks[nextProductValue];
                    if (premium != null && premium.category == "diamonds")
                    {
                        diamondProductValue = nextProductValue.ToString();

                        diamondProduct = new StoreProductData(diamondPacks[nextProductValue], diamondProductValue);
                        return diamondProduct;
                    }
                }

                diamondProduct = new StoreProductData(tempPack, diamondProductValue);
                return diamondProduct;
            }
        }

        return null;
    }

    private IEnumerator LoadDiamondProductForCost(int diamondCostOfProduct)
    {
        // Polls once per frame until GameController has both the data sheet and the player data.
        while (DataSheet == null || PlayerData == null)
        {
            yield return null;
        }

        diamondProduct = GetNearestDiamondPack(diamondCostOfProduct);

        // With no pack large enough, the method logs an error, calls Hide and stops.
        if (diamondProduct == null)
        {
            Debug.LogError("No diamond product found to purchase!");
            Hide();
            yield break;
        }

        // The button label is set to the localized buy text before any store price data is
        // applied.
        diamondProduct.moneyCost = TSLocalization.GetTranslation("common_buy_btn");
        // A pack with no IAP id makes the store re-initialize and shows a no-internet popup, then
        // stops without filling the popup texts.
        if (diamondProduct.iap == null)
        {
            UnityIAP iapInstance = UnityIAP.Instance;
            iapInstance.ReInitialize();
            PopupUtil.Show("error_nointernet", null);
            yield break;
        }

        // The first fill uses data-sheet values so the popup has content while the store
        // initializes; the call at the end refreshes it after price data is applied.
        UpdateTextAndImages(diamondProduct);

        while (!UnityIAP.IsInitialized)
        {
            yield return null;
        }

        var products = Singleton<UnityIAP>.Instance.GetStoreProducts(false);

        // IsInitialized is already true here, so the else branch runs only when the store returns
        // no products and clears the IAP data with nulls.
        if (UnityIAP.IsInitialized && products.Count > 0)
        {
            string limitedOfferIAPString = null,
                iapString = null;

            for (var i = 0; i < products.Count; i++)
            {
                var product = products[i];
                // Each store product string is compared against the pack's limited-offer id and
                // regular id through ObscuredString.
                if ((ObscuredString)product == diamondProduct.limitedOfferIap)
                {
                    limitedOfferIAPString = product;
                }

                if ((ObscuredString)product == diamondProduct.iap)
                {
                    iapString = product;
                }
            }

            //IF NOT ON A COOLDOWN.
            if (!string.IsNullOrEmpty(diamondProduct.limitedOfferKey) &&
                !PlayerData.CooldownTimes.IsOnCooldown(diamondProduct.limitedOfferKey))
            {
                // The limited-offer match is dropped only when the pack has an offer key and that
                // key is not on cooldown; with an empty key, or a key on cooldown, any match found
                // above is kept.
                limitedOfferIAPString = null;
            }

            // Price data is applied only when the pack's regular id was found in the store list.
            if (iapString != null)
            {
                diamondProduct.ApplyIAPData(iapString, limitedOfferIAPString);
            }
        }
        else
        {
            diamondProduct.ApplyIAPData(null, null);
        }

        UpdateTextAndImages(diamondProduct);
    }

    /// <summary>
    /// The parameter is ignored in gold mode and dereferenced in diamond mode, so diamond-mode
    /// calls must pass a non-null product.
    /// </summary>
    private void UpdateTextAndImages(StoreProductData diamondProduct = null)
    {
        containerBuyWithMoney.SetActive(isBuyingGold == false);
        containerBuyWithDiamonds.SetActive(isBuyingGold);

        if (isBuyingGold)
        {
            titleText.text = TSLocalization.GetTranslation("goldpopup_title");
            descriptionText.text = TSLocalization.GetTranslation("goldpopup_message");

            mainImage.sprite = goldSprite;
            diamondAmountInButtonText.text = amountOfDiamondsToBuyGold.ToString();
            goldAmountSubText.text = amountOfGoldToBuy.ToString();
        }
        else
        {
            buttonBuyWithMoney.gameObject.SetActive(true);
            titleText.text = TSLocalization.GetTranslation("diamondpopup_title");
            descriptionText.text = TSLocalization.GetTranslation("diamondpopup_message");
            mainImage.sprite = GetIconSprite(diamondProduct.productImagePath);

            // The price display is reset to visible first, because only the first case below hides
            // it; ids not listed in the switch keep the button's existing texts.
            buttonBuyWithMoney.currentPrice.gameObject.SetActive(true);
            string iapId = diamondProduct.iap;
            switch (iapId)
            {
                case "com.thrillrush.diamondpack2":
                {
                    if (m_VideoGroup)
                    {
                        m_VideoGroup.SetActive(true);
                    }

                    buttonBuyWithMoney.currentPrice.gameObject.SetActive(false);
                    break;
                }
                case "com.thrillrush.diamondpack3":
                {
                    buttonBuyWithMoney.SetTexts("￥ 1", string.Empty);
                    buttonBuyWithMoney.SetTexts("￥ 1", string.Empty);
                    break;
                }
                case "com.thrillrush.diamondpack4":
                {
                    buttonBuyWithMoney.SetTexts("￥ 2", string.Empty);
                    buttonBuyWithMoney.SetTexts("￥ 2", string.Empty);
                    break;
                }
                case "com.thrillrush.diamondsale2":
                {
                    buttonBuyWithMoney.SetTexts("￥ 2", string.Empty);
                    buttonBuyWithMoney.SetTexts("￥ 2", string.Empty);
                    break;
                }
                case "com.thrillrush.diamondpack5":
                {
                    buttonBuyWithMoney.SetTexts("￥ 3", string.Empty);
                    buttonBuyWithMoney.SetTexts("￥ 3", string.Empty);
                    break;
                }
                case "com.thrillrush.diamondpack6":
                {
                    buttonBuyWithMoney.SetTexts("￥ 4", string.Empty);
                    buttonBuyWithMoney.SetTexts("￥ 4", string.Empty);
                    break;
                }
                case "com.thrillrush.alloutfitsvehiclespack":
                {
                    buttonBuyWithMoney.SetTexts("￥ 5", string.Empty);
                    buttonBuyWithMoney.SetTexts("￥ 5", string.Empty);
                    break;
                }
            }

            diamondAmountSubText.text = diamondProduct.title;
        }
    }

    /// <summary>
    /// Parses the path as an index into storeIcons.Sprites: with 5 sprites, "3" returns Sprites[3],
    /// while "7" or a non-numeric string returns null.
    /// </summary>
    private Sprite GetIconSprite(string productImagePath)
    {
        var index = 0;
        if (!int.TryParse(productImagePath, out index))
        {
            return null;
        }

        if (index > storeIcons.Sprites.Length - 1)
        {
            return null;
        }

        return storeIcons.Sprites[index];
    }

    #endregion

    #region Actual Purchase logic

    private void ShowPurchaseOverlay()
    {
        // Show purchasing overlay
        if (objectPurchasingOverlay != null)
        {
            objectPurchasingOverlay.gameObject.SetActive(true);
        }
    }

    private void HidePurchaseOverlay()
    {
        // Dismiss purchasing overlay
        if (objectPurchasingOverlay != null)
        {
            objectPurchasingOverlay.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// When the ad fails, nothing happens and the popup stays open; when it succeeds, the gold
    /// shortfall is granted directly, without spending diamonds.
    /// </summary>
    public void OnWatchAdForGold()
    {
        DaltavikAds.ShowRewardedAd(succes =>
        {
            if (succes)
            {
                var data = new DataReward {goldAmount = amountOfGoldToBuy};
                SingleSceneSingleton<RewardManager>.Instance.Reward(RewardSource.Purchase, data, "Add Currency Via Popup", null);

                if (onAdRewardReceived != null)
                {
                    onAdRewardReceived();
                    // Cleared after it runs, so a later ad reward in the same popup does not
                    // invoke it again.
                    onAdRewardReceived = null;
                }

                Hide();
            }
        });
    }

    //-------- OFFERWALL
    public void OnShowOfferwallButtonClick()
    {
        offerwallView.RequestAndOpenOfferwall("Offer Wall Button ( Instant Buy Currency )");
    }

    //-------- GOLD BUY
    public void OnPurchaseGoldButtonClick()
    {
        // Without enough diamonds the popup is shut through DisableGameObject rather than Hide, so
        // onPopupClosed is skipped and the caller receives the diamond amount that was needed.
        if (!PlayerData.Currencies.HasEnoughDiamondsForValue(amountOfDiamondsToBuyGold))
        {
            DisableGameObject();
            if (onNotEnoughDiamonds != null)
            {
                onNotEnoughDiamonds(amountOfDiamondsToBuyGold);
            }

            return;
        }

        // The diamonds are deducted before the gold reward is granted, and the amounts are the
        // ones computed when the popup was shown.
        PlayerData.Currencies.AddDiamonds(-amountOfDiamondsToBuyGold, DaltavikWalletUtil.Reason_ItemBought, "Add Currency Via Popup", string.Empty, true, false, true);
        var data = new DataReward {goldAmount = amountOfGoldToBuy};
        SingleSceneSingleton<RewardManager>.Instance.Reward(RewardSource.Purchase, data, "Add Currency Via Popup", string.Empty);

        Hide();
    }

    //-------- DIAMOND BUY
    public void OnPurchaseDiamondsButtonClick()
    {
        PurchaseDiamonds();
    }

    /// <summary>
    /// Branches on the loaded pack's IAP id; ids not listed here do nothing. Only the first case
    /// goes through UnityIAP.Purchase and OnDiamondIAPPurchaseCallback; the other cases call SDK
    /// methods and do not call Hide here.
    /// </summary>
    private void PurchaseDiamonds()
    {
        string iapString = diamondProduct.iap;
        switch (iapString)
        {
            case "com.thrillrush.diamondpack2":
                {
                    // The store purchase starts only inside the callback passed to FreeGems; no
                    // purchase overlay is shown on this path.
                    UnityCallSDK.Instance.FreeGems(() => {
                        UnityIAP.Purchase((string)diamondProduct.iap, OnDiamondIAPPurchaseCallback);
                    });
                }
                break;

            case "com.thrillrush.diamondpack3":
                UnityCallSDK.Instance.BuyGem_580();
                break;

            case "com.thrillrush.diamondpack4":
                UnityCallSDK.Instance.BuyGem_1850();
                break;

            case "com.thrillrush.diamondsale2":
                UnityCallSDK.Instance.BuyGem_1850();
                break;

            case "com.thrillrush.diamondpack5":
                UnityCallSDK.Instance.BuyGem_5300();
                break;

            case "com.thrillrush.diamondpack6":
                UnityCallSDK.Instance.BuyGem_12600();
                break;
        }

    }

    #endregion

    #region IAP Callbacks

    /// <summary>
    /// Runs when a diamond purchase made through UnityIAP.Purchase finishes. On success it grants
    /// diamondProduct.value diamonds from the pack loaded earlier and tracks the purchase;
    /// otherwise it shows the store's error popup. Hide runs in both cases.
    /// </summary>
    private void OnDiamondIAPPurchaseCallback(TransactionResult transactionResult)
    {
        HidePurchaseOverlay();

        if (transactionResult == TransactionResult.Succesfull)
        {
            var rewardData = new DataReward { diamondAmount = diamondProduct.value };
            UREvents.TrackIAPPurchase(diamondProduct.iap, "Add Currency Via Popup", "Add Currency Via Popup");
            SingleSceneSingleton<RewardManager>.Instance.Reward(RewardSource.IAP, rewardData,
                                                                "Add Currency Via Popup", string.Empty);
        }
        else
        {
            UnityIAP.ShowErrorPopupForMessage(transactionResult);
        }

        Hide();
    }
    /// <summary>
    /// Mirrors the diamond callback, but it grants and tracks the no-ads product instead of
    /// diamonds.
    /// </summary>
    private void OnNoAdsIAPPurchaseCallback(TransactionResult transactionResult)
    {
        HidePurchaseOverlay();

        if (transactionResult == TransactionResult.Succesfull)
        {
            var rewardData = new DataReward { otherPrizes = URIAPIds.NoAdsProduct };
            UREvents.TrackIAPPurchase(URIAPIds.NoAdsProduct, "Add Currency Via Popup", "Add Currency Via Popup");
            SingleSceneSingleton<RewardManager>.Instance.Reward(RewardSource.IAP, rewardData,
                                                                "Add Currency Via Popup", string.Empty);
        }
        else
        {
            UnityIAP.ShowErrorPopupForMessage(transactionResult);
        }

        Hide();
    }

    #endregion
}

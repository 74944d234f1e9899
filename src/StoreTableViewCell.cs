using System;
using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;

public sealed class StoreTableViewCell : EnhancedScrollerCellView {
  [Serializable]
  public class PurchaseButton {
    public GameObject gameObject;
    public Text currentPrice;
    public Text oldPrice;

    public void SetTexts (string currentPriceText, string oldPriceText) {
      if (currentPrice != null) {
        currentPrice.text = currentPriceText;
      }

      if (oldPrice != null) {
        oldPrice.text = oldPriceText;
      }
    }
  }

  [Header("Texts")]
  [SerializeField]
  private Text textProductTitle; // title of the product

  [SerializeField]
  private Text textAmountBannerValue; // discount value,

  [SerializeField]
  private Text textPackLimitedTimeValue; // indicates time left for special packs

  [SerializeField]
  private Text textRideUnlocked; // indicates the ride has been unlocked

  [Header("Images")]
  [SerializeField]
  private Image imageProductType; // gold or gem image

  [SerializeField]
  private Image imageProduct; // image of the item, pack or ride

  [SerializeField]
  private Image imagePurchaseWith; // image used to purchase item has one of: {"real_money", "gold", "diamond"}

  [Header("GameObjects")]
  [SerializeField]
  private GameObject imageAmountBanner; // bottom-left banner used to indicate the amount of % discount

  [SerializeField]
  private GameObject objectPackTimeLeft; // indicates the time left of a special edition pack

  [SerializeField]
  private GameObject objectDescriptionContainer; // a description about the pack

  [SerializeField]
  private GameObject watchedAdsContainer; // rewarded video ad container

  [SerializeField]
  private List<GameObject> specialHighlightObjects; // parent of material for special packs

  [Header("Purchase Buttons")]
  [SerializeField]
  private PurchaseButton purchaseButtonNormal;

  [SerializeField]
  private PurchaseButton purchaseButtonSale;

  [SerializeField]
  private PurchaseButton purchaseButtonLocked;

  [SerializeField]
  private GameObject m_VideoGroup;

  public StoreProductData cachedData;

  private string currentPackLimitedOfferKey = null; // key used to update time left

  private float updateTextValuesRefreshCooldown;

  private PackIcons _packIcons;

  private StoreTableViewHandler owner;

  private PlayerData PlayerData { get { return GameController.PlayerData; } }

  private ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }

  private PackIcons packIcons {
    get {
      if (_packIcons == null) {
        _packIcons = PackIcons.GetInstance();
      }
      return _packIcons;
    }
  }

  public void SetData (StoreTableViewHandler owner, StoreProductData data) {
    this.owner = owner;
    this.cachedData = data;

    if (data.category == "diamonds") {
      imageProductType.sprite = URResources.Load<Sprite>(ResourceType.SHARED, "GUI/General/Medium/diamond");
    } else if (data.category == "gold") {
      imageProductType.sprite = URResources.Load<Sprite>(ResourceType.SHARED, "GUI/General/Medium/gold");
    }

    bool isPack = data.category == "pack";
    bool isVIP = data.storeCellType == "vip";
    bool isOfferwall = data.storeCellType == "offerwall";

    if (isVIP || isOfferwall) {
      return;
    }

    if (textProductTitle != null) {
      textProductTitle.text = data.title.ToString();
    }

    // update rows with product data

    string currentCost = string.Empty;
    string oldCost = string.Empty;

    imagePurchaseWith.gameObject.SetActive(false);

    if (isPack) {
      currentCost = data.moneyCost;
      oldCost = data.oldMoneyCost;
      imagePurchaseWith.gameObject.SetActive(false);

      if (objectPackTimeLeft != null) { objectPackTimeLeft.SetActive(false); }
    } else if (!string.IsNullOrEmpty(data.moneyCost)) {
      currentCost = data.moneyCost;
      oldCost = data.oldMoneyCost;
      imagePurchaseWith.gameObject.SetActive(false);

      if (objectPackTimeLeft != null) { objectPackTimeLeft.SetActive(false); }
    } else if (data.diamondCost > 0) {
      currentCost = data.diamondCost.ToString();
      oldCost = null;
      imagePurchaseWith.gameObject.SetActive(true);

      if (objectPackTimeLeft != null) { objectPackTimeLeft.SetActive(false); }

      imagePurchaseWith.sprite = URResources.Load<Sprite>(ResourceType.SHARED, "GUI/General/Medium/diamond");
    } else if (data.goldCost > 0) {
      currentCost = data.goldCost.ToString();
      oldCost = null;
      imagePurchaseWith.gameObject.SetActive(true);

      if (objectPackTimeLeft != null) { objectPackTimeLeft.SetActive(false); }

      imagePurchaseWith.sprite = URResources.Load<Sprite>(ResourceType.SHARED, "GUI/General/Medium/gold");
    }

    if (!isPack) {
      // apply presentation logic based on item type
      Sprite spriteToSet = owner.GetIconSprite(data.productImagePath);
      imageProduct.sprite = spriteToSet;
      imageProductType.gameObject.SetActive(true);

      // determine pack offer time left
      bool hasPackOfferExpired = !string.IsNullOrEmpty(cachedData.limitedOfferKey)
                                 && PlayerData.CooldownTimes.IsOnCooldown(cachedData.limitedOfferKey);

      // check if this pack is on sale
      bool isUnlimitedOffer = !string.IsNullOrEmpty(cachedData.oldMoneyCost);
      if (isUnlimitedOffer) {
        currentPackLimitedOfferKey = cachedData.limitedOfferKey;
      }

      if (objectPackTimeLeft != null) {
        objectPackTimeLeft.SetActive(isUnlimitedOffer);
      }

      if (imageAmountBanner != null) {
        imageAmountBanner.SetActive(false);
      }

      for (int i = 0; i < specialHighlightObjects.Count; i++) {
        GameObject g = specialHighlightObjects[i];
        if (g == null) continue;

        g.SetActive(hasPackOfferExpired);
      }

      if (objectDescriptionContainer != null) {
        objectDescriptionContainer.SetActive(false);
      }
    } else if (isPack) {

      Sprite spriteToSet = null;
      spriteToSet = packIcons.GetSpriteThumbByPack(data.pack);

      bool hasPackOfferExpired = string.IsNullOrEmpty(data.pack.limitedOfferKey)
                                 || PlayerData.CooldownTimes.IsOnCooldown(data.pack.limitedOfferKey);

      if (imageProduct != null) {
        imageProduct.sprite = spriteToSet;
        imageProduct = packIcons.UpdateMaterialOfImageWithPack(imageProduct, data.pack);
      }

      if (imageProductType != null) {
        imageProductType.gameObject.SetActive(false);
      }
      
      // check if a pack is a limited-time offer with daily offers
      bool isLimitedTimeOfferPack = !string.IsNullOrEmpty(cachedData.pack.limitedOfferKey);

      if (objectPackTimeLeft != null) {
        objectPackTimeLeft.SetActive(isLimitedTimeOfferPack);
      }

      if (imageAmountBanner != null) {
        imageAmountBanner.SetActive(data.pack.shouldShowBanner);
      }
      
      // display included resource count
      if (textAmountBannerValue != null) {
        textAmountBannerValue.text = DataSheet.IAPPacks.GetPackContentCount(data.pack.id) + "×";
      }

      if (isLimitedTimeOfferPack) {
        currentPackLimitedOfferKey = cachedData.pack.limitedOfferKey;
      }

      for (int i = 0; i < specialHighlightObjects.Count; i++) {
        GameObject g = specialHighlightObjects[i];
        if (g == null) continue;

        g.SetActive(data.pack.highlightCell && hasPackOfferExpired);
      }

      if (objectDescriptionContainer != null) {
        objectDescriptionContainer.SetActive(!string.IsNullOrEmpty(data.pack.flavorTextKey));
      }
    }

    bool isBoughtWithCurrency = !string.IsNullOrEmpty(data.oldMoneyCost);

    if (purchaseButtonNormal.gameObject != null) {
      purchaseButtonNormal.gameObject.SetActive(!isBoughtWithCurrency);
    }

    if (purchaseButtonSale.gameObject != null) {
      purchaseButtonSale.gameObject.SetActive(isBoughtWithCurrency);
    }

    purchaseButtonNormal.SetTexts(currentCost, oldCost);
    purchaseButtonSale.SetTexts(currentCost, oldCost);

    purchaseButtonNormal.currentPrice.gameObject.SetActive(true);

    purchaseButtonNormal.gameObject.GetComponent<HorizontalLayoutGroup>().enabled = true;
    if (m_VideoGroup) m_VideoGroup.SetActive(false);
    switch (data.iap) {
      case "com.thrillrush.diamondpack2":
        purchaseButtonNormal.gameObject.GetComponent<HorizontalLayoutGroup>().enabled = false;
        if (m_VideoGroup) m_VideoGroup.SetActive(true);
        purchaseButtonNormal.currentPrice.gameObject.SetActive(false);
        break;
      case "com.thrillrush.diamondpack3":
        purchaseButtonNormal.SetTexts("￥ 1", string.Empty);
        purchaseButtonSale.SetTexts("￥ 1", string.Empty);
        break;
      case "com.thrillrush.diamondpack4":
        purchaseButtonNormal.SetTexts("￥ 2", string.Empty);
        purchaseButtonSale.SetTexts("￥ 2", string.Empty);
        break;
      case "com.thrillrush.diamondsale2":
        purchaseButtonNormal.SetTexts("￥ 2", string.Empty);
        purchaseButtonSale.SetTexts("￥ 2", string.Empty);
        break;
      case "com.thrillrush.diamondpack5":
        purchaseButtonNormal.SetTexts("￥ 3", string.Empty);
        purchaseButtonSale.SetTexts("￥ 3", string.Empty);
        break;
      case "com.thrillrush.diamondpack6":
        purchaseButtonNormal.SetTexts("￥ 4", string.Empty);
        purchaseButtonSale.SetTexts("￥ 4", string.Empty);
        break;
      case "com.thrillrush.alloutfitsvehiclespack":
        purchaseButtonNormal.SetTexts("￥ 5", string.Empty);
        purchaseButtonSale.SetTexts("￥ 5", string.Empty);
        break;
      default:
        break;
    }
  }

  private void ResetRideCellVisuals () {
    if (purchaseButtonNormal.gameObject != null) {
      purchaseButtonNormal.gameObject.SetActive(false);
    }

    if (textRideUnlocked.gameObject != null) {
      textRideUnlocked.gameObject.SetActive(false);
    }

    if (purchaseButtonLocked.gameObject != null) {
      purchaseButtonLocked.gameObject.SetActive(false);
    }

    if (imageProduct != null) {
      Color changedColor = imageProduct.color;
      changedColor.a = 1.0f;
      imageProduct.color = changedColor;
    }

    if (specialHighlightObjects != null && specialHighlightObjects[0] != null) {
      specialHighlightObjects[0].gameObject.SetActive(false);
    }

    if (watchedAdsContainer != null) {
      watchedAdsContainer.gameObject.SetActive(false);
    }
  }

  private const float refreshInterval = 0.2f;

  private void Update () {
    if (objectPackTimeLeft != null && objectPackTimeLeft.activeSelf) {
      if (updateTextValuesRefreshCooldown > 0) {
        updateTextValuesRefreshCooldown -= Time.unscaledDeltaTime;
        return;
      }

      if (textPackLimitedTimeValue != null) {
        textPackLimitedTimeValue.text = GetPackOfferTimeLeft();
      }

      updateTextValuesRefreshCooldown = refreshInterval;
    }
  }

  private string GetPackOfferTimeLeft () {
    int timeLeftInSeconds = PlayerData.CooldownTimes.GetTimeLeftInSecondsOnCooldown(currentPackLimitedOfferKey);

    if (timeLeftInSeconds < 1) {
      objectPackTimeLeft.SetActive(false);
    }

    return TimeToStringUtil.SecondsToStringHHMMSS(timeLeftInSeconds);
  }

  public void OnVIPButtonClick () {
    PopupUtil.Show("PopupVIPSubscription", () => {
      owner.ReloadData();
    });
  }

  public void OnOpenOfferwallClick () {
    if (GameController.debugMessagesActive) Debug.Log("Attempting to open Offerwall");
    owner.ShowOfferWall();
  }
  private bool isPurchasing = false;
  public void OnPurchaseClicked () {
    if (string.IsNullOrEmpty(cachedData.iap)) {
      PurchaseNonIAPProduct();
      return;
    }
    Debug.LogError("my专属log----iap：" + cachedData.iap);
    switch (cachedData.iap) {

      case "com.thrillrush.diamondpack2":
        UnityCallSDK.Instance.FreeGems(() => {
          UnityIAP.Purchase(cachedData.iap, Callback_IAPPurchase);
        });
        break;
      case "com.thrillrush.diamondpack3":
        UnityCallSDK.Instance.BuyGem_580();
        isPurchasing = false;
        break;
      case "com.thrillrush.diamondpack4":
        UnityCallSDK.Instance.BuyGem_1850();
        isPurchasing = false;
        break;
      case "com.thrillrush.diamondsale2":
        UnityCallSDK.Instance.BuyGem_1850();
        isPurchasing = false;
        break;
      case "com.thrillrush.diamondpack5":
        UnityCallSDK.Instance.BuyGem_5300();
        isPurchasing = false;
        break;
      case "com.thrillrush.diamondpack6":
        UnityCallSDK.Instance.BuyGem_12600();
        isPurchasing = false;
        break;
      case "com.thrillrush.alloutfitsvehiclespack":
        UnityCallSDK.Instance.BuyUnlockAll(() => { owner.ReloadData(); });
        isPurchasing = false;
        break;
      default:
        break;
    }
  }

  /// <summary>
  /// Purchases the product if it is not not an IAP item (eg. gold or diamonds).
  /// </summary>
  private void PurchaseNonIAPProduct () {
    bool canBuyWithDiamonds = cachedData.diamondCost > 0;
    bool canBuyWithGold = cachedData.goldCost > 0;

    if (canBuyWithDiamonds) {
      // attempted to buy with diamonds but player does not have enough
      if (!PlayerData.Currencies.HasEnoughDiamondsForValue(cachedData.diamondCost)) {
        isPurchasing = false; // receipt cancelled

        if (owner.instantBuyDiamondsPopupView != null) {
          ShowInstantBuyDiamondsPopup(cachedData.diamondCost);
        } else {
          PopupUtil.Show("purchase_notenoughdiamonds", () => {
            owner.SnapToCellType(0, false); // snap to diamonds store
          });
        }

        return; // don't give anything but the price reward
      }

      PlayerData.Currencies.AddDiamonds(-cachedData.diamondCost, DaltavikWalletUtil.Reason_ItemBought,
                                        "Store", cachedData.category);
    }

    if (canBuyWithGold) {
      // attempted to buy with gold but player does not have enough
      if (!PlayerData.Currencies.HasEnoughGoldForValue(cachedData.goldCost)) {
        if (owner.instantBuyDiamondsPopupView != null) {
          owner.instantBuyDiamondsPopupView.ShowBuyGoldPopup(cachedData.goldCost, false,
                                                             ShowInstantBuyDiamondsPopup);
        } else {
          PopupUtil.Show("purchase_notenoughgold", () => {
            owner.SnapToCellType(1, false); // snap to gold store
          });
        }

        isPurchasing = false; // receipt cancelled
        return; // don't give anything but the price reward
      }

      PlayerData.Currencies.AddGold(-cachedData.goldCost, DaltavikWalletUtil.Reason_ItemBought,
                                    "Store", cachedData.category);
    }

    if (cachedData.category == "gold") {
      RewardManager rewardManager = RewardManager.Instance;
      RewardSource rewardSrc = RewardSource.Purchase;
      DataReward gold = new DataReward() { goldAmount = cachedData.value };

      rewardManager.Reward(rewardSrc, gold, "Store", string.Empty);
    }

    isPurchasing = false; // receipt received and not cancelled
  }

  /// <summary>
  /// Shows the IAP store or the in-game instant buy diamonds popup depending on cooldown
  /// </summary>
  /// <param name="nrOfDiamonds"> the amount of diamonds a player can buy with last IAP </param>
  private void ShowInstantBuyDiamondsPopup (int nrOfDiamonds) {
    // get purchase string - expects "com.thrillrush.diamondsale#"
    string offer = DataSheet.StoreItems.GetStoreIAPByLimitedOffeyKey("limited_offer_diamonds");

    bool limitedDealIsAvailable = owner.storeIAPPopupView != null &&
                                  PlayerData.CooldownTimes.IsOnCooldown("limited_offer_diamonds");

    if (limitedDealIsAvailable) {
      owner.storeIAPPopupView.ShowPurchaseButton(offer, "Store");
    } else if (owner.instantBuyDiamondsPopupView != null) {
      // use case of on sale iap 'diamond sale' = true
      owner.instantBuyDiamondsPopupView.ShowBuyDiamondsPopup(nrOfDiamonds);
    }
  }

  /// <summary>
  /// Private callback for IAP purchases from IAP handling errors.
  /// </summary>
  /// <param name="transactionResult"> result from IAP </param>
  private void Callback_IAPPurchase (TransactionResult transactionResult) {
    owner.HidePurchasingOverlay();
    isPurchasing = false;

    if (transactionResult != TransactionResult.Succesfull) {
      UnityIAP.ShowErrorPopupForMessage(transactionResult);

      return;
    }

    DataReward reward;

    if (cachedData.category == "diamonds") {
      reward = new DataReward { diamondAmount = cachedData.value };
    } else {
      string rewardString = DataIAPPackModel.GetPackRewardString(cachedData.pack.id);
      Debug.LogError("my专属log-----packRewardString:" + rewardString);

      reward = new DataReward { otherPrizes = rewardString };
      owner.ReloadData();
    }

    Singleton<GameController>.Instance.SavePlayerData();

    UREvents.TrackIAPPurchase(cachedData.iap, "Store", "Store");

    RewardSource source = RewardSource.IAP;
    RewardManager.Instance.Reward(source, reward, "Store", string.Empty);
  }
}

using CodeStage.AntiCheat.ObscuredTypes;

public class StoreProductData {
  private PlayerData PlayerData { get { return GameController.PlayerData; } }

  public string category;
  public string storeCellType;
  public string title;

  /// for normal shop items
  public int value;

  /// not shown by default
  public string description;

  /// set to `""` if no price is necessary
  public ObscuredString oldMoneyCost;

  /// set to `""` if no price is necessary
  public ObscuredString moneyCost;

  /// if price should be paid with diamonds
  public ObscuredInt diamondCost;

  /// if price should be paid with gold
  public ObscuredInt goldCost;

  /// special limited time item
  public string limitedOfferKey;
  public ObscuredString limitedOfferIap;

  public ObscuredString iap;
  public string productImagePath;
  public string discount;

  /// special cell types
  public DataIAPPack pack;
  public DataRide ride;

  public StoreProductData () {}

  public StoreProductData (DataIAPPack pack) {
    category = "pack";
    storeCellType = "pack";
    title = TSLocalization.GetTranslation(pack.titleKey);
    iap = pack.iap;
    diamondCost = 0;
    goldCost = 0;

    if (!string.IsNullOrEmpty(pack.limitedOfferKey) && !string.IsNullOrEmpty(pack.limitedOfferIap)) {
      if (PlayerData.CooldownTimes.IsOnCooldown(pack.limitedOfferKey)) {
        iap = pack.limitedOfferIap;
      }
    }

    moneyCost = (ObscuredString)TSLocalization.GetTranslation("common_buy_btn");
    oldMoneyCost = null;

    this.pack = pack;
  }

  public StoreProductData (DataStoreItem item, string productImagePath, bool isVideoCell = false) {
    category = item.category;
    storeCellType = item.storeCellType;
    if (category == "diamonds") {
      title = item.value.ToString();
    } else if (category == "gold") {
      title = item.value.ToString();
    } else {
      title = item.value.ToString();
    }
    value = item.value;
    moneyCost = null;
    oldMoneyCost = null;
    diamondCost = item.costDiamonds;
    goldCost = item.costGold;
    iap = item.iap;
    limitedOfferKey = item.limitedOfferKey;
    limitedOfferIap = item.limitedOfferIap;
    discount = item.discount;
    this.productImagePath = productImagePath;
  }

  public void ApplyIAPData (string iap, string oldIap) {
    category = "diamonds";
    if (oldIap != null) {
      this.iap = (ObscuredString)oldIap;
    } else {
      this.iap = (ObscuredString)iap;
      oldMoneyCost = null;
    }

    diamondCost = (ObscuredInt)0;
    goldCost = (ObscuredInt)0;
  }

  internal void ApplyIAPData (string iap) {
    diamondCost = (ObscuredInt)0;
    goldCost = (ObscuredInt)0;
    this.iap = (ObscuredString)iap;
  }
}

using System;
using System.Collections.Generic;
using System.Text;
using AppStore;
using CodeStageAntiCheatUtil;
using UnityEngine;

/// <summary>
/// The game's products at the platform's app store, behind UnityIAP. Initialize asks the store
/// for every product id of the data sheet and of URIAPIds; purchases are checked against their
/// receipt before they count, and the VIP subscription is read from the store's subscriptions.
/// </summary>
public class IAPProductManager
{
	private const string CATEGORY_PACK = "pack";
	private const string CATEGORY_VIP = "vip";

	public readonly EventVariable<IAPProductManager, bool> isInitialized;

	/// <summary>
	/// Called whenever the VIP subscription starts or ends.
	/// </summary>
	public Action OnVIPSubscriptionUpdated;

	/// <summary>
	/// The products asked for, with the way the store sells them.
	/// </summary>
	private readonly Dictionary<string, ProductType> productTypes = new Dictionary<string, ProductType>();

	/// <summary>
	/// Products that only show a price (a sale's old price) and are never sold.
	/// </summary>
	private readonly HashSet<string> priceOnlyProducts = new HashSet<string>();

	/// <summary>
	/// The receipts of the purchases made or restored on this device.
	/// </summary>
	private readonly ProductReceiptData receiptData = new ProductReceiptData();

	private bool isInitializing;

	private DateTime vipSubscriptionExpirationUtc = DateTime.MinValue;

	private bool hadVIPSubscription;

	public IAPProductManager()
	{
		isInitialized = new EventVariable<IAPProductManager, bool>(this, false);
	}

	private ParsedDataSheet DataSheet
	{
		get { return GameController.DataSheet; }
	}

	private PlayerData PlayerData
	{
		get { return GameController.PlayerData; }
	}

	public bool CanMakePayments
	{
		get { return isInitialized.value && AppStoreService.CanMakePayments; }
	}

	/// <summary>
	/// True while a VIP subscription bought at the store has not expired.
	/// </summary>
	public bool HasVIPSubscriptionIAP
	{
		get { return isInitialized.value && DateTime.UtcNow < vipSubscriptionExpirationUtc; }
	}

	#region Initialization

	/// <summary>
	/// Asks the store for the products; isInitialized turns true when it has answered. Asking
	/// again while an answer is due does nothing; asking after it reads the store anew.
	/// </summary>
	public void Initialize()
	{
		if (isInitializing)
		{
			return;
		}

		isInitializing = true;
		AppStoreService.Initialize(BuildProductDefinitions(), OnStoreInitialized);
	}

	private void OnStoreInitialized(bool success)
	{
		isInitializing = false;
		if (!success)
		{
			Debug.LogWarning("IAPProductManager: the store could not be reached; purchases are unavailable.");
			isInitialized.value = false;
			return;
		}

		if (GameController.debugMessagesActive)
		{
			Debug.LogFormat("IAPProductManager: {0} products on sale", AppStoreService.Products.Count);
		}

		// The subscriptions are read before the change is announced, so listeners see the VIP state.
		vipSubscriptionExpirationUtc = ReadLatestSubscriptionExpiration();
		isInitialized.value = true;
		NotifyIfVIPStateChanged();

		// What the account owns comes back with the receipts, so a paying player stays one on a new
		// install.
		RestorePurchases(null);
	}

	/// <summary>
	/// Subscriptions first, so an id listed both as a subscription and otherwise is a subscription.
	/// Store items sell diamonds (consumable), except the pack and VIP cells; packs, characters,
	/// rides and the other URIAPIds products are owned for good.
	/// </summary>
	private List<ProductDefinition> BuildProductDefinitions()
	{
		productTypes.Clear();
		priceOnlyProducts.Clear();

		AddProducts(URIAPIds.VIPSubscriptionProducts, ProductType.Subscription);
		AddProducts(URIAPIds.OldVIPSubscriptionProducts, ProductType.Subscription);

		if (DataSheet != null)
		{
			List<DataStoreItem> storeItems = DataSheet.StoreItems.data;
			for (int i = 0; i < storeItems.Count; i++)
			{
				DataStoreItem item = storeItems[i];
				if (item == null)
				{
					continue;
				}
				ProductType type = ProductType.Consumable;
				if (item.category == CATEGORY_VIP)
				{
					type = ProductType.Subscription;
				}
				else if (item.category == CATEGORY_PACK)
				{
					type = ProductType.NonConsumable;
				}
				AddProduct(ObscuredTypeUtil.ToPlain(item.iap), type);
				AddProduct(ObscuredTypeUtil.ToPlain(item.limitedOfferIap), type);
			}

			List<DataIAPPack> packs = DataSheet.IAPPacks.data;
			for (int i = 0; i < packs.Count; i++)
			{
				DataIAPPack pack = packs[i];
				if (pack == null)
				{
					continue;
				}
				AddProduct(ObscuredTypeUtil.ToPlain(pack.iap), ProductType.NonConsumable);
				AddProduct(ObscuredTypeUtil.ToPlain(pack.limitedOfferIap), ProductType.NonConsumable);
				string oldPrice = ObscuredTypeUtil.ToPlain(pack.iapOldPrice);
				AddProduct(oldPrice, ProductType.NonConsumable);
				if (!string.IsNullOrEmpty(oldPrice))
				{
					priceOnlyProducts.Add(oldPrice);
				}
			}

			List<DataCharacter> characters = DataSheet.Characters.characters;
			for (int i = 0; i < characters.Count; i++)
			{
				if (characters[i] != null)
				{
					AddProduct(ObscuredTypeUtil.ToPlain(characters[i].iap), ProductType.NonConsumable);
				}
			}

			List<DataRide> rides = DataSheet.Rides.rides;
			for (int i = 0; i < rides.Count; i++)
			{
				if (rides[i] != null)
				{
					AddProduct(ObscuredTypeUtil.ToPlain(rides[i].iap), ProductType.NonConsumable);
				}
			}
		}

		AddProducts(URIAPIds.StoreProducts, ProductType.Consumable);
		AddProduct(URIAPIds.NoAdsProduct, ProductType.NonConsumable);
		AddProducts(URIAPIds.PackProducts, ProductType.NonConsumable);
		AddProducts(URIAPIds.CharacterProducts, ProductType.NonConsumable);
		AddProducts(URIAPIds.RideProducts, ProductType.NonConsumable);
		AddProducts(URIAPIds.MiscProducts, ProductType.NonConsumable);
		AddProducts(URIAPIds.FakeProducts, ProductType.NonConsumable);

		List<ProductDefinition> definitions = new List<ProductDefinition>(productTypes.Count);
		foreach (KeyValuePair<string, ProductType> product in productTypes)
		{
			definitions.Add(new ProductDefinition(product.Key, product.Value));
		}
		return definitions;
	}

	private void AddProducts(IEnumerable<string> ids, ProductType type)
	{
		foreach (string id in ids)
		{
			AddProduct(id, type);
		}
	}

	private void AddProduct(string id, ProductType type)
	{
		if (string.IsNullOrEmpty(id) || productTypes.ContainsKey(id))
		{
			return;
		}
		productTypes.Add(id, type);
	}

	#endregion

	#region Products

	/// <summary>
	/// The ids of the game's products the store sells now. Price-only products (URIAPIds' fake
	/// products and the packs' old prices) are left out unless includeFake is set.
	/// </summary>
	public List<string> GetProducts(bool includeFake)
	{
		List<string> ids = new List<string>();
		if (!isInitialized.value)
		{
			return ids;
		}

		IReadOnlyList<ProductDefinition> storeProducts = AppStoreService.Products;
		for (int i = 0; i < storeProducts.Count; i++)
		{
			string id = storeProducts[i].Id;
			if (!productTypes.ContainsKey(id))
			{
				continue;
			}
			if (!includeFake && IsPriceOnlyProduct(id))
			{
				continue;
			}
			ids.Add(id);
		}
		return ids;
	}

	private bool IsPriceOnlyProduct(string id)
	{
		return URIAPIds.IsFakeProduct(id) || priceOnlyProducts.Contains(id);
	}

	#endregion

	#region Purchasing

	/// <summary>
	/// Buys a product at the store. The callback hears Succesfull only for a paid purchase whose
	/// receipt names the product and a transaction not counted before.
	/// </summary>
	public void Purchase(string iap, Action<TransactionResult> callback)
	{
		if (!isInitialized.value)
		{
			callback(TransactionResult.NotInitialized);
			return;
		}

		if (string.IsNullOrEmpty(iap) || !productTypes.ContainsKey(iap) || IsPriceOnlyProduct(iap) || AppStoreService.GetProduct(iap) == null)
		{
			callback(TransactionResult.ProductUnavailable);
			return;
		}

		AppStoreService.Purchase(iap,
			(receipt) => OnStorePurchaseSucceeded(iap, receipt, callback),
			(reason) => callback(ToTransactionResult(reason)));
	}

	private void OnStorePurchaseSucceeded(string iap, PurchaseReceipt receipt, Action<TransactionResult> callback)
	{
		if (receipt == null || receipt.ProductId != iap || string.IsNullOrEmpty(receipt.TransactionId))
		{
			Debug.LogErrorFormat("IAPProductManager: the receipt does not match the purchase of '{0}'.", iap);
			callback(TransactionResult.InvalidPurchase);
			return;
		}

		if (!RecordReceipt(receipt))
		{
			callback(TransactionResult.DuplicateTransaction);
			return;
		}

		if (receipt.Type == ProductType.Subscription)
		{
			UpdateSubscriptionState();
		}

		callback(TransactionResult.Succesfull);
	}

	/// <summary>
	/// Adds the receipt; false when its transaction was already recorded.
	/// </summary>
	private bool RecordReceipt(PurchaseReceipt receipt)
	{
		for (int i = 0; i < receiptData.items.Count; i++)
		{
			if (receiptData.items[i].transactionId == receipt.TransactionId)
			{
				return false;
			}
		}

		ProductReceiptData.ProductReceiptItem item = new ProductReceiptData.ProductReceiptItem(receipt.ProductId);
		item.transactionId = receipt.TransactionId;
		item.originalTransactionId = receipt.OriginalTransactionId;
		item.purchaseToken = receipt.PurchaseToken;
		item.originalPurchaseDate = receipt.PurchaseDateUtc;
		receiptData.items.Add(item);
		receiptData.isValidPurchase = true;
		return true;
	}

	private static TransactionResult ToTransactionResult(PurchaseFailureReason reason)
	{
		switch (reason)
		{
			case PurchaseFailureReason.UserCancelled:
				return TransactionResult.UserCanceled;
			case PurchaseFailureReason.PaymentDeclined:
				return TransactionResult.PaymentDeclined;
			case PurchaseFailureReason.ProductUnavailable:
				return TransactionResult.ProductUnavailable;
			case PurchaseFailureReason.PurchasingUnavailable:
				return TransactionResult.PurchasingUnavailable;
			case PurchaseFailureReason.ExistingPurchasePending:
				return TransactionResult.ExistingPurchasePending;
			case PurchaseFailureReason.DuplicateTransaction:
				return TransactionResult.DuplicateTransaction;
			case PurchaseFailureReason.SignatureInvalid:
				return TransactionResult.SignatureInvalid;
			default:
				return TransactionResult.Unknown;
		}
	}

	/// <summary>
	/// Reads back what the store account owns (products owned for good and subscriptions). The
	/// callback hears whether the store answered. A player who owns anything counts as a paying
	/// player.
	/// </summary>
	public void RestorePurchases(Action<bool> callback)
	{
		AppStoreService.RestoreTransactions((success, receipts) =>
		{
			if (success)
			{
				for (int i = 0; i < receipts.Count; i++)
				{
					RecordReceipt(receipts[i]);
				}

				if (receipts.Count > 0 && PlayerData != null)
				{
					PlayerData.purchasedAnyIAP.value = true;
				}

				UpdateSubscriptionState();
			}

			if (callback != null)
			{
				callback(success);
			}
		});
	}

	#endregion

	#region Subscriptions

	/// <summary>
	/// Reads the subscriptions from the store again (a renewal or an end may have happened).
	/// </summary>
	public void ForceSubscriptionChecking()
	{
		if (!isInitialized.value)
		{
			return;
		}

		UpdateSubscriptionState();
	}

	/// <summary>
	/// Reads the VIP subscriptions anew and tells the listeners when the VIP state changed.
	/// </summary>
	private void UpdateSubscriptionState()
	{
		vipSubscriptionExpirationUtc = ReadLatestSubscriptionExpiration();
		NotifyIfVIPStateChanged();
	}

	/// <summary>
	/// The latest expiry of the VIP subscriptions bought; DateTime.MinValue when none was.
	/// </summary>
	private DateTime ReadLatestSubscriptionExpiration()
	{
		DateTime latestExpiration = DateTime.MinValue;
		foreach (KeyValuePair<string, ProductType> product in productTypes)
		{
			if (product.Value != ProductType.Subscription)
			{
				continue;
			}

			SubscriptionInfo info = AppStoreService.GetSubscriptionInfo(product.Key);
			if (info != null && info.ExpireDateUtc > latestExpiration)
			{
				latestExpiration = info.ExpireDateUtc;
			}
		}
		return latestExpiration;
	}

	/// <summary>
	/// OnVIPSubscriptionUpdated is called when the VIP state differs from the last check.
	/// </summary>
	private void NotifyIfVIPStateChanged()
	{
		bool hasVIPSubscription = HasVIPSubscriptionIAP;
		if (hasVIPSubscription == hadVIPSubscription)
		{
			return;
		}

		hadVIPSubscription = hasVIPSubscription;
		if (OnVIPSubscriptionUpdated != null)
		{
			OnVIPSubscriptionUpdated();
		}
	}

	/// <summary>
	/// One line per subscription product: when it expires (or expired), or that it was never
	/// bought.
	/// </summary>
	public string GetSubscriptionExpirationDatesCheat()
	{
		if (!isInitialized.value)
		{
			return "IAP not initialized";
		}

		StringBuilder builder = new StringBuilder();
		foreach (KeyValuePair<string, ProductType> product in productTypes)
		{
			if (product.Value != ProductType.Subscription)
			{
				continue;
			}

			SubscriptionInfo info = AppStoreService.GetSubscriptionInfo(product.Key);
			if (info == null)
			{
				builder.AppendLine(product.Key + ": not subscribed");
			}
			else
			{
				builder.AppendLine(string.Format("{0}: {1} {2:yyyy-MM-dd HH:mm:ss} UTC", product.Key, info.IsActive ? "expires" : "expired", info.ExpireDateUtc));
			}
		}
		return builder.ToString();
	}

	#endregion
}

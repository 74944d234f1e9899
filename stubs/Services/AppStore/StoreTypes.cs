// Stand-in for the platform app store's in-app purchase service: the product, receipt and subscription records it answers with.
using System;
using System.Globalization;

namespace AppStore
{
	/// <summary>
	/// How the store sells a product: used up on purchase, owned for good, or renewed each period.
	/// </summary>
	public enum ProductType
	{
		Consumable,
		NonConsumable,
		Subscription
	}

	/// <summary>
	/// Why a purchase did not go through.
	/// </summary>
	public enum PurchaseFailureReason
	{
		UserCancelled,
		PaymentDeclined,
		ProductUnavailable,
		PurchasingUnavailable,
		ExistingPurchasePending,
		DuplicateTransaction,
		SignatureInvalid,
		Unknown
	}

	/// <summary>
	/// A product the app asks the store about.
	/// </summary>
	public class ProductDefinition
	{
		public ProductDefinition(string id, ProductType type)
		{
			Id = id;
			Type = type;
		}

		public string Id { get; private set; }

		public ProductType Type { get; private set; }
	}

	/// <summary>
	/// A product the store offers, with its price in the store's currency.
	/// </summary>
	public class StoreProduct
	{
		public StoreProduct(string id, ProductType type, decimal price, string isoCurrencyCode)
		{
			Id = id;
			Type = type;
			Price = price;
			IsoCurrencyCode = isoCurrencyCode;
		}

		public string Id { get; private set; }

		public ProductType Type { get; private set; }

		public decimal Price { get; private set; }

		public string IsoCurrencyCode { get; private set; }

		/// <summary>
		/// The price as the store shows it, e.g. "$0.99" or "€2.99".
		/// </summary>
		public string LocalizedPriceString
		{
			get
			{
				string amount = Price.ToString("0.00", CultureInfo.InvariantCulture);
				switch (IsoCurrencyCode)
				{
					case "USD":
						return "$" + amount;
					case "EUR":
						return "€" + amount;
					case "GBP":
						return "£" + amount;
					default:
						return amount + " " + IsoCurrencyCode;
				}
			}
		}
	}

	/// <summary>
	/// The store's proof of a paid purchase.
	/// </summary>
	public class PurchaseReceipt
	{
		public PurchaseReceipt(string productId, ProductType type, string transactionId, string originalTransactionId, string purchaseToken, DateTime purchaseDateUtc)
		{
			ProductId = productId;
			Type = type;
			TransactionId = transactionId;
			OriginalTransactionId = originalTransactionId;
			PurchaseToken = purchaseToken;
			PurchaseDateUtc = purchaseDateUtc;
		}

		public string ProductId { get; private set; }

		public ProductType Type { get; private set; }

		public string TransactionId { get; private set; }

		/// <summary>
		/// For a subscription, the transaction that started it; otherwise the transaction itself.
		/// </summary>
		public string OriginalTransactionId { get; private set; }

		public string PurchaseToken { get; private set; }

		public DateTime PurchaseDateUtc { get; private set; }
	}

	/// <summary>
	/// The state of a subscription that was bought.
	/// </summary>
	public class SubscriptionInfo
	{
		public SubscriptionInfo(string productId, DateTime purchaseDateUtc, DateTime expireDateUtc)
		{
			ProductId = productId;
			PurchaseDateUtc = purchaseDateUtc;
			ExpireDateUtc = expireDateUtc;
		}

		public string ProductId { get; private set; }

		public DateTime PurchaseDateUtc { get; private set; }

		public DateTime ExpireDateUtc { get; internal set; }

		public bool IsActive
		{
			get { return DateTime.UtcNow < ExpireDateUtc; }
		}
	}
}

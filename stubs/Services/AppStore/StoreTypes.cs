// Stand-in for the platform app store's in-app purchase service: the product, receipt and subscription records it answers with.
using System;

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
	/// A product the app asks the store about, as the store then offers it.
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
		public SubscriptionInfo(DateTime expireDateUtc)
		{
			ExpireDateUtc = expireDateUtc;
		}

		public DateTime ExpireDateUtc { get; internal set; }

		public bool IsActive
		{
			get { return DateTime.UtcNow < ExpireDateUtc; }
		}
	}
}

// Stand-in for the platform app store's in-app purchase service: products, answers on a later frame, purchases unpaid (cancelled) unless a test pays the next one, receipts for paid purchases, subscriptions only when bought.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AppStore
{
	/// <summary>
	/// The store account of the device. The app asks it for its products (Initialize), buys
	/// (Purchase), restores what it owns (RestoreTransactions) and reads its subscriptions. Every
	/// answer comes at the start of a later frame, as the store's would.
	/// </summary>
	public static class AppStoreService
	{
		/// <summary>
		/// A purchase that was asked for and whether it was paid.
		/// </summary>
		public class PurchaseRecord
		{
			public PurchaseRecord(string productId, bool paid)
			{
				ProductId = productId;
				Paid = paid;
			}

			public string ProductId { get; private set; }

			public bool Paid { get; private set; }

			public override string ToString()
			{
				return ProductId + (Paid ? " (paid)" : " (unpaid)");
			}
		}

		private static readonly Dictionary<string, ProductDefinition> products = new Dictionary<string, ProductDefinition>();

		private static readonly List<ProductDefinition> productList = new List<ProductDefinition>();

		private static readonly List<PurchaseReceipt> receipts = new List<PurchaseReceipt>();

		private static readonly Dictionary<string, PurchaseReceipt> ownedProducts = new Dictionary<string, PurchaseReceipt>();

		private static readonly Dictionary<string, SubscriptionInfo> subscriptions = new Dictionary<string, SubscriptionInfo>();

		private static readonly List<PurchaseRecord> purchases = new List<PurchaseRecord>();

		private static bool initialized;

		private static bool purchasePending;

		private static bool paymentsAllowed = true;

		private static int paidPurchasesArmed;

		private static int transactionCount;

		private static readonly TimeSpan subscriptionPeriod = TimeSpan.FromDays(7);

		/// <summary>
		/// Whether this device may make payments (parental controls and the like can forbid it).
		/// </summary>
		public static bool CanMakePayments
		{
			get { return paymentsAllowed; }
		}

		/// <summary>
		/// The products the store offers to the app, as of its last Initialize.
		/// </summary>
		public static IReadOnlyList<ProductDefinition> Products
		{
			get { return productList; }
		}

		/// <summary>
		/// Asks the store for the app's products. On a later frame the store lists them and
		/// onInitialized hears that the store could be reached.
		/// </summary>
		public static void Initialize(IEnumerable<ProductDefinition> definitions, Action<bool> onInitialized)
		{
			List<ProductDefinition> asked = new List<ProductDefinition>(definitions);
			EngineLoop.OnNextFrame(() =>
			{
				products.Clear();
				productList.Clear();
				foreach (ProductDefinition definition in asked)
				{
					if (definition == null || string.IsNullOrEmpty(definition.Id) || products.ContainsKey(definition.Id))
					{
						continue;
					}
					products.Add(definition.Id, definition);
					productList.Add(definition);
				}
				initialized = true;
				Debug.Log("[AppStore] Initialize: " + productList.Count + " of " + asked.Count + " products on sale");
				if (onInitialized != null)
				{
					onInitialized(true);
				}
			});
		}

		/// <summary>
		/// The product the store offers under this id, or null.
		/// </summary>
		public static ProductDefinition GetProduct(string productId)
		{
			ProductDefinition product;
			if (string.IsNullOrEmpty(productId) || !products.TryGetValue(productId, out product))
			{
				return null;
			}
			return product;
		}

		/// <summary>
		/// Buys a product. On a later frame either onPurchased gets the receipt of a paid purchase,
		/// or onFailed hears why not: the player cancels (no payment) unless a test paid this
		/// purchase with StandInPayNextPurchase. A product that is owned for good cannot be bought
		/// twice; a subscription bought again runs one period longer.
		/// </summary>
		public static void Purchase(string productId, Action<PurchaseReceipt> onPurchased, Action<PurchaseFailureReason> onFailed)
		{
			if (purchasePending)
			{
				purchases.Add(new PurchaseRecord(productId, false));
				EngineLoop.OnNextFrame(() => Fail(onFailed, PurchaseFailureReason.ExistingPurchasePending));
				return;
			}

			ProductDefinition product = GetProduct(productId);
			PurchaseFailureReason failure = PurchaseFailureReason.Unknown;
			bool refused = true;
			if (!initialized)
			{
				failure = PurchaseFailureReason.PurchasingUnavailable;
			}
			else if (!paymentsAllowed)
			{
				failure = PurchaseFailureReason.PaymentDeclined;
			}
			else if (product == null)
			{
				failure = PurchaseFailureReason.ProductUnavailable;
			}
			else if (product.Type == ProductType.NonConsumable && ownedProducts.ContainsKey(product.Id))
			{
				failure = PurchaseFailureReason.DuplicateTransaction;
			}
			else
			{
				refused = false;
			}

			bool paid = !refused && paidPurchasesArmed > 0;
			if (paid)
			{
				paidPurchasesArmed--;
			}
			else if (!refused)
			{
				failure = PurchaseFailureReason.UserCancelled;
			}
			purchases.Add(new PurchaseRecord(productId, paid));
			purchasePending = true;
			Debug.Log("[AppStore] Purchase " + productId + ": " + (paid ? "paid" : failure.ToString()));

			EngineLoop.OnNextFrame(() =>
			{
				purchasePending = false;
				if (!paid)
				{
					Fail(onFailed, failure);
					return;
				}
				PurchaseReceipt receipt = CompletePurchase(product);
				if (onPurchased != null)
				{
					onPurchased(receipt);
				}
			});
		}

		/// <summary>
		/// On a later frame, the receipts of what the account owns: products owned for good and the
		/// last receipt of each subscription. False (and none) before the store was initialized.
		/// </summary>
		public static void RestoreTransactions(Action<bool, IReadOnlyList<PurchaseReceipt>> onRestored)
		{
			EngineLoop.OnNextFrame(() =>
			{
				List<PurchaseReceipt> owned = new List<PurchaseReceipt>();
				if (initialized)
				{
					owned.AddRange(ownedProducts.Values);
				}
				if (onRestored != null)
				{
					onRestored(initialized, owned);
				}
			});
		}

		/// <summary>
		/// The subscription bought under this product id, or null when it never was.
		/// </summary>
		public static SubscriptionInfo GetSubscriptionInfo(string productId)
		{
			SubscriptionInfo info;
			if (string.IsNullOrEmpty(productId) || !subscriptions.TryGetValue(productId, out info))
			{
				return null;
			}
			return info;
		}

		#region Stand-in's own

		/// <summary>
		/// Stand-in's own, for tests: every purchase asked for, in order.
		/// </summary>
		public static IReadOnlyList<PurchaseRecord> StandInPurchases
		{
			get { return purchases; }
		}

		/// <summary>
		/// Stand-in's own, for tests: the receipts of the paid purchases, in order.
		/// </summary>
		public static IReadOnlyList<PurchaseReceipt> StandInReceipts
		{
			get { return receipts; }
		}

		/// <summary>
		/// Stand-in's own, for tests: the next purchase that the store can sell is paid.
		/// </summary>
		public static void StandInPayNextPurchase()
		{
			paidPurchasesArmed++;
		}

		/// <summary>
		/// Stand-in's own, for tests: whether this device may make payments.
		/// </summary>
		public static void StandInSetPaymentsAllowed(bool allowed)
		{
			paymentsAllowed = allowed;
		}

		/// <summary>
		/// Stand-in's own, for tests: a bought subscription ends now.
		/// </summary>
		public static void StandInExpireSubscription(string productId)
		{
			SubscriptionInfo info = GetSubscriptionInfo(productId);
			if (info != null)
			{
				info.ExpireDateUtc = DateTime.UtcNow;
			}
		}

		#endregion

		private static PurchaseReceipt CompletePurchase(ProductDefinition product)
		{
			transactionCount++;
			DateTime now = DateTime.UtcNow;
			string transactionId = "TX." + transactionCount.ToString("D6");
			string originalTransactionId = transactionId;
			if (product.Type == ProductType.Subscription)
			{
				SubscriptionInfo info = GetSubscriptionInfo(product.Id);
				if (info == null || !info.IsActive)
				{
					info = new SubscriptionInfo(now + subscriptionPeriod);
					subscriptions[product.Id] = info;
				}
				else
				{
					info.ExpireDateUtc = info.ExpireDateUtc + subscriptionPeriod;
					PurchaseReceipt first;
					if (ownedProducts.TryGetValue(product.Id, out first))
					{
						originalTransactionId = first.OriginalTransactionId;
					}
				}
			}
			PurchaseReceipt receipt = new PurchaseReceipt(product.Id, product.Type, transactionId, originalTransactionId, Guid.NewGuid().ToString("N"), now);
			receipts.Add(receipt);
			if (product.Type != ProductType.Consumable)
			{
				ownedProducts[product.Id] = receipt;
			}
			return receipt;
		}

		private static void Fail(Action<PurchaseFailureReason> onFailed, PurchaseFailureReason reason)
		{
			if (onFailed != null)
			{
				onFailed(reason);
			}
		}
	}
}

/*
 * Serializable purchase receipt: a validity flag plus a list of per-product items.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ProductReceiptData {

	[Serializable]
	public class ProductReceiptItem {
		public string productId;
		public string transactionId;
		public string purchaseToken;
		public string originalTransactionId;
		public DateTime originalPurchaseDate;
		/// <summary>
		/// Sets only the product id and an empty purchase token; the transaction ids stay null and
		/// the date keeps its default.
		/// </summary>
		public ProductReceiptItem(string iap) { 
			productId = iap;
			purchaseToken = String.Empty;
		}
	}
		
	public bool isValidPurchase;
	public List<ProductReceiptItem> items = new List<ProductReceiptItem>();

	/// <summary>
	/// Appends an item carrying just the given product key, with no transaction details.
	/// </summary>
	public void AddEditorReceipt(string iap) {
		items.Add (new ProductReceiptItem (iap));
	}
}

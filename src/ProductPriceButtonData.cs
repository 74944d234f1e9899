/*
 * Holds a pack's current and previous price keys and the press callback used by
 * ProductPriceButton.
 */
using System;

public class ProductPriceButtonData {
	public readonly string newIapKey;
	public readonly string oldIapKey;
	public readonly Action buttonPressCallback;

	public ProductPriceButtonData(DataIAPPack pack, Action buttonPressCallback) {
		this.newIapKey = pack.GetNewIAPPrice();
		this.oldIapKey = pack.GetOldIAPPrice();
		this.buttonPressCallback = buttonPressCallback;
	}

	/// <summary>
	/// True when the two keys differ; oldIapKey must not be null, because Equals is called on it.
	/// </summary>
	public bool containsOldPrice { 
		get { return !oldIapKey.Equals(newIapKey); }
	}
}

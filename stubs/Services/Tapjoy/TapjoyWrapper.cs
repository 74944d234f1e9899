// Stand-in for the Tapjoy offerwall SDK and its wrapper (TapjoyWrapper): no offer server; offerwall requests answer "no content" and no currency is earned on offers.
using System;
using UnityEngine;

/// <summary>
/// The Tapjoy connection. It never has offerwall content, so no currency is earned on offers.
/// </summary>
public class TapjoyWrapper : MonoBehaviour
{
	/// <summary>
	/// A value whose changes would be reported, with the old and the new value, at once.
	/// </summary>
	public class ObservedValue
	{
		private readonly bool current;

		public ObservedValue(bool startValue)
		{
			current = startValue;
		}

		/// <summary>
		/// Raised with (oldValue, newValue) as soon as the value changes.
		/// </summary>
		public event Action<bool, bool> onValueChangeImmediate;

		public bool value
		{
			get { return current; }
		}
	}

	/// <summary>
	/// Whether the offerwall has content to open. Requests answer "no content", so it stays false.
	/// </summary>
	public readonly ObservedValue offerWallAvailable = new ObservedValue(false);

	/// <summary>
	/// Whether the game should offer the offerwall in place of other rewards: false.
	/// </summary>
	public static bool ShouldShowOfferwall
	{
		get { return false; }
	}

	private void Awake()
	{
		Debug.Log("[Tapjoy] Connected (local: no offer server, no offerwall content)");
	}

	/// <summary>
	/// Hands the currency earned on offers to the game: there is none, so it only logs.
	/// </summary>
	public void AddCachedTapjoyDiamondsToUphillRush()
	{
		Debug.Log("[Tapjoy] No cached currency to add");
	}

	/// <summary>
	/// Asks for offerwall content: there is none, so the offerwall stays not available.
	/// </summary>
	internal void RequestOfferwallContent(string reason)
	{
		Debug.Log("[Tapjoy] Offerwall request (" + reason + "): no content");
	}
}

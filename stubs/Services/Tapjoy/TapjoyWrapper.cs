// Stand-in for the Tapjoy offerwall SDK and its wrapper (TapjoyWrapper): no offer server; offerwall requests answer "no content" and the cached currency is kept (0 unless a test sets it).
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The Tapjoy connection. It never has offerwall content; the currency earned on offers and not
/// yet handed to the game is kept in CachedCurrency.
/// </summary>
public class TapjoyWrapper : MonoBehaviour
{
	/// <summary>
	/// A value whose changes are reported, with the old and the new value, at once.
	/// </summary>
	public class ObservedValue
	{
		private bool current;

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
			internal set
			{
				if (current == value)
				{
					return;
				}
				bool old = current;
				current = value;
				if (onValueChangeImmediate != null)
				{
					onValueChangeImmediate(old, value);
				}
			}
		}
	}

	private static bool shouldShowOfferwall;

	private readonly List<string> offerwallRequests = new List<string>();

	/// <summary>
	/// Whether the offerwall has content to open. Requests answer "no content", so it stays false
	/// unless a test sets it.
	/// </summary>
	public readonly ObservedValue offerWallAvailable = new ObservedValue(false);

	/// <summary>
	/// Whether the game should offer the offerwall in place of other rewards. False unless a test
	/// sets it.
	/// </summary>
	public static bool ShouldShowOfferwall
	{
		get { return shouldShowOfferwall; }
	}

	/// <summary>
	/// Currency earned on offers and not yet handed to the game.
	/// </summary>
	public int CachedCurrency { get; private set; }

	/// <summary>
	/// All currency handed to the game this session.
	/// </summary>
	public int TotalCurrencyAdded { get; private set; }

	/// <summary>
	/// Raised with the amount when cached currency is handed to the game.
	/// </summary>
	public event Action<int> onCachedCurrencyAdded;

	/// <summary>
	/// The reasons offerwall requests were made with, in order.
	/// </summary>
	public IReadOnlyList<string> OfferwallRequests
	{
		get { return offerwallRequests; }
	}

	private void Awake()
	{
		Debug.Log("[Tapjoy] Connected (local: no offer server, no offerwall content)");
	}

	/// <summary>
	/// Hands the cached currency to the game and empties the cache. With nothing cached it only logs.
	/// </summary>
	public void AddCachedTapjoyDiamondsToUphillRush()
	{
		int amount = CachedCurrency;
		if (amount <= 0)
		{
			Debug.Log("[Tapjoy] No cached currency to add");
			return;
		}
		CachedCurrency = 0;
		TotalCurrencyAdded += amount;
		Debug.Log("[Tapjoy] Added cached currency: " + amount);
		if (onCachedCurrencyAdded != null)
		{
			onCachedCurrencyAdded(amount);
		}
	}

	/// <summary>
	/// Asks for offerwall content: there is none, so the offerwall is not available afterwards.
	/// Returns whether content was found.
	/// </summary>
	internal bool RequestOfferwallContent(string reason)
	{
		offerwallRequests.Add(reason);
		offerWallAvailable.value = false;
		Debug.Log("[Tapjoy] Offerwall request (" + reason + "): no content");
		return false;
	}

	/// <summary>
	/// Stand-in's own, for tests: the currency earned on offers and not yet handed to the game.
	/// </summary>
	public void StandInSetCachedCurrency(int amount)
	{
		CachedCurrency = amount;
	}

	/// <summary>
	/// Stand-in's own, for tests: whether the game should offer the offerwall.
	/// </summary>
	public static void StandInSetShouldShowOfferwall(bool show)
	{
		shouldShowOfferwall = show;
	}

	/// <summary>
	/// Stand-in's own, for tests: whether the offerwall reports content (raises
	/// onValueChangeImmediate when this changes it). The next request sets it back to false.
	/// </summary>
	public void StandInSetOfferwallAvailable(bool available)
	{
		offerWallAvailable.value = available;
	}
}

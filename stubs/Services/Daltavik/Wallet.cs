// Stand-in for the publisher SDK's wallet events (SelriNex.Unity.Wallet.Events): the inventory event that analytics tracks.
using System.Collections.Generic;
using SelriNex.Unity.Helpers.GameData;

namespace SelriNex.Unity.Wallet.Events
{
	/// <summary>
	/// A wallet inventory event: why and where the player's currencies and items changed, and the
	/// changes themselves (copied when the event was sent).
	/// </summary>
	public class WalletInventoryEvent
	{
		public WalletInventoryEvent(string reason, string location, IEnumerable<TrackingCurrency> currencies, IEnumerable<TrackingItem> items)
		{
			Reason = reason;
			Location = location;
			Currencies = currencies == null ? new List<TrackingCurrency>() : new List<TrackingCurrency>(currencies);
			Items = items == null ? new List<TrackingItem>() : new List<TrackingItem>(items);
		}

		public string Reason { get; private set; }

		public string Location { get; private set; }

		public IReadOnlyList<TrackingCurrency> Currencies { get; private set; }

		public IReadOnlyList<TrackingItem> Items { get; private set; }
	}
}

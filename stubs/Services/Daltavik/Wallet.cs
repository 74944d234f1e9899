// Stand-in for the publisher SDK's wallet (SelriNex.Unity.Wallet, SelriNex.Unity.Wallet.Events): wallet events are kept in memory, in the order they were sent.
using System.Collections.Generic;
using SelriNex.Unity.Helpers.GameData;
using SelriNex.Unity.Wallet.Events;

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

		public override string ToString()
		{
			return "reason=" + Reason + ", location=" + Location
				+ ", currencies=[" + string.Join("; ", Currencies) + "]"
				+ ", items=[" + string.Join("; ", Items) + "]";
		}
	}
}

namespace SelriNex.Unity.Wallet
{
	/// <summary>
	/// The wallet events sent this session.
	/// </summary>
	public static class WalletEventLog
	{
		private static readonly List<WalletInventoryEvent> inventoryEvents = new List<WalletInventoryEvent>();

		/// <summary>
		/// Inventory events in the order they were sent.
		/// </summary>
		public static IReadOnlyList<WalletInventoryEvent> InventoryEvents
		{
			get { return inventoryEvents; }
		}

		internal static void Record(WalletInventoryEvent walletEvent)
		{
			inventoryEvents.Add(walletEvent);
		}

		/// <summary>
		/// Stand-in's own, for tests: forgets the recorded wallet events.
		/// </summary>
		public static void StandInClear()
		{
			inventoryEvents.Clear();
		}
	}
}

// Stand-in for the publisher SDK's analytics events (DaltavikEvents): every tracked event is kept in memory with its name and parameters and printed through Debug.Log.
using System.Collections.Generic;
using SelriNex.Unity.Helpers.GameData;
using SelriNex.Unity.Wallet.Events;
using UnityEngine;

/// <summary>
/// Tracks analytics events. Nothing is sent: events are recorded in StandInRecordedEvents.
/// </summary>
public static class DaltavikEvents
{
	/// <summary>
	/// A tracked event: its name and its parameters by name.
	/// </summary>
	public class RecordedEvent
	{
		public RecordedEvent(string name, IDictionary<string, object> parameters)
		{
			Name = name;
			Parameters = new Dictionary<string, object>(parameters);
		}

		public string Name { get; private set; }

		public IReadOnlyDictionary<string, object> Parameters { get; private set; }

		public override string ToString()
		{
			List<string> parts = new List<string>();
			foreach (KeyValuePair<string, object> parameter in Parameters)
			{
				parts.Add(parameter.Key + "=" + FormatValue(parameter.Value));
			}
			return Name + " {" + string.Join(", ", parts) + "}";
		}

		private static string FormatValue(object value)
		{
			if (value == null)
			{
				return "null";
			}
			System.Collections.IEnumerable list = value as System.Collections.IEnumerable;
			if (list != null && !(value is string))
			{
				List<string> items = new List<string>();
				foreach (object item in list)
				{
					items.Add(item == null ? "null" : item.ToString());
				}
				return "[" + string.Join("; ", items) + "]";
			}
			return value.ToString();
		}
	}

	private static readonly List<RecordedEvent> recordedEvents = new List<RecordedEvent>();

	/// <summary>
	/// Whether tracked events are printed to the log (the game also reads it for its own wallet log).
	/// </summary>
	public static bool LogEvents = true;

	/// <summary>
	/// Every event tracked this session, in order.
	/// </summary>
	public static IReadOnlyList<RecordedEvent> StandInRecordedEvents
	{
		get { return recordedEvents; }
	}

	/// <summary>
	/// Tracks a change of the player's wallet: the currencies and items that changed for one reason
	/// at one location. The lists are copied, so later changes to them are not recorded.
	/// </summary>
	public static void TrackWalletInventoryEvent(string reason, string location, List<TrackingCurrency> currencies, List<TrackingItem> items)
	{
		WalletInventoryEvent walletEvent = new WalletInventoryEvent(reason, location, currencies, items);

		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters["reason"] = walletEvent.Reason;
		parameters["location"] = walletEvent.Location;
		parameters["currencies"] = walletEvent.Currencies;
		parameters["items"] = walletEvent.Items;
		Record("wallet_inventory", parameters);
	}

	/// <summary>
	/// Tracks that the player downloaded a user-created level.
	/// </summary>
	public static void TrackUCLDownloadEvent()
	{
		Record("ucl_download", new Dictionary<string, object>());
	}

	/// <summary>
	/// Tracks that the player reached a milestone, by its name.
	/// </summary>
	public static void TrackMilestoneAchievedEvent(string milestone)
	{
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters["milestone"] = milestone;
		Record("milestone_achieved", parameters);
	}

	/// <summary>
	/// Tracks that the player reached a new level.
	/// </summary>
	public static void TrackPlayerLevelUpEvent(int level)
	{
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters["level"] = level;
		Record("player_level_up", parameters);
	}

	private static void Record(string name, IDictionary<string, object> parameters)
	{
		RecordedEvent recorded = new RecordedEvent(name, parameters);
		recordedEvents.Add(recorded);
		if (LogEvents)
		{
			Debug.Log("[DaltavikEvents] " + recorded);
		}
	}
}

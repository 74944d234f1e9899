// Stand-in for the publisher SDK's game data helpers (SelriNex.Unity.Helpers.GameData): the currency and item entries of a wallet event.
using System;

namespace SelriNex.Unity.Helpers.GameData
{
	/// <summary>
	/// One currency change in a wallet event: the new balance and the change.
	/// </summary>
	[Serializable]
	public class TrackingCurrency
	{
		public string name;
		public int currentBalance;
		public int delta;
		public int type;

		public override string ToString()
		{
			return name + " " + currentBalance + " (" + (delta >= 0 ? "+" : string.Empty) + delta + ", type " + type + ")";
		}
	}

	/// <summary>
	/// One item change in a wallet event: the new amount and the change.
	/// </summary>
	[Serializable]
	public class TrackingItem
	{
		public string name;
		public int amount;
		public int delta;
		public int type;

		public override string ToString()
		{
			return name + " " + amount + " (" + (delta >= 0 ? "+" : string.Empty) + delta + ", type " + type + ")";
		}
	}
}

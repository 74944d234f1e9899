// Stand-in for the publisher SDK's player data helpers (SelriNex.Unity.Helpers.PlayerData): the standard reasons sent with wallet changes.
namespace SelriNex.Unity.Helpers.PlayerData
{
	/// <summary>
	/// The SDK's own reasons for a change to the player's currencies or items.
	/// </summary>
	public static class PlayerDataUpdateReasons
	{
		public const string RewardAds = "Reward Ads";
		public const string ItemBought = "Item Bought";
		public const string ItemSold = "Item Sold";
		public const string EventReward = "Event Reward";
		public const string LoginReward = "Login Reward";
		public const string IAP = "IAP";
		public const string ItemUpgrade = "Item Upgrade";
		public const string BonusFeatures = "Bonus Features";
		public const string Trade = "Trade";
		public const string ClientServerMismatch = "Client Server Mismatch";
		public const string ItemPickedUp = "Item Picked Up";
		public const string ServerUpdate = "Server Update";
	}
}

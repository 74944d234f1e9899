// Stand-in for the publisher SDK's push notification reward data (SelriNex.Unity.Base.SDK): plain data objects as the SDK hands them to the game.
using System;

namespace SelriNex.Unity.Base.SDK
{
	/// <summary>
	/// A push notification response; a reward notification has the action "reward".
	/// </summary>
	[Serializable]
	public class PushNotificationRewardResponse
	{
		public string name;
		public string message;
		public string type;
		public string action;
		public PushRewardEventData data;
	}

	/// <summary>
	/// The data part of a push notification response.
	/// </summary>
	[Serializable]
	public class PushRewardEventData
	{
		public NotificationRewardData eventData;
	}

	/// <summary>
	/// The reward a push notification grants: which currency and how much.
	/// </summary>
	[Serializable]
	public class NotificationRewardData
	{
		public int currencyId;
		public string currencyName;
		public int reward;
	}
}

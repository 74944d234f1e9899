using Tests.Support;
using UnityEngine;
using Xunit;

namespace Tests.Services
{
	/// <summary>
	/// The rewards that push notifications bring.
	/// </summary>
	[Collection("Game")]
	public class PushNotificationTests
	{
		public PushNotificationTests(GameFixture game)
		{
		}

		[Fact]
		public void APushReward_IsHandedOutOnce_EvenWhenItsNotificationAnswersAgain_UntilTheGameLosesFocus()
		{
			DaltavikPushNotifications push = Singleton<DaltavikPushNotifications>.Instance;
			EngineLoop.StandInSendToAll("OnApplicationFocus", false);
			while (push.PopReward() != null)
			{
			}

			push.SendTestPushNotificationReward(5);
			push.SendTestPushNotificationReward(5);
			Assert.Equal("push_notification_5", push.PopReward());
			Assert.Null(push.PopReward());

			// Coming back to the game, the notification answers again: nothing new is handed out.
			push.SendTestPushNotificationReward(5);
			Assert.Null(push.PopReward());

			EngineLoop.StandInSendToAll("OnApplicationFocus", false);
			push.SendTestPushNotificationReward(5);
			push.SendTestPushNotificationReward(7);
			Assert.Equal("push_notification_5", push.PopReward());
			Assert.Equal("push_notification_7", push.PopReward());
			Assert.Null(push.PopReward());
		}
	}
}

using System.Collections.Generic;
using System.Linq;
using Tests.Support;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Services
{
	/// <summary>
	/// Remote settings as the game reads them, the cross-promotion of other games and the channel's
	/// "more games" button.
	/// </summary>
	[Collection("Game")]
	public class RemoteSettingsTests
	{
		public RemoteSettingsTests(GameFixture game)
		{
		}

		[Fact]
		public void CrossPromotion_RecordsTheGameAsSeen_AndItsButtonOpensTheGamesStorePage()
		{
			SocialTests.LoadMenu();
			AppPromoViewController promo = Scene.Create<AppPromoViewController>("AppPromoViewController");
			AppPromoTimerView timer = Scene.Child<AppPromoTimerView>(promo, "Timer");
			Scene.Set(timer, "countdownText", Scene.Child<Text>(timer, "Countdown"));
			Scene.Set(timer, "countdownContainer", Scene.Child<Transform>(timer, "CountdownContainer").gameObject);
			Scene.Set(timer, "closeButton", Scene.Child<Transform>(timer, "CloseButton").gameObject);
			Scene.Set(timer, "disabledCloseButtonDummy", Scene.Child<Transform>(timer, "CloseButtonDisabled").gameObject);
			CrossPromoAdvertisementView button = Scene.Child<CrossPromoAdvertisementView>(promo, "Advertisement");
			Scene.Set(promo, "timerView", timer);
			Scene.Set(promo, "advertisementButton", button);
			promo.gameObject.SetActive(true);
			List<CrossGameType> seen = GameController.PlayerData.DidUserSeeAppList;
			seen.Remove(CrossGameType.ThrillRush);

			using (GameLog log = new GameLog())
			{
				promo.SetCrossGameType(CrossGameType.ThrillRush);
				Assert.Single(seen, CrossGameType.ThrillRush);
				button.OnAdvertisementClick();
				Assert.Contains("Application.OpenURL: market://details?id=com.game.crosspromo_3", log.Messages);

				// The sheet has no app id for this game: there is nothing to open.
				promo.SetCrossGameType(CrossGameType.TrollFaceQuest);
				button.OnAdvertisementClick();
				Assert.Single(log.Messages, m => m.StartsWith("Application.OpenURL"));
			}
		}

		[Fact]
		public void MoreGamesButton_ShowsOnlyWhenTheChannelSaysSo_AndAsksTheChannelForItsGames()
		{
			SocialTests.LoadMenu();
			UnityCallSDK.StandInSetCallAnswer("902", "1");
			try
			{
				btnMoreCtl shown = Scene.Create<btnMoreCtl>("MoreGames");
				shown.btnMore = Scene.Child<Transform>(shown, "btnMore").gameObject;
				shown.btnMore.SetActive(false);
				shown.gameObject.SetActive(true);
				EngineLoop.Step();
				Assert.True(shown.btnMore.activeSelf);
				int sent = UnityCallSDK.StandInSentCalls.Count;
				shown.Call902();
				Assert.Equal(new[] { "902" }, UnityCallSDK.StandInSentCalls.Skip(sent));
			}
			finally
			{
				UnityCallSDK.StandInSetCallAnswer("902", "0");
			}
			btnMoreCtl hidden = Scene.Create<btnMoreCtl>("MoreGames");
			hidden.btnMore = Scene.Child<Transform>(hidden, "btnMore").gameObject;
			hidden.gameObject.SetActive(true);
			EngineLoop.Step();
			Assert.False(hidden.btnMore.activeSelf);
		}
	}
}

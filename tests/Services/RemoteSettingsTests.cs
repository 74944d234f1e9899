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
		public void RemoteSettings_ChangeWhatTheGameReads_WhileMistypedKeysKeepTheirDefaults()
		{
			Assert.False(RemoteSettingsUtil.ShouldEnableWatchAdForDiamonds);
			Assert.Equal(3600f, RemoteSettingsUtil.StarterPackOfferDurationInSeconds);
			try
			{
				RemoteSettings.StandInSetValues(new Dictionary<string, object>
				{
					{ "EnableDiamondsWatchAd", true },
					{ "StarterPackOfferDuration", 120 },
					{ "DatasheetIdentifier", "summer" },
					{ "NumberOfRacesUntilAdsAreEnabled", 4 },
					{ "ShowPromoBanners", "no" },
					{ "ShowVIP", true }
				});
				Assert.True(RemoteSettingsUtil.ShouldEnableWatchAdForDiamonds);
				Assert.Equal(120f, RemoteSettingsUtil.StarterPackOfferDurationInSeconds);
				Assert.Equal("summer", RemoteSettingsUtil.DataSheetIdentifier);
				Assert.Equal(4, RemoteSettingsUtil.NumberOfRacesAfterAdsEnabled);
				Assert.True(RemoteSettingsUtil.ShouldShowPromoBanner);
				// The VIP switch counts only in the iOS build.
				Assert.False(RemoteSettingsUtil.ShouldShowVIP);
			}
			finally
			{
				RemoteSettings.StandInSetValues(new Dictionary<string, object>
				{
					{ "EnableDiamondsWatchAd", false },
					{ "StarterPackOfferDuration", 3600f },
					{ "DatasheetIdentifier", string.Empty },
					{ "NumberOfRacesUntilAdsAreEnabled", 0 },
					{ "ShowPromoBanners", true },
					{ "ShowVIP", false }
				});
			}
			Assert.False(RemoteSettingsUtil.ShouldEnableWatchAdForDiamonds);
		}

		private static GameObject Child(Component parent, string name)
		{
			GameObject child = new GameObject(name);
			child.transform.SetParent(parent.transform, false);
			return child;
		}

		[Fact]
		public void CrossPromotion_RecordsTheGameAsSeen_AndItsButtonOpensTheGamesStorePage()
		{
			SocialTests.LoadMenu();
			AppPromoViewController promo = Scene.Create<AppPromoViewController>("AppPromoViewController");
			AppPromoTimerView timer = Child(promo, "Timer").AddComponent<AppPromoTimerView>();
			Scene.Set(timer, "countdownText", Child(timer, "Countdown").AddComponent<Text>());
			Scene.Set(timer, "countdownContainer", Child(timer, "CountdownContainer"));
			Scene.Set(timer, "closeButton", Child(timer, "CloseButton"));
			Scene.Set(timer, "disabledCloseButtonDummy", Child(timer, "CloseButtonDisabled"));
			CrossPromoAdvertisementView button = Child(promo, "Advertisement").AddComponent<CrossPromoAdvertisementView>();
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
				shown.btnMore = Child(shown, "btnMore");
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
			hidden.btnMore = Child(hidden, "btnMore");
			hidden.gameObject.SetActive(true);
			EngineLoop.Step();
			Assert.False(hidden.btnMore.activeSelf);
		}
	}
}

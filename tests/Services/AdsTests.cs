using System.Collections.Generic;
using Tests.Support;
using UnityEngine;
using Xunit;

namespace Tests.Services
{
	/// <summary>
	/// Ads: the main menu's rewarded ad for diamonds, the channel banner around the menu, and the
	/// old ad manager's interstitial and rewarded ad rules.
	/// </summary>
	[Collection("Game")]
	public class AdsTests
	{
		private const string WatchAdSetting = "EnableDiamondsWatchAd";

		public AdsTests(GameFixture game)
		{
		}

		private static int Diamonds
		{
			get { return GameController.PlayerData.Currencies.currencyData.diamondAmount; }
		}

		private static MainMenuViewController CreateMenu(GameObject watchButton)
		{
			MainMenuViewController menu = Scene.Create<MainMenuViewController>("MainMenuViewController");
			Scene.Set(menu, "buttonWatchToEarn", watchButton);
			Scene.Set(menu, "sceneInitializer", menu.gameObject.AddComponent<SceneInitializer>());
			menu.gameObject.SetActive(true);
			return menu;
		}

		[Fact]
		public void MainMenuRewardedAd_GivesItsDiamondsOnlyWhenTheAdWasWatched()
		{
			RemoteSettings.StandInSetValues(new Dictionary<string, object> { { WatchAdSetting, true } });
			try
			{
				SocialTests.LoadMenu();
				GameController.PlayerData.purchasedAnyIAP.value = false;
				GameObject watchButton = new GameObject("ButtonWatchToEarn");
				MainMenuViewController menu = CreateMenu(watchButton);
				EngineLoop.StandInRun(2);
				Assert.False(watchButton.activeSelf);

				int diamonds = Diamonds;
				menu.OnWatchVideoButtonClick();
				EngineLoop.StandInRun(3);
				Assert.Equal(diamonds, Diamonds);

				DaltavikAds.StandInMakeNextRewardedAdWatched();
				EngineLoop.StandInRun(2);
				Assert.True(watchButton.activeSelf);
				menu.OnWatchVideoButtonClick();
				EngineLoop.StandInRun(3);
				Assert.Equal(diamonds + 2, Diamonds);
				Assert.False(watchButton.activeSelf);
			}
			finally
			{
				RemoteSettings.StandInSetValues(new Dictionary<string, object> { { WatchAdSetting, false } });
			}
		}

		[Fact]
		public void ChannelBanner_IsClosedWhileTheMainMenuShows_AndReopenedWhenItGoes()
		{
			SocialTests.LoadMenu();
			MainMenuViewController menu = CreateMenu(new GameObject("ButtonWatchToEarn"));
			Assert.False(UnityCallSDK.Instance.StandInIsBannerShown);
			Assert.True(UnityCallSDK.Instance.StandInIsAdsTimerRunning);
			menu.gameObject.SetActive(false);
			Assert.True(UnityCallSDK.Instance.StandInIsBannerShown);
		}

		[Fact]
		public void OldAdManager_Interstitials_FollowItsSwitches_AndAnAdThatNeverCameGivesNoReward()
		{
			URAds_old ads = URAds_old.Instance;
			List<bool> answers = new List<bool>();
			try
			{
				// Non-personalised ads (the default) are shown by a network too: without a provider
				// none is shown.
				URAds_old.ShowInterstitial(answers.Add);
				Assert.True(ads.IsAdAvailable(adType.Interstitial, false, InterstitialProvider.AdMob));

				URAds_old.SetGDPR(false);
				URAds_old.ShowInterstitial(answers.Add);

				URAds_old.SetActive(false);
				URAds_old.ShowInterstitial(answers.Add);
				URAds_old.RequestAvailable(adType.Interstitial, answers.Add);
				Assert.False(ads.IsAdAvailable(adType.Interstitial, false, InterstitialProvider.Chartboost));
				Assert.False(ads.IsAdAvailable(adType.RewardVideo, false));
				Assert.Equal(new[] { false, false, false, false }, answers);

				// A rewarded ad goes ahead while ads are off; with no network and no cross promotion
				// nothing answers, so nothing is rewarded.
				bool? rewarded = null;
				URAds_old.ShowRewardingAd(result => rewarded = result);
				EngineLoop.StandInRun(3);
				Assert.Null(rewarded);
			}
			finally
			{
				URAds_old.SetActive(true);
				URAds_old.SetGDPR(true);
			}
		}
	}
}

using System.Linq;
using TSGUI;
using Tests.Support;
using UnityEngine;
using Xunit;

namespace Tests.Ui
{
	/// <summary>
	/// The main menu's buttons and the rules its start and its buttons follow.
	/// </summary>
	[Collection("Game")]
	public class MainMenuTests : System.IDisposable
	{
		private readonly Tests.Support.GameFixture game;

		public MainMenuTests(Tests.Support.GameFixture game)
		{
			this.game = game;
		}

		public void Dispose()
		{
			System.Environment.SetEnvironmentVariable("GAME_SERVER_URL", game.Server.Url);
		}

		[Fact]
		public void MenuButtons_LeadWhereTheCodeSays_ThroughTheNavigationController()
		{
			PlayerSetup.FinishTutorial();
			// The connect tease was offered lately, so no popup comes up on the menu.
			GameController.PlayerData.CooldownTimes.SetCooldownUtcNow("facebook_tease");
			// A server started as the README starts it, given nothing since.
			using (ServerProcess plain = new ServerProcess())
			using (GameLog log = new GameLog())
			{
				System.Environment.SetEnvironmentVariable("GAME_SERVER_URL", plain.Url);
				MenuScene scene = MenuScene.Started();
				Assert.Same(scene.Menu, scene.Navigation.TopViewController);

				Assert.Same(scene.LevelSelection, scene.Press(scene.Menu.OnPlayButtonClick));
				Assert.False(scene.Menu.gameObject.activeSelf);
				scene.BackToMenu();

				Assert.Same(scene.Store, scene.Press(scene.Menu.OnShopButtonClick));
				scene.BackToMenu();

				Assert.Same(scene.Selection, scene.Press(scene.Menu.OnRideSelectButtonClick));
				Assert.Equal(SelectionType.Ride, scene.Selection.SelectionType);
				Assert.Equal(LevelSelectionType.None, scene.Selection.SelectedLevelType);
				scene.BackToMenu();

				Assert.Same(scene.CreatorCreate, scene.Press(scene.Menu.OnOpenLevelCreatorButtonClick));
				scene.BackToMenu();

				Assert.Same(scene.Settings, scene.Press(scene.Menu.OnSettingsButtonClick));
				scene.BackToMenu();

				// The quest screen shows the day's quests in words, each in the panel of its slot.
				GameController.QuestManager.RenewQuests();
				Assert.Same(scene.Missions, scene.Press(scene.Menu.OnMissionsButtonClick));
				Assert.True(GameController.QuestManager.HasSeenQuestsForToday);
				System.Collections.Generic.List<DailyQuestViewController.QuestPanel> panels = Scene.Get<System.Collections.Generic.List<DailyQuestViewController.QuestPanel>>(scene.Missions, "questPanels");
				for (int slot = 0; slot < panels.Count; slot++)
				{
					URQuest quest = GameController.QuestManager.GetAllQuests().Find(q => q.SlotIndex == slot);
					Assert.NotNull(quest);
					Assert.Equal(quest.GetTitle(), panels[slot].title.text);
					Assert.Equal(quest.GetDescription(), panels[slot].description.text);
					Assert.Equal(quest.RewardQuantity.ToString(), panels[slot].reward.text);
					Assert.DoesNotContain("DQ_", quest.GetTitle() + quest.GetDescription());
				}
				scene.BackToMenu();

				Assert.Same(scene.DailyChallenge, scene.Press(scene.Menu.OnDailyChallengeLeaderboardButtonClick));
				scene.BackToMenu();

				// The daily challenge: a loading popup while the race and an opponent are found, then
				// the ride selection for the daily challenge.
				scene.Menu.OnDailyChallengeModeButtonClick();
				Assert.True(scene.InputBlockOverlay.activeSelf);
				Assert.Equal(PopupUtil.POPUP_LOADING_MATCH_LIST, Scene.ShownPopup());
				Assert.True(EngineLoop.RunUntil(() => scene.Navigation.TopViewController == scene.Selection, 1000), "no daily challenge race");
				scene.Settle();
				Assert.Equal(LevelSelectionType.DailyChallenge, scene.Selection.SelectedLevelType);
				Assert.Equal(SelectionType.Ride, scene.Selection.SelectionType);
				Assert.False(scene.InputBlockOverlay.activeSelf);
				Assert.False(PopupUtil.IsShowingAnyPopup);
				scene.BackToMenu();

				// VIP: the subscription popup is asked for; it shows on one platform only.
				Assert.Same(scene.Menu, scene.Press(scene.Menu.OnVIPButtonClick));
				Assert.True(log.Contains("popup \"PopupVIPSubscription\" asked for"));
				Assert.False(PopupUtil.IsShowingAnyPopup);

				// Social: input is held until the achievements are loaded, then their screen opens.
				scene.Menu.OnSocialButtonClick();
				Assert.True(EngineLoop.RunUntil(() => log.Contains("Social.ShowAchievementsUI"), 200));
				Assert.False(scene.InputBlockOverlay.activeSelf);

				// Watch video: a watched ad gives the menu's video reward, shown on the rewards screen.
				int diamonds = (int)GameController.PlayerData.Currencies.currencyData.diamondAmount;
				DaltavikAds.StandInMakeNextRewardedAdWatched();
				Assert.Same(scene.RewardScreen, scene.Press(scene.Menu.OnWatchVideoButtonClick));
				Assert.Equal(diamonds + 2, (int)GameController.PlayerData.Currencies.currencyData.diamondAmount);
				Assert.Same(scene.Menu, scene.Press(scene.RewardScreen.OnContinueClick));

				log.AssertNoExceptionsThrough("TSGUI.", "MainMenuViewController", "PopupController");
			}
		}

		[Fact]
		public void PendingTokens_PushTheirScreensBackToBackAtStart_AndAgainAfterAPopToRoot()
		{
			PlayerSetup.FinishTutorial();
			GameController.PlayerData.CooldownTimes.SetCooldownUtcNow("facebook_tease");
			PlayerData player = GameController.PlayerData;
			// Back from a try-out of a level that is finished: the next level is selected.
			player.LevelScores.SetLevelScore(2, 100, 40f, false);
			player.selectedLevelIndex = 2;
			player.navigateToToken = NavigateToType.Store;
			player.navigateToTokenTwo = NavigateToType.Select_Character;
			MenuScene scene = MenuScene.Started();

			Assert.Same(scene.Selection, scene.Navigation.TopViewController);
			Assert.Equal(SelectionType.Character, scene.Selection.SelectionType);
			Assert.Equal(LevelSelectionType.Normal, scene.Selection.SelectedLevelType);
			Assert.Equal(3, (int)player.selectedLevelIndex);
			Assert.Equal(GameController.DataSheet.Levels.GetWorldIndexForLevelIndex(3), (int)player.SelectedWorldIndex);
			Assert.Equal(NavigateToType.None, player.navigateToToken);
			Assert.Equal(NavigateToType.None, player.navigateToTokenTwo);
			Assert.False(scene.Navigation.allowTransitionQueueing);
			scene.Selection.Back();
			scene.Settle();
			Assert.Same(scene.Store, scene.Navigation.TopViewController);
			scene.BackToMenu();

			// From a screen further in: back to the menu, and on from there once it shows.
			scene.Press(scene.Menu.OnPlayButtonClick);
			player.navigateToToken = NavigateToType.LevelCreator_Download;
			scene.Menu.PopToRootAndNavigateToOtherViewControllers();
			scene.Settle();
			Assert.Same(scene.CreatorDownload, scene.Navigation.TopViewController);
			Assert.Equal(NavigateToType.None, player.navigateToToken);
			scene.BackToMenu();
			// A token that names no screen is dropped.
			scene.Press(scene.Menu.OnSettingsButtonClick);
			player.navigateToToken = NavigateToType.Worldmap_From_Game;
			scene.Press(scene.Menu.PopToRootAndNavigateToOtherViewControllers);
			Assert.Same(scene.Menu, scene.Navigation.TopViewController);
			Assert.Equal(NavigateToType.None, player.navigateToToken);
		}

		[Fact]
		public void DailyChallenge_AnOutdatedAppOffersTheUpdate_AFailedCheckShowsTheError_AndButtonsWaitMeanwhile()
		{
			PlayerSetup.FinishTutorial();
			GameController.PlayerData.CooldownTimes.SetCooldownUtcNow("facebook_tease");
			string serverUrl = System.Environment.GetEnvironmentVariable("GAME_SERVER_URL");
			using (GameLog log = new GameLog())
			{
				try
				{
					// The server's tracks need a newer app: the menu offers the update when it starts.
					DailyChallengeRaces.Offer(game.Server, "999.0");
					MenuScene scene = MenuScene.Started();
					Assert.True(EngineLoop.RunUntil(() => Scene.ShownPopup() == PopupUtil.POPUP_APP_UPDATE, 300));
					PopupViewController update = scene.Popups.transform.Cast<Transform>().First(t => t.name == PopupUtil.POPUP_APP_UPDATE).GetComponent<PopupViewController>();
					UiScene.UntilShown(update);
					update.OnNo();
					Assert.True(EngineLoop.RunUntil(() => !PopupUtil.IsShowingAnyPopup, 200));
					Assert.False(log.Contains("Application.OpenURL"));

					// And again from the daily challenge button, whose loading popup goes.
					scene.Menu.OnDailyChallengeModeButtonClick();
					Assert.True(scene.InputBlockOverlay.activeSelf);
					scene.Menu.OnPlayButtonClick();
					scene.Menu.OnSettingsButtonClick();
					Assert.Same(scene.Menu, scene.Navigation.TopViewController);
					Assert.False(scene.Navigation.IsInTransition);
					Assert.True(EngineLoop.RunUntil(() => Scene.ShownPopup() == PopupUtil.POPUP_APP_UPDATE, 300));
					Assert.False(scene.InputBlockOverlay.activeSelf);
					Assert.True(log.Contains("popup \"multiplayer_loading_match_list\" closed"));
					UiScene.UntilShown(update);
					update.OnYes();
					Assert.True(EngineLoop.RunUntil(() => !PopupUtil.IsShowingAnyPopup, 200));
					Assert.True(log.Contains("Application.OpenURL: market://details?id="));
					Assert.Same(scene.Menu, scene.Navigation.TopViewController);

					// The server does not answer: the error popup, the loading popup gone.
					System.Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:1");
					scene.Menu.OnDailyChallengeModeButtonClick();
					Assert.True(EngineLoop.RunUntil(() => Scene.ShownPopup() == PopupUtil.POPUP_ERROR_GENERIC, 300));
					Assert.False(scene.InputBlockOverlay.activeSelf);
					Assert.Same(scene.Menu, scene.Navigation.TopViewController);
				}
				finally
				{
					System.Environment.SetEnvironmentVariable("GAME_SERVER_URL", serverUrl);
					DailyChallengeRaces.Offer(game.Server);
				}
			}
		}

		[Fact]
		public void RemoteSwitches_HideTheLevelEditorAndDailyChallengeButtons_AndShowTheWatchToEarnButtonWithAnAd()
		{
			PlayerSetup.FinishTutorial();
			GameController.PlayerData.CooldownTimes.SetCooldownUtcNow("facebook_tease");
			TSLocalization localization = Singleton<TSLocalization>.Instance;
			try
			{
				RemoteSettings.StandInSetValues(new System.Collections.Generic.Dictionary<string, object>
				{
					{ "DisableLevelEditorForLanguage_02", "de-DE" },
					{ "DisableDailyChallengeForSegment", true },
					{ "EnableDiamondsWatchAd", true }
				});
				localization.SetLanguage("de-DE");
				DaltavikAds.StandInMakeNextRewardedAdWatched();
				MenuScene scene = MenuScene.Started();
				Assert.False(scene.LevelEditorButton.activeSelf);
				Assert.False(scene.DailyChallengeButton.activeSelf);
				Assert.False(scene.LeaderboardButton.activeSelf);
				Assert.True(scene.WatchToEarnButton.activeSelf);
				Assert.Equal("2", scene.WatchToEarnButton.transform.GetComponentInChildren<UnityEngine.UI.Text>().text);

				// In English the editor button stays; with the switch off the menu registers no ad callbacks, so
				// the watch button keeps the state the scene gave it.
				localization.SetLanguage("en-US");
				RemoteSettings.StandInSetValues(new System.Collections.Generic.Dictionary<string, object> { { "EnableDiamondsWatchAd", false } });
				scene = MenuScene.Started();
				Assert.True(scene.LevelEditorButton.activeSelf);
				Assert.False(scene.DailyChallengeButton.activeSelf);
				DaltavikAds.StandInMakeNextRewardedAdWatched();
				EngineLoop.StandInRun(3);
				Assert.True(scene.WatchToEarnButton.activeSelf);
			}
			finally
			{
				RemoteSettings.StandInSetValues(new System.Collections.Generic.Dictionary<string, object>
				{
					{ "DisableLevelEditorForLanguage_02", string.Empty },
					{ "DisableDailyChallengeForSegment", false },
					{ "EnableDiamondsWatchAd", false }
				});
				localization.SetLanguage("en-US");
				DaltavikAds.StandInReset();
			}
		}

		[Fact]
		public void BackFromARace_TheMenuShowsTheBundledSheetsFirstPromo_TheRatePrompt()
		{
			PlayerSetup.FinishTutorial();
			PlayerData player = GameController.PlayerData;
			player.CooldownTimes.SetCooldownUtcNow("facebook_tease");
			player.PromotypeToShowIndex = 0;
			player.HasSeenUserRateAppToday = false;
			player.DidUserRateApp = false;
			MainMenuViewController.ShowPromo = true;
			try
			{
				MenuScene scene = new MenuScene();
				PromoScreenShower promos = Tests.Support.Scene.Create<PromoScreenShower>("PromoScreenShower");
				RateAppPromoViewController rate = Prefab.Complete(UiScene.View<RateAppPromoViewController>("RateAppPromo"));
				TSNavigationController promoNavigation = UiScene.Navigation(UiScene.View<TSViewController>("PromoRoot"));
				Tests.Support.Scene.Set(promos, "mainNavigationController", scene.Navigation);
				Tests.Support.Scene.Set(promos, "promoNavigationController", promoNavigation);
				Tests.Support.Scene.Set(promos, "rateAppPromo", rate);
				Prefab.Complete(promos).gameObject.SetActive(true);
				Tests.Support.Scene.Set(scene.Menu, "promoscreenShower", promos);
				scene.UntilStarted();

				Assert.True(EngineLoop.RunUntil(() => promoNavigation.TopViewController == rate && !promoNavigation.IsInTransition, 300));
				Assert.True(player.HasSeenUserRateAppToday);
				Assert.Equal(1, player.PromotypeToShowIndex);
			}
			finally
			{
				MainMenuViewController.ShowPromo = false;
			}
		}

		[Fact]
		public void ANewLoginDay_GivesTheDayBonus_OtherwiseTheConnectTeaseShowsOnceInItsCooldown()
		{
			PlayerSetup.FinishTutorial();
			PlayerData player = GameController.PlayerData;
			player.CooldownTimes.SetCooldown("dailylogin", System.DateTime.Now.AddDays(-2));
			player.CooldownTimes.SetCooldown("facebook_tease", System.DateTime.UtcNow.AddDays(-4));
			player.LoginToken = string.Empty;
			int logins = player.DailyLogins.DailyLoginCount;
			int gold = player.Currencies.currencyData.goldAmount;
			MenuScene scene = MenuScene.Started();
			int day = logins % 7 + 1;
			int bonus = GameController.DataSheet.Rewards.GetById("day_" + day + "_bonus").rewardData.goldAmount;
			Assert.Equal(logins + 1, player.DailyLogins.DailyLoginCount);
			Assert.Equal(gold + bonus, (int)player.Currencies.currencyData.goldAmount);
			Assert.False(PopupUtil.IsShowingAnyPopup);
			// Its screen comes once the menu has started, over the menu.
			Assert.Same(scene.RewardScreen, scene.Navigation.TopViewController);
			Assert.Same(scene.Menu, scene.Press(scene.RewardScreen.OnContinueClick));

			// Back on the menu the same day: the connect tease, once.
			scene.Press(scene.Menu.OnSettingsButtonClick);
			scene.BackToMenu();
			Assert.Equal(PopupUtil.POPUP_FACEBOOK_CONNECT_REWARD_PREVIEW, Scene.ShownPopup());
			Assert.True(player.CooldownTimes.IsOnCooldown("facebook_tease"));
			PopupViewController tease = scene.Popups.transform.Cast<Transform>().First(t => t.name == PopupUtil.POPUP_FACEBOOK_CONNECT_REWARD_PREVIEW).GetComponent<PopupViewController>();
			UiScene.UntilShown(tease);
			tease.OnNo();
			Assert.True(EngineLoop.RunUntil(() => !PopupUtil.IsShowingAnyPopup, 200));
			scene.Press(scene.Menu.OnSettingsButtonClick);
			scene.BackToMenu();
			Assert.False(PopupUtil.IsShowingAnyPopup);
			Assert.Equal(logins + 1, player.DailyLogins.DailyLoginCount);
		}
	}
}

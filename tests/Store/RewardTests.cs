using System;
using System.Collections.Generic;
using TSGUI;
using Tests.Support;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Store
{
	/// <summary>
	/// Rewards granted into the player data: a reward chest on the rewards screen and its doubling
	/// after a rewarded ad, the super prize and the daily login bonus.
	/// </summary>
	[Collection("Game")]
	public class RewardTests
	{
		public RewardTests(GameFixture fixture)
		{
			PlayerSetup.FinishTutorial();
		}

		/// <summary>
		/// The main menu's reward screens: the rewards screen with its double-rewards view, shown
		/// by the scene's reward manager on the menu's navigation controller.
		/// </summary>
		private sealed class RewardScene
		{
			public TSNavigationController Navigation;
			public RewardManager Rewards;
			public MultipleRewardsViewController Screen;
			public DoubleRewardsView Double;
			public TSViewController Menu;

			public static RewardScene Open()
			{
				StoreSetup.FreshMenuScene();
				StoreSetup.Make<PopupController>("PopupController").gameObject.SetActive(true);
				RewardScene s = new RewardScene();
				s.Navigation = StoreSetup.Make<TSNavigationController>("Navigation");
				s.Menu = StoreSetup.Make<TSViewController>("MainMenu", s.Navigation);
				Scene.Set(s.Navigation, "rootViewController", s.Menu);

				s.Screen = StoreSetup.Make<MultipleRewardsViewController>("MultipleRewards", s.Navigation);
				List<GiftPanel> panels = Scene.Get<List<GiftPanel>>(s.Screen, "rewardPanels");
				for (int i = 0; i < 4; i++)
				{
					GiftPanel panel = new GiftPanel();
					Prefab.Fill(panel);
					panels.Add(panel);
				}
				s.Double = StoreSetup.Make<DoubleRewardsView>("DoubleRewards", s.Screen);
				s.Double.gameObject.SetActive(true);
				Scene.Set(s.Screen, "doubleRewardsView", s.Double);

				s.Rewards = StoreSetup.Make<RewardManager>("RewardManager");
				Scene.Set(s.Rewards, "navigationController", s.Navigation);
				Scene.Set(s.Rewards, "multipleRewardsViewController", s.Screen);
				s.Rewards.gameObject.SetActive(true);
				s.Navigation.gameObject.SetActive(true);
				StoreSetup.Settle(s.Navigation);
				return s;
			}

			/// <summary>
			/// The amounts the rewards screen's panels show, by reward type.
			/// </summary>
			public Dictionary<string, string> Shown()
			{
				Dictionary<string, string> shown = new Dictionary<string, string>();
				foreach (GiftPanel panel in Scene.Get<List<GiftPanel>>(Screen, "rewardPanels"))
				{
					if (panel.ParentObj.activeSelf)
					{
						shown[panel.RewardType] = panel.AmountText.text;
					}
				}
				return shown;
			}
		}

		/// <summary>
		/// Keeps a reward's experience from reaching a new level (whose own reward would join in).
		/// </summary>
		private static void ExperienceAtLevelTwo()
		{
			StoreSetup.Player.Experience.data.experience = 100;
		}

		[Fact]
		public void RewardChest_IsGrantedOnce_Shown_AndDoubledOnceAfterAWatchedAd()
		{
			RewardScene s = RewardScene.Open();
			StoreSetup.SetMoney(0, 0);
			ExperienceAtLevelTwo();
			DataDailyQuestGrandPrize chest = StoreSetup.Sheet.DailyQuestGrandPrize.data.Find(c => c.chestType == "BRONZE");
			int done = 0;

			// What the daily quests' grand prize button hands over for its chest. Its prize wheel
			// lands on a shield here, which leaves gold, diamonds and experience to the chest.
			UnityEngine.Random.InitState(2);
			RewardManager.activeRewardChestType = StoreSetup.Sheet.DailyQuestGrandPrize.GetGrandPrizeChestTypeFromString(chest.chestType);
			s.Rewards.Reward(RewardSource.DailyQuestGrandPrizeChest, chest.rewardData, "Daily Quests", string.Empty, () => done++);
			Assert.Equal(500, StoreSetup.Gold);
			Assert.Equal(2, StoreSetup.Diamonds);
			Assert.Equal(150, (int)StoreSetup.Player.Experience.data.experience);

			EngineLoop.StandInRun(3);
			StoreSetup.Settle(s.Navigation);
			Assert.Same(s.Screen, s.Navigation.TopViewController);
			Assert.Equal("500", s.Shown()["gold"]);
			Assert.Equal("2", s.Shown()["diamond"]);
			Assert.True(s.Double.gameObject.activeSelf);

			// No ad to watch: nothing doubles.
			s.Double.OnPress_WatchRewardAd();
			EngineLoop.StandInRun(3);
			Assert.Equal(500, StoreSetup.Gold);

			DaltavikAds.StandInMakeNextRewardedAdWatched();
			s.Double.OnPress_WatchRewardAd();
			EngineLoop.StandInRun(3);
			Assert.Equal(1000, StoreSetup.Gold);
			Assert.Equal(4, StoreSetup.Diamonds);
			Assert.Equal(200, (int)StoreSetup.Player.Experience.data.experience);
			Assert.Equal("1000", s.Shown()["gold"]);
			Assert.False(s.Double.gameObject.activeSelf);

			// A second ad doubles nothing more.
			DaltavikAds.StandInMakeNextRewardedAdWatched();
			s.Double.OnPress_WatchRewardAd();
			EngineLoop.StandInRun(3);
			Assert.Equal(1000, StoreSetup.Gold);

			Assert.Equal(0, done);
			s.Screen.OnContinueClick();
			StoreSetup.Settle(s.Navigation);
			EngineLoop.StandInRun(3);
			Assert.Same(s.Menu, s.Navigation.TopViewController);
			Assert.Equal(1, done);
			Assert.False(s.Rewards.RewardScreenIsShowing);
		}

		[Fact]
		public void BoughtRewards_AreNotOfferedForDoubling_AndAMissingRewardStillFinishes()
		{
			RewardScene s = RewardScene.Open();
			StoreSetup.SetMoney(0, 0);
			s.Rewards.Reward(RewardSource.Purchase, new DataReward { goldAmount = 300 }, "Store");
			EngineLoop.StandInRun(3);
			StoreSetup.Settle(s.Navigation);
			Assert.Same(s.Screen, s.Navigation.TopViewController);
			Assert.False(s.Double.gameObject.activeSelf);
			Assert.Null(s.Rewards.DoubleShownReward());
			Assert.Equal(300, StoreSetup.Gold);
			s.Screen.OnContinueClick();
			StoreSetup.Settle(s.Navigation);

			// A reward row that is not in the sheet grants nothing, and its caller still hears
			// that it is done.
			bool done = false;
			s.Rewards.Reward(RewardSource.Other, "Store", "no_such_reward", string.Empty, () => done = true);
			EngineLoop.StandInRun(3);
			Assert.True(done);
			Assert.Equal(300, StoreSetup.Gold);
			Assert.Same(s.Menu, s.Navigation.TopViewController);
		}

		private static SuperPrizeViewController OpenSuperPrize(RewardScene s)
		{
			SuperPrizeViewController view = StoreSetup.Make<SuperPrizeViewController>("SuperPrize", s.Navigation);
			view.Prepare("Main Menu");
			s.Navigation.PushViewController(view, true);
			StoreSetup.Settle(s.Navigation);
			return view;
		}

		/// <summary>
		/// The super prize is ready after the sheet's play time (600 s of engine time); the
		/// console's cheat leaves 10 s of it. Its time check against the real clock stays: a
		/// meter whose last stamp is more than an hour old is not trusted, so a cheat on such a
		/// meter is dropped and only the next one holds.
		/// </summary>
		[Fact]
		public void SuperPrize_ReadyAfterItsPlayTime_IsClaimedOnce()
		{
			RewardScene s = RewardScene.Open();
			StoreSetup.SetMoney(0, 0);
			SuperPrize prize = Singleton<SuperPrize>.Instance;
			int target = StoreSetup.Sheet.Settings.GetInt("super_prize_target_seconds");
			Assert.Equal(600, target);
			if (!prize.IsSuperPrizeReady)
			{
				prize.SuperPrizeTo10sCheat();
				if (StoreSetup.Player.SuperPrize.SuperPrizeTime != target - 10)
				{
					prize.SuperPrizeTo10sCheat();
				}
				Assert.Equal(target - 10, StoreSetup.Player.SuperPrize.SuperPrizeTime);
			}

			SuperPrizeViewController view = OpenSuperPrize(s);
			Assert.True(EngineLoop.RunUntil(() => prize.IsSuperPrizeReady, 600));
			EngineLoop.StandInRun(15);
			Assert.True(Scene.Get<GameObject>(view, "readyContainer").activeSelf);
			Assert.Equal("00:00", Scene.Get<Text>(view, "timeLeftText").text);

			view.OnClaimButtonClick();
			view.OnClaimButtonClick();
			EngineLoop.StandInRun(3);
			// The sheet's super prize: 500 gold and 5 diamonds.
			Assert.Equal(500, StoreSetup.Gold);
			Assert.Equal(5, StoreSetup.Diamonds);
			Assert.False(prize.IsSuperPrizeReady);
			Assert.False(prize.ClaimSuperPrize("Main Menu"));
			Assert.Equal(500, StoreSetup.Gold);
			Assert.True(prize.GetTimeLeftForPrize() > target - 1);
		}

		[Fact]
		public void SuperPrizeMeter_WithAStampOverAnHourOld_IsWipedAndNotReady()
		{
			SuperPrize prize = Singleton<SuperPrize>.Instance;
			if (prize.IsSuperPrizeReady)
			{
				prize.ClaimSuperPrize("Main Menu");
			}
			prize.SuperPrizeTo10sCheat();
			prize.SuperPrizeTo10sCheat();
			Assert.Equal(590f, StoreSetup.Player.SuperPrize.SuperPrizeTime);

			// The game was away for two hours of real time.
			StoreSetup.Player.SuperPrize.lastSavedSPTimestamp = DateTime.Now.AddHours(-2).Ticks;
			EngineLoop.StandInSendToAll("OnApplicationFocus", true);
			Assert.Equal(0f, StoreSetup.Player.SuperPrize.SuperPrizeTime);

			// A cheat on a meter stamped two hours ago is dropped as well.
			StoreSetup.Player.SuperPrize.lastSavedSPTimestamp = DateTime.Now.AddHours(-2).Ticks;
			prize.SuperPrizeTo10sCheat();
			Assert.Equal(0f, StoreSetup.Player.SuperPrize.SuperPrizeTime);
			EngineLoop.StandInRun(600);
			Assert.False(prize.IsSuperPrizeReady);
		}

		private static MainMenuViewController OpenMainMenu(RewardScene s)
		{
			MainMenuViewController menu = StoreSetup.Make<MainMenuViewController>("MainMenuViewController", s.Navigation);
			Scene.Set(menu, "sceneInitializer", StoreSetup.Make<SceneInitializer>("SceneInitializer"));
			// The platform buttons stand under a parent of their own, which the menu hides.
			Transform platformButtons = Scene.Child<Transform>(menu, "PlatformButtons");
			Scene.Set(menu, "objectToGooglePlay", Scene.Child<Transform>(platformButtons, "GooglePlay").gameObject);
			PlayerStatsViewController stats = StoreSetup.Make<PlayerStatsViewController>("PlayerStats");
			Scene.Set(stats, "navController", s.Navigation);
			stats.gameObject.SetActive(true);
			Scene.Set(menu, "playerStatsViewController", stats);
			PackContentDisplay packContents = StoreSetup.Make<PackContentDisplay>("PackContentDisplay");
			packContents.gameObject.SetActive(true);
			Scene.Set(menu, "packContentsDisplay", packContents);
			s.Navigation.PushViewController(menu, true);
			StoreSetup.Settle(s.Navigation);
			EngineLoop.StandInRun(3);
			return menu;
		}

		/// <summary>
		/// The menu checks the login day when it appears and when the app regains focus: on a new
		/// day the streak grows and that day's bonus is granted, once.
		/// </summary>
		[Fact]
		public void DailyLoginBonus_OnANewDay_IsGrantedOnce()
		{
			RewardScene s = RewardScene.Open();
			StoreSetup.SetMoney(0, 0);
			PlayerData player = StoreSetup.Player;
			player.CooldownTimes.SetCooldown("dailylogin", DateTime.Now.AddDays(-1));
			player.HasUsedForcedTryoutToday = true;
			int streak = player.DailyLogins.DailyLoginCount;
			int day = streak % 7 + 1;
			DataReward bonus = StoreSetup.Sheet.Rewards.GetById("day_" + day + "_bonus").rewardData;

			MainMenuViewController menu = OpenMainMenu(s);
			Assert.Equal(streak + 1, player.DailyLogins.DailyLoginCount);
			Assert.Equal((int)bonus.goldAmount, StoreSetup.Gold);
			Assert.Equal((int)bonus.diamondAmount, StoreSetup.Diamonds);
			Assert.False(player.HasUsedForcedTryoutToday);
			Assert.Contains("\"dailyLoginCount\":" + (streak + 1), PlayerSetup.SavedPlayerJson());

			// Back to the menu from the bonus screen, and to the app later the same day: no second bonus.
			StoreSetup.Settle(s.Navigation);
			Assert.Same(s.Screen, s.Navigation.TopViewController);
			s.Screen.OnContinueClick();
			StoreSetup.Settle(s.Navigation);
			EngineLoop.StandInSendToAll("OnApplicationFocus", true);
			EngineLoop.StandInRun(3);
			Assert.Equal(streak + 1, player.DailyLogins.DailyLoginCount);
			Assert.Equal((int)bonus.goldAmount, StoreSetup.Gold);
		}
	}
}

using System;
using System.Collections.Generic;
using System.Linq;
using Tests.Support;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Daily
{
	/// <summary>
	/// The daily challenge screen's ranks: the day's leaderboard of each league, yesterday's top
	/// three, and the reward for the last day's rank.
	/// </summary>
	[Collection("Game")]
	public class LeaderboardTests : DailyTest
	{
		public LeaderboardTests(GameFixture fixture) : base(fixture)
		{
		}

		private static string Shown(string userId)
		{
			// The server names a guest "Guest " and its id's first 8 characters; the screens show
			// "Guest" as the player word.
			return "玩家 " + (userId.Length <= 8 ? userId : userId.Substring(0, 8));
		}

		[Fact]
		public void LeaderboardAndLeagues_ShowTheRanks_AndTheLastRankIsRewardedOnce()
		{
			string own = Challenge.PlayerData.DaltavikUserId;
			string first = "first" + Guid.NewGuid().ToString("N");
			string third = "third" + Guid.NewGuid().ToString("N");
			string silver = "silver" + Guid.NewGuid().ToString("N");
			Challenge.StoreRace(first, 400f, null);
			Challenge.StoreRace(own, 300.4f, null);
			Challenge.StoreRace(third, 200f, null);
			Challenge.StoreRace(silver, 900f, null, "Silver");

			// The screen opens on the player's league: its leaderboard, the player's row among it.
			DailyChallengeViewController view = DailyScenes.OpenChallengeScreen();
			Assert.True(EngineLoop.RunUntil(() => DailyScenes.Rows(view).Count == 3, 300));
			Assert.Equal(new[]
			{
				new[] { "1", Shown(first), "400m" },
				new[] { "2", Shown(own), "300m" },
				new[] { "3", Shown(third), "200m" }
			}, DailyScenes.Rows(view));
			Assert.False(Scene.Get<DailyChallengeTableViewHandler>(view, "dailychallengeTableviewHandler").transform.Cast<Transform>().First(t => t.name == "PlayerCell").gameObject.activeSelf);
			Assert.True(Scene.Get<GameObject>(view, "raceButtonParentObject").activeSelf);

			// Silver is not open at level 1: its ranks show under the lock, without the race button.
			view.OnClickedSilverLeague();
			Assert.True(EngineLoop.RunUntil(() => DailyScenes.Rows(view).Count == 1, 300));
			Assert.Equal(new[] { "1", Shown(silver), "900m" }, DailyScenes.Rows(view)[0]);
			Assert.True(Scene.Get<GameObject>(view, "notificationContainerObject").activeSelf);
			Assert.False(Scene.Get<GameObject>(view, "raceButtonParentObject").activeSelf);
			Assert.Equal("3", Scene.Get<Text>(view, "notificationPlayerLevelText").text);
			view.OnClickedBronzeLeague();
			Assert.True(EngineLoop.RunUntil(() => DailyScenes.Rows(view).Count == 3, 300));

			// The next day the player's rank 2 in Bronze is rewarded, and the screen shows
			// yesterday's top three.
			Currencies before = Currencies.Now();
			Challenge.NextDay(fixture);
			Assert.Equal(2, Challenge.Get<int>("LastRank"));
			DataReward reward = GameController.DataSheet.DailyChallengeRewards.GetRewardByRankAndLeague(2, DailyChallengeLeague.Bronze);
			Assert.Equal(new Currencies(before, reward), Currencies.Now());

			DailyScenes.Menu(true);
			view = DailyScenes.OpenChallengeScreen();
			EngineLoop.StandInRun(100);
			Assert.Equal(new[] { Shown(first), Shown(own), Shown(third) }, YesterdaysTopThree(view));

			// A day later the reward is not given again, and there are no top players of yesterday.
			before = Currencies.Now();
			Challenge.NextDay(fixture);
			Assert.Equal(before, Currencies.Now());
			DailyScenes.Menu(true);
			view = DailyScenes.OpenChallengeScreen();
			EngineLoop.StandInRun(100);
			Assert.All(YesterdaysTopThree(view), name => Assert.Equal(string.Empty, name));
			Assert.Empty(Challenge.Exceptions);
		}

		[Fact]
		public void TheScreenOpensOnTheHighestLeagueThePlayersLevelHasOpened()
		{
			string silver = "silver" + Guid.NewGuid().ToString("N");
			Challenge.StoreRace(silver, 900f, null, "Silver");
			Challenge.PlayerData.Experience.data.experience = GameController.DataSheet.UserLevels.userLevels
				.First(level => level.level == DailyChallengeModel.GetUnlockLevel(DailyChallengeLeague.Silver)).requiredXp;

			DailyChallengeViewController view = DailyScenes.OpenChallengeScreen();
			Assert.True(EngineLoop.RunUntil(() => DailyScenes.Rows(view).Count == 1, 300));
			Assert.Equal(new[] { "1", Shown(silver), "900m" }, DailyScenes.Rows(view)[0]);
			Assert.Equal(DailyChallengeLeague.Silver, Challenge.Get<DailyChallengeLeague>("league"));
			Assert.Equal("Silver League", Scene.Get<Text>(view, "titleText").text);
			List<LeagueTabObject> tabs = Scene.Get<List<LeagueTabObject>>(view, "leagueTabs");
			Assert.Equal(new[] { false, true, false }, tabs.Select(tab => tab.ActiveTab.activeSelf));
			Assert.True(Scene.Get<GameObject>(view, "raceButtonParentObject").activeSelf);
			Assert.False(Scene.Get<GameObject>(view, "notificationContainerObject").activeSelf);
			Assert.Empty(Challenge.Exceptions);
		}

		private static IEnumerable<string> YesterdaysTopThree(DailyChallengeViewController view)
		{
			return Scene.Get<List<DailyChallengeViewController.YesterdayTopPlayerEntry>>(view, "yesterdayTopPlayers")
				.Select(entry => entry.parentObj.activeSelf ? entry.playerName.text : string.Empty).ToList();
		}

		/// <summary>
		/// The player's gold, diamonds and experience.
		/// </summary>
		private struct Currencies
		{
			public float Gold;
			public float Diamonds;
			public int Experience;

			public Currencies(Currencies before, DataReward reward)
			{
				Gold = before.Gold + reward.goldAmount;
				Diamonds = before.Diamonds + reward.diamondAmount;
				Experience = before.Experience + reward.xpAmount;
			}

			public static Currencies Now()
			{
				Currencies now = new Currencies();
				now.Gold = Challenge.PlayerData.Currencies.currencyData.goldAmount;
				now.Diamonds = Challenge.PlayerData.Currencies.currencyData.diamondAmount;
				now.Experience = Challenge.PlayerData.Experience.data.experience;
				return now;
			}
		}
	}
}

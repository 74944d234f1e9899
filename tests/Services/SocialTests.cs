using System.Collections.Generic;
using System.Linq;
using Tests.Support;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;
using SceneManager = UnityEngine.SceneManagement.SceneManager;
using LoadSceneMode = UnityEngine.SceneManagement.LoadSceneMode;

namespace Tests.Services
{
	/// <summary>
	/// The platform sign-in with its achievements and leaderboard, and the Facebook login of a
	/// returning player.
	/// </summary>
	[Collection("Game")]
	public class SocialTests
	{
		public SocialTests(GameFixture game)
		{
		}

		private static PlayerData Player
		{
			get { return GameController.PlayerData; }
		}

		/// <summary>
		/// The main menu scene, fresh, with its reward manager.
		/// </summary>
		internal static RewardManager LoadMenu()
		{
			SceneManager.LoadScene(Constants.C_SCENE_MAINMENU);
			EngineLoop.Step();
			RewardManager rewards = Scene.Create<RewardManager>("RewardManager");
			rewards.gameObject.SetActive(true);
			return rewards;
		}

		private static bool SignIn(bool forced)
		{
			bool? result = null;
			Singleton<SocialAuth>.Instance.Authenticate(forced, success => result = success);
			Assert.True(EngineLoop.RunUntil(() => result.HasValue, 50));
			return result.Value;
		}

		private static IAchievement Reported(string id)
		{
			IAchievement found = null;
			Social.LoadAchievements(all => found = all.FirstOrDefault(a => a.id == id));
			return found;
		}

		[Fact]
		public void SignedIn_AnAchievementIsRewardedOnceAndReported_AndAScoreReachesTheLeaderboard()
		{
			LoadMenu();
			Social.SetSignInAvailable(true);
			Assert.True(SignIn(true));
			Assert.True(Social.localUser.authenticated);
			Assert.True(Player.didAttemptAuthentication);

			Player.Experience.data.experience = 0;
			int gold = Player.Currencies.currencyData.goldAmount;
			int diamonds = Player.Currencies.currencyData.diamondAmount;
			SocialAchievements achievements = Singleton<SocialAchievements>.Instance;
			achievements.SetAchievementProgress(AchievementIdentifier.First3StarRace);
			EngineLoop.Run(3);
			achievements.SetAchievementProgress(AchievementIdentifier.First3StarRace);
			EngineLoop.Run(3);
			Assert.Equal(gold + 100, (int)Player.Currencies.currencyData.goldAmount);
			Assert.Equal(diamonds + 2, (int)Player.Currencies.currencyData.diamondAmount);
			Assert.True(Player.Achievements.DidCompleteAchievement(AchievementIdentifier.First3StarRace));
			Assert.Equal(100.0, Reported("ach_1").percentCompleted);

			bool? submitted = null;
			Singleton<SocialLeaderboards>.Instance.SubmitScore(0, 4321, success => submitted = success);
			Assert.True(EngineLoop.RunUntil(() => submitted.HasValue, 50));
			Assert.True(submitted.Value);
			List<ScoreRankResponse> board = null;
			Singleton<SocialLeaderboards>.Instance.RetrieveScores(0, rows => board = rows);
			Assert.True(EngineLoop.RunUntil(() => board != null, 50));
			ScoreRankResponse mine = Assert.Single(board, row => row.IsUser);
			Assert.Equal(1, mine.Rank);
			Assert.Equal(4321f, mine.Score);
			Assert.Equal(Social.localUser.userName, mine.Name);
		}

		[Fact]
		public void WithoutSignIn_NothingReachesThePlatform_ButTheAchievementRewardIsStillGivenOnce()
		{
			LoadMenu();
			Social.SetSignInAvailable(false);
			try
			{
				Assert.False(SignIn(true));
				// Not forced, a second attempt in the session gives the state without signing in.
				Social.SetSignInAvailable(true);
				Assert.False(SignIn(false));
				Social.SetSignInAvailable(false);

				Player.Experience.data.experience = 0;
				int diamonds = Player.Currencies.currencyData.diamondAmount;
				Singleton<SocialAchievements>.Instance.SetAchievementProgress(AchievementIdentifier.Tutorialcomplete);
				EngineLoop.Run(3);
				Assert.Equal(diamonds + 5, (int)Player.Currencies.currencyData.diamondAmount);

				bool? submitted = null;
				Singleton<SocialLeaderboards>.Instance.SubmitScore(0, 99, success => submitted = success);
				Assert.True(EngineLoop.RunUntil(() => submitted.HasValue, 50));
				Assert.False(submitted.Value);
			}
			finally
			{
				Social.SetSignInAvailable(true);
			}
			Assert.True(SignIn(true));
			// The platform lists the game's achievement, not reported.
			Assert.Equal(0.0, Reported("ach_0").percentCompleted);

			using (GameLog log = new GameLog())
			{
				bool? submitted = null;
				Singleton<SocialLeaderboards>.Instance.SubmitScore(3, 99, success => submitted = success);
				EngineLoop.Run(2);
				Assert.False(submitted.Value);
				Assert.Contains(log.Errors, e => e.Contains("Invalid endless id"));
			}
		}

		/// <summary>
		/// Levels 3 and 5 unlock the silver and gold leagues: each gives its level's reward and
		/// reports its league's achievement, which gives its own.
		/// </summary>
		[Fact]
		public void ReachingLevels3And5_GivesTheLevelRewards_AndTheLeagueAchievements()
		{
			LoadMenu();
			int experience = Player.Experience.data.experience;
			try
			{
				Player.Experience.data.experience = 200;
				Player.Achievements.SetAchievementProgress(AchievementIdentifier.UnlockSilverLeague, 0.0);
				Player.Achievements.SetAchievementProgress(AchievementIdentifier.UnlockGoldLeague, 0.0);
				int gold = Player.Currencies.currencyData.goldAmount;
				int diamonds = Player.Currencies.currencyData.diamondAmount;

				// Level 3: 200 gold and 3 diamonds; the silver league: 500 gold and 5 diamonds.
				Player.Experience.AddExperience(100);
				EngineLoop.Run(3);
				Assert.Equal(3, Player.Experience.PlayerLevel);
				Assert.True(Player.Achievements.DidCompleteAchievement(AchievementIdentifier.UnlockSilverLeague));
				Assert.Equal(gold + 700, (int)Player.Currencies.currencyData.goldAmount);
				Assert.Equal(diamonds + 8, (int)Player.Currencies.currencyData.diamondAmount);

				// Level 5: 500 gold and 10 diamonds; the gold league: 1000 gold and 10 diamonds.
				Player.Experience.AddExperience(1200);
				EngineLoop.Run(3);
				Assert.Equal(5, Player.Experience.PlayerLevel);
				Assert.True(Player.Achievements.DidCompleteAchievement(AchievementIdentifier.UnlockGoldLeague));
				Assert.Equal(gold + 2200, (int)Player.Currencies.currencyData.goldAmount);
				Assert.Equal(diamonds + 28, (int)Player.Currencies.currencyData.diamondAmount);
			}
			finally
			{
				Player.Experience.data.experience = experience;
			}
		}

		[Fact]
		public void AReturningFacebookPlayer_IsLoggedInByTheTrigger_AndLoggingOutForgetsTheToken()
		{
			LoadMenu();
			SceneManager.LoadScene("PopupScene", LoadSceneMode.Additive);
			EngineLoop.Step();
			PopupController popups = Scene.Create<PopupController>("PopupController");
			SceneManager.MoveGameObjectToScene(popups.gameObject, SceneManager.GetSceneByName("PopupScene"));
			popups.gameObject.SetActive(true);
			SocialNetworkWrapper wrapper = Singleton<SocialNetworkWrapper>.Instance;
			string token = Player.LoginToken;
			Player.SetLoginToken("returning-player");
			try
			{
				SocialLoginTrigger trigger = new GameObject("SocialLoginTrigger").AddComponent<SocialLoginTrigger>();
				Assert.True(EngineLoop.RunUntil(() => wrapper.IsLoggingInToNetwork(TSSocialNetwork.Facebook), 200));
				Assert.Equal("social_logging_in", popups.ActivePopupIdentifier);
				string answer = null;
				wrapper.LoginToNetwork(TSSocialNetwork.Facebook, (success, response) => answer = response);
				Assert.Equal("already_loggingin", answer);

				wrapper.LogoutOfAllNetworks();
				Assert.False(wrapper.IsLoggingInToNetwork(TSSocialNetwork.Facebook));
				Assert.False(wrapper.IsLoggedInToNetwork(TSSocialNetwork.Facebook));
				Assert.Equal(string.Empty, Player.LoginToken);
				Object.Destroy(trigger.gameObject);

				// Without a token there is no one to log in again: the trigger removes itself.
				SocialLoginTrigger idle = new GameObject("SocialLoginTrigger").AddComponent<SocialLoginTrigger>();
				Assert.True(EngineLoop.RunUntil(() => idle == null, 200));
				Assert.False(wrapper.IsLoggingInToNetwork(TSSocialNetwork.Facebook));
			}
			finally
			{
				Player.SetLoginToken(token);
			}
		}
	}
}

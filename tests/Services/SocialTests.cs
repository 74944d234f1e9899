using System.Linq;
using Facebook.Unity;
using Tests.Data;
using Tests.Support;
using Tests.Ui;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;
using SceneManager = UnityEngine.SceneManagement.SceneManager;
using LoadSceneMode = UnityEngine.SceneManagement.LoadSceneMode;

namespace Tests.Services
{
	/// <summary>
	/// The platform sign-in with its achievements and leaderboard, and the Facebook login.
	/// </summary>
	[Collection("Game")]
	public class SocialTests
	{
		private readonly GameFixture game;

		public SocialTests(GameFixture game)
		{
			this.game = game;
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
		public void SignedIn_AnAchievementIsRewardedOnceAndReported_AndAScoreIsSubmitted()
		{
			LoadMenu();
			Social.StandInSetSignInAvailable(true);
			Assert.True(SignIn(true));
			Assert.True(Social.localUser.authenticated);
			Assert.True(Player.didAttemptAuthentication);

			Player.Experience.data.experience = 0;
			int gold = Player.Currencies.currencyData.goldAmount;
			int diamonds = Player.Currencies.currencyData.diamondAmount;
			SocialAchievements achievements = Singleton<SocialAchievements>.Instance;
			achievements.SetAchievementProgress(AchievementIdentifier.First3StarRace);
			EngineLoop.StandInRun(3);
			achievements.SetAchievementProgress(AchievementIdentifier.First3StarRace);
			EngineLoop.StandInRun(3);
			Assert.Equal(gold + 100, (int)Player.Currencies.currencyData.goldAmount);
			Assert.Equal(diamonds + 2, (int)Player.Currencies.currencyData.diamondAmount);
			Assert.True(Player.Achievements.DidCompleteAchievement(AchievementIdentifier.First3StarRace));
			Assert.Equal(100.0, Reported("ach_1").percentCompleted);

			bool? submitted = null;
			Singleton<SocialLeaderboards>.Instance.SubmitScore(0, 4321, success => submitted = success);
			Assert.True(EngineLoop.RunUntil(() => submitted.HasValue, 50));
			Assert.True(submitted.Value);
		}

		[Fact]
		public void WithoutSignIn_NothingReachesThePlatform_ButTheAchievementRewardIsStillGivenOnce()
		{
			LoadMenu();
			Social.StandInSetSignInAvailable(false);
			try
			{
				Assert.False(SignIn(true));
				// Not forced, a second attempt in the session gives the state without signing in.
				Social.StandInSetSignInAvailable(true);
				Assert.False(SignIn(false));
				Social.StandInSetSignInAvailable(false);

				Player.Experience.data.experience = 0;
				int diamonds = Player.Currencies.currencyData.diamondAmount;
				Singleton<SocialAchievements>.Instance.SetAchievementProgress(AchievementIdentifier.Tutorialcomplete);
				EngineLoop.StandInRun(3);
				Assert.Equal(diamonds + 5, (int)Player.Currencies.currencyData.diamondAmount);

				bool? submitted = null;
				Singleton<SocialLeaderboards>.Instance.SubmitScore(0, 99, success => submitted = success);
				Assert.True(EngineLoop.RunUntil(() => submitted.HasValue, 50));
				Assert.False(submitted.Value);
			}
			finally
			{
				Social.StandInSetSignInAvailable(true);
			}
			Assert.True(SignIn(true));
			// The platform lists the game's achievement, not reported.
			Assert.Equal(0.0, Reported("ach_0").percentCompleted);

			using (GameLog log = new GameLog())
			{
				bool? submitted = null;
				Singleton<SocialLeaderboards>.Instance.SubmitScore(3, 99, success => submitted = success);
				EngineLoop.StandInRun(2);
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
				EngineLoop.StandInRun(3);
				Assert.Equal(3, Player.Experience.PlayerLevel);
				Assert.True(Player.Achievements.DidCompleteAchievement(AchievementIdentifier.UnlockSilverLeague));
				Assert.Equal(gold + 700, (int)Player.Currencies.currencyData.goldAmount);
				Assert.Equal(diamonds + 8, (int)Player.Currencies.currencyData.diamondAmount);

				// Level 5: 500 gold and 10 diamonds; the gold league: 1000 gold and 10 diamonds.
				Player.Experience.AddExperience(1200);
				EngineLoop.StandInRun(3);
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
		public void FacebookLogin_FromTheMenusTease_KeepsTheToken_RewardsTheFirstConnectionOnce_AndASecondDeviceSyncsThePlayerData()
		{
			SocialNetworkWrapper wrapper = Singleton<SocialNetworkWrapper>.Instance;
			using (LocalData data = new LocalData(game))
			{
				try
				{
					FB.StandInUserId = NewFacebookUser();
					data.LoadSavedPlayer(SavedPlayer.Json(0));
					PlayerData firstDevice = Player;
					firstDevice.CooldownTimes.SetCooldownUtcNow("facebook_tease");
					MenuScene scene = MenuScene.Started();
					// The day's login bonus screen comes first.
					Assert.Same(scene.Menu, scene.Press(scene.RewardScreen.OnContinueClick));
					// The connect tease is due when the menu shows again; its yes logs in.
					firstDevice.CooldownTimes.SetCooldown("facebook_tease", System.DateTime.UtcNow.AddDays(-4));
					scene.Press(scene.Menu.OnSettingsButtonClick);
					scene.BackToMenu();
					PopupViewController tease = scene.Popups.transform.Cast<Transform>().First(t => t.name == PopupUtil.POPUP_FACEBOOK_CONNECT_REWARD_PREVIEW).GetComponent<PopupViewController>();
					UiScene.UntilShown(tease);
					int diamonds = firstDevice.Currencies.currencyData.diamondAmount;
					tease.OnYes();
					Assert.True(EngineLoop.RunUntil(() => wrapper.IsLoggingInToNetwork(TSSocialNetwork.Facebook), 50));
					string answer = null;
					wrapper.LoginToNetwork(TSSocialNetwork.Facebook, (success, response) => answer = response);
					Assert.Equal("already_loggingin", answer);
					Assert.True(EngineLoop.RunUntil(() => wrapper.IsLoggedInToNetwork(TSSocialNetwork.Facebook), 300));
					string token = firstDevice.LoginToken;
					Assert.False(string.IsNullOrEmpty(token));
					Assert.Equal(token, PlayerSetup.SavedPlayerData().LoginToken);
					Assert.Equal(FB.StandInUserName, wrapper.GetNameFromNetwork(TSSocialNetwork.Facebook));
					int reward = GameController.DataSheet.Rewards.GetById("facebook_connected").rewardData.diamondAmount;
					Assert.Equal(diamonds + reward, (int)firstDevice.Currencies.currencyData.diamondAmount);
					Assert.True(EngineLoop.RunUntil(() => ServerData.Player(game.Server, token) != null, 100));

					// A later launch: the saved token has the trigger log in again, with no second
					// reward, and the sync leaves the balance as it was.
					int gold = firstDevice.Currencies.currencyData.goldAmount;
					wrapper.LogoutOfAllNetworks();
					Assert.Equal(string.Empty, firstDevice.LoginToken);
					firstDevice.SetLoginToken(token);
					SceneManager.LoadScene("PopupScene", LoadSceneMode.Additive);
					SocialLoginTrigger trigger = new GameObject("SocialLoginTrigger").AddComponent<SocialLoginTrigger>();
					Assert.True(EngineLoop.RunUntil(() => trigger == null, 400));
					Assert.True(wrapper.IsLoggedInToNetwork(TSSocialNetwork.Facebook));
					Assert.Equal(token, Player.LoginToken);
					Assert.Equal(diamonds + reward, (int)Player.Currencies.currencyData.diamondAmount);
					Assert.Equal(gold, (int)Player.Currencies.currencyData.goldAmount);

					// A second device logs in to the same account and takes the server's copy in.
					wrapper.LogoutOfAllNetworks();
					int uploaded = ServerData.Player(game.Server, token).Currencies.currencyData.diamondAmount;
					data.LoadSavedPlayer(SavedPlayer.Json(5));
					PlayerData secondDevice = Player;
					bool? loggedIn = null;
					wrapper.LoginToNetwork(TSSocialNetwork.Facebook, (success, response) => loggedIn = success);
					Assert.True(EngineLoop.RunUntil(() => loggedIn.HasValue, 300));
					Assert.True(loggedIn.Value);
					Assert.NotSame(secondDevice, Player);
					Assert.Equal(token, Player.LoginToken);
					Assert.Equal(uploaded, (int)Player.Currencies.currencyData.diamondAmount);

					// Logging out forgets the token, so a later launch has no one to log in again.
					wrapper.LogoutOfAllNetworks();
					Assert.Equal(string.Empty, Player.LoginToken);
					SocialLoginTrigger idle = new GameObject("SocialLoginTrigger").AddComponent<SocialLoginTrigger>();
					Assert.True(EngineLoop.RunUntil(() => idle == null, 200));
					Assert.False(wrapper.IsLoggingInToNetwork(TSSocialNetwork.Facebook));
				}
				finally
				{
					wrapper.LogoutOfAllNetworks();
				}
			}
		}

		[Fact]
		public void ARefusedFacebookLogin_AnswersWithItsError_AndAnExpiredTokenIsReplacedByLoggingInAgain()
		{
			LoadMenu();
			UiScene.Popups();
			SocialNetworkWrapper wrapper = Singleton<SocialNetworkWrapper>.Instance;
			string bootToken = Player.LoginToken;
			FB.StandInUserId = NewFacebookUser();
			bool? loggedIn = null;
			string answer = null;
			try
			{
				FB.StandInRefusal = "permissions_declined";
				wrapper.LoginToNetwork(TSSocialNetwork.Facebook, (success, response) => { loggedIn = success; answer = response; });
				Assert.True(EngineLoop.RunUntil(() => loggedIn.HasValue, 50));
				Assert.False(loggedIn.Value);
				Assert.Equal("permissions_declined", answer);
				Assert.False(wrapper.IsLoggingInToNetwork(TSSocialNetwork.Facebook));
				Assert.False(wrapper.IsLoggedInToNetwork(TSSocialNetwork.Facebook));
				Assert.True(EngineLoop.RunUntil(() => Scene.ShownPopup() == PopupUtil.POPUP_FACEBOOK_LOGIN_FAILED, 100));
				FB.StandInRefusal = null;

				// The server refuses an expired token; the game logs in to Facebook again for a new one.
				FB.StandInExpireNextToken();
				loggedIn = null;
				using (GameLog log = new GameLog())
				{
					wrapper.LoginToNetwork(TSSocialNetwork.Facebook, (success, response) => loggedIn = success);
					Assert.True(EngineLoop.RunUntil(() => loggedIn.HasValue, 300));
					Assert.True(log.Contains("Invalid token detected"));
				}
				Assert.True(loggedIn.Value);
				Assert.False(string.IsNullOrEmpty(Player.LoginToken));
			}
			finally
			{
				FB.StandInRefusal = null;
				wrapper.LogoutOfAllNetworks();
				Player.LoginToken = bootToken;
			}
		}

		/// <summary>
		/// A Facebook account the server has not seen.
		/// </summary>
		private static string NewFacebookUser()
		{
			return "3000" + System.Guid.NewGuid().ToString("N").Substring(0, 12);
		}
	}
}

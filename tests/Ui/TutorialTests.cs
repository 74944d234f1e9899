using System.Collections.Generic;
using Tests.Support;
using UnityEngine;
using Xunit;

namespace Tests.Ui
{
	/// <summary>
	/// The first-run tutorial: started by a new player's menu, its steps in order, its end saved.
	/// </summary>
	[Collection("Game")]
	public class TutorialTests
	{
		private static readonly string[] StepIds = { "step_1", "step_2", "step_3", "step_4", "step_7", "step_9", "step_14" };

		/// <summary>
		/// A player as a first start leaves it: no saved data, no day logged in, the tutorial to play.
		/// </summary>
		private static void MakeNewPlayer()
		{
			PlayerSetup.FinishTutorial();
			IOUtil.DeleteFileAt(DataManager.playerDataLocalFileName, DataManager.playerDataLocalSubPath);
			GameController.PlayerData.didPlayTutorial = false;
			GameController.PlayerData.CooldownTimes.SetCooldown("dailylogin", new System.DateTime());
			GameController.PlayerData.DailyLogins.dailyLoginData.dailyLoginCount = 0;
			Tutorial.ShouldPlay = true;
		}

		/// <summary>
		/// The step dialogs of the scene, registered under their step ids and hidden.
		/// </summary>
		private static Dictionary<string, GameObject> StepDialogs()
		{
			Dictionary<string, GameObject> dialogs = new Dictionary<string, GameObject>();
			foreach (string id in StepIds)
			{
				GameObject dialog = new GameObject(id);
				dialog.AddComponent<SceneContainerObject>();
				dialog.SetActive(false);
				dialogs[id] = dialog;
			}
			return dialogs;
		}

		/// <summary>
		/// A trigger of a level's track that shows stepId when the tutorial is at requiredState.
		/// </summary>
		private static TriggerableTutorial Trigger(string stepId, int requiredState)
		{
			TriggerableTutorial trigger = Tests.Support.Scene.Create<TriggerableTutorial>("Tutorial " + stepId);
			trigger.gameObject.AddComponent<BoxCollider>().isTrigger = true;
			Tests.Support.Scene.Set(trigger, "stepId", stepId);
			Tests.Support.Scene.Set(trigger, "requiredTutorialState", requiredState);
			trigger.gameObject.SetActive(true);
			return trigger;
		}

		private static void RideInto(TriggerableTutorial trigger)
		{
			trigger.gameObject.StandInSendMessage("OnTriggerEnter", new GameObject("Rider").AddComponent<BoxCollider>());
		}

		[Fact]
		public void ANewPlayersStart_PlaysTheTutorial_ItsStepsAdvanceInOrder_AndItsEndIsSaved()
		{
			using (GameLog log = new GameLog())
			{
				MakeNewPlayer();
				int gold = GameController.PlayerData.Currencies.currencyData.goldAmount;
				MenuScene scene = new MenuScene();
				Dictionary<string, GameObject> dialogs = StepDialogs();
				scene.UntilStarted();

				// The menu leads a new player to the character select, which starts step 1; the day's
				// bonus the menu gave shows over it once the menu has started.
				Assert.Same(scene.RewardScreen, scene.Navigation.TopViewController);
				Assert.Equal(gold + GameController.DataSheet.Rewards.GetById("day_1_bonus").rewardData.goldAmount, (int)GameController.PlayerData.Currencies.currencyData.goldAmount);
				Assert.Same(scene.TutorialScreen, scene.Press(scene.RewardScreen.OnContinueClick));
				Assert.True(Tutorial.IsActive);
				Assert.False(Tutorial.ShouldPlay);
				Assert.Equal(1, Tutorial.Step);
				Assert.True(dialogs["step_1"].activeSelf);
				Assert.False(IOUtil.FileExists(DataManager.playerDataLocalFileName, DataManager.playerDataLocalSubPath));

				// Picking the runner: step 2 and the continue button.
				scene.TutorialScreen.OnMaleButtonClick();
				Assert.False(dialogs["step_1"].activeSelf);
				Assert.True(dialogs["step_2"].activeSelf);
				Assert.Equal(2, Tutorial.Step);
				Assert.True(scene.TutorialContinueButton.activeSelf);
				Assert.Equal("CH_Boy", GameController.PlayerData.CharacterSkinSelections.mainSelectedSkin.identifier);
				Assert.Equal(Sex.Male, GameController.PlayerData.FirstChosenCharacterSex);
				scene.TutorialScreen.Back();
				scene.Settle();
				Assert.Same(scene.TutorialScreen, scene.Navigation.TopViewController);

				// Continue: the first level of the first world is played.
				EngineLoop.StandInRun(10);
				scene.TutorialScreen.OnContinueButtonClick();
				Assert.False(dialogs["step_2"].activeSelf);
				Assert.Equal(1, (int)GameController.PlayerData.selectedLevelIndex);
				Assert.Equal(1, (int)GameController.PlayerData.SelectedWorldIndex);
				Assert.True(EngineLoop.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == Constants.C_SCENE_GAMEENDLESS, 200));
				Assert.False(IOUtil.FileExists(DataManager.playerDataLocalFileName, DataManager.playerDataLocalSubPath));

				// In the level its triggers show the next steps, each only at the step before it.
				dialogs = StepDialogs();
				TriggerableTutorial steer = Trigger("step_3", 2);
				TriggerableTutorial lean = Trigger("step_4", 3);
				RideInto(lean);
				Assert.Equal(2, Tutorial.Step);
				Assert.False(dialogs["step_4"].activeSelf);
				RideInto(steer);
				Assert.Equal(3, Tutorial.Step);
				Assert.True(dialogs["step_3"].activeSelf);
				// A trigger fires once.
				Trigger("step_4", 3);
				RideInto(lean);
				Assert.Equal(3, Tutorial.Step);

				// The screens that follow move it on; a step before the current one is refused.
				Singleton<Tutorial>.Instance.ShowStep("step_7", 7);
				Singleton<Tutorial>.Instance.ShowStep("step_4", 4);
				Assert.Equal(7, Tutorial.Step);
				Assert.False(dialogs["step_4"].activeSelf);
				Singleton<Tutorial>.Instance.HideStep("step_7");
				Singleton<Tutorial>.Instance.ShowStep("step_9", 9);
				Singleton<Tutorial>.Instance.HideStep("step_9");
				Singleton<Tutorial>.Instance.ShowStep("step_14", 14);
				Assert.True(Tutorial.IsActive);

				// The last level's trigger after the last step ends it, and the end is saved.
				RideInto(Trigger("step_15", 14));
				Assert.False(Tutorial.IsActive);
				Assert.False(Tutorial.ShouldPlay);
				Assert.Equal(0, Tutorial.Step);
				Assert.False(dialogs["step_14"].activeSelf);
				Assert.False(dialogs["step_3"].activeSelf);
				Assert.True(GameController.PlayerData.didPlayTutorial);
				Assert.True(PlayerSetup.SavedPlayerData().didPlayTutorial);
				Assert.True(log.Contains("[TUTORIAL] finished after step 14"));
				log.AssertNoExceptionsThrough("Tutorial", "TSGUI.", "MainMenuViewController");
			}
		}

		[Fact]
		public void SettingsOpenedFromTheTutorial_HaveTheirBackButton_AndTheirChangesAreSavedWhenTheTutorialEnds()
		{
			MakeNewPlayer();
			GameController.PlayerData.musicVolume = 1f;
			MenuScene scene = new MenuScene();
			Dictionary<string, GameObject> dialogs = StepDialogs();
			GameObject settingsBack = new GameObject("SettingsBack");
			settingsBack.SetActive(false);
			Tests.Support.Scene.Set(scene.Settings, "backButton", settingsBack);
			scene.UntilStarted();
			Assert.True(dialogs["step_1"].activeSelf);
			scene.Press(scene.RewardScreen.OnContinueClick);

			// While the tutorial runs, the menu's shop and the header's store and back do nothing.
			scene.Menu.OnShopButtonClick();
			scene.PlayerStats.OnGoldAddButtonClick();
			scene.Settle();
			Assert.Same(scene.TutorialScreen, scene.Navigation.TopViewController);

			scene.TutorialScreen.OnSettingsButtonClick();
			scene.Settle();
			Assert.Same(scene.Settings, scene.Navigation.TopViewController);
			Assert.True(settingsBack.activeSelf);
			Assert.False(dialogs["step_1"].activeSelf);
			Assert.Equal(1, Tutorial.Step);

			// Applied at once, but the player's data is not saved while the tutorial runs.
			scene.Settings.OnMusicButtonClick();
			Assert.Equal(0f, GameController.PlayerData.musicVolume);
			Assert.False(IOUtil.FileExists(DataManager.playerDataLocalFileName, DataManager.playerDataLocalSubPath));

			scene.Settings.OnBackButtonClick();
			scene.Settle();
			Assert.Same(scene.TutorialScreen, scene.Navigation.TopViewController);
			Assert.False(settingsBack.activeSelf);
			// Step 1 is not shown a second time.
			Assert.False(dialogs["step_1"].activeSelf);
			Assert.Equal(1, Tutorial.Step);

			scene.TutorialScreen.OnFemaleButtonClick();
			Assert.Equal(Sex.Female, GameController.PlayerData.FirstChosenCharacterSex);
			Assert.Equal("CH_Girl", GameController.PlayerData.CharacterSkinSelections.mainSelectedSkin.identifier);
			Singleton<Tutorial>.Instance.ShowStep("step_14", 14);
			Singleton<Tutorial>.Instance.HideStep("step_2");
			Assert.True(Tutorial.IsActive);
			// Hiding the last step's dialog ends it.
			Singleton<Tutorial>.Instance.HideStep("step_14");
			Assert.False(Tutorial.IsActive);
			PlayerData saved = PlayerSetup.SavedPlayerData();
			Assert.True(saved.didPlayTutorial);
			Assert.Equal(0f, saved.musicVolume);
			GameController.PlayerData.musicVolume = 1f;
		}

		[Fact]
		public void APlayedTutorial_DoesNotStartAgain_AndTheMenuStartsAsUsual()
		{
			PlayerSetup.FinishTutorial();
			GameController.PlayerData.CooldownTimes.SetCooldownUtcNow("facebook_tease");
			using (GameLog log = new GameLog())
			{
				MenuScene scene = MenuScene.Started();
				Assert.Same(scene.Menu, scene.Navigation.TopViewController);
				Assert.True(SingleSceneSingleton<WorldController>.Instance.IsInitialised);

				Singleton<Tutorial>.Instance.ShowStep("step_1", 1);
				Assert.False(Tutorial.IsActive);
				Assert.Equal(0, Tutorial.Step);
				Assert.True(log.Contains("[TUTORIAL] the tutorial was played already"));
			}
		}
	}
}

using System;
using Tests.Support;
using UnityEngine;

namespace Tests.Daily
{
	/// <summary>
	/// Each daily challenge test starts in the main menu (loaded afresh), on a challenge day of its
	/// own (the server's clock moved on a day), with the day's tracks uploaded and the player as
	/// the tutorial leaves it, at level 1, whose highest league is Bronze. It ends back in the
	/// menu, in the normal game mode, with the tutorial flags as they were.
	/// </summary>
	public abstract class DailyTest : IDisposable
	{
		protected readonly GameFixture fixture;

		private readonly bool didPlayTutorial = Challenge.PlayerData.didPlayTutorial;

		private readonly bool tutorialShouldPlay = Tutorial.ShouldPlay;

		protected DailyTest(GameFixture fixture)
		{
			this.fixture = fixture;
			PlayerSetup.FinishTutorial();
			DailyScenes.Menu(true);
			Challenge.UploadTracks("Level_0001", "Level_0004", "Endless_0001", "Endless_0002");
			Challenge.NextDay(fixture);
			Challenge.PlayerData.Experience.data.experience = 0;
			Challenge.Call("SetLeague", DailyChallengeModel.GetHighestUnlockedLeague(), true);
			Challenge.ClearLog();
		}

		public void Dispose()
		{
			GameController controller = Singleton<GameController>.Instance;
			if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != Constants.C_SCENE_MAINMENU)
			{
				controller.NavigateToMainMenuFromGame();
				EngineLoop.Step();
			}
			controller.InitializeNormalGameMode();
			controller.SetEndlessTrackData(null);
			Challenge.PlayerData.didPlayTutorial = didPlayTutorial;
			Tutorial.ShouldPlay = tutorialShouldPlay;
		}
	}
}

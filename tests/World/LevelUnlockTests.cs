using Tests.Support;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.World
{
	/// <summary>
	/// Locked levels on the map, the unlock a finished level brings, and the level gate popup.
	/// </summary>
	[Collection("Game")]
	public class LevelUnlockTests
	{
		public LevelUnlockTests(GameFixture game)
		{
		}

		[Fact]
		public void LockedLevel_CannotBeStarted_UntilTheLevelBeforeIsFinished_ThenTheReturnFromTheRaceSelectsIt()
		{
			WorldScene.FreshMenu();
			using (GameLog log = new GameLog())
			using (new Progress(selectedLevel: 3).Finished(1, 50f).Finished(2, 40f))
			{
				MenuScreens screens = MenuScreens.WithLevelSelection();
				WorldMap map = WorldMap.Create(3, 2);
				map.Open();
				PlayerData player = GameController.PlayerData;
				Assert.True(map.Level(4).Locked);

				WorldMap.Tap(map.Level(4));
				EngineLoop.StandInRun(40);
				Assert.Equal(PopupUtil.POPUP_PLAY_LEVEL, Scene.ShownPopup());
				Assert.True(map.Level(3).Selected);
				Assert.False(map.Level(4).Selected);
				Assert.Equal(3, (int)player.selectedLevelIndex);
				Assert.Same(screens.LevelSelection, screens.Top);

				// The race of level 3 ends: its time is recorded and saved; the race returns to the
				// menu, which opens the map.
				player.LevelScores.SetLevelScore(3, 900, 52f, false);
				Assert.Equal(3, player.LevelScores.GetFinishedLevelCountForWorld(1));
				Assert.Equal(0, player.LevelScores.GetFinishedLevelCountForWorld(2));
				Singleton<GameController>.Instance.SavePlayerData();
				Assert.DoesNotContain(4, PlayerSetup.SavedPlayerData().WorldmapUnlocks.unlockedLevels);
				Singleton<GameController>.Instance.InitializeNormalGameMode();
				Singleton<GameController>.Instance.NavigateToMainMenuFromGame();
				// The menu pushes the map for its token; here the map screens are made instead.
				Assert.Equal(NavigateToType.Worldmap, player.navigateToToken);
				player.navigateToToken = NavigateToType.None;
				WorldScene.FreshMenu();
				screens = MenuScreens.WithLevelSelection();
				map = WorldMap.Create(3, 2);
				map.Open();

				Assert.False(map.Level(4).Locked);
				Assert.False(WorldMap.ShowsLock(map.Level(4)));
				Assert.Equal(2, WorldMap.ShownStars(map.Level(3)));
				Assert.True(EngineLoop.RunUntil(() => map.Level(4).Selected, 100));
				Assert.False(map.Level(3).Selected);
				Assert.Equal(4, (int)player.selectedLevelIndex);
				Assert.Equal(NavigateToType.None, player.navigateToTokenTwo);
				Assert.Contains(4, PlayerSetup.SavedPlayerData().WorldmapUnlocks.unlockedLevels);
				// The avatar jumps over to the new level.
				Assert.True(EngineLoop.RunUntil(() => map.Avatar.transform.position == map.Level(4).transform.position, 100));
				log.AssertClean();
			}
		}

		[Fact]
		public void LevelGate_OpensWithBothLevels_NotAgainWhileShowing_AndClosesOnBack()
		{
			WorldScene.FreshMenu();
			using (GameLog log = new GameLog())
			using (new Progress(selectedLevel: 1))
			{
				WorldMap map = WorldMap.Create(3, 2);
				map.Open();
				Text playerLevel = Scene.Get<Text>(map.Gate, "playerLevelText");
				Text requiredLevel = Scene.Get<Text>(map.Gate, "requiredLevelText");

				map.Controller.ShowLevelGatePopup(3, 5);
				Assert.True(map.Gate.gameObject.activeSelf);
				Assert.True(map.Gate.IsShowing);
				Assert.Equal("3", playerLevel.text);
				Assert.Equal("5", requiredLevel.text);
				EngineLoop.StandInRun(30);
				Assert.Equal(1f, map.Gate.GetComponent<CanvasGroup>().alpha);

				map.Controller.ShowLevelGatePopup(4, 6);
				Assert.Equal("3", playerLevel.text);
				Assert.Equal(5, map.Gate.RequiredLevel);

				map.Gate.Back();
				Assert.True(EngineLoop.RunUntil(() => !map.Gate.gameObject.activeSelf, 100));
				Assert.False(map.Gate.IsShowing);

				map.Controller.ShowLevelGatePopup(4, 6);
				Assert.Equal("4", playerLevel.text);
				Assert.Equal("6", requiredLevel.text);
				log.AssertClean();
			}
		}
	}
}

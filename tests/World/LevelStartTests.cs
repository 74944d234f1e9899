using Tests.Support;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests.World
{
	/// <summary>
	/// Choosing a level on the map: the level selection screen takes the level, opens the ride
	/// choice for a campaign level, and its start button starts the race of that level.
	/// </summary>
	[Collection("Game")]
	public class LevelStartTests
	{
		public LevelStartTests(GameFixture game)
		{
		}

		[Fact]
		public void TappingAnOpenLevel_OpensTheRideChoice_AndStartStartsThatLevelsRace()
		{
			WorldScene.FreshMenu();
			using (GameLog log = new GameLog())
			using (new Progress(selectedLevel: 1).Finished(1, 50f).Finished(2, 40f).Finished(3, 70f))
			using (new Tests.Store.StoreSetup.Belongings())
			{
				// Level 4 recommends the quad: owned, the start offers no try-out of it.
				GameController.PlayerData.RideUnlocks.UnlockRide("RI_Quad", DaltavikWalletUtil.Reason_ItemBought, "Test");
				MenuScreens screens = MenuScreens.WithLevelSelection();
				WorldMap map = WorldMap.Create(3, 2);
				map.Open();
				PlayerData player = GameController.PlayerData;
				int normalStarts = player.NumberOfTimesStartedNormalRace;

				WorldMap.Tap(map.Level(4));
				Assert.True(map.Level(4).Selected);
				Assert.Equal(4, (int)player.selectedLevelIndex);
				Assert.Equal(2, (int)player.SelectedWorldIndex);
				// The ride choice opens half a second after the tap.
				EngineLoop.StandInRun(10);
				Assert.Same(screens.LevelSelection, screens.Top);
				Assert.True(EngineLoop.RunUntil(() => screens.Top == screens.Selection, 100));
				screens.Settle();
				Assert.Equal(LevelSelectionType.Normal, screens.Selection.SelectedLevelType);
				Assert.Equal(SelectionType.Ride, screens.Selection.SelectionType);
				// With an owned ride the start panel shows, named after the level.
				Assert.True(screens.StartView.activeSelf);
				Assert.Contains("4", screens.LevelName.text);

				screens.Start.OnStartLevelButtonNormalClicked();
				WorldScene.UntilActive(Constants.C_SCENE_GAMEENDLESS);
				GameController game = Singleton<GameController>.Instance;
				Assert.Equal(GameMode.Normal, game.GameMode);
				Assert.Equal("Level_0004", game.GetPlayerSelectedTrackResourceName());
				Assert.Equal(normalStarts + 1, player.NumberOfTimesStartedNormalRace);
				log.AssertClean();
			}
		}

		[Fact]
		public void TapEndingADrag_SelectsNothing_AndATapOnTheSelectedLevel_OpensTheRideChoiceAtOnce()
		{
			WorldScene.FreshMenu();
			using (GameLog log = new GameLog())
			using (new Progress(selectedLevel: 2).Finished(1, 50f).Finished(2, 40f))
			{
				MenuScreens screens = MenuScreens.WithLevelSelection();
				WorldMap map = WorldMap.Create(3, 2);
				map.Open();

				map.Level(3).OnPointerClick(PointerEventData.StandInCreate(dragging: true));
				map.Level(4).OnPointerClick(PointerEventData.StandInCreate(dragging: true));
				EngineLoop.StandInRun(40);
				Assert.True(map.Level(2).Selected);
				Assert.False(map.Popups.IsShowingAnyPopup);
				Assert.Same(screens.LevelSelection, screens.Top);

				WorldMap.Tap(map.Level(2));
				EngineLoop.Step();
				Assert.Same(screens.Selection, screens.Top);
				Assert.Equal(LevelSelectionType.Normal, screens.Selection.SelectedLevelType);
				Assert.Equal(2, (int)GameController.PlayerData.selectedLevelIndex);
				screens.Settle();
				log.AssertClean();
			}
		}
	}
}

using Tests.Support;
using UnityEngine;
using Xunit;

namespace Tests.World
{
	/// <summary>
	/// The world map: its level nodes with their numbers, locks and the stars of the player's best
	/// times.
	/// </summary>
	[Collection("Game")]
	public class WorldMapTests
	{
		public WorldMapTests(GameFixture game)
		{
		}

		[Fact]
		public void Map_ShowsEachLevelOfBothWorlds_WithTheStarsOfThePlayersTimes_AndOpensOnTheSelectedLevel()
		{
			WorldScene.FreshMenu();
			using (GameLog log = new GameLog())
			using (new Progress(selectedLevel: 2).Finished(1, 25f).Finished(2, 60f))
			{
				WorldMap map = WorldMap.Create(3, 2);
				map.Open();

				// Level 1 beat the three star time (30 s), level 2 only the one star time (70 s).
				Assert.Equal(new[] { "1", "2", "3", "4", "5" }, map.Nodes.ConvertAll(WorldMap.ShownNumber));
				Assert.Equal(new[] { 3, 1, -1, -1, -1 }, map.Nodes.ConvertAll(WorldMap.ShownStars));
				// Level 3 is open (level 2 has a star) and new; world 2 waits for level 3.
				Assert.Equal(new[] { false, false, false, true, true }, map.Nodes.ConvertAll(WorldMap.ShowsLock));
				Assert.Equal(new[] { false, false, false, true, true }, map.Nodes.ConvertAll(n => n.Locked));
				Assert.Equal(new[] { false, false, true, false, false }, map.Nodes.ConvertAll(WorldMap.ShowsNewGlow));
				Assert.Equal(new[] { 1, 2, 3 }, GameController.PlayerData.WorldmapUnlocks.unlockedLevels);

				// The saved level is selected; camera and avatar are on it.
				WorldLevelNode selected = map.Level(2);
				Assert.True(selected.Selected);
				Assert.Equal(Vector3.one * 1.5f, selected.transform.localScale);
				Assert.Equal(selected.transform.position, map.Avatar.transform.position);
				Assert.Equal(selected.transform.position, map.Camera.transform.localPosition);
				log.AssertClean();
			}
		}

		[Fact]
		public void LockRule_AnyFinishOpensTheNextLevel_AnUnlockRecordOpensAny_AndTheUnlockMarkerTimeOpensWithoutStars()
		{
			WorldScene.FreshMenu();
			using (new Progress(selectedLevel: 1).Finished(1, 200f).Finished(3, Constants.C_MAX_FASTESTTIME_FOR_UNLOCK))
			{
				GameController.PlayerData.WorldmapUnlocks.UnlockLevel(5);
				WorldMap map = WorldMap.Create(3, 2);
				map.Open();

				// Level 1 was finished slower than its one star time: no stars, level 2 opens all
				// the same. Level 3 holds the unlock marker time: open, shown new without stars,
				// and it does not open level 4. Level 5 has an unlock record.
				Assert.Equal(new[] { 0, -1, -1, -1, -1 }, map.Nodes.ConvertAll(WorldMap.ShownStars));
				Assert.Equal(new[] { false, false, false, true, false }, map.Nodes.ConvertAll(n => n.Locked));
				Assert.Equal(new[] { false, true, true, false, true }, map.Nodes.ConvertAll(WorldMap.ShowsNewGlow));
			}
		}

		[Fact]
		public void MapChecksItsLocksAgain_WhenPlayerDataIsLoaded()
		{
			WorldScene.FreshMenu();
			using (new Progress(selectedLevel: 1))
			{
				WorldMap map = WorldMap.Create(3, 2);
				map.Open();
				Assert.True(map.Level(2).Locked);

				GameController.PlayerData.LevelScores.SetLevelScore(1, 500, 20f, false);
				Singleton<DataManager>.Instance.OnUpdatedPlayerData();
				Assert.False(map.Level(2).Locked);
				Assert.Equal(3, WorldMap.ShownStars(map.Level(1)));
			}
		}

		[Fact]
		public void SavedLevelOutsideTheMap_SelectsTheFirstLevel()
		{
			WorldScene.FreshMenu();
			using (new Progress(selectedLevel: 9))
			{
				WorldMap map = WorldMap.Create(3, 2);
				map.Open();
				Assert.True(map.Level(1).Selected);
				Assert.Equal(map.Level(1).transform.position, map.Avatar.transform.position);
			}
		}

		[Fact]
		public void ArrowKeys_MoveToAnOpenNeighbour_AndALockedOneAsksToPlayTheLevelBefore()
		{
			WorldScene.FreshMenu();
			using (new Progress(selectedLevel: 1).Finished(1, 25f))
			{
				WorldMap map = WorldMap.Create(3, 2);
				map.Open();

				Press(KeyCode.RightArrow);
				Assert.True(map.Level(2).Selected);
				Assert.False(map.Level(1).Selected);
				Press(KeyCode.UpArrow);
				Assert.True(map.Level(2).Selected);
				Assert.False(map.Popups.IsShowingAnyPopup);

				Press(KeyCode.RightArrow);
				Assert.True(map.Level(2).Selected);
				Assert.Equal(PopupUtil.POPUP_PLAY_LEVEL, Scene.ShownPopup());
			}
		}

		private static void Press(KeyCode key)
		{
			Input.StandInSetKey(key, true);
			EngineLoop.Step();
			Input.StandInSetKey(key, false);
			EngineLoop.Step();
		}

		[Fact]
		public void LastLevelOfAWorld_IsLinkedToTheFirstOfTheNext_OnlyAtTwentyAndForty()
		{
			WorldScene.FreshMenu();
			using (new Progress(selectedLevel: 1))
			{
				WorldMap small = WorldMap.Create(3, 2);
				small.Open();
				Assert.Null(small.Level(3).Neighbors[2]);
				Assert.Null(small.Level(4).Neighbors[0]);

				WorldScene.FreshMenu();
				WorldMap map = WorldMap.Create(20, 20, 2);
				map.Open();

				Assert.Same(map.Level(21), map.Level(20).Neighbors[2]);
				Assert.Same(map.Level(20), map.Level(21).Neighbors[0]);
				Assert.Same(map.Level(41), map.Level(40).Neighbors[2]);
				Assert.Same(map.Level(40), map.Level(41).Neighbors[0]);
				Assert.Equal("42", WorldMap.ShownNumber(map.Level(42)));
			}
		}
	}
}

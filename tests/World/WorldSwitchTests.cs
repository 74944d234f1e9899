using System.Collections.Generic;
using Tests.Support;
using UnityEngine;
using Xunit;
using Scene = Tests.Support.Scene;

namespace Tests.World
{
	/// <summary>
	/// The types of the ride choice screen and where its start leads: the level creator's entries,
	/// the world picker and its two uses (a new level from the menu, the level in the editor).
	/// </summary>
	[Collection("Game")]
	public class WorldSwitchTests
	{
		public WorldSwitchTests(GameFixture game)
		{
		}

		private static List<GameObject> LockIcons(SelectWorldViewController selectWorld, SelectWorldType type)
		{
			List<GameObject> icons = new List<GameObject>();
			for (int i = 1; i <= 3; i++)
			{
				icons.Add(Scene.Child<Transform>(selectWorld.gameObject, "Lock" + i).gameObject);
			}
			Scene.Set(selectWorld, "worldLockIcons", icons);
			Scene.Set(selectWorld, "selectWorldType", type);
			return icons;
		}

		/// <summary>
		/// The level creator screen on the given tab, with the ride choice asked for, as the menu
		/// opens it.
		/// </summary>
		private static MenuScreens LevelCreatorAskingForARide(LevelCreatorViewController.LevelCreatorType tab)
		{
			MenuScreens screens = new MenuScreens();
			LevelCreatorViewController creator = Scene.Create<LevelCreatorViewController>("LevelCreatorViewController");
			creator.levelCreatorType = tab;
			Scene.Set(creator, "tabBarMenuHandler", Scene.Child<TabBarMenuHandler>(creator.gameObject, "TabBar"));
			Scene.Set(creator, "selectionViewController", screens.Selection);
			Scene.Set(creator, "selectWorldViewController", screens.SelectWorld);
			GameController.PlayerData.navigateToTokenTwo = NavigateToType.Select_Ride;
			screens.Open(creator);
			screens.Settle();
			return screens;
		}

		[Fact]
		public void CreatingALevel_LeadsThroughTheRideChoiceAndWorldPicker_ToTheEditorInAnOpenWorld()
		{
			WorldScene.FreshMenu();
			using (GameLog log = new GameLog())
			using (new Progress(selectedLevel: 1))
			{
				PlayerData player = GameController.PlayerData;
				player.selectedLocalTrackName = "MyOldTrack";
				WorldScene.Popups();
				MenuScreens screens = LevelCreatorAskingForARide(LevelCreatorViewController.LevelCreatorType.Create);
				List<GameObject> locks = LockIcons(screens.SelectWorld, SelectWorldType.Menu_Create);
				Assert.Same(screens.Selection, screens.Top);
				Assert.Equal(LevelSelectionType.LevelEditorCreate, screens.Selection.SelectedLevelType);
				Assert.True(screens.StartView.activeSelf);

				int starts = player.normalFreeStartCounter;
				screens.Start.OnStartLevelButtonNormalClicked();
				screens.Settle();
				Assert.Same(screens.SelectWorld, screens.Top);
				Assert.Equal(starts, player.normalFreeStartCounter);
				// World 1 is open; world 2 until a level of it opens; world 3 has no levels.
				Assert.Equal(new[] { false, true, true }, locks.ConvertAll(l => l.activeSelf));

				screens.SelectWorld.OnWorldButtonClick(2);
				EngineLoop.StandInRun(5);
				Assert.Equal(PopupUtil.POPUP_PLAY_LEVEL, Scene.ShownPopup());
				Assert.Equal(1, (int)player.SelectedWorldIndex);
				PopupUtil.Close(PopupUtil.POPUP_PLAY_LEVEL, false);

				// Level 4 opens on the map, which opens world 2.
				player.WorldmapUnlocks.UnlockLevel(4);
				screens.SelectWorld.OnWorldButtonClick(2);
				WorldScene.UntilActive(Constants.C_SCENE_EDITOR);
				Assert.Equal(2, (int)player.SelectedWorldIndex);
				Assert.Null(player.selectedLocalTrackName);
				Assert.Equal(NavigateToType.LevelCreator_Create, player.userCreatedSource);
				Assert.Equal(GameMode.UserCreated, Singleton<GameController>.Instance.GameMode);
				Assert.Equal(2, (int)PlayerSetup.SavedPlayerData().SelectedWorldIndex);
				log.AssertClean();
			}
		}

		[Fact]
		public void WorldPickerInTheEditor_KeepsTheLevelBeingEdited_AndReopensTheEditor()
		{
			WorldScene.FreshMenu();
			using (new Progress(selectedLevel: 1))
			{
				PlayerData player = GameController.PlayerData;
				player.selectedLocalTrackName = "MyTrack";
				player.userCreatedSource = NavigateToType.LevelCreator_New;
				WorldScene.Popups();
				MenuScreens screens = new MenuScreens();
				List<GameObject> locks = LockIcons(screens.SelectWorld, SelectWorldType.Level_Editor);
				player.WorldmapUnlocks.UnlockLevel(4);
				screens.Open(screens.SelectWorld);
				Assert.Equal(new[] { false, false, true }, locks.ConvertAll(l => l.activeSelf));

				screens.SelectWorld.OnWorldButtonClick(3);
				EngineLoop.StandInRun(5);
				Assert.Equal(PopupUtil.POPUP_PLAY_LEVEL, Scene.ShownPopup());

				screens.SelectWorld.OnWorldButtonClick(2);
				WorldScene.UntilActive(Constants.C_SCENE_EDITOR);
				Assert.Equal(2, (int)player.SelectedWorldIndex);
				Assert.Equal("MyTrack", player.selectedLocalTrackName);
				Assert.Equal(NavigateToType.LevelCreator_New, player.userCreatedSource);
				Assert.Equal("MyTrack", Singleton<GameController>.Instance.GetPlayerSelectedTrackResourceName());
			}
		}

		[Fact]
		public void DownloadedLevel_FromTheLevelCreator_StartsItsUserCreatedRace()
		{
			WorldScene.FreshMenu();
			using (GameLog log = new GameLog())
			using (new Progress(selectedLevel: 1))
			{
				PlayerData player = GameController.PlayerData;
				player.selectedLocalTrackName = "DownloadedTrack";
				MenuScreens screens = LevelCreatorAskingForARide(LevelCreatorViewController.LevelCreatorType.Download);
				Assert.Equal(LevelSelectionType.UserCreated, screens.Selection.SelectedLevelType);
				int starts = player.normalFreeStartCounter;

				screens.Start.OnStartLevelButtonNormalClicked();
				WorldScene.UntilActive(Constants.C_SCENE_GAMEUSERCREATED);
				Assert.Equal(starts + 1, player.normalFreeStartCounter);
				Assert.Equal(GameMode.UserCreated, Singleton<GameController>.Instance.GameMode);
				Assert.Equal("DownloadedTrack", Singleton<GameController>.Instance.GetPlayerSelectedTrackResourceName());
				log.AssertClean();
			}
		}

		[Fact]
		public void BrowsingRidesFromTheLevelSelection_ShowsNoStart_ForAnOwnedRide()
		{
			WorldScene.FreshMenu();
			using (GameLog log = new GameLog())
			using (new Progress(selectedLevel: 1))
			{
				MenuScreens screens = MenuScreens.WithLevelSelection();
				screens.LevelSelection.NavigateToRideSelect();
				screens.Settle();
				EngineLoop.StandInRun(30);
				Assert.Same(screens.Selection, screens.Top);
				Assert.Equal(LevelSelectionType.None, screens.Selection.SelectedLevelType);
				Assert.False(screens.StartView.activeSelf);
				log.AssertClean();
			}
		}

		[Theory]
		[InlineData(LevelSelectionType.DailyChallenge, Constants.C_SCENE_GAMEENDLESS, GameMode.DailyChallenge)]
		[InlineData(LevelSelectionType.LevelEditorEdit, Constants.C_SCENE_EDITOR, GameMode.UserCreated)]
		public void StartOfTheRideChoice_LeadsWhereItsLevelTypeSays(LevelSelectionType type, string scene, GameMode mode)
		{
			WorldScene.FreshMenu();
			using (new Progress(selectedLevel: 1))
			{
				WorldScene.Popups();
				MenuScreens screens = new MenuScreens();
				screens.Open(screens.SelectWorld);
				screens.Selection.SetSelection(type, SelectionType.Ride);
				screens.Navigation.PushViewController(screens.Selection, true);
				screens.Settle();
				EngineLoop.StandInRun(30);
				Assert.True(screens.StartView.activeSelf);

				screens.Start.OnStartLevelButtonNormalClicked();
				WorldScene.UntilActive(scene);
				Assert.Equal(mode, Singleton<GameController>.Instance.GameMode);
			}
		}
	}
}

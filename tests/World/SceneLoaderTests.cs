using System;
using System.Collections.Generic;
using Tests.Support;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Scene = Tests.Support.Scene;

namespace Tests.World
{
	/// <summary>
	/// The loaders that add the map scenes to the level selection and the race background to a
	/// scene, each holding back its scene's initializer until its scene is in.
	/// </summary>
	[Collection("Game")]
	public class SceneLoaderTests
	{
		public SceneLoaderTests(GameFixture game)
		{
		}

		/// <summary>
		/// The scenes loaded while it is alive, with the mode and frame of each.
		/// </summary>
		private sealed class LoadRecorder : IDisposable
		{
			public readonly List<string> Names = new List<string>();
			public readonly List<int> Frames = new List<int>();

			public LoadRecorder()
			{
				SceneManager.sceneLoaded += OnLoaded;
			}

			private void OnLoaded(UnityEngine.SceneManagement.Scene scene, LoadSceneMode mode)
			{
				Assert.Equal(LoadSceneMode.Additive, mode);
				Names.Add(scene.name);
				Frames.Add(Time.frameCount);
			}

			public void Dispose()
			{
				SceneManager.sceneLoaded -= OnLoaded;
			}
		}

		private static SceneInitializer Initializer()
		{
			SceneInitializer initializer = Scene.Create<SceneInitializer>("SceneInitializer");
			initializer.gameObject.SetActive(true);
			return initializer;
		}

		private static LevelSelectionLoader LevelSelectionLoader(SceneInitializer initializer, params string[] sceneNames)
		{
			LevelSelectionLoader loader = Scene.Create<LevelSelectionLoader>("LevelSelectionLoader");
			Scene.Set(loader, "scenesForTR", new LevelSelectionLoader.IPSpecificScenes { GameType = GameType.ThrillRush, sceneNames = new List<string>(sceneNames) });
			Scene.Set(loader, "scenesForOG", new LevelSelectionLoader.IPSpecificScenes { GameType = GameType.OG, sceneNames = new List<string> { "OtherEditionMap" } });
			Scene.Set(loader, "scenesForUSA", new LevelSelectionLoader.IPSpecificScenes { GameType = GameType.USA, sceneNames = new List<string> { "OtherEditionMap" } });
			Scene.Set(loader, "sceneInitializer", initializer);
			loader.gameObject.SetActive(true);
			return loader;
		}

		private static IngameBackgroundLoader BackgroundLoader(SceneInitializer initializer, bool async, bool onlyFromItsScene = false, string startingScene = null)
		{
			IngameBackgroundLoader loader = Scene.Create<IngameBackgroundLoader>("IngameBackgroundLoader");
			Scene.Set(loader, "sceneInitializer", initializer);
			Scene.Set(loader, "LoadSceneMode", LoadSceneMode.Additive);
			Scene.Set(loader, "LoadAsync", async);
			Scene.Set(loader, "onlyWhenStartingFromCurrentScene", onlyFromItsScene);
			Scene.Set(loader, "startingSceneName", startingScene);
			loader.gameObject.SetActive(true);
			return loader;
		}

		private static string Background(int world)
		{
			return "GameBackground_World_" + world + (GameController.IsLowEndDevice ? "_lowend" : "");
		}

		private static int Loaded(string sceneName)
		{
			int count = 0;
			for (int i = 0; i < SceneManager.sceneCount; i++)
			{
				if (SceneManager.GetSceneAt(i).name == sceneName)
				{
					count++;
				}
			}
			return count;
		}

		[Fact]
		public void LevelSelectionLoader_AddsItsEditionsMapScenesOneAfterTheOther_AndReportsThem()
		{
			Assert.Equal(GameType.ThrillRush, Constants.GAME_TYPE);
			WorldScene.FreshMenu();
			using (GameLog log = new GameLog())
			using (LoadRecorder loads = new LoadRecorder())
			{
				SceneInitializer initializer = Initializer();
				LevelSelectionLoader(initializer, Constants.C_SCENE_LEVELSELECTION, "", Constants.C_SCENE_LEVELSELECTION_WORLD_1, Constants.C_SCENE_LEVELSELECTION_WORLD_2);
				Assert.False(initializer.IsInitialized);

				Assert.True(EngineLoop.RunUntil(() => initializer.IsInitialized, 100));
				Assert.Equal(new[] { Constants.C_SCENE_LEVELSELECTION, Constants.C_SCENE_LEVELSELECTION_WORLD_1, Constants.C_SCENE_LEVELSELECTION_WORLD_2 }, loads.Names);
				Assert.True(loads.Frames[0] < loads.Frames[1] && loads.Frames[1] < loads.Frames[2]);
				Assert.Equal(Constants.C_SCENE_MAINMENU, SceneManager.GetActiveScene().name);
				Assert.Equal(0, Loaded("OtherEditionMap"));
				log.AssertClean();
			}
		}

		[Fact]
		public void LevelSelectionLoader_SkipsScenesAlreadyIn_AndLoadsNothingWhileTheTutorialIsToBePlayed()
		{
			WorldScene.FreshMenu();
			SceneManager.LoadScene(Constants.C_SCENE_LEVELSELECTION, LoadSceneMode.Additive);
			EngineLoop.Step();
			using (LoadRecorder loads = new LoadRecorder())
			{
				SceneInitializer initializer = Initializer();
				LevelSelectionLoader(initializer, Constants.C_SCENE_LEVELSELECTION, Constants.C_SCENE_LEVELSELECTION_WORLD_1);
				Assert.True(EngineLoop.RunUntil(() => initializer.IsInitialized, 100));
				Assert.Equal(new[] { Constants.C_SCENE_LEVELSELECTION_WORLD_1 }, loads.Names);
				Assert.Equal(1, Loaded(Constants.C_SCENE_LEVELSELECTION));
			}

			WorldScene.FreshMenu();
			Tutorial.ShouldPlay = true;
			try
			{
				using (LoadRecorder loads = new LoadRecorder())
				{
					SceneInitializer initializer = Initializer();
					LevelSelectionLoader(initializer, Constants.C_SCENE_LEVELSELECTION);
					EngineLoop.StandInRun(10);
					Assert.Empty(loads.Names);
					Assert.True(initializer.IsInitialized);
				}
			}
			finally
			{
				Tutorial.ShouldPlay = false;
			}
		}

		[Fact]
		public void BackgroundLoader_AddsTheSelectedWorldsBackground_AndReportsIt()
		{
			WorldScene.FreshMenu();
			using (GameLog log = new GameLog())
			using (new Progress(selectedLevel: 4))
			using (LoadRecorder loads = new LoadRecorder())
			{
				GameController.PlayerData.SelectedWorldIndex = 2;
				SceneInitializer initializer = Initializer();
				BackgroundLoader(initializer, async: true);
				Assert.True(EngineLoop.RunUntil(() => loads.Names.Count > 0, 100));
				Assert.Equal(new[] { Background(2) }, loads.Names);
				Assert.True(initializer.IsInitialized);
				Assert.Equal(Constants.C_SCENE_MAINMENU, SceneManager.GetActiveScene().name);

				// A second loader finds the background in and loads nothing.
				BackgroundLoader(Initializer(), async: true);
				EngineLoop.StandInRun(10);
				Assert.Equal(1, Loaded(Background(2)));
				log.AssertClean();
			}
		}

		[Fact]
		public void BackgroundLoader_WithoutASelectedWorld_PicksOneAndKeepsIt_TheEditorsScenesTakeWorldOne()
		{
			WorldScene.FreshMenu();
			using (new Progress(selectedLevel: 1))
			{
				PlayerData player = GameController.PlayerData;
				using (LoadRecorder loads = new LoadRecorder())
				{
					player.SelectedWorldIndex = 0;
					SceneInitializer initializer = Initializer();
					BackgroundLoader(initializer, async: false);
					Assert.True(EngineLoop.RunUntil(() => loads.Names.Count > 0, 100));
					Assert.True(initializer.IsInitialized);
					int world = player.SelectedWorldIndex;
					Assert.InRange(world, 1, 3);
					Assert.Equal(new[] { Background(world) }, loads.Names);
				}

				SceneManager.LoadScene(Constants.C_SCENE_EDITOR);
				EngineLoop.Step();
				using (LoadRecorder loads = new LoadRecorder())
				{
					player.SelectedWorldIndex = 0;
					BackgroundLoader(Initializer(), async: false);
					EngineLoop.StandInRun(5);
					Assert.Equal(1, (int)player.SelectedWorldIndex);
					Assert.Equal(new[] { Background(1) }, loads.Names);
				}
			}
		}

		[Fact]
		public void BackgroundLoader_SetToItsStartingScene_LoadsOnlyWhenThatSceneIsActive()
		{
			WorldScene.FreshMenu();
			using (new Progress(selectedLevel: 1))
			using (LoadRecorder loads = new LoadRecorder())
			{
				GameController.PlayerData.SelectedWorldIndex = 1;
				SceneInitializer initializer = Initializer();
				BackgroundLoader(initializer, async: false, onlyFromItsScene: true, startingScene: Constants.C_SCENE_GAMEENDLESS);
				EngineLoop.StandInRun(10);
				Assert.Empty(loads.Names);
				Assert.True(initializer.IsInitialized);

				BackgroundLoader(initializer, async: false, onlyFromItsScene: true, startingScene: Constants.C_SCENE_MAINMENU);
				Assert.True(EngineLoop.RunUntil(() => loads.Names.Count > 0, 100));
				Assert.Equal(new[] { Background(1) }, loads.Names);
				Assert.True(initializer.IsInitialized);
			}
		}
	}
}

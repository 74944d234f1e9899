using System;
using System.Collections.Generic;
using TSGUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Scene = Tests.Support.Scene;
using SceneManager = UnityEngine.SceneManagement.SceneManager;

namespace Tests.World
{
	/// <summary>
	/// The player's world map progress (scores, unlocks, selected level) swapped for an empty one
	/// while a test runs, and put back after.
	/// </summary>
	public sealed class Progress : IDisposable
	{
		private readonly PlayerLevelScoreModel scores;
		private readonly PlayerWorldmapUnlocksModel unlocks;
		private readonly int selectedLevel;
		private readonly int selectedWorld;

		public Progress(int selectedLevel)
		{
			PlayerData player = GameController.PlayerData;
			scores = player.LevelScores;
			unlocks = player.WorldmapUnlocks;
			this.selectedLevel = player.selectedLevelIndex;
			selectedWorld = player.SelectedWorldIndex;
			player.LevelScores = new PlayerLevelScoreModel();
			player.WorldmapUnlocks = new PlayerWorldmapUnlocksModel();
			player.selectedLevelIndex = selectedLevel;
			Assert.False(player.HasVIPSubscription);
		}

		/// <summary>
		/// A finished run of the level, recorded as the race's end records it.
		/// </summary>
		public Progress Finished(int level, float time)
		{
			GameController.PlayerData.LevelScores.SetLevelScore(level, 1000, time, false);
			return this;
		}

		public void Dispose()
		{
			PlayerData player = GameController.PlayerData;
			player.LevelScores = scores;
			player.WorldmapUnlocks = unlocks;
			player.selectedLevelIndex = selectedLevel;
			player.SelectedWorldIndex = selectedWorld;
		}
	}

	/// <summary>
	/// The level selection scenes as their files hold them: the map scenes of worlds 1 and 2
	/// (a node container each, registered by the scene's name), the map's controller, camera and
	/// avatar, the level gate popup and the scene's popup controller.
	/// </summary>
	public sealed class WorldMap
	{
		public WorldController Controller;
		public LevelGateViewController Gate;
		public PopupController Popups;
		public WorldCamera Camera;
		public WorldAvatar Avatar;
		public readonly List<WorldLevelNode> Nodes = new List<WorldLevelNode>();

		/// <summary>
		/// The map with worldSizes[i] nodes in world i + 1, nodes 10 units apart along x.
		/// </summary>
		public static WorldMap Create(params int[] worldSizes)
		{
			WorldMap map = new WorldMap();
			map.Popups = WorldScene.Popups();
			RewardManager rewards = Scene.Create<RewardManager>("RewardManager");
			rewards.gameObject.SetActive(true);

			map.Camera = Scene.Create<WorldCamera>("WorldCamera");
			Scene.Set(map.Camera, "BoundsLower", new Vector3(-1000f, -1000f, -1000f));
			map.Camera.BoundsUpper = new Vector3(1000f, 1000f, 1000f);
			Scene.Set(map.Camera, "Smoothing", 0.1f);
			map.Camera.gameObject.SetActive(true);
			map.Avatar = Scene.Create<WorldAvatar>("WorldAvatar");
			Scene.Set(map.Avatar, "JumpHeight", 2f);
			Scene.Set(map.Avatar, "JumpDuration", 0.4f);
			map.Avatar.gameObject.SetActive(true);

			WorldScene.Registered(Constants.C_SCENE_LEVELSELECTION);
			for (int w = 0; w < worldSizes.Length; w++)
			{
				GameObject world = WorldScene.Registered("Level_selection_world" + (w + 1));
				LevelNodesContainer container = world.AddComponent<LevelNodesContainer>();
				WorldLevelNode previous = null;
				for (int i = 0; i < worldSizes[w]; i++)
				{
					WorldLevelNode node = Node(new Vector3(10f * map.Nodes.Count, 0f, 0f));
					node.transform.SetParent(world.transform, true);
					if (previous != null)
					{
						previous.Neighbors[2] = node;
						node.Neighbors[0] = previous;
					}
					previous = node;
					container.levelNodes.Add(node);
					map.Nodes.Add(node);
				}
			}
			foreach (WorldLevelNode node in map.Nodes)
			{
				node.gameObject.SetActive(true);
			}

			map.Gate = Scene.Create<LevelGateViewController>("LevelGate");
			Scene.Set(map.Gate, "playerLevelText", Scene.Child<Text>(map.Gate.gameObject, "PlayerLevel"));
			Scene.Set(map.Gate, "requiredLevelText", Scene.Child<Text>(map.Gate.gameObject, "RequiredLevel"));
			map.Gate.gameObject.AddComponent<CanvasGroup>();

			map.Controller = Scene.Create<WorldController>("WorldController");
			Scene.Set(map.Controller, "levelGatePopup", map.Gate);
			map.Controller.gameObject.SetActive(true);
			return map;
		}

		private static WorldLevelNode Node(Vector3 position)
		{
			GameObject go = new GameObject("LevelNode");
			go.SetActive(false);
			go.transform.position = position;
			go.AddComponent<SphereCollider>();
			WorldLevelNode node = go.AddComponent<WorldLevelNode>();
			node.Neighbors = new WorldLevelNode[4];
			Scene.Set(node, "IndexText", Scene.Child<Text>(go, "Index"));
			Scene.Set(node, "SelectedScale", 1.5f);

			WorldLevelNodeStars stars = Scene.Child<WorldLevelNodeStars>(go, "Stars");
			WorldLevelNodeStar[] starObjects = new WorldLevelNodeStar[3];
			for (int s = 0; s < 3; s++)
			{
				starObjects[s] = Scene.Child<WorldLevelNodeStar>(stars.gameObject, "Star" + s);
				// As the editor saved it: a star that is off shows its off image only.
				Image on = Scene.Child<Image>(starObjects[s].gameObject, "On");
				on.enabled = false;
				Scene.Set(starObjects[s], "ImageOn", on);
				Scene.Set(starObjects[s], "ImageOff", Scene.Child<Image>(starObjects[s].gameObject, "Off"));
			}
			Scene.Set(stars, "StarObjects", starObjects);
			// A row without a rating is saved hidden.
			CanvasGroup starsGroup = stars.gameObject.AddComponent<CanvasGroup>();
			starsGroup.alpha = 0f;
			Scene.Set(stars, "CanvasGroup", starsGroup);

			WorldLevelNodeGeometry geometry = Scene.Child<WorldLevelNodeGeometry>(go, "Geometry");
			// Saved locked, as a node starts: the locked mesh shows.
			MeshRenderer unlockedMesh = Scene.Child<MeshRenderer>(geometry.gameObject, "Unlocked");
			unlockedMesh.enabled = false;
			Scene.Set(geometry, "_Locked", true);
			Scene.Set(geometry, "LockedMesh", Scene.Child<MeshRenderer>(geometry.gameObject, "Locked"));
			Scene.Set(geometry, "UnlockedMesh", unlockedMesh);
			Scene.Set(node, "StarsObject", stars);
			Scene.Set(node, "GeometryObject", geometry);
			Scene.Set(node, "NewLevelEffect", Scene.Child<GlowRingAnimation>(go, "NewLevel"));
			return node;
		}

		/// <summary>
		/// What the menu does once the map scenes are loaded: the controller gathers and numbers
		/// the nodes; its start then locks them and selects the player's level.
		/// </summary>
		public void Open()
		{
			Assert.True(WorldController.HasWorldLevelselectionsLoaded());
			Controller.Init();
			EngineLoop.StandInRun(3);
		}

		public WorldLevelNode Level(int identifier)
		{
			return Nodes[identifier - 1];
		}

		/// <summary>
		/// The stars a node shows lit; -1 when its star row is hidden.
		/// </summary>
		public static int ShownStars(WorldLevelNode node)
		{
			WorldLevelNodeStars stars = Scene.Get<WorldLevelNodeStars>(node, "StarsObject");
			if (Scene.Get<CanvasGroup>(stars, "CanvasGroup").alpha == 0f)
			{
				return -1;
			}
			int lit = 0;
			foreach (WorldLevelNodeStar star in Scene.Get<WorldLevelNodeStar[]>(stars, "StarObjects"))
			{
				Assert.Equal(star.On, Scene.Get<Image>(star, "ImageOn").enabled);
				Assert.Equal(!star.On, Scene.Get<Image>(star, "ImageOff").enabled);
				lit += star.On ? 1 : 0;
			}
			return lit;
		}

		/// <summary>
		/// Whether the node shows its lock (the locked mesh rendered, the open one not).
		/// </summary>
		public static bool ShowsLock(WorldLevelNode node)
		{
			WorldLevelNodeGeometry geometry = Scene.Get<WorldLevelNodeGeometry>(node, "GeometryObject");
			bool locked = Scene.Get<MeshRenderer>(geometry, "LockedMesh").enabled;
			Assert.NotEqual(locked, Scene.Get<MeshRenderer>(geometry, "UnlockedMesh").enabled);
			return locked;
		}

		public static bool ShowsNewGlow(WorldLevelNode node)
		{
			return Scene.Get<GlowRingAnimation>(node, "NewLevelEffect").Visible;
		}

		public static string ShownNumber(WorldLevelNode node)
		{
			return Scene.Get<Text>(node, "IndexText").text;
		}

		/// <summary>
		/// A tap on the node, as the event system hands it on.
		/// </summary>
		public static void Tap(WorldLevelNode node)
		{
			node.OnPointerClick(PointerEventData.StandInCreate());
		}
	}

	/// <summary>
	/// Scene objects and player state the world tests share.
	/// </summary>
	public static class WorldScene
	{
		/// <summary>
		/// Loads the main menu scene again, so the scene objects earlier tests left are gone, and
		/// marks the tutorial played, as a player past it has it.
		/// </summary>
		public static void FreshMenu()
		{
			SceneManager.LoadScene(Constants.C_SCENE_MAINMENU);
			EngineLoop.Step();
			GameController.PlayerData.didPlayTutorial = true;
			Tutorial.ShouldPlay = false;
			Assert.False(Tutorial.IsActive);
		}

		public static GameObject Registered(string name)
		{
			GameObject go = new GameObject(name);
			go.AddComponent<SceneContainerObject>();
			return go;
		}

		/// <summary>
		/// The scene's popup controller with the popup that tells to play the level before.
		/// </summary>
		public static PopupController Popups()
		{
			PopupViewController popup = Scene.Create<PopupViewController>(PopupUtil.POPUP_PLAY_LEVEL);
			Scene.Set(popup, "popupData", new PopupData());
			PopupController controller = Scene.Create<PopupController>("PopupController");
			Scene.Set(controller, "popups", new List<PopupViewController> { popup });
			controller.gameObject.SetActive(true);
			return controller;
		}

		/// <summary>
		/// An active navigation controller with its root screen shown.
		/// </summary>
		public static TSNavigationController Navigation(TSViewController root)
		{
			TSNavigationController navigation = Scene.Create<TSNavigationController>("Navigation");
			Scene.Set(navigation, "rootViewController", root);
			navigation.gameObject.SetActive(true);
			Settle(navigation);
			return navigation;
		}

		public static void Settle(TSNavigationController navigation)
		{
			EngineLoop.Step();
			Assert.True(EngineLoop.RunUntil(() => !navigation.IsInTransition, 300), "the transition did not end");
			EngineLoop.Step();
		}

		/// <summary>
		/// Runs frames until the scene is the active one.
		/// </summary>
		public static void UntilActive(string sceneName)
		{
			Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == sceneName, 300), sceneName + " was not loaded");
		}
	}
}

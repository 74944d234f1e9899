using System;
using System.Collections.Generic;
using Tests.Game;
using Tests.Support;
using TSGUI;
using UnityEngine;
using SceneManager = UnityEngine.SceneManagement.SceneManager;

namespace Tests.Daily
{
	/// <summary>
	/// The scenes of a daily challenge as their files would hold them (scenes and prefabs are not
	/// written): the main menu's popups and reward manager, and the race scene with its track
	/// manager (the track pieces in its prefab cache), the racing player, the rival ghost, the
	/// race screen with the game over and daily challenge results screens shown over it, and the
	/// level manager. A prefab's screens have every plain UI reference set (Prefab).
	/// </summary>
	internal sealed class DailyScenes
	{
		public const float PieceLength = RacePrefabs.PieceLength;

		public LevelManager Level;
		public TrackManager Track;
		public PhysicalPlayer Rider;
		public TSNavigationController Navigation;
		public GameHUDViewController Hud;
		public GameOverNoLivesViewController GameOverView;
		public IngameDailyChallengeViewController ResultsView;

		#region Main menu

		/// <summary>
		/// The main menu (loaded again when asked, as coming back to it does), with the objects of
		/// its scene the daily challenge uses: the popups and the reward manager.
		/// </summary>
		public static void Menu(bool reload = false)
		{
			if (reload || SceneManager.GetActiveScene().name != Constants.C_SCENE_MAINMENU)
			{
				Singleton<GameController>.Instance.LoadMainMenuScene(false, false);
				EngineLoop.StandInRun(2);
			}
			if (!SingleSceneSingleton<PopupController>.Exists)
			{
				Prefab.Complete(Scene.Create<PopupController>("PopupController")).gameObject.SetActive(true);
			}
			if (!SingleSceneSingleton<RewardManager>.Exists)
			{
				Scene.Create<RewardManager>("RewardManager").gameObject.SetActive(true);
			}
			EngineLoop.Step();
		}

		/// <summary>
		/// The menu's daily challenge screen, shown over the menu's first screen: its match list
		/// (the leaderboard, with a pinned row for the player), the league tabs and the slots of
		/// yesterday's top three.
		/// </summary>
		public static DailyChallengeViewController OpenChallengeScreen()
		{
			TSNavigationController navigation = Scene.Create<TSNavigationController>("MenuNavigation");
			TSViewController root = new GameObject("MainMenuView").AddComponent<TSViewController>();
			root.gameObject.SetActive(false);
			root.transform.SetParent(navigation.transform, false);
			Scene.Set(navigation, "rootViewController", root);

			GameObject go = new GameObject("DailyChallengeView");
			go.SetActive(false);
			go.transform.SetParent(navigation.transform, false);
			DailyChallengeViewController view = go.AddComponent<DailyChallengeViewController>();

			GameObject cells = new GameObject("Cells");
			cells.SetActive(false);
			cells.transform.SetParent(go.transform, false);
			DailyChallengeTableViewHandler table = Scene.Child<DailyChallengeTableViewHandler>(go, "MatchList");
			Scene.Set(table, "cellPrefab", Prefab.Complete(Scene.Child<DailyChallengeTableViewCell>(cells, "Cell")));
			Scene.Set(table, "playerCell", Prefab.Complete(Scene.Child<DailyChallengeTableViewCell>(table.gameObject, "PlayerCell")));
			GameObject scroller = new GameObject("Scroller");
			scroller.transform.SetParent(table.transform, false);
			scroller.AddComponent<UnityEngine.UI.ScrollRect>();
			Scene.Set(table, "enhancedScroller", scroller.AddComponent<EnhancedUI.EnhancedScroller.EnhancedScroller>());
			Prefab.Complete(table);
			Scene.Set(view, "dailychallengeTableviewHandler", table);

			List<LeagueTabObject> tabs = new List<LeagueTabObject>();
			foreach (DailyChallengeLeague league in new[] { DailyChallengeLeague.Bronze, DailyChallengeLeague.Silver, DailyChallengeLeague.Gold })
			{
				LeagueTabObject tab = Scene.Child<LeagueTabObject>(go, league + "Tab");
				Scene.Set(tab, "league", league);
				tabs.Add(Prefab.Complete(tab));
			}
			Scene.Set(view, "leagueTabs", tabs);
			List<DailyChallengeViewController.YesterdayTopPlayerEntry> topPlayers = new List<DailyChallengeViewController.YesterdayTopPlayerEntry>();
			for (int rank = 1; rank <= 3; rank++)
			{
				DailyChallengeViewController.YesterdayTopPlayerEntry entry = new DailyChallengeViewController.YesterdayTopPlayerEntry();
				entry.parentObj = new GameObject("Yesterday" + rank);
				entry.parentObj.transform.SetParent(go.transform, false);
				entry.playerlevelParentObj = Scene.Child<Transform>(entry.parentObj, "Level").gameObject;
				entry.playerName = Scene.Child<UnityEngine.UI.Text>(entry.parentObj, "Name");
				entry.playerLevel = Scene.Child<UnityEngine.UI.Text>(entry.playerlevelParentObj, "LevelText");
				topPlayers.Add(entry);
			}
			Scene.Set(view, "yesterdayTopPlayers", topPlayers);
			Prefab.Complete(view);

			navigation.gameObject.SetActive(true);
			EngineLoop.RunUntil(() => navigation.TopViewController == root && !navigation.IsInTransition, 100);
			navigation.PushViewController(view, false);
			return view;
		}

		/// <summary>
		/// The rows the match list shows, in list order: rank, name and score as their labels read.
		/// </summary>
		public static List<string[]> Rows(DailyChallengeViewController view)
		{
			DailyChallengeTableViewHandler table = Scene.Get<DailyChallengeTableViewHandler>(view, "dailychallengeTableviewHandler");
			EnhancedUI.EnhancedScroller.EnhancedScroller scroller = Scene.Get<EnhancedUI.EnhancedScroller.EnhancedScroller>(table, "enhancedScroller");
			List<string[]> rows = new List<string[]>();
			foreach (DailyChallengeTableViewCell cell in scroller.GetComponentsInChildren<DailyChallengeTableViewCell>())
			{
				rows.Add(Labels(cell));
			}
			return rows;
		}

		public static string[] Labels(DailyChallengeTableViewCell cell)
		{
			return new[] { Scene.Get<UnityEngine.UI.Text>(cell, "rank").text, Scene.Get<UnityEngine.UI.Text>(cell, "playername").text, Scene.Get<UnityEngine.UI.Text>(cell, "score").text };
		}

		#endregion

		#region Race

		/// <summary>
		/// Starts the day's race of the player's league as the challenge screen (which puts the
		/// race's tracks in place) and then the selection screen's start button do, makes the race
		/// scene's objects once it has loaded and runs until the race is on. This build's daily
		/// challenge is the distance race; the builds whose challenge is the score race start in
		/// that game mode instead, which scoreChallenge puts in place.
		/// </summary>
		public static DailyScenes StartRace(bool scoreChallenge = false)
		{
			Challenge.Call("InsertEndlessTrackForSelectedDailyChallengeRace");
			GameController controller = Singleton<GameController>.Instance;
			controller.InitializeDailyChallengeGameMode();
			if (scoreChallenge)
			{
				Scene.Set(controller, "gameMode", GameMode.DailyScoreChallenge);
			}
			controller.StartCampaignGameFromMenu();
			if (!EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == Constants.C_SCENE_GAMEENDLESS, 100))
			{
				throw new InvalidOperationException("The race scene did not load");
			}
			DailyScenes race = new DailyScenes();
			race.Build();
			if (!EngineLoop.RunUntil(() => race.Level.IsLevelLoaded && race.Level.IsTimerRunning, 600))
			{
				throw new InvalidOperationException("The race did not start");
			}
			return race;
		}

		private void Build()
		{
			GameObject prefabs = new GameObject("Prefabs");
			prefabs.SetActive(false);

			Navigation = Scene.Create<TSNavigationController>("Navigation");
			Hud = View<GameHUDViewController>("GameHUD");
			GameOverView = View<GameOverNoLivesViewController>("GameOver");
			ResultsView = View<IngameDailyChallengeViewController>("DailyChallengeResults");
			Scene.Set(ResultsView, "particleToTargetEmitterPrefab", Scene.Child<ParticleToTargetEmitter>(prefabs, "CoinParticles"));
			Scene.Set(Navigation, "rootViewController", Hud);
			UIParticleMoveToPlayer particles = Scene.Create<UIParticleMoveToPlayer>("UIParticles");
			Camera backgroundCamera = Scene.Create<Camera>("BackgroundCamera");
			BackgroundCamera background = backgroundCamera.gameObject.AddComponent<BackgroundCamera>();
			foreach (string probes in new[] { "BackgroundProbes", "ForegroundProbes", "EditorBGProbes" })
			{
				Scene.Set(background, probes, Scene.Child<LightProbes>(backgroundCamera.gameObject, probes));
			}

			Track = Scene.Create<TrackManager>("TrackManager");
			Scene.Set(Track, "segmentSets", new List<TrackSegmentSet> { RacePrefabs.SegmentSet("World 1") });
			Dictionary<string, Piece> pieceCache = Scene.Get<Dictionary<string, Piece>>(Track, "cachedPiecePrefabs");
			foreach (string source in new[] { "Start", "Straight", "Ramp", "CheckPoint", "Finish" })
			{
				pieceCache["Track Data/Pieces/" + source] = Piece(prefabs, source);
			}
			Scene.Set(Track, "endlessStartPiece", (TrackPiece)pieceCache["Track Data/Pieces/Start"]);
			Scene.Set(Track, "timeTrialStartPiece", (TrackPiece)pieceCache["Track Data/Pieces/Start"]);

			Player player = RaceScene.CreatePlayer();
			Rider = player.PhysicalPlayer;

			Level = Scene.Create<LevelManager>("LevelManager");
			Scene.Set(Level, "player", player);
			Scene.Set(Level, "gameHUD", Hud);
			Scene.Set(Level, "gameOverViewController", GameOverView);
			Scene.Set(Level, "dailyChallengeViewController", ResultsView);
			Scene.Set(Level, "ghostPrefab", RacePrefabs.Ghost(prefabs));

			foreach (Component component in new Component[] { particles, backgroundCamera, Track, player, Level, Navigation })
			{
				component.gameObject.SetActive(true);
			}
		}

		private T View<T>(string name) where T : TSViewController
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			go.transform.SetParent(Navigation.transform, false);
			return Prefab.Complete(go.AddComponent<T>());
		}

		/// <summary>
		/// A track piece (RacePrefabs.BarePiece) whose straight holds a plank halfway that breaks as
		/// the rider passes.
		/// </summary>
		private static TrackPiece Piece(GameObject holder, string source)
		{
			TrackPiece piece = RacePrefabs.BarePiece(holder, source);
			if (source == "Straight")
			{
				Destructible plank = RacePrefabs.TallTrigger(piece.gameObject, "Plank", PieceLength / 2f).gameObject.AddComponent<Destructible>();
				Scene.Set(plank, "Identifier", "Plank");
			}
			return piece;
		}

		/// <summary>
		/// The ghost racing in the scene, once the level has added it.
		/// </summary>
		public GhostPlayer SpawnedGhost
		{
			get { return Scene.Get<GhostPlayer>(Level, "ghost"); }
		}

		/// <summary>
		/// The rider rides on along the track at the given speed. The physics stand-in does not
		/// hold a body up on the track, so it flies above it, clear of the ramps ahead.
		/// </summary>
		public void Ride(float speed)
		{
			Rider.Rigidbody.position += Vector3.up * 200f;
			Rider.Rigidbody.velocity = Vector3.right * speed;
		}

		/// <summary>
		/// The rider rides on along the track at its height at the given speed (through the
		/// checkpoints' and planks' triggers).
		/// </summary>
		public void RideAlong(float speed)
		{
			Rider.Rigidbody.velocity = Vector3.right * speed;
		}

		/// <summary>
		/// The rider drops far below the track.
		/// </summary>
		public void Fall()
		{
			Rider.Rigidbody.position = new Vector3(Rider.Rigidbody.position.x, -500f, 0f);
		}

		/// <summary>
		/// Runs until the screen is on top of the race navigation.
		/// </summary>
		public bool WaitForView(TSViewController view, int maxFrames)
		{
			return EngineLoop.RunUntil(() => Navigation.TopViewController == view && !Navigation.IsInTransition, maxFrames);
		}

		#endregion
	}
}

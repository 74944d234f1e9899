using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Tests.Support;
using TSGUI;
using UnityEngine;
using UnityEngine.UI;
using SceneManager = UnityEngine.SceneManagement.SceneManager;

namespace Tests.Game
{
	/// <summary>
	/// The race scene (GameEndless) as its scene file would hold it, made once the game has loaded the
	/// (empty) scene: the level manager with the race screen and the screens shown over it, the
	/// track manager with a track segment set per world, the reward manager and the racing player.
	/// The prefabs the game loads by path are registered where the game keeps what it loaded: the
	/// track pieces in the track manager's prefab cache (the start piece also where the daily races
	/// keep it), the characters and rides in the resource loader's cache. "Ramp" has no prefab, so
	/// the track gets the game's placeholder for it.
	/// The physics stand-in does not hold bodies up on mesh colliders, so the racing body floats
	/// (no gravity) at the height of the start line; the pieces' triggers reach down to it.
	/// </summary>
	internal sealed class RaceScene : IDisposable
	{
		public const float PieceLength = RacePrefabs.PieceLength;

		public static readonly string[] PieceSources = { "Start", "Straight", "CheckPoint", "Finish" };

		public static readonly string[] CharacterIds = { "CH_Boy", "CH_Girl", "CH_Hero", Constants.SUPERHERO_BOY_IDENTIFIER, Constants.SUPERHERO_GIRL_IDENTIFIER };

		public static readonly string[] RideIds = { "RI_Bike", "RI_Quad", "RI_Rocket", Constants.SUPERHERO_BOY_RIDE_IDENTIFIER };

		public LevelManager Level;
		public TrackManager Track;
		public Player Player;
		public GameHUDViewController Hud;
		public TSNavigationController Navigation;
		public PowerupViewController PowerupView;
		public GameOverNoLivesViewController GameOverView;
		public TSViewController ResultsView;
		public TSViewController PauseView;
		public readonly Dictionary<PowerupType, PowerupContainer> PowerupContainers = new Dictionary<PowerupType, PowerupContainer>();

		private GameObject prefabs;
		private string sceneName;
		private readonly List<string> registeredResources = new List<string>();

		public PhysicalPlayer Rider
		{
			get { return Player.PhysicalPlayer; }
		}

		public static PlayerData PlayerData
		{
			get { return GameController.PlayerData; }
		}

		public static GameController Controller
		{
			get { return Singleton<GameController>.Instance; }
		}

		/// <summary>
		/// Where the game finds a level's bundled ghost recording (a resource of the build).
		/// </summary>
		public static string BundledRecordingFile(string levelName)
		{
			return Path.Combine(AppContext.BaseDirectory, "Resources", "IPSpecific", "Track Data", "Recordings", levelName + ".bytes");
		}

		#region Starting

		/// <summary>
		/// The player as the tutorial leaves it (played, so the player data is saved) races the
		/// given campaign level in the normal game mode, started from the menu, up to the level's
		/// start (the powerup screen, or the race itself when the level opens without it).
		/// </summary>
		public static RaceScene StartCampaignLevel(int level, bool withGhost = false, bool withObstacles = false)
		{
			PlayerSetup.FinishTutorial();
			PlayerData.selectedLevelIndex = level;
			Controller.InitializeNormalGameMode();
			return Open(Controller.StartCampaignGameFromMenu, Constants.C_SCENE_GAMEENDLESS, withGhost, withObstacles);
		}

		/// <summary>
		/// The daily distance race over the given tracks, started from the menu.
		/// </summary>
		public static RaceScene StartDailyChallenge(params string[] tracks)
		{
			PlayerSetup.FinishTutorial();
			Controller.InitializeDailyChallengeGameMode();
			Controller.SetEndlessTrackData(tracks);
			return Open(Controller.StartCampaignGameFromMenu, Constants.C_SCENE_GAMEENDLESS, false, false);
		}

		/// <summary>
		/// The player's selected user created level, loaded as the ride selection's start button
		/// loads a downloaded one.
		/// </summary>
		public static RaceScene StartUserCreatedLevel()
		{
			Controller.InitializeUserCreatedGameMode();
			return Open(() => Controller.LoadUserCreatedScene(false, true), Constants.C_SCENE_GAMEUSERCREATED, false, false);
		}

		/// <summary>
		/// Starts the race with the given call, waits for the race scene to load, then makes its
		/// objects and waits until the level is loaded.
		/// </summary>
		private static RaceScene Open(Action startRace, string sceneName, bool withGhost, bool withObstacles)
		{
			bool loaded = false;
			UnityEngine.Events.UnityAction<UnityEngine.SceneManagement.Scene, UnityEngine.SceneManagement.LoadSceneMode> onLoaded = (scene, mode) =>
			{
				loaded |= scene.name == sceneName;
			};
			SceneManager.sceneLoaded += onLoaded;
			try
			{
				startRace();
				Check(EngineLoop.RunUntil(() => loaded, 100), "the race scene did not load");
			}
			finally
			{
				SceneManager.sceneLoaded -= onLoaded;
			}

			RaceScene race = new RaceScene { sceneName = sceneName };
			race.Build(withGhost, withObstacles);
			Check(EngineLoop.RunUntil(() => race.Level.IsLevelLoaded && race.Level.GameState == GameState.Playing, 600), "the level did not load");
			EngineLoop.StandInRun(3);
			return race;
		}

		/// <summary>
		/// The player's scores without the given level's, as if it had never been finished.
		/// </summary>
		public static void ClearLevelScore(int level)
		{
			PlayerLevelScoreModel scores = new PlayerLevelScoreModel();
			scores.levelScores.AddRange(PlayerData.LevelScores.levelScores.Where(s => s.levelIdentifier != level));
			PlayerData.LevelScores = scores;
		}

		private static void Check(bool condition, string message)
		{
			if (!condition)
			{
				throw new InvalidOperationException(message);
			}
		}

		#endregion

		#region Building

		private void Build(bool withGhost, bool withObstacles)
		{
			prefabs = RacePrefabs.Holder();
			RegisterRiders();

			// The race screen at the root of the navigation, the other screens shown over it.
			Navigation = Scene.Create<TSNavigationController>("Navigation");
			Hud = AddView<GameHUDViewController>("GameHUD");
			PauseView = AddView<TSViewController>("Pause");
			PowerupView = AddView<PowerupViewController>("Powerups");
			ResultsView = AddView<TSViewController>("Results");
			GameOverView = AddView<GameOverNoLivesViewController>("GameOver");
			SetTexts(GameOverView, "restartFromLastCheckpoint", "restartFromNextCheckpoint", "restartCheckpointDiamondsCostText", "playerDiamondsAmountText");
			foreach (string field in new[] { "adRestartToCheckpointButton", "diamondRestartToCheckpointButton", "menuButton", "retryButtonRightSide" })
			{
				Scene.Set(GameOverView, field, Scene.Child<Button>(GameOverView.gameObject, field));
			}
			Scene.Set(GameOverView, "checkpointRestartParentObj", Scene.Child<Transform>(GameOverView.gameObject, "CheckpointRestart").gameObject);
			SetTexts(Hud, "timeText", "distanceText", "scoreText", "coinsText");
			Scene.Set(Hud, "pauseViewController", PauseView);
			Scene.Set(Navigation, "rootViewController", Hud);
			foreach (PowerupType type in new[] { PowerupType.Shield, PowerupType.CoinDoubler, PowerupType.SuperHero })
			{
				PowerupContainers[type] = CreatePowerupContainer(type);
			}

			RewardManager rewards = Scene.Create<RewardManager>("RewardManager");

			Track = Scene.Create<TrackManager>("TrackManager");
			Scene.Set(Track, "segmentSets", new List<TrackSegmentSet> { RacePrefabs.SegmentSet("World 1"), RacePrefabs.SegmentSet("World 2") });
			Dictionary<string, Piece> pieceCache = Scene.Get<Dictionary<string, Piece>>(Track, "cachedPiecePrefabs");
			foreach (string source in PieceSources)
			{
				pieceCache["Track Data/Pieces/" + source] = RacePrefabs.Piece(prefabs, source, withObstacles);
			}
			TrackPiece start = (TrackPiece)pieceCache["Track Data/Pieces/Start"];
			Scene.Set(Track, "endlessStartPiece", start);
			Scene.Set(Track, "timeTrialStartPiece", start);

			Player = CreatePlayer();

			Level = Scene.Create<LevelManager>("LevelManager");
			Scene.Set(Level, "player", Player);
			Scene.Set(Level, "gameHUD", Hud);
			Scene.Set(Level, "powerupViewController", PowerupView);
			Scene.Set(Level, "gameOverViewController", GameOverView);
			Scene.Set(Level, "resultsViewController", ResultsView);
			if (withGhost)
			{
				Scene.Set(Level, "ghostPrefab", RacePrefabs.Ghost(prefabs));
			}

			rewards.gameObject.SetActive(true);
			Track.gameObject.SetActive(true);
			Player.gameObject.SetActive(true);
			Level.gameObject.SetActive(true);
			Navigation.gameObject.SetActive(true);
		}

		private T AddView<T>(string name) where T : TSViewController
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			go.transform.SetParent(Navigation.transform, false);
			return go.AddComponent<T>();
		}

		private static void SetTexts(Component target, params string[] fields)
		{
			foreach (string field in fields)
			{
				Scene.Set(target, field, Scene.Child<Text>(target.gameObject, field));
			}
		}

		/// <summary>
		/// One offer of the powerup screen, with the parts that show how it can be had.
		/// </summary>
		private PowerupContainer CreatePowerupContainer(PowerupType type)
		{
			PowerupContainer container = Scene.Child<PowerupContainer>(PowerupView.gameObject, type.ToString());
			Scene.Set(container, "powerupType", type);
			SetTexts(container, "powerupNameText", "diamondCostText", "amountIndicatorText", "IAPPriceText");
			Scene.Set(container, "powerupImage", Scene.Child<Image>(container.gameObject, "powerupImage"));
			foreach (string field in new[] { "amountIndicator", "watchAdContainer", "buyWithDiamondsContainer", "getFreeContainer", "buyIAPContainer", "purchasedContainer" })
			{
				Scene.Set(container, field, Scene.Child<Transform>(container.gameObject, field).gameObject);
			}
			return container;
		}

		/// <summary>
		/// The racing player: a body (the ride's layer) with a shield bubble, and the containers the
		/// character and the ride are put in.
		/// </summary>
		public static Player CreatePlayer()
		{
			Player player = Scene.Create<Player>("Player");
			GameObject body = new GameObject("PhysicalPlayer");
			body.transform.SetParent(player.transform, false);
			body.layer = LayerMask.NameToLayer("Ride");
			Rigidbody rigidbody = body.AddComponent<Rigidbody>();
			Scene.Set(rigidbody, "m_UseGravity", false);
			Scene.Set(body.AddComponent<SphereCollider>(), "m_Radius", 0.5f);
			PhysicalPlayer physical = body.AddComponent<PhysicalPlayer>();
			SphereCollider shield = Scene.Child<SphereCollider>(body, "Shield");
			Scene.Set(shield, "m_Radius", 1.5f);
			shield.gameObject.SetActive(false);
			physical.ShieldCollider = shield;

			player.PhysicalPlayer = physical;
			player.characterContainer = Scene.Child<Transform>(body, "Character");
			player.rideContainer = Scene.Child<Transform>(body, "Ride");
			return player;
		}

		/// <summary>
		/// Characters and rides the game loads from "Player/Characters/id" and "Player/Rides/id",
		/// put in the resource loader's cache as their loads would leave them.
		/// </summary>
		private void RegisterRiders()
		{
			Dictionary<string, UnityEngine.Object> cache = Scene.Get<Dictionary<string, UnityEngine.Object>>(Singleton<ResourceLoader>.Instance, "loadedResources");
			foreach (string id in CharacterIds)
			{
				cache["Player/Characters/" + id] = RacePrefabs.Character(prefabs, id);
				registeredResources.Add("Player/Characters/" + id);
			}
			foreach (string id in RideIds)
			{
				cache["Player/Rides/" + id] = RacePrefabs.Ride(prefabs, id);
				registeredResources.Add("Player/Rides/" + id);
			}
		}

		#endregion

		#region Racing

		/// <summary>
		/// Continues past the powerup screen the level opens with, which starts the race.
		/// </summary>
		public void ContinueFromPowerups()
		{
			Check(WaitForView(PowerupView), "the powerup screen did not show");
			PowerupView.OnContinueButtonClick();
			EngineLoop.RunUntil(() => !Navigation.IsInTransition, 100);
		}

		/// <summary>
		/// Holds the race screen's forward button until the condition holds (or the frames run
		/// out), then lets go.
		/// </summary>
		public bool DriveUntil(Func<bool> done, int maxFrames)
		{
			Hud.OnForwardPressed(true);
			bool reached = EngineLoop.RunUntil(done, maxFrames);
			Hud.OnForwardPressed(false);
			return reached;
		}

		/// <summary>
		/// The rider turns over and comes down head first, at rest, on the track piece under it.
		/// </summary>
		public void CrashHeadFirst()
		{
			float x = Rider.transform.position.x;
			Bounds surface = Track.trackContainers.SelectMany(c => c.GetComponentsInChildren<TrackPiece>())
				.Select(p => p.GetComponent<MeshCollider>().bounds)
				.First(b => b.min.x <= x && b.max.x >= x);
			Rider.Rigidbody.velocity = Vector3.zero;
			Rider.Rigidbody.rotation = Quaternion.Euler(0f, 0f, 180f);
			Rider.Rigidbody.position = new Vector3(x, surface.max.y + 3f, 0f);
			EngineLoop.Step();
			Rider.Rigidbody.position = new Vector3(x, surface.max.y + 1f, 0f);
			EngineLoop.Step();
		}

		/// <summary>
		/// Runs frames until the screen is on top of the race navigation.
		/// </summary>
		public bool WaitForView(TSViewController view, int maxFrames = 300)
		{
			return EngineLoop.RunUntil(() => Navigation.TopViewController == view && !Navigation.IsInTransition, maxFrames);
		}

		/// <summary>
		/// The checkpoints of the track (not its start or finish), from the first to the last.
		/// </summary>
		public CheckPoint[] Checkpoints()
		{
			return Track.trackContainers[0].GetComponentsInChildren<CheckPoint>()
				.Where(c => c.GetType() == typeof(CheckPoint))
				.OrderBy(c => c.transform.position.x).ToArray();
		}

		public Vector3 StartLinePosition
		{
			get { return Track.trackContainers[0].GetComponentInChildren<StartLine>().transform.position; }
		}

		#endregion

		/// <summary>
		/// Leaves the race for the main menu, as its quit button does, and takes the riders out of
		/// the resource loader's cache again.
		/// </summary>
		public void Dispose()
		{
			if (SceneManager.GetActiveScene().name == sceneName)
			{
				Controller.NavigateToMainMenuFromGame();
				EngineLoop.Step();
			}
			// No menu is made after: the screens it would open are dropped.
			GameController.PlayerData.navigateToToken = NavigateToType.None;
			GameController.PlayerData.navigateToTokenTwo = NavigateToType.None;
			GameController.ResumeGame();
			Controller.InitializeNormalGameMode();
			Controller.SetEndlessTrackData(null);
			foreach (string path in registeredResources)
			{
				Singleton<ResourceLoader>.Instance.Unload(path);
			}
		}
	}
}

using System;
using System.Collections;
using System.Collections.Generic;
using TSGUI;
using UnityEngine;

/// <summary>
/// Runs a level in the race scene. It builds the track for the game mode through the track
/// manager, puts the player (or, when watching, the ghost) at the start, and then keeps the run:
/// game time, furthest distance, checkpoints and restarts, score and pickups, powerups, crashes
/// and the finish with its rewards.
/// </summary>
public class LevelManager : SingleSceneSingleton<LevelManager>
{
	private const string RECORDINGS_PATH = "Track Data/Recordings/";
	private const string TEMPLATE_TRACK = "TEMPLATE";
	private const string SHARED_LEVEL_PREFIX = "UCL_";
	private const string DOWNLOADED_TRACK = "ucl_downloaded";

	[Header("Scene")]
	[SerializeField]
	private Player player;
	[SerializeField]
	private MainCamera mainCamera;
	[SerializeField]
	private GameHUDViewController gameHUD;
	[Tooltip("Set in the level editor's scene.")]
	[SerializeField]
	private bool isLevelEditorScene;

	[Header("Ghost")]
	[SerializeField]
	private GhostPlayer ghostPrefab;
	[SerializeField]
	private GhostIndicator ghostIndicator;

	[Header("Views")]
	[SerializeField]
	private PowerupViewController powerupViewController;
	[SerializeField]
	private GameOverNoLivesViewController gameOverViewController;
	[SerializeField]
	private IngameDailyChallengeViewController dailyChallengeViewController;
	[SerializeField]
	private TSViewController resultsViewController;

	[Header("Timing")]
	[Tooltip("Seconds between a crash and the game over screen.")]
	[SerializeField]
	private float gameOverDelay = 1.5f;
	[Tooltip("Seconds between the finish and the results screen.")]
	[SerializeField]
	private float resultsDelay = 1f;
	[Tooltip("Seconds the shield keeps protecting after it has taken a hit.")]
	[SerializeField]
	private float shieldGraceTime = 1f;

	/// <summary>
	/// Score of the current run.
	/// </summary>
	[NonSerialized]
	public ScoreManager scoreManager = new ScoreManager();

	/// <summary>
	/// Raised with true when the coin doubler turns on (coins show doubled) and false when a new
	/// level starts without it.
	/// </summary>
	public event Action<bool> onCoinMaterialsUpdate;

	/// <summary>
	/// Identifier of the checkpoint a restart goes back to; null or empty means the start.
	/// </summary>
	[HideInInspector]
	public string currentCheckpointIdentifier;

	/// <summary>
	/// Checkpoint a skip-ahead restart goes to, chosen by the game over screen.
	/// </summary>
	[HideInInspector]
	public string nextCheckpointIdentifier;

	/// <summary>
	/// Set when the player cannot get past a part of the track (the ride is too weak for an
	/// obstacle), so the game over screen offers to restart from the next checkpoint.
	/// </summary>
	[HideInInspector]
	public bool needToSkipCheckpoint;

	private GameState gameState = GameState.Playing;
	private float gameTime;
	private bool isTimerRunning;
	private float furthestDistance;
	private int retriesFromStart;
	private int retriesFromCheckpoint;
	private bool isLevelLoaded;
	private bool isLevelEditorTesting;

	private float checkpointGameTime;
	private int checkpointCoins;
	private Vector3 checkpointPosition;
	private Quaternion checkpointRotation = Quaternion.identity;
	private float timeLimit;
	private bool wasInsideTrackBounds;

	private int coinsCollected;
	private bool diamondCollected;

	private bool coinDoublerIsActive;
	private bool shieldIsActive;
	private bool superHeroPowerupIsActive;
	private string characterBeforeSuperHero;
	private string rideBeforeSuperHero;

	private GhostPlayer ghost;
	private GhostRecorder ghostRecorder;
	private Coroutine endOfRunRoutine;
	private Coroutine shieldRoutine;
	private Coroutine powerupScreenRoutine;

	private GameController GameController
	{
		get { return Singleton<GameController>.Instance; }
	}

	private PlayerData PlayerData
	{
		get { return GameController.PlayerData; }
	}

	private ParsedDataSheet DataSheet
	{
		get { return GameController.DataSheet; }
	}

	private TrackManager TrackManager
	{
		get { return SingleSceneSingleton<TrackManager>.Exists ? SingleSceneSingleton<TrackManager>.Instance : null; }
	}

	#region State

	public GameState GameState
	{
		get { return gameState; }
	}

	/// <summary>
	/// Seconds raced in this run; a restart from a checkpoint goes back to the time it was
	/// reached.
	/// </summary>
	public float GameTime
	{
		get { return gameTime; }
	}

	public bool IsTimerRunning
	{
		get { return isTimerRunning; }
	}

	/// <summary>
	/// The furthest x the racer (or the watched ghost) has reached in this run.
	/// </summary>
	public float FurthestDistance
	{
		get { return furthestDistance; }
	}

	public int RetriesFromStart
	{
		get { return retriesFromStart; }
	}

	public int RetriesFromCheckpoint
	{
		get { return retriesFromCheckpoint; }
	}

	/// <summary>
	/// The score counted so far, without the points still waiting for a landing.
	/// </summary>
	public int CurrentTrialScore
	{
		get { return scoreManager.NormalTrialScore; }
	}

	public int CoinsCollected
	{
		get { return coinsCollected; }
	}

	public bool CoinDoublerIsActive
	{
		get { return coinDoublerIsActive; }
	}

	public bool ShieldIsActive
	{
		get { return shieldIsActive; }
	}

	public bool SuperHeroPowerupIsActive
	{
		get { return superHeroPowerupIsActive; }
	}

	/// <summary>
	/// True once the track is built and the first run is set up.
	/// </summary>
	public bool IsLevelLoaded
	{
		get { return isLevelLoaded; }
	}

	/// <summary>
	/// True in the level editor, where the track is built to be edited.
	/// </summary>
	public bool IsLevelEditor
	{
		get { return isLevelEditorScene || SingleSceneSingleton<LevelEditor>.Exists; }
	}

	/// <summary>
	/// True while a level is raced from within the level editor.
	/// </summary>
	public bool IsLevelEditorTesting
	{
		get { return IsLevelEditor && isLevelEditorTesting; }
	}

	public MainCamera MainCamera
	{
		get
		{
			if (mainCamera == null)
			{
				mainCamera = FindObjectOfType<MainCamera>();
			}
			return mainCamera;
		}
	}

	/// <summary>
	/// The racing player's body; null while a ghost is watched or there is no player.
	/// </summary>
	public PhysicalPlayer PhysicalPlayer
	{
		get
		{
			if (player == null || GameController.IsObserving)
			{
				return null;
			}
			return player.PhysicalPlayer;
		}
	}

	/// <summary>
	/// Whether a collider that touched something on the track belongs to the racing player; false
	/// for anything else (ghosts, debris, other riders) and outside a level.
	/// </summary>
	public static bool IsRacingPlayer(Collider other)
	{
		if (other == null || !Exists)
		{
			return false;
		}

		PhysicalPlayer player = other.GetComponentInParent<PhysicalPlayer>();
		return player != null && player == Instance.PhysicalPlayer;
	}

	#endregion

	#region Unity functions

	protected override void Awake()
	{
		SetInstance(this);
	}

	private IEnumerator Start()
	{
		while (GameController.DataSheet == null || GameController.PlayerData == null)
		{
			yield return null;
		}

		if (player == null)
		{
			player = FindObjectOfType<Player>();
		}
		if (gameHUD == null)
		{
			gameHUD = FindObjectOfType<GameHUDViewController>();
		}

		Singleton<InputController>.Instance.SetControls(false);

		if (TrackManager != null)
		{
			yield return TrackManager.LoadAllASync(GetTracksToLoad());

			if (!IsLevelEditor)
			{
				if (GameController.GameMode == GameMode.DailyChallenge)
				{
					yield return StartCoroutine(TrackManager.InitializeEndlessModeRoutine());
				}
				else if (GameController.GameMode == GameMode.DailyScoreChallenge)
				{
					yield return StartCoroutine(TrackManager.InitializeTimeModeRoutine());
				}
			}
		}
		else
		{
			Debug.LogError("LevelManager: the scene has no TrackManager, no track is built.");
		}

		timeLimit = GetTimeLimit();
		InitializePlayer();
		SpawnGhost();

		if (onCoinMaterialsUpdate != null)
		{
			onCoinMaterialsUpdate(coinDoublerIsActive);
		}

		isLevelLoaded = true;

		if (IsLevelEditor)
		{
			// The editor builds the track to edit it; a race starts only when it is tested.
			SetPlayerVisible(false);
			yield break;
		}

		ResetGame(true, GameController.DoStartGameAction, true);
	}

	private void Update()
	{
		if (!isLevelLoaded)
		{
			return;
		}

		if (GameController.IsPaused)
		{
			if (gameState == GameState.Playing)
			{
				gameState = GameState.Paused;
			}
			return;
		}

		if (gameState == GameState.Paused)
		{
			gameState = GameState.Playing;
		}

		if (!isTimerRunning || gameState != GameState.Playing)
		{
			return;
		}

		gameTime += Time.deltaTime;

		Transform tracked = GetTrackedTransform();
		if (tracked == null)
		{
			return;
		}

		Vector3 position = tracked.position;
		furthestDistance = Mathf.Max(furthestDistance, position.x);

		TrackManager trackManager = TrackManager;
		if (trackManager != null && PhysicalPlayer != null)
		{
			// While watching, the ghost moves the endless track itself.
			if (GameController.GameMode == GameMode.DailyChallenge)
			{
				trackManager.EndlessUpdate(position);
			}
			else if (GameController.GameMode == GameMode.DailyScoreChallenge)
			{
				trackManager.TimeTrialUpdate(position);
			}

			// Leaving the level's bounds (falling off below) ends the run. A racer who has not
			// yet been inside the bounds is not judged.
			if (trackManager.CheckPlayerInsideBounds(position))
			{
				wasInsideTrackBounds = true;
			}
			else if (wasInsideTrackBounds)
			{
				GameOver(GameOverReason.BelowLevel);
				return;
			}
		}

		if (timeLimit > 0f && gameTime >= timeLimit && PhysicalPlayer != null)
		{
			gameTime = timeLimit;
			GameOver(GameOverReason.TimeUp);
		}
	}

	protected override void OnDestroy()
	{
		RestoreCharacterAndRide();
		if (ghost != null)
		{
			ghost.OnDidFinishGhost -= OnGhostFinished;
		}
		base.OnDestroy();
	}

	#endregion

	#region Loading

	/// <summary>
	/// The tracks of the game mode: the chained endless tracks of a daily challenge, the local
	/// track of a user created level or the editor, else the selected campaign level.
	/// </summary>
	private List<TrackLoadData> GetTracksToLoad()
	{
		List<TrackLoadData> tracks = new List<TrackLoadData>();
		GameMode mode = GameController.GameMode;

		if (IsLevelEditor)
		{
			string localName = PlayerData.selectedLocalTrackName;
			if (string.IsNullOrEmpty(localName))
			{
				tracks.Add(CreateLoadData(TEMPLATE_TRACK, TrackFileLocation.InternalFolder));
			}
			else
			{
				tracks.Add(CreateLoadData(localName, TrackFileLocation.LocalFolder));
			}
			return tracks;
		}

		if (mode == GameMode.DailyChallenge || mode == GameMode.DailyScoreChallenge)
		{
			string[] endless = GameController.EndlessTrackData;
			for (int i = 0; i < endless.Length; i++)
			{
				if (!string.IsNullOrEmpty(endless[i]))
				{
					tracks.Add(CreateLoadData(endless[i], TrackFileLocation.InternalFolder));
				}
			}
			if (tracks.Count > 0)
			{
				return tracks;
			}
			Debug.LogWarning("LevelManager: no daily challenge tracks were set, loading the selected level.");
		}

		if (mode == GameMode.UserCreated)
		{
			tracks.Add(CreateLoadData(GetUserCreatedTrackName(), TrackFileLocation.LocalFolder));
			return tracks;
		}

		tracks.Add(CreateLoadData(GameController.GetPlayerSelectedTrackResourceName(), TrackFileLocation.InternalFolder));
		return tracks;
	}

	/// <summary>
	/// The local file of the selected user created level. A shared level ("UCL_" and its code)
	/// downloaded by its code is kept only as the last download, so that file is raced when the
	/// level has no file of its own.
	/// </summary>
	private string GetUserCreatedTrackName()
	{
		string trackName = GameController.GetPlayerSelectedTrackResourceName();
		if (!string.IsNullOrEmpty(trackName) && trackName.StartsWith(SHARED_LEVEL_PREFIX)
			&& !IOUtil.FileExists(trackName + Track.fileExtension, Track.fileSubPath))
		{
			return DOWNLOADED_TRACK;
		}
		return trackName;
	}

	private static TrackLoadData CreateLoadData(string levelName, TrackFileLocation location)
	{
		TrackLoadData data = new TrackLoadData();
		data.levelName = levelName;
		data.trackFileLocation = location;
		return data;
	}

	/// <summary>
	/// Daily challenge races run against the league's timer; other races have no limit.
	/// </summary>
	private float GetTimeLimit()
	{
		GameMode mode = GameController.GameMode;
		if (IsLevelEditor || (mode != GameMode.DailyChallenge && mode != GameMode.DailyScoreChallenge))
		{
			return 0f;
		}

		return DailyChallengeModel.GetTimerDuration(Singleton<DailyChallengeController>.Instance.league);
	}

	/// <summary>
	/// Dresses the player in the selected character and ride and gives it a recorder. While
	/// watching a ghost the player is not shown.
	/// </summary>
	private void InitializePlayer()
	{
		if (player == null)
		{
			Debug.LogWarning("LevelManager: the scene has no Player.");
			return;
		}

		player.ResetPlayerReference();

		if (GameController.IsObserving)
		{
			SetPlayerVisible(false);
			return;
		}

		PhysicalPlayer physicalPlayer = player.PhysicalPlayer;
		if (physicalPlayer != null)
		{
			ghostRecorder = physicalPlayer.GetComponent<GhostRecorder>();
			if (ghostRecorder == null)
			{
				ghostRecorder = physicalPlayer.gameObject.AddComponent<GhostRecorder>();
			}
			physicalPlayer.SetFrozen(true);
		}

		player.InitByIds(PlayerData.CharacterSkinSelections.mainSelectedSkin.identifier,
			PlayerData.RideSkinSelections.mainSelectedSkin.identifier);
	}

	private void SetPlayerVisible(bool visible)
	{
		if (player != null)
		{
			player.gameObject.SetActive(visible);
		}
	}

	/// <summary>
	/// Adds the rival ghost when the scene has one to add: the opponent's run in a daily
	/// challenge, or the level's bundled recording in a campaign level.
	/// </summary>
	private void SpawnGhost()
	{
		if (ghostPrefab == null || IsLevelEditor)
		{
			return;
		}

		GameMode mode = GameController.GameMode;
		byte[] bytes = null;

		if (mode == GameMode.DailyChallenge || mode == GameMode.DailyScoreChallenge)
		{
			DailyChallengeController dailyChallenge = Singleton<DailyChallengeController>.Instance;
			if (dailyChallenge.CurrentOtherPlayer == null || dailyChallenge.GhostData == null)
			{
				return;
			}
			bytes = dailyChallenge.GhostData;
		}
		else if (mode == GameMode.Normal)
		{
			string recordingName = GameController.GetPlayerSelectedTrackResourceName();
			if (URResources.Load<TextAsset>(ResourceType.IP_SPECIFIC, RECORDINGS_PATH + recordingName) == null)
			{
				return;
			}
		}
		else
		{
			return;
		}

		ghost = Instantiate(ghostPrefab);
		ghost.OnDidFinishGhost += OnGhostFinished;
		ghost.LoadRecording(bytes);

		if (ghostIndicator != null)
		{
			ghostIndicator.SetGhostTarget(ghost);
		}
	}

	private Transform GetTrackedTransform()
	{
		if (PhysicalPlayer != null)
		{
			return PhysicalPlayer.transform;
		}
		if (GameController.IsObserving && ghost != null)
		{
			return ghost.transform;
		}
		return null;
	}

	#endregion

	#region Runs

	/// <summary>
	/// Sets up a new run. From the beginning it clears checkpoint, time, score and pickups; from the
	/// checkpoint it goes back to the time, score and coins the checkpoint was reached with. Either
	/// way the track is put back, the player stands at the restart point and the race starts, after
	/// the powerup screen when asked. isFirstRun (the level's first set-up) counts no retry.
	/// </summary>
	public void ResetGame(bool restartFromBeginning, bool showPowerupScreen, bool isFirstRun)
	{
		if (endOfRunRoutine != null)
		{
			StopCoroutine(endOfRunRoutine);
			endOfRunRoutine = null;
		}

		if (!isFirstRun)
		{
			if (restartFromBeginning)
			{
				retriesFromStart++;
			}
			else
			{
				retriesFromCheckpoint++;
			}
		}

		if (restartFromBeginning || string.IsNullOrEmpty(currentCheckpointIdentifier))
		{
			currentCheckpointIdentifier = null;
			checkpointGameTime = 0f;
			checkpointCoins = 0;
			scoreManager.ResetScore();
			coinsCollected = 0;
			diamondCollected = false;
			furthestDistance = 0f;
			if (ghostRecorder != null)
			{
				ghostRecorder.StopRecording();
				ghostRecorder.ClearRecording();
			}
		}
		else
		{
			scoreManager.RestoreCheckpointScore();
			coinsCollected = checkpointCoins;
			if (ghostRecorder != null)
			{
				// The recording goes on from the checkpoint's time, so what came after it goes.
				ghostRecorder.StopRecording();
				float restartTime = checkpointGameTime;
				ghostRecorder.GetRecordingData().RemoveAll(record => record.timestamp > restartTime);
			}
		}

		needToSkipCheckpoint = false;
		nextCheckpointIdentifier = null;
		gameTime = checkpointGameTime;
		isTimerRunning = false;
		gameState = GameState.Playing;
		wasInsideTrackBounds = false;

		if (TrackManager != null)
		{
			TrackManager.ResetTracks();
		}

		PlacePlayerAtRestartPoint();

		InputController input = Singleton<InputController>.Instance;
		input.SetControls(false);
		input.ResetInput();
		input.ResetMenuInput(true);

		if (ghost != null)
		{
			ghost.ResetGhost();
		}

		if (powerupScreenRoutine != null)
		{
			StopCoroutine(powerupScreenRoutine);
			powerupScreenRoutine = null;
		}

		if (showPowerupScreen && CanShowPowerupScreen())
		{
			powerupScreenRoutine = StartCoroutine(ShowPowerupScreenRoutine());
		}
		else
		{
			StartRace();
		}
	}

	/// <summary>
	/// Pushes the powerup screen from the next frame on, once the race navigation is free: the
	/// screen that asked for the restart (the game over screen) closes itself right after it.
	/// </summary>
	private IEnumerator ShowPowerupScreenRoutine()
	{
		yield return null;
		TSNavigationController navigation = gameHUD.NavigationController;
		while (navigation.IsInTransition)
		{
			yield return null;
		}
		navigation.PushViewController(powerupViewController, true);
		powerupScreenRoutine = null;
	}

	private bool CanShowPowerupScreen()
	{
		return powerupViewController != null && gameHUD != null && gameHUD.NavigationController != null
			&& !GameController.IsObserving && !IsLevelEditorTesting && !Tutorial.IsActive
			&& (GameController.GameMode == GameMode.Normal || GameController.GameMode == GameMode.UserCreated);
	}

	/// <summary>
	/// Starts the clock and hands the controls to the player (the ghost only plays while watching).
	/// </summary>
	public void StartRace()
	{
		if (gameState == GameState.Finished || isTimerRunning)
		{
			return;
		}

		PhysicalPlayer physicalPlayer = PhysicalPlayer;
		if (physicalPlayer != null)
		{
			physicalPlayer.SetFrozen(false);
		}
		// The shield goes on the character the race starts with, which the super hero may have
		// replaced since the shield was taken.
		if (player != null)
		{
			player.SetShieldEnabled(shieldIsActive);
		}

		Singleton<InputController>.Instance.SetControls(physicalPlayer != null);
		isTimerRunning = true;

		if (ghost != null)
		{
			ghost.PlayRecording();
		}
		if (ghostRecorder != null && physicalPlayer != null)
		{
			ghostRecorder.StartRecording();
		}
		// A daily race's score counts for the challenge day the race started in.
		if (physicalPlayer != null && (GameController.GameMode == GameMode.DailyChallenge || GameController.GameMode == GameMode.DailyScoreChallenge))
		{
			Singleton<DailyChallengeController>.Instance.SetStartedRaceIdentifier();
		}
	}

	private void PlacePlayerAtRestartPoint()
	{
		PhysicalPlayer physicalPlayer = PhysicalPlayer;
		if (physicalPlayer == null)
		{
			return;
		}

		Vector3 position = checkpointPosition;
		Quaternion rotation = checkpointRotation;
		if (TrackManager != null)
		{
			position = TrackManager.GetStartingPosition(currentCheckpointIdentifier);
			rotation = TrackManager.GetStartingRotation(currentCheckpointIdentifier);
		}

		physicalPlayer.PlaceAt(position, rotation);
		physicalPlayer.SetFrozen(true);
		furthestDistance = Mathf.Max(furthestDistance, position.x);

		if (physicalPlayer.Character != null)
		{
			physicalPlayer.Character.ResetCharacter();
		}
		if (player != null)
		{
			player.SetShieldEnabled(shieldIsActive);
		}
	}

	/// <summary>
	/// Stores the restart point. A checkpoint (once per checkpoint) keeps the time, score and coins
	/// it is reached with, is noted in the recording and counts for the daily quests; no checkpoint
	/// means the start.
	/// </summary>
	public void SetCheckPoint(CheckPoint checkPoint, Vector3 position, Quaternion rotation)
	{
		checkpointPosition = position;
		checkpointRotation = rotation;

		if (checkPoint == null)
		{
			currentCheckpointIdentifier = null;
			return;
		}

		if (checkPoint.Id == currentCheckpointIdentifier)
		{
			return;
		}

		StoreCheckpoint(checkPoint.Id, gameTime);
		GameController.QuestManager.AddProgressForType(QuestType.CHECKPOINT);
	}

	/// <summary>
	/// Makes another checkpoint the restart point, skipping the part in between. The run there
	/// resumes at gameTime; a negative gameTime takes the time the ghost reached that checkpoint,
	/// or else keeps the current time.
	/// </summary>
	public void SkipToCheckPoint(string checkpointIdentifier, float gameTime)
	{
		if (string.IsNullOrEmpty(checkpointIdentifier))
		{
			return;
		}

		float time = gameTime;
		if (time < 0f)
		{
			float ghostTime;
			if (ghost != null && ghost.TotalDuration != float.MaxValue && ghost.TryGetTimestampForCheckpoint(checkpointIdentifier, out ghostTime))
			{
				time = ghostTime;
			}
			else
			{
				time = Mathf.Max(this.gameTime, checkpointGameTime);
			}
		}

		StoreCheckpoint(checkpointIdentifier, time);
		needToSkipCheckpoint = false;
		nextCheckpointIdentifier = null;
	}

	/// <summary>
	/// Makes the checkpoint the restart point with the given game time and the current coins and
	/// score, and notes it in the recording.
	/// </summary>
	private void StoreCheckpoint(string checkpointIdentifier, float time)
	{
		currentCheckpointIdentifier = checkpointIdentifier;
		checkpointGameTime = time;
		checkpointCoins = coinsCollected;
		scoreManager.SaveCheckpointScore();

		if (ghostRecorder != null)
		{
			ghostRecorder.SaveCheckpoint(checkpointIdentifier);
		}
	}

	/// <summary>
	/// Ends the run for the given reason: the clock stops, waiting points are lost and, after a
	/// moment, the game over screen (or a daily distance race's results, when its time is up)
	/// shows.
	/// </summary>
	public void GameOver(GameOverReason reason)
	{
		if (gameState == GameState.Finished || !isLevelLoaded)
		{
			return;
		}

		gameState = GameState.Finished;
		isTimerRunning = false;
		scoreManager.DropDelayedScore();
		Singleton<InputController>.Instance.SetControls(false);

		if (ghostRecorder != null)
		{
			ghostRecorder.StopRecording();
		}

		if (GameController.debugMessagesActive)
		{
			Debug.LogFormat("Game over ({0}) after {1:0.00}s", reason, gameTime);
		}

		endOfRunRoutine = StartCoroutine(ShowGameOverRoutine(reason));
	}

	private IEnumerator ShowGameOverRoutine(GameOverReason reason)
	{
		yield return CoroutineUtil.WaitForSeconds(gameOverDelay);
		endOfRunRoutine = null;

		if (IsLevelEditorTesting)
		{
			GoToLevelEditor();
			yield break;
		}

		if (reason == GameOverReason.TimeUp && GameController.GameMode == GameMode.DailyChallenge)
		{
			// A daily distance race has no finish: its time running out is its finish.
			GameController.QuestManager.AddProgressForType(QuestType.RACES);
			ShowDailyChallengeResults();
			yield break;
		}

		if (gameOverViewController != null && gameHUD != null && gameHUD.NavigationController != null)
		{
			gameOverViewController.SetGameOverReason(reason);
			gameHUD.NavigationController.PushViewController(gameOverViewController, true);
		}
	}

	/// <summary>
	/// The racer crossed the finish: the run ends, waiting points count, the race counts for the
	/// daily quests and the rewards are given (not for a daily score race, whose results screen
	/// settles it, nor for an editor test).
	/// </summary>
	public void FinishLevel()
	{
		if (gameState != GameState.Playing || !isTimerRunning)
		{
			return;
		}

		gameState = GameState.Finished;
		isTimerRunning = false;
		scoreManager.BankDelayedScore();
		Singleton<InputController>.Instance.SetControls(false);

		if (ghostRecorder != null)
		{
			ghostRecorder.StopRecording();
		}

		GameController.QuestManager.AddProgressForType(QuestType.RACES);

		if (!IsLevelEditorTesting && GameController.GameMode != GameMode.DailyChallenge && GameController.GameMode != GameMode.DailyScoreChallenge)
		{
			GiveFinishRewards();
		}

		endOfRunRoutine = StartCoroutine(ShowResultsRoutine());
	}

	/// <summary>
	/// Stars for the time; the level's best time and score; gold for the stars and the coins
	/// picked up; experience for the stars not earned before (which can level the player up), each
	/// of which also counts for the daily quests; a diamond the first time the level's diamond is
	/// taken. The player data is saved after.
	/// </summary>
	private void GiveFinishRewards()
	{
		GameMode mode = GameController.GameMode;
		PlayerData playerData = PlayerData;
		int stars = 0;

		int levelId = (int)playerData.selectedLevelIndex;
		int previousStars = 0;
		bool hadDiamond = false;

		if (mode == GameMode.Normal || mode == GameMode.UserCreated)
		{
			stars = DataSheet.Rewards.GetStarsRewarded(mode, gameTime);
		}

		if (mode == GameMode.Normal)
		{
			float previousBest = playerData.LevelScores.GetLevelFastestTimeById(levelId);
			if (previousBest > 0f && previousBest != float.MaxValue)
			{
				previousStars = DataSheet.Levels.GetLevelStarCountByTime(levelId, previousBest);
			}
			hadDiamond = playerData.LevelScores.GetDiamondCollectedById(levelId);
			playerData.LevelScores.SetLevelScore(levelId, scoreManager.NormalTrialScore, gameTime, diamondCollected);
		}

		int gold = coinsCollected + DataSheet.Rewards.GetTotalGoldRewardForStars(stars, mode);
		int experience = 0;
		for (int star = previousStars + 1; star <= stars; star++)
		{
			experience += DataSheet.Rewards.GetSingleXPRewardForStar(star, mode);
			GameController.QuestManager.AddProgressForType(QuestType.STARS);
		}
		int diamonds = (diamondCollected && !hadDiamond) ? 1 : 0;

		string location = DaltavikWalletUtil.Location_Results;
		if (gold > 0)
		{
			playerData.Currencies.AddGold(gold, DaltavikWalletUtil.Reason_ItemPickedUp, location, string.Empty, true, false, true);
			playerData.Achievements.goldEarnedInRaces = playerData.Achievements.goldEarnedInRaces + gold;
		}
		if (diamonds > 0)
		{
			playerData.Currencies.AddDiamonds(diamonds, DaltavikWalletUtil.Reason_ItemPickedUp, location, string.Empty, true, false, true);
		}
		if (experience > 0)
		{
			playerData.Experience.AddExperience(experience);
		}

		GameController.SavePlayerData();

		if (GameController.debugMessagesActive)
		{
			Debug.LogFormat("Level finished in {0:0.00}s: {1} stars, {2} gold, {3} xp", gameTime, stars, gold, experience);
		}
	}

	private IEnumerator ShowResultsRoutine()
	{
		yield return CoroutineUtil.WaitForSeconds(resultsDelay);
		endOfRunRoutine = null;

		if (IsLevelEditorTesting)
		{
			GoToLevelEditor();
			yield break;
		}

		if (GameController.GameMode == GameMode.DailyChallenge || GameController.GameMode == GameMode.DailyScoreChallenge)
		{
			ShowDailyChallengeResults();
			yield break;
		}

		if (resultsViewController != null && gameHUD != null && gameHUD.NavigationController != null)
		{
			gameHUD.NavigationController.PushViewController(resultsViewController, true);
		}
	}

	private void ShowDailyChallengeResults()
	{
		if (dailyChallengeViewController != null && gameHUD != null && gameHUD.NavigationController != null)
		{
			dailyChallengeViewController.SetIsResultsScreen(true);
			gameHUD.NavigationController.PushViewController(dailyChallengeViewController, true);
		}
	}

	/// <summary>
	/// The watched ghost's run is over: the watching ends with the results, or back in the menu.
	/// </summary>
	private void OnGhostFinished()
	{
		if (!GameController.IsObserving || gameState == GameState.Finished)
		{
			return;
		}

		gameState = GameState.Finished;
		isTimerRunning = false;

		if (dailyChallengeViewController != null && gameHUD != null && gameHUD.NavigationController != null)
		{
			ShowDailyChallengeResults();
		}
		else
		{
			GameController.NavigateToMainMenuFromGame();
		}
	}

	/// <summary>
	/// The recording of the current run, as bytes of a RecordingContainerBinary.
	/// </summary>
	public byte[] GetGhostData()
	{
		if (ghostRecorder == null)
		{
			return null;
		}
		return ghostRecorder.GetRecordingBytes();
	}

	#endregion

	#region Track events

	/// <summary>
	/// An obstacle was broken: its score from the data sheet (the trial score in a daily score
	/// race) is added and the player's destroyed-obstacle count goes up.
	/// </summary>
	public void OnObstacleDestroyed(string identifier)
	{
		DataDestructable destructable = DataSheet.Destructables.data.FindSafe(i => i.identifier == identifier);
		if (destructable != null)
		{
			int points = GameController.GameMode == GameMode.DailyScoreChallenge ? destructable.trialScore : destructable.score;
			scoreManager.AddScore(points);
		}

		PlayerData.Achievements.destructablesKilledInRaces = PlayerData.Achievements.destructablesKilledInRaces + 1.0;
	}

	/// <summary>
	/// The ride was too weak for an obstacle it needs to pass. The given interface flow points the
	/// player to a stronger ride, and the game over screen may offer to skip to the next
	/// checkpoint.
	/// </summary>
	public void StartBetterUIFlow(int uiToOpen)
	{
		if (uiToOpen > 0 && GameController.GameMode == GameMode.Normal)
		{
			needToSkipCheckpoint = true;
		}
	}

	/// <summary>
	/// A coin counts once, twice with the coin doubler; a diamond marks the level's diamond as
	/// taken.
	/// </summary>
	public void OnPickupCollected(Pickup pickup)
	{
		if (pickup == null)
		{
			return;
		}

		if (pickup.PickupKind == Pickup.Kind.Diamond)
		{
			diamondCollected = true;
		}
		else
		{
			coinsCollected += pickup.Amount * (coinDoublerIsActive ? 2 : 1);
		}
	}

	#endregion

	#region Powerups

	/// <summary>
	/// Turns a powerup on for this level. Unless isFree, one the player holds is used up (the
	/// super hero costs nothing once its ride is owned). Returns whether it is on.
	/// </summary>
	public bool OnPowerupUsed(string powerupIdentifier, bool isFree)
	{
		PowerupType powerupType;
		if (!powerupIdentifier.TryParseIdentifierEnum(out powerupType))
		{
			return false;
		}

		if (IsPowerupActive(powerupType))
		{
			return true;
		}

		if (powerupType != PowerupType.Shield && powerupType != PowerupType.CoinDoubler && powerupType != PowerupType.SuperHero)
		{
			return false;
		}

		bool ownsSuperHero = powerupType == PowerupType.SuperHero && PlayerData.RideUnlocks.HasUnlocked(Constants.SUPERHERO_BOY_RIDE_IDENTIFIER);
		if (!isFree && !ownsSuperHero)
		{
			if (!PlayerData.Powerups.AddPowerupCount(powerupIdentifier, -1, DaltavikWalletUtil.Reason_PowerupUsed, DaltavikWalletUtil.Location_Powerup, true, true))
			{
				return false;
			}
		}

		switch (powerupType)
		{
			case PowerupType.Shield:
				shieldIsActive = true;
				if (player != null)
				{
					player.SetShieldEnabled(true);
				}
				break;
			case PowerupType.CoinDoubler:
				coinDoublerIsActive = true;
				if (onCoinMaterialsUpdate != null)
				{
					onCoinMaterialsUpdate(true);
				}
				break;
			case PowerupType.SuperHero:
				ActivateSuperHero();
				break;
		}

		return true;
	}

	private bool IsPowerupActive(PowerupType powerupType)
	{
		switch (powerupType)
		{
			case PowerupType.Shield:
				return shieldIsActive;
			case PowerupType.CoinDoubler:
				return coinDoublerIsActive;
			case PowerupType.SuperHero:
				return superHeroPowerupIsActive;
			default:
				return false;
		}
	}

	/// <summary>
	/// Races this level as the super hero: the selection is switched to the super hero character
	/// (of the player's sex) and ride, remembering the own ones, and the trial is counted.
	/// </summary>
	private void ActivateSuperHero()
	{
		superHeroPowerupIsActive = true;
		PlayerData playerData = PlayerData;

		characterBeforeSuperHero = playerData.CharacterSkinSelections.mainSelectedSkin.identifier;
		rideBeforeSuperHero = playerData.RideSkinSelections.mainSelectedSkin.identifier;

		playerData.PlayerSuperHeroPowerupSelection.OnSuperHeroSelect(false);
		SuperHeroPowerupSelectionData.OnSuperHeroSelect();

		string characterId = Constants.SUPERHERO_CH_SEX;
		string rideId = Constants.SUPERHERO_BOY_RIDE_IDENTIFIER;
		playerData.CharacterSkinSelections.mainSelectedSkin.identifier = characterId;
		playerData.RideSkinSelections.mainSelectedSkin.identifier = rideId;

		if (player != null)
		{
			player.InitByIds(characterId, rideId);
		}
	}

	/// <summary>
	/// Puts back the player's own character and ride after the super hero's race; nothing to do
	/// otherwise.
	/// </summary>
	public void RestoreCharacterAndRide()
	{
		if (!superHeroPowerupIsActive)
		{
			return;
		}

		superHeroPowerupIsActive = false;
		PlayerData playerData = GameController.PlayerData;
		if (playerData == null)
		{
			return;
		}

		if (characterBeforeSuperHero != null)
		{
			playerData.CharacterSkinSelections.mainSelectedSkin.identifier = characterBeforeSuperHero;
		}
		if (rideBeforeSuperHero != null)
		{
			playerData.RideSkinSelections.mainSelectedSkin.identifier = rideBeforeSuperHero;
		}

		if (player != null && player.gameObject.activeInHierarchy)
		{
			player.InitByIds(characterBeforeSuperHero, rideBeforeSuperHero);
		}
	}

	/// <summary>
	/// The shield took a hit: it keeps protecting for a moment, then it is gone.
	/// </summary>
	public void OnShieldHit()
	{
		if (!shieldIsActive || shieldRoutine != null)
		{
			return;
		}

		shieldRoutine = StartCoroutine(ShieldBreakRoutine());
	}

	private IEnumerator ShieldBreakRoutine()
	{
		yield return CoroutineUtil.WaitForSeconds(shieldGraceTime);
		shieldIsActive = false;
		if (player != null)
		{
			player.SetShieldEnabled(false);
		}
		shieldRoutine = null;
	}

	#endregion

	#region Level editor

	/// <summary>
	/// Races the edited track from its start inside the editor.
	/// </summary>
	public void StartLevelEditorTesting()
	{
		if (!IsLevelEditor || !isLevelLoaded)
		{
			return;
		}

		isLevelEditorTesting = true;
		SetPlayerVisible(true);
		ResetGame(true, false, true);
	}

	/// <summary>
	/// Ends a test race and goes back to editing: the run stops, the track is put back, the player
	/// is hidden and the editor's camera takes over.
	/// </summary>
	public void GoToLevelEditor()
	{
		if (endOfRunRoutine != null)
		{
			StopCoroutine(endOfRunRoutine);
			endOfRunRoutine = null;
		}

		isLevelEditorTesting = false;
		isTimerRunning = false;
		gameState = GameState.Playing;
		Singleton<InputController>.Instance.SetControls(false);

		if (ghostRecorder != null)
		{
			ghostRecorder.StopRecording();
		}
		if (TrackManager != null)
		{
			TrackManager.ResetTracks();
		}

		PhysicalPlayer physicalPlayer = PhysicalPlayer;
		if (physicalPlayer != null)
		{
			physicalPlayer.SetFrozen(true);
		}
		SetPlayerVisible(false);

		if (SingleSceneSingleton<LevelEditor>.Exists && MainCamera != null)
		{
			MainCamera.SetCamera(SingleSceneSingleton<LevelEditor>.Instance.Camera, 1f, MainCamera.Blender.FadeCurve.Smooth);
		}
	}

	#endregion
}

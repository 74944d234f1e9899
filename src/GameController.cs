using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The game's central service. It starts DataManager's local loads of the data sheet and the
/// player data, and hands out both; the other areas of the game reach the game's state and its
/// scene changes through it.
/// </summary>
public class GameController : Singleton<GameController>
{
	#region Data

	public static bool debugMessagesActive = Debug.isDebugBuild;

	/// <summary>
	/// DataManager's data sheet, under the name the game uses.
	/// </summary>
	public static ParsedDataSheet DataSheet
	{
		get { return DataManager.DataSheet; }
	}

	/// <summary>
	/// DataManager's player data, under the name the game uses.
	/// </summary>
	public static PlayerData PlayerData
	{
		get { return DataManager.PlayerData; }
	}

	private void Awake()
	{
		StartCoroutine(LoadLocalDataRoutine());
	}

	/// <summary>
	/// The sheet first, then the player data, which waits for the sheet's default unlocks.
	/// </summary>
	private IEnumerator LoadLocalDataRoutine()
	{
		DataManager dataManager = Singleton<DataManager>.Instance;
		bool sheetLoaded = false;
		dataManager.LoadLocalDataSheet((success) => sheetLoaded = true);
		while (!sheetLoaded)
		{
			yield return null;
		}
		if (debugMessagesActive)
		{
			Debug.Log("GameController: data sheet version " + (DataSheet == null ? "none" : DataSheet.versionNumber.ToString()) + " loaded");
		}
		dataManager.LoadLocalPlayerData((success) =>
		{
			if (debugMessagesActive)
			{
				Debug.Log("GameController: player data loaded " + success);
			}
		});
	}

	/// <summary>
	/// Saves the player data on this device; immediately also sends it to the server now. The
	/// callback gets the result of the last step.
	/// </summary>
	public void SavePlayerData(bool immediately = false, Action<bool> callback = null)
	{
		SaveQuestManagerData();
		bool saved = Singleton<DataManager>.Instance.SavePlayerDataLocally();
		if (!immediately)
		{
			if (callback != null)
			{
				callback(saved);
			}
			return;
		}
		Singleton<DataManager>.Instance.UploadPlayerData(callback);
	}

	/// <summary>
	/// Asks the server for its data sheet version and downloads its sheet when it is newer than
	/// the one loaded.
	/// </summary>
	public void UpdateDataSheetIfOutOfDate()
	{
		DataManager dataManager = Singleton<DataManager>.Instance;
		dataManager.RequestOnlineDataSheetVersion((onlineVersion, identifier) =>
		{
			int localVersion = DataSheet == null ? 0 : DataSheet.versionNumber;
			if (debugMessagesActive)
			{
				Debug.LogFormat("Data sheet version check: online {0}, local {1}", onlineVersion, localVersion);
			}
			if (onlineVersion > localVersion)
			{
				dataManager.RequestOnlineDataSheetDownload((success) =>
				{
					Debug.Log("Data sheet download " + (success ? "succeeded" : "failed"));
				}, identifier);
			}
		});
	}

	#endregion

	#region Quests

	private static URQuestManager questManager;

	/// <summary>
	/// The player data the quest manager was loaded from.
	/// </summary>
	private static PlayerData questManagerPlayerData;

	/// <summary>
	/// The daily quests of the loaded player; null until the data sheet and the player data are
	/// loaded. Made on first use, and again when the player data has been replaced (a reset or a
	/// sync): loaded from the player data's quest save, or, for a player whose quests were never
	/// renewed, given its first quests. Each use on a new quest day starts that day: its counters
	/// are reset and the free quest slots get new quests.
	/// </summary>
	public static URQuestManager QuestManager
	{
		get
		{
			PlayerData playerData = PlayerData;
			if (DataSheet == null || playerData == null)
			{
				return null;
			}

			if (questManager == null || !ReferenceEquals(questManagerPlayerData, playerData))
			{
				questManager = new URQuestManager();
				questManagerPlayerData = playerData;
				URQuestManagerSaveData saveData = playerData.QuestManagerSaveData;
				if (saveData != null && saveData.questsRenewedTimestamp != 0)
				{
					questManager.Load(saveData);
				}
				else
				{
					// A new quester keeps the manager's defaults (quests seen for today).
					questManager.RenewQuests();
				}
			}

			if (questManager.IsNewQuestDay())
			{
				questManager.SetNewDayValuesAndRenewQuests();
			}
			return questManager;
		}
	}

	/// <summary>
	/// Puts the quest manager's state into the player data's quest save, which is saved with the
	/// player data.
	/// </summary>
	private static void SaveQuestManagerData()
	{
		PlayerData playerData = PlayerData;
		if (questManager != null && playerData != null && ReferenceEquals(questManagerPlayerData, playerData))
		{
			playerData.QuestManagerSaveData = questManager.Save();
		}
	}

	#endregion

	#region Services

	/// <summary>
	/// Whether banner ads are shown to the player.
	/// </summary>
	public static bool ShouldShowBanners
	{
		get { return CoreSystems.AdVisibility.ShouldShowBanners(PlayerData); }
	}

	/// <summary>
	/// Whether rewarded ads are offered to the player.
	/// </summary>
	public static bool ShouldShowRewardAds
	{
		get { return CoreSystems.AdVisibility.ShouldShowRewardAds(PlayerData); }
	}

	#endregion

	#region Game

	private GameMode gameMode = GameMode.Normal;
	private bool isObserving;
	private bool doStartGameAction = true;
	private string[] endlessTrackData = new string[0];
	private int randomSeed;

	/// <summary>
	/// The kind of race being played or about to be played.
	/// </summary>
	public GameMode GameMode
	{
		get { return gameMode; }
	}

	/// <summary>
	/// True while a daily challenge ghost is watched instead of raced.
	/// </summary>
	public bool IsObserving
	{
		get { return isObserving; }
	}

	/// <summary>
	/// True between PauseGame and ResumeGame; time stands still meanwhile.
	/// </summary>
	public static bool IsPaused { get; private set; }

	/// <summary>
	/// Devices with two cores or fewer get the light backgrounds.
	/// </summary>
	public static bool IsLowEndDevice
	{
		get { return Environment.ProcessorCount <= 2; }
	}

	/// <summary>
	/// Whether the level opens with its start action (the powerup screen) or starts the race at
	/// once, as the last LoadGameScene asked.
	/// </summary>
	public bool DoStartGameAction
	{
		get { return doStartGameAction; }
	}

	/// <summary>
	/// The track names a daily challenge race chains, in their pool order.
	/// </summary>
	public string[] EndlessTrackData
	{
		get { return endlessTrackData; }
	}

	public void InitializeNormalGameMode()
	{
		gameMode = GameMode.Normal;
		isObserving = false;
	}

	/// <summary>
	/// The daily challenge is a distance race or a score race, as the build's challenge type says.
	/// </summary>
	public void InitializeDailyChallengeGameMode()
	{
		gameMode = Constants.DAILYCHALLENGE_TYPE == DailyChallengeType.ScoreChallenge ? GameMode.DailyScoreChallenge : GameMode.DailyChallenge;
		isObserving = false;
	}

	public void InitializeUserCreatedGameMode()
	{
		gameMode = GameMode.UserCreated;
		isObserving = false;
	}

	public void SetEndlessTrackData(string[] trackNames)
	{
		endlessTrackData = trackNames ?? new string[0];
	}

	/// <summary>
	/// Starts the race chosen in the menu in the current game mode: counts the start in the player
	/// data and loads the race scene.
	/// </summary>
	public void StartCampaignGameFromMenu()
	{
		isObserving = false;

		PlayerData playerData = PlayerData;
		if (playerData != null)
		{
			playerData.NumberOfTimesStartedAnyRace++;
			if (gameMode == GameMode.DailyChallenge || gameMode == GameMode.DailyScoreChallenge)
			{
				playerData.NumberOfTimesStartedDailyChallenge++;
			}
			else if (gameMode == GameMode.Normal)
			{
				playerData.NumberOfTimesStartedNormalRace++;
			}
		}

		LoadGameScene(true, true, true);
	}

	/// <summary>
	/// Loads the race scene in the given mode to watch the opponent's ghost; the player does not
	/// race.
	/// </summary>
	public void StartObserverWithGameMode(GameMode mode)
	{
		gameMode = mode;
		isObserving = true;
		LoadGameScene(true, true, false);
	}

	/// <summary>
	/// Loads the race for the player's selection. A dynamic game is the race scene that builds the
	/// selected track from its data; otherwise the scene named after the track is loaded. With
	/// showLoading the scene loads over the following frames (behind the loading screen), otherwise
	/// at once. doStartGameAction tells the level whether to open with its start action.
	/// </summary>
	public void LoadGameScene(bool dynamicGame, bool showLoading, bool doStartGameAction)
	{
		this.doStartGameAction = doStartGameAction;

		PlayerData playerData = PlayerData;
		if (playerData != null && DataSheet != null && gameMode == GameMode.Normal)
		{
			int worldIndex = DataSheet.Levels.GetWorldIndexForLevelIndex((int)playerData.selectedLevelIndex);
			if (worldIndex > 0)
			{
				playerData.SelectedWorldIndex = worldIndex;
			}
		}

		randomSeed = URUtils.HashUtil.StableHash(gameMode == GameMode.DailyChallenge || gameMode == GameMode.DailyScoreChallenge
			? string.Join(",", endlessTrackData)
			: GetPlayerSelectedTrackResourceName());

		ResumeGame();

		string sceneName = dynamicGame ? Constants.C_SCENE_GAMEENDLESS : GetPlayerSelectedTrackResourceName();
		if (debugMessagesActive)
		{
			Debug.LogFormat("Loading game scene {0} ({1}, observing {2})", sceneName, gameMode, isObserving);
		}

		TSSceneManager.LoadScene(sceneName, showLoading, UnityEngine.SceneManagement.LoadSceneMode.Single);
	}

	/// <summary>
	/// Stops time for the game; interface waits use real time and go on.
	/// </summary>
	public static void PauseGame()
	{
		IsPaused = true;
		Time.timeScale = 0f;
	}

	public static void ResumeGame()
	{
		IsPaused = false;
		Time.timeScale = 1f;
	}

	/// <summary>
	/// Seeds the random numbers with the race's seed, so a race (and the same daily challenge for
	/// every player) lays out the same way each time.
	/// </summary>
	public void ResetRandomSeed()
	{
		UnityEngine.Random.InitState(randomSeed);
	}

	/// <summary>
	/// Leaves the race for the main menu: time runs again, watching ends, a try-out ends, the player
	/// data is saved and the menu scene is loaded. After a campaign race the menu opens the world map
	/// with the level after the one raced selected, unless a follow-up destination
	/// (navigateToTokenTwo) is already pending.
	/// </summary>
	public void NavigateToMainMenuFromGame()
	{
		ResumeGame();
		isObserving = false;
		PlayerData.TryOuts.EndTryOut();
		if (gameMode == GameMode.Normal && PlayerData.navigateToTokenTwo == NavigateToType.None)
		{
			PlayerData.navigateToToken = NavigateToType.Worldmap;
			PlayerData.navigateToTokenTwo = NavigateToType.Worldmap_From_Game;
		}
		SavePlayerData();
		UnityEngine.SceneManagement.SceneManager.LoadScene(Constants.C_SCENE_MAINMENU);
	}

	/// <summary>
	/// Name of the selected track's data (and of its ghost recording): the local track for a user
	/// created level, else "Level_" and the level number in four digits, e.g. Level_0003.
	/// </summary>
	public string GetPlayerSelectedTrackResourceName()
	{
		PlayerData playerData = PlayerData;
		if (playerData == null)
		{
			return string.Empty;
		}

		if (gameMode == GameMode.UserCreated)
		{
			return playerData.selectedLocalTrackName;
		}

		return string.Format("Level_{0:0000}", (int)playerData.selectedLevelIndex);
	}

	#endregion

	#region World

	private bool isShowingWorldmapView;
	private bool isFollowingWorldmapScenes;

	/// <summary>
	/// Whether a promotion or an unasked popup (a pack tease, a promo screen) may be shown now: the
	/// data are loaded, no tutorial is running or about to run, no scene is loading and no popup is
	/// already showing.
	/// </summary>
	public bool MayShowPromosOrPopups
	{
		get
		{
			if (PlayerData == null || DataSheet == null)
			{
				return false;
			}
			if (Tutorial.ShouldPlay || Tutorial.IsActive)
			{
				return false;
			}
			if (LoadSceneLoader.IsLoading)
			{
				return false;
			}
			return !(SingleSceneSingleton<PopupController>.Exists && PopupUtil.IsShowingAnyPopup);
		}
	}

	/// <summary>
	/// Shows the world map behind the level selection screen, instead of the menu's character
	/// display. Map scenes that load later follow this.
	/// </summary>
	public void ShowWorldmapView()
	{
		isShowingWorldmapView = true;
		ApplyWorldmapView();
	}

	/// <summary>
	/// Hides the world map; the menu's character display is shown again.
	/// </summary>
	public void HideWorldmapView()
	{
		isShowingWorldmapView = false;
		ApplyWorldmapView();
	}

	/// <summary>
	/// Loads the main menu in place of the current scenes. fillStockpile lets the menu show its
	/// promotions once it is up; showUi lets the menu's player stats bar play its entry (which a
	/// menu reached from another scene otherwise waits for); animateOnResponse loads over the
	/// following frames (behind the loading screen) instead of at once. Time runs again, watching
	/// ends, a try-out ends and the player data is saved first.
	/// </summary>
	public void LoadMainMenuScene(bool fillStockpile, bool showUi, bool animateOnResponse = false)
	{
		ResumeGame();
		isObserving = false;
		PlayerData.TryOuts.EndTryOut();
		SavePlayerData();

		MainMenuViewController.ShowPromo = fillStockpile;
		if (debugMessagesActive)
		{
			Debug.LogFormat("Loading main menu (promos {0}, stats bar {1}, animated {2})", fillStockpile, showUi, animateOnResponse);
		}

		TSSceneManager.LoadScene(Constants.C_SCENE_MAINMENU, animateOnResponse, UnityEngine.SceneManagement.LoadSceneMode.Single, () =>
		{
			if (showUi)
			{
				PlayerStatsViewController.CanPlayTransition = true;
			}
		});
	}

	/// <summary>
	/// Puts the world map's cameras (and the menu's character display cameras, the other way) in
	/// line with whether the world map is the view on screen. Both live in scenes that are added to
	/// the menu, so this runs again each time a scene has loaded.
	/// </summary>
	private void ApplyWorldmapView()
	{
		if (!isFollowingWorldmapScenes)
		{
			isFollowingWorldmapScenes = true;
			UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnSceneLoadedApplyWorldmapView;
		}

		if (SingleSceneSingleton<WorldCamera>.Exists)
		{
			SetCamerasEnabled(SingleSceneSingleton<WorldCamera>.Instance.gameObject, isShowingWorldmapView);
		}

		GameObject characterDisplay = SceneContainerObject.GetReference(Constants.C_SCENE_CHARACTERRIDEINMENU);
		if (characterDisplay != null)
		{
			SetCamerasEnabled(characterDisplay, !isShowingWorldmapView);
		}
	}

	private void OnSceneLoadedApplyWorldmapView(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
	{
		// A fresh menu starts on its character display.
		if (mode == UnityEngine.SceneManagement.LoadSceneMode.Single)
		{
			isShowingWorldmapView = false;
			return;
		}
		ApplyWorldmapView();
	}

	private static void SetCamerasEnabled(GameObject root, bool enabled)
	{
		Camera[] cameras = root.GetComponentsInChildren<Camera>(true);
		for (int i = 0; i < cameras.Length; i++)
		{
			cameras[i].enabled = enabled;
		}
	}

	#endregion

	#region Editor

	/// <summary>
	/// Opens the level editor on the player's selected local track (a new track from the template
	/// when none is selected), in the user created game mode that its test races use. showLoading
	/// loads over the following frames (behind the loading screen), otherwise at once.
	/// doStartGameAction is kept for the races started there.
	/// </summary>
	public void LoadGameEditorScene(bool showLoading, bool doStartGameAction)
	{
		InitializeUserCreatedGameMode();
		LoadUserCreatedSceneNamed(Constants.C_SCENE_EDITOR, showLoading, doStartGameAction);
	}

	/// <summary>
	/// Loads the race of the player's selected user created level (a local or a downloaded track).
	/// showLoading loads over the following frames (behind the loading screen), otherwise at once;
	/// doStartGameAction tells the level whether to open with its start action.
	/// </summary>
	public void LoadUserCreatedScene(bool showLoading, bool doStartGameAction)
	{
		LoadUserCreatedSceneNamed(Constants.C_SCENE_GAMEUSERCREATED, showLoading, doStartGameAction);
	}

	private void LoadUserCreatedSceneNamed(string sceneName, bool showLoading, bool doStartGameAction)
	{
		this.doStartGameAction = doStartGameAction;
		isObserving = false;
		randomSeed = URUtils.HashUtil.StableHash(GetPlayerSelectedTrackResourceName());
		ResumeGame();

		if (debugMessagesActive)
		{
			Debug.LogFormat("Loading user created scene {0} (track {1})", sceneName, GetPlayerSelectedTrackResourceName());
		}

		TSSceneManager.LoadScene(sceneName, showLoading, UnityEngine.SceneManagement.LoadSceneMode.Single);
	}

	#endregion

	#region Store

	/// <summary>
	/// The player data's timestamp of when the starter pack offer opened.
	/// </summary>
	private const string STARTER_PACK_OFFER_KEY = "starter_pack_offer";

	/// <summary>
	/// Raised when the shown character or ride has to be loaded again, e.g. after a reward
	/// unlocked one.
	/// </summary>
	public event Action onSkinShouldReload;

	public void RaiseSkinShouldReload()
	{
		if (onSkinShouldReload != null)
		{
			onSkinShouldReload();
		}
	}

	/// <summary>
	/// Whether the starter pack of the player's first chosen sex is on offer: not bought yet, the
	/// offer enabled for the player's country (remote settings), and within its time. The offer
	/// opens the first time this is asked in a game version and lasts the remote duration.
	/// </summary>
	public bool StarterPackIsAvailable()
	{
		PlayerData playerData = PlayerData;
		if (playerData == null || DataSheet == null)
		{
			return false;
		}

		int starterPackId = playerData.Packs.StarterPackIndex();
		if (starterPackId < 0 || DataSheet.IAPPacks.GetById(starterPackId) == null)
		{
			return false;
		}

		if (playerData.Packs.DidBuyPack(starterPackId))
		{
			return false;
		}

		if (!IsStarterPackOfferEnabledForCountry())
		{
			return false;
		}

		if (playerData.starterPackGameVersion != Application.version)
		{
			playerData.starterPackGameVersion = Application.version;
			playerData.CooldownTimes.SetCooldownUtcNow(STARTER_PACK_OFFER_KEY);
		}

		double secondsSinceOfferOpened = (DateTime.UtcNow - playerData.CooldownTimes.GetTimeStamp(STARTER_PACK_OFFER_KEY)).TotalSeconds;
		return secondsSinceOfferOpened >= 0 && secondsSinceOfferOpened < RemoteSettingsUtil.StarterPackOfferDurationInSeconds;
	}

	/// <summary>
	/// Enabled everywhere, or for the countries (two-letter codes, comma separated) listed.
	/// </summary>
	private static bool IsStarterPackOfferEnabledForCountry()
	{
		if (RemoteSettingsUtil.StarterPackOfferEnabledForAllCountries)
		{
			return true;
		}

		string countries = RemoteSettingsUtil.StarterPackOfferEnabledCountries;
		if (string.IsNullOrEmpty(countries))
		{
			return false;
		}

		string country = System.Globalization.RegionInfo.CurrentRegion.TwoLetterISORegionName;
		string[] enabledCountries = countries.Split(',');
		for (int i = 0; i < enabledCountries.Length; i++)
		{
			if (string.Equals(enabledCountries[i].Trim(), country, StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}
		}
		return false;
	}

	#endregion
}

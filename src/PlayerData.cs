/*
 * Holds a player's saved game state: settings, flags and counters as plain fields, and grouped
 * data such as unlocks, currencies, experience and scores in sub-models. Each sub-model supplies
 * its own Merge. Merge builds a new PlayerData from a primary and a secondary copy. It ORs most
 * achievement-style flags, takes most single values from the primary and hands each sub-model to
 * its own Merge. VIP getters combine the IAP subscription state, a cheat flag and a stored VIP
 * version. A per-device user id lives in PlayerPrefs rather than in the serialized data.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using URC.Analytics;
using SelriNex.Unity.Wallet;
using SelriNex.Unity.Wallet.Events;
using TS;

[System.Serializable]
public class PlayerData
{
    public string PlayerDataGameVersion;
    public string LoginToken;
    public PlayerControlType activeControlType;
    public ObscuredString previousRandomPowerupIdentifier;
    public bool didPlayTutorial;
    public bool didAttemptAuthentication;
    public ObscuredInt cachedAmountTapjoyDiamondsToReward;
    public string starterPackGameVersion;

    /// <summary>
    /// Starts at -1 and the constructor sets it to -1 again. Merge keeps the larger of the two
    /// copies' values, so primary -1 and secondary 2 give 2.
    /// </summary>
    public ObscuredInt vipVersion = -1;

    /// <summary>
    /// Lazily created. The first read finds no PlayerPrefs entry, generates a 9-character random
    /// string and stores it, and every later read returns the stored value. The id therefore lives
    /// outside the serialized player data and is not affected by Merge.
    /// </summary>
    public string DaltavikUserId
    {
        get
        {

            string daltavikUserId = PlayerPrefs.GetString("DaltavikUserId", string.Empty);

            if (string.IsNullOrEmpty(daltavikUserId))
            {
                daltavikUserId = GetRandomString(9);
                PlayerPrefs.SetString("DaltavikUserId", daltavikUserId);
            }
            return daltavikUserId;

        }

    }

    /// <summary>
    /// Returns exactly length characters. The loop fills only length - 1 bytes, so the last byte
    /// stays 0 and is stripped by the Replace below. One leading letter is then prefixed. For
    /// length 9 that is 8 drawn characters plus the leading letter.
    /// </summary>
    public string GetRandomString(int length)
    {
        string bytesResult = string.Empty;
        //From 0-9 = ASCII 48-57, 
        //From a-z = ASCII 97-122
        var random = new System.Random();
        var bytes = new byte[length];

        int i;
        int intbytes;
        for (i = 0; i < length - 1; i++)
        {
            intbytes = 0;
            // Redraws until the value falls in one of the two ranges above. Starting intbytes at 0
            // forces at least one draw. Next's upper bound is exclusive, so raw draws come from 48
            // to 121.
            while ((intbytes < 48 || intbytes > 57) && (intbytes < 97 || intbytes > 122))
            {
                intbytes = random.Next(48, 122);
            }

            bytes[i] = (System.Byte)intbytes;
        }

        //En of fandomize charactar generator ////////////

        string s = new string(System.Text.Encoding.ASCII.GetChars(bytes));
        // A second generator, seeded from the clock ticks, picks the leading character. Next(97,
        // 122) yields 97 to 121, so the result always starts with a letter, never a digit.
        var myRandGend = new System.Random((int)System.DateTime.Now.Ticks);
        {
            string myGeneratedString = ((char)myRandGend.Next(97, 122)).ToString();
            // Removes the null character that GetChars produced from the zero byte left in the
            // final slot.
            s = s.Replace("\0", string.Empty);
            bytesResult = myGeneratedString + s;
            return bytesResult;
        }
    }

    /// <summary>
    /// Returns the non-serialized cached field, which starts as an empty string.
    /// </summary>
    public string DeviceId
    {
        get
        {
            return cachedDeviceId;
        }

    }

    [System.NonSerialized]
    private string cachedDaltavikUserId = string.Empty;
    [System.NonSerialized]
    private string cachedDeviceId = string.Empty;



    /// <summary>
    /// Both volumes default to full (1). Merge takes them from the primary copy only.
    /// </summary>
    public float musicVolume = 1f;
    public float sfxVolume = 1f;

    public ObscuredInt selectedLevelIndex = 0;

    [SerializeField]
    private ObscuredInt selectedWorldIndex = 1;

    public ObscuredInt SelectedWorldIndex
    {
        get { return selectedWorldIndex; }
        // Every assignment is logged with the old and new value, including the one Merge makes
        // through this property.
        set
        {
            Debug.LogFormat("PlayerData::SelectedWorldIndex was {0} and is now set to {1}",selectedWorldIndex, value);
            selectedWorldIndex = value;
        }
    }

      
    /// <summary>
    /// When set, HasVIPSubscription reports true whatever the IAP state. Every VIP check below then
    /// behaves as subscribed.
    /// </summary>
    internal bool VIPCheat { get; set; }

    public bool ShouldShowVIP
    {
        get
        {
            // True only when all of these hold: not a standalone build, game type neither USA nor
            // ThrillRush, no active subscription (or cheat), the device reports some network
            // reachability, the data sheet is loaded and the remote setting allows it.
            return (Constants.OPERATING_TYPE != OperatingType.STANDALONE && Constants.GAME_TYPE != GameType.USA &&
                    Constants.GAME_TYPE != GameType.ThrillRush &&
                    !this.HasVIPSubscription && Application.internetReachability != NetworkReachability.NotReachable && GameController.DataSheet != null && RemoteSettingsUtil.ShouldShowVIP);
        }
    }

    public bool HasVIPSubscription
    {
        get { return UnityIAP.HasVIPSubscription || VIPCheat; }
    }

    public VIPVersion VIPVersion
    {
        get
        {
            return VIPVersionHelper.IntToVIPVersion(vipVersion);
        }
    }

    /// <summary>
    /// Returns false without a subscription. The switch compares the stored version plus one
    /// against the labels, so each label matches the stored version one step below it. Two labels
    /// grant every identifier. The character-and-rides label grants only ids that are a character
    /// or a ride and are part of an IAP pack. Any other value grants nothing.
    /// </summary>
    public bool CurrentVIPSubscriptionUnlocks(string identifier)
    {
        if (!this.HasVIPSubscription)
        {
            return false;
        }

        switch (this.VIPVersion + 1)
        {
            case VIPVersion.ALL_RIDES_CHARACTERS:
            case VIPVersion.IAP_RIDES_AND_WORLDS:
                return true;
            case VIPVersion.VIP_CHARACTER_AND_RIDES:
                return (IdentifierUtil.IsCharacterId(identifier) && GameController.DataSheet.IAPPacks.IsPartOfPack(identifier)) ||
                       (IdentifierUtil.IsRideId(identifier) && GameController.DataSheet.IAPPacks.IsPartOfPack(identifier));
        }
        return false;
    }

    /// <summary>
    /// packId is not consulted. Any active subscription, including the cheat flag, makes this
    /// return true.
    /// </summary>
    public bool IsPackUnlockedByVIPSubscription(int packId)
    {
        return this.HasVIPSubscription;
    }

    /// <summary>
    /// Readonly reference created in the constructor with initial value false and a logging
    /// handler. Merge ORs the two copies' values into the merged instance's variable.
    /// </summary>
    public readonly EventVariable<PlayerData, bool> purchasedAnyIAP;








	public int normalFreeStartCounter;


	public bool CanShowPopups;

	#region TEMPORARY VARIABLES (NON-SAVED)

	/// <summary>
	/// Fields in this region are NonSerialized, so they are not saved with the player data. Merge
	/// still copies them from the primary, so the in-session navigation and local-track state
	/// carries over into a merged object.
	/// </summary>
	[System.NonSerialized]
	public string selectedLocalTrackName;

	[System.NonSerialized]
	public string selectedLocalTrackCreatorId;

	[System.NonSerialized]
	public int selectedLocalTrackRating;

	[System.NonSerialized]
	public NavigateToType navigateToToken;

	[System.NonSerialized]
	public NavigateToType navigateToTokenTwo; //If the primary token is some location(like event unlocked screen), this token will specify destination after navigation

	private const int C_navigateToIndex_RideCount = 3;

    [System.NonSerialized]
    public NavigateToType userCreatedSource;


    #endregion

    #region TRYOUTS

    /// <summary>
    /// Each sub-model field starts as an empty instance. PlayerData.Merge replaces it with the
    /// result of that model's static Merge rather than filling it.
    /// </summary>
    public PlayerTryOutModel TryOuts = new PlayerTryOutModel();

	#endregion

	#region ACTIVE CHARACTER

	
	public PlayerCharacterUnlockModel CharacterUnlocks = new PlayerCharacterUnlockModel();
	public PlayerSkinSelectionModel CharacterSkinSelections = new PlayerSkinSelectionModel();
	
	#endregion

	#region RIDES
    
	public PlayerRideUnlockModel RideUnlocks = new PlayerRideUnlockModel();
    public PlayerSkinSelectionModel RideSkinSelections = new PlayerSkinSelectionModel();
    
    


    public int PromotypeToShowIndex;
    /// <summary>
    /// Merge does not copy this flag, nor the two daily-use flags and the turbo flag further down,
    /// so a merged object starts with them false.
    /// </summary>
    public bool HasSeenUserRateAppToday;
    public bool DidUserRateApp;
    /// <summary>
    /// These two older booleans are not copied by Merge. If either copy has one set, Merge turns it
    /// into an entry of DidUserSeeAppList instead.
    /// </summary>
    public bool DidUserHasSeenMyDolphinApp;
    public bool DidUserSeeThrilRushApp;

    /// <summary>
    /// The race-start counters are taken from the primary only during Merge; the secondary's counts
    /// are not added.
    /// </summary>
    public int NumberOfTimesStartedAnyRace;
    public int NumberOfTimesStartedDailyChallenge;
    public int NumberOfTimesStartedNormalRace;

    public bool HasUsedForcedTryoutToday;
    public bool HasUsedFreeTurboThisGameversion;

    /// <summary>
    /// Merge rebuilds this list as a union of both copies plus the two older booleans, with no
    /// duplicates.
    /// </summary>
    public List<CrossGameType> DidUserSeeAppList = new List<CrossGameType>();


    public bool didShareAnyLevel;
    public bool ShouldAwardConsumables;

    #endregion

    #region LEVEL SCORES

    public PlayerLevelScoreModel LevelScores = new PlayerLevelScoreModel();

	#endregion

	#region EXPERIENCE

	public PlayerExperienceModel Experience = new PlayerExperienceModel();

	#endregion

	#region CURRENCIES

	public PlayerCurrencyModel Currencies = new PlayerCurrencyModel();

	#endregion

	#region COOLDOWN TIMES

	public PlayerCooldownTimesModel CooldownTimes = new PlayerCooldownTimesModel();

	#endregion

	#region DAILY LOGIN

	public PlayerDailyLoginModel DailyLogins = new PlayerDailyLoginModel();

    
    /// <summary>
    /// Defaults to -1. Merge does not set it, so a merged object also holds -1.
    /// </summary>
    public int DaynumberDailyChallenge = -1;
    public List<DailyChallengeLeague> PreviousDailyChallengeLeaguesRanksUnlockedToday = new List<DailyChallengeLeague>();

	#endregion

	#region ACHIEVEMENTS

	public PlayerAchievementModel Achievements = new PlayerAchievementModel();

	#endregion

	#region WORLDMAP UNLOCKS

	public PlayerWorldmapUnlocksModel WorldmapUnlocks = new PlayerWorldmapUnlocksModel();

    public int PreviewPackToShowIndex = -1;

    #endregion

    #region IAP

    public PlayerPackDataModel Packs = new PlayerPackDataModel();

	#endregion

	#region SUPER PRIZE

	public PlayerSuperPrizeModel SuperPrize = new PlayerSuperPrizeModel();

	#endregion

	#region LAST BOUGHT OFFERS

	/// <summary>
	/// Merge assigns the primary's list reference here, so after a merge the merged object and the
	/// primary share one list instance.
	/// </summary>
	public List<string> lastBoughtOffersPerGameVersion = new List<string>();

	#endregion

	#region QUEST

	public URQuestManagerSaveData QuestManagerSaveData = new URQuestManagerSaveData();

	#endregion

	#region FIRST TIME USER EXPERIENCE

	public Sex FirstChosenCharacterSex = Sex.Unknown;

	#endregion

    #region SUPER HERO POWERUP

    public PlayerSuperHeroPowerupSelectionModel PlayerSuperHeroPowerupSelection = new PlayerSuperHeroPowerupSelectionModel();

    #endregion

    #region STATISTICS

    public PlayerStatisticsModel PlayerStatistics = new PlayerStatisticsModel();

    #endregion

    #region POWERUPS

    public PlayerPowerupModel Powerups = new PlayerPowerupModel();

    #endregion

    /// <summary>
    /// Runs for every new instance, including the one Merge creates. A fresh object is stamped with
    /// the running app version and has vipVersion at -1 before Merge overwrites fields.
    /// </summary>
    public PlayerData()
	{
		purchasedAnyIAP = new EventVariable<PlayerData, bool>(this, false);
		// Subscribing here means changes to purchasedAnyIAP are written to the log through the
		// handler below.
		purchasedAnyIAP.onValueChange += PurchasedAnyIAP_onValueChange;
        this.PlayerDataGameVersion = Application.version;

        vipVersion = -1;
    }

	private void PurchasedAnyIAP_onValueChange(bool oldValue, bool newValue)
	{
		Debug.LogFormat("PlayerData::PurhcaseAnyIAP_onValueChange - purhcaseAnyIAP changed from {0} to {1}", oldValue, newValue);
	}

	#region SET FUNCTIONS

	/// <summary>
	/// Stores the token and saves at once through the game controller, so GameController.Instance
	/// must exist when this is called.
	/// </summary>
	public void SetLoginToken(string newToken)
	{
		LoginToken = newToken;
		GameController.Instance.SavePlayerData();
	}

	#region PLAYER DATA MERGING

	/// <summary>
	/// Builds and returns a new object; neither input is returned. Flags recording something the
	/// player did or owns are ORed. Per-device settings, navigation state and counters come from
	/// the primary. Each sub-model is combined by its own Merge. The ThrillRush step renames
	/// identifiers inside the input objects themselves, so both inputs may be changed by this call.
	/// </summary>
	public static PlayerData Merge(PlayerData primary, PlayerData secondary)
	{
        // For the ThrillRush game type, saves whose version compares below 2.0 hold older
        // character and ride ids. Both copies are upgraded first, so their unlocks and selections
        // use current ids before the sub-model merges run.
        if (Constants.GAME_TYPE == GameType.ThrillRush)
        {
            VersionComparer versionComparer = new VersionComparer();
            if (versionComparer.Compare(primary.PlayerDataGameVersion, "2.0") < 0)
            {
                primary.UpdateThrilLRushIdentifiers();
            }

            if (versionComparer.Compare(secondary.PlayerDataGameVersion, "2.0") < 0)
            {
                secondary.UpdateThrilLRushIdentifiers();
            }
        }

        PlayerData merged = new PlayerData();

        merged.vipVersion = Mathf.Max(primary.vipVersion, secondary.vipVersion);
        merged.selectedLocalTrackName = primary.selectedLocalTrackName;
		merged.selectedLocalTrackCreatorId = primary.selectedLocalTrackCreatorId;
		merged.selectedLocalTrackRating = primary.selectedLocalTrackRating;
		merged.navigateToToken = primary.navigateToToken;
		merged.navigateToTokenTwo = primary.navigateToTokenTwo;
        merged.userCreatedSource = primary.userCreatedSource;
        merged.PreviewPackToShowIndex = primary.PreviewPackToShowIndex;
        merged.PromotypeToShowIndex = primary.PromotypeToShowIndex;
        merged.DidUserRateApp = primary.DidUserRateApp || secondary.DidUserRateApp;

        // Order of entries: the older booleans from either copy first, then items from the primary
        // list, then items from the secondary list, each added only if absent. Example: if the
        // primary's ThrillRush-app boolean is set and the secondary list already holds ThrillRush,
        // the result has a single ThrillRush entry.
        merged.DidUserSeeAppList = new List<CrossGameType>();

        if(primary.DidUserHasSeenMyDolphinApp || secondary.DidUserHasSeenMyDolphinApp)
        {
            merged.DidUserSeeAppList.Add(CrossGameType.MyDolphinShow);
        }

        if(primary.DidUserSeeThrilRushApp || secondary.DidUserSeeThrilRushApp)
        {
            merged.DidUserSeeAppList.Add(CrossGameType.ThrillRush);
        }

        
        

        foreach(CrossGameType appType in primary.DidUserSeeAppList)
        {
            if(!merged.DidUserSeeAppList.Contains(appType))
            {
                merged.DidUserSeeAppList.Add(appType);
            }
        }

        foreach (CrossGameType appType in secondary.DidUserSeeAppList)
        {
            if (!merged.DidUserSeeAppList.Contains(appType))
            {
                merged.DidUserSeeAppList.Add(appType);
            }
        }

        merged.didShareAnyLevel = primary.didShareAnyLevel || secondary.didShareAnyLevel;
        merged.didPlayTutorial = primary.didPlayTutorial || secondary.didPlayTutorial;
        merged.starterPackGameVersion = primary.starterPackGameVersion;
		merged.purchasedAnyIAP.value = primary.purchasedAnyIAP.value || secondary.purchasedAnyIAP.value;
		merged.normalFreeStartCounter = primary.normalFreeStartCounter;
		merged.CanShowPopups = primary.CanShowPopups || secondary.CanShowPopups;
		merged.LoginToken = primary.LoginToken;
		merged.activeControlType = primary.activeControlType;
		// The primary's first chosen sex wins unless it is Unknown; then the secondary's is used,
		// which may also be Unknown.
		if (primary.FirstChosenCharacterSex == Sex.Unknown && secondary.FirstChosenCharacterSex == Sex.Unknown) {
			merged.FirstChosenCharacterSex = Sex.Unknown;
		} else if (primary.FirstChosenCharacterSex != Sex.Unknown) {
			merged.FirstChosenCharacterSex = primary.FirstChosenCharacterSex;
		} else {
			merged.FirstChosenCharacterSex = secondary.FirstChosenCharacterSex;
		}
		merged.ShouldAwardConsumables = primary.ShouldAwardConsumables || secondary.ShouldAwardConsumables;
		// Only the primary's pending reward amount is kept.
		merged.cachedAmountTapjoyDiamondsToReward = primary.cachedAmountTapjoyDiamondsToReward;

        // A null or empty primary identifier falls back to the secondary's value.
        if (!string.IsNullOrEmpty(primary.previousRandomPowerupIdentifier))
        {
            merged.previousRandomPowerupIdentifier = primary.previousRandomPowerupIdentifier;
        }
        else
        {
            merged.previousRandomPowerupIdentifier = secondary.previousRandomPowerupIdentifier;
        }

        // From here on, sub-models are combined by their own static Merge methods, and each result
        // replaces the empty instance made by the constructor.
        merged.TryOuts = PlayerTryOutModel.Merge(primary.TryOuts, secondary.TryOuts);
        
        merged.CharacterSkinSelections = PlayerSkinSelectionModel.Merge(primary.CharacterSkinSelections, secondary.CharacterSkinSelections);
        merged.RideSkinSelections = PlayerSkinSelectionModel.Merge(primary.RideSkinSelections, secondary.RideSkinSelections);
        
        merged.CharacterUnlocks = PlayerCharacterUnlockModel.Merge(primary.CharacterUnlocks, secondary.CharacterUnlocks);
		merged.RideUnlocks = PlayerRideUnlockModel.Merge(primary.RideUnlocks, secondary.RideUnlocks);
		merged.Currencies = PlayerCurrencyModel.Merge(primary.Currencies, secondary.Currencies);
		// PlayerExperienceModel.Merge also raises its static level-update event with the merged
		// level and progress.
		merged.Experience = PlayerExperienceModel.Merge(primary.Experience, secondary.Experience);
		merged.LevelScores = PlayerLevelScoreModel.Merge(primary.LevelScores, secondary.LevelScores);
		merged.CooldownTimes = PlayerCooldownTimesModel.Merge(primary.CooldownTimes, secondary.CooldownTimes);
		merged.DailyLogins = PlayerDailyLoginModel.Merge(primary.DailyLogins, secondary.DailyLogins);
		merged.Achievements = PlayerAchievementModel.Merge(primary.Achievements, secondary.Achievements);
		merged.WorldmapUnlocks = PlayerWorldmapUnlocksModel.Merge(primary.WorldmapUnlocks, secondary.WorldmapUnlocks);
		merged.Packs = PlayerPackDataModel.Merge(primary.Packs, secondary.Packs);
		merged.SuperPrize = PlayerSuperPrizeModel.Merge(primary.SuperPrize, secondary.SuperPrize);

        merged.Powerups = PlayerPowerupModel.Merge(primary.Powerups, secondary.Powerups);

        merged.musicVolume = primary.musicVolume;
		merged.sfxVolume = primary.sfxVolume;
		merged.selectedLevelIndex = primary.selectedLevelIndex;
		// Assigned through the property, so this write is logged.
		merged.SelectedWorldIndex = primary.SelectedWorldIndex;
		merged.didAttemptAuthentication = primary.didAttemptAuthentication;
        // Stamped with the running app version rather than either input's version.
        merged.PlayerDataGameVersion = Application.version;
        merged.lastBoughtOffersPerGameVersion = primary.lastBoughtOffersPerGameVersion;
        merged.NumberOfTimesStartedAnyRace = primary.NumberOfTimesStartedAnyRace;
        merged.NumberOfTimesStartedDailyChallenge = primary.NumberOfTimesStartedDailyChallenge;
        merged.NumberOfTimesStartedNormalRace = primary.NumberOfTimesStartedNormalRace;
        // Assigned by reference, so this list is shared with the primary object, as is the offers
        // list above.
        merged.PreviousDailyChallengeLeaguesRanksUnlockedToday = primary.PreviousDailyChallengeLeaguesRanksUnlockedToday;

        merged.QuestManagerSaveData = primary.QuestManagerSaveData;
        merged.PlayerSuperHeroPowerupSelection = PlayerSuperHeroPowerupSelectionModel.Merge(primary.PlayerSuperHeroPowerupSelection, secondary.PlayerSuperHeroPowerupSelection);
        merged.PlayerStatistics = PlayerStatisticsModel.Merge(primary.PlayerStatistics, secondary.PlayerStatistics);
        
        // Every merge sends this wallet event just before returning.
        DaltavikWalletUtil.SendWalletEvent("Client-Server Merge");

        return merged;
	}

    /// <summary>
    /// Rewrites outdated ids in place. Each unlocked character and ride, plus the main selected
    /// character and ride skin, is looked up in the two tables below and replaced when found. Ids
    /// not in a table are left unchanged. Only mainSelectedSkin is rewritten among the skin
    /// selections. The start and each replacement are logged.
    /// </summary>
    public void UpdateThrilLRushIdentifiers()
    {
        Debug.LogFormat("Starting Savegame Upgrade from version {0} to 2.x", this.PlayerDataGameVersion);

        // Key = Old ID , Value = New ID
        Dictionary<string, string> characterIds = new Dictionary<string, string>();
        // Dictionary.Add throws on a repeated key, so each old id may appear only once per table.
        // A key may map to itself, as one entry here does.
        characterIds.Add("CH_DevilGuy", "CH_CostumeBoy_Skin01");
        characterIds.Add("CH_Fairy", "CH_FairyGirl");
        characterIds.Add("CH_FemaleA", "CH_DressGirl_01");
        characterIds.Add("CH_FemaleB", "CH_DressGirl_02");
        characterIds.Add("CH_FemaleAngel", "CH_AngelGirl");
        characterIds.Add("CH_AngelGirl", "CH_AngelGirl");
        characterIds.Add("CH_FemaleC", "CH_DressedGirl_Skin01");
        characterIds.Add("CH_FemaleD", "CH_CasualArmyGirl");
        characterIds.Add("CH_FemaleDevil", "CH_DevilGirl_01");
        characterIds.Add("CH_FemaleDevil02", "CH_CostumeGirl_Skin02");
        characterIds.Add("CH_FemaleE", "CH_CasualBowTieGirl_Skin01");
        characterIds.Add("CH_FemaleF", "CH_ArmyGirl_Skin03");
        characterIds.Add("CH_FemaleG", "CH_UniversalGirl_Skin02");
        characterIds.Add("CH_FemaleH", "CH_UniversalGirl_Skin03");
        characterIds.Add("CH_FemaleRocker", "CH_RockGirl");
        characterIds.Add("CH_FemaleZombie", "CH_CostumeZombieGirl");
        characterIds.Add("CH_FemaleZombie02", "CH_CostumeGirl_Skin03");

        characterIds.Add("CH_MaleA", "CH_ShirtGuy_01");
        characterIds.Add("CH_MaleB", "CH_ShirtGuy_02");
        characterIds.Add("CH_MaleC", "CH_JacketMan_Skin01");
        characterIds.Add("CH_MaleD", "CH_CasualArmyGuy");
        characterIds.Add("CH_MaleE", "CH_ArmyGuy_Skin04");
        characterIds.Add("CH_MaleF", "CH_ShirtGuyUSA");
        characterIds.Add("CH_MaleG", "CH_Universal_Skin02");
        characterIds.Add("CH_MaleH", "CH_Universal_Skin03");
        characterIds.Add("CH_MalePirate", "CH_PirateGuy");
        characterIds.Add("CH_MaleRapper", "CH_RapperGuy");
        characterIds.Add("CH_MaleZombie", "CH_CostumeBoyZombie");
        characterIds.Add("CH_MaleZombie02", "CH_CostumeBoy_Skin03");

        characterIds.Add("CH_Princess", "CH_CostumeGirlPrincess_01");
        characterIds.Add("CH_Santaclaus", "CH_SantaClaus_Skin01");
        characterIds.Add("CH_Skeleton", "CH_CostumeBoy_Skin02");
        characterIds.Add("CH_SuperheroGirl", "CH_SuperheroGirl_Skin01");
        characterIds.Add("CH_SuperheroMan", "CH_SuperheroMan_Skin01");


        // Key = Old ID , Value = New ID
        Dictionary<string, string> rideIds = new Dictionary<string, string>();
        rideIds.Add("RI_Airplane_Army", "RI_AirplaneArmy");
        rideIds.Add("RI_Airplane_USA", "RI_AirplaneUSA");
        rideIds.Add("RI_Cart01_BlinkLigh_B", "RI_Cart01_BlinkLigh");
        rideIds.Add("RI_Hovercraft_Love", "RI_Hovercraft_Skin01");
        rideIds.Add("RI_Hovercraft_Rescue", "RI_Hovercraft_Skin03");
        rideIds.Add("RI_Hovercraft_USA", "RI_Hovercraft_Skin04");
        rideIds.Add("RI_Hovercraft_Halloween", "RI_Hovercraft_Skin06");
        rideIds.Add("RI_Hovercraft_Army", "RI_Hovercraft_Skin02");
        rideIds.Add("RI_MonsterTruck_Flames", "RI_MonsterTruck_Skin02");
        rideIds.Add("RI_MonsterTruck_Green", "RI_MonsterTruck_Skin01");
        rideIds.Add("RI_MonsterTruck_USA", "RI_MonsterTruck_Skin03");
        rideIds.Add("RI_VintageCar", "RI_Oldtimer_Skin01");
        rideIds.Add("RI_Unicorn_Pink", "RI_RealUnicorn_Pink");
        rideIds.Add("RI_Unicorn", "RI_RealUnicorn_Skin01");
        rideIds.Add("RI_Unicorn_Gold", "RI_RealUnicorn_Skin04");
        rideIds.Add("RI_Scooter_Gold", "RI_Scooter_Skin04");
        rideIds.Add("RI_Shark_Halloween", "RI_Shark_Skin05");
        rideIds.Add("RI_Skateboard_B", "RI_Skateboard_BlinkLigh");
        rideIds.Add("RI_Skateboard", "RI_Skateboard_Skin02");
        rideIds.Add("RI_SportsCar_BlinkLigh_B", "RI_SportsCar_BlinkLigh");
        rideIds.Add("RI_Truck_Christmas", "RI_USATruck_Christmas");
        rideIds.Add("RI_Truck_Fire", "RI_USATruck_Fire");
        rideIds.Add("RI_Truck_BlinkLigh_B", "RI_USATruck_Neon2");
        rideIds.Add("RI_Scooter_Pink", "RI_Vespa_Pink");
        rideIds.Add("RI_VintageMotorcycle_Neon", "RI_MotorcycleNeon");
        rideIds.Add("RI_VintageMotorcycle_Army", "RI_MotorcycleArmy");
        rideIds.Add("RI_VintageMotorcycle_Fire", "RI_MotorCycleFire");
        rideIds.Add("RI_VintageMotorcycle_USA", "RI_MotorcycleUSA");
        rideIds.Add("RI_SportsCar_Army", "RI_ArcadeCarArmy");
        rideIds.Add("RI_SportsCar_Neon", "RI_ArcadeCar_Neon");
        rideIds.Add("RI_Hoverboard", "RI_Skateboard_Skin03");

        // Walks the unlock list by index and overwrites a matching entry's identifier with its
        // mapped new id; the ride loop below works the same way.
        for (int i = 0; i < this.CharacterUnlocks.playerCharacterUnlocks.Count; i++)
        {
            var characterModel = CharacterUnlocks.playerCharacterUnlocks[i];
            if (characterIds.ContainsKey(characterModel.identifier))
            {
                Debug.LogFormat("Replacing Character identifier '{0}' with '{1}'", characterModel.identifier, characterIds[characterModel.identifier]);
                characterModel.identifier = characterIds[characterModel.identifier];
            }
        }

        for (int i = 0; i < this.RideUnlocks.playerRideUnlocks.Count; i++)
        {
            var rideModel = RideUnlocks.playerRideUnlocks[i];
            if (rideIds.ContainsKey(rideModel.identifier))
            {
                Debug.LogFormat("Replacing Ride identifier '{0}' with '{1}'", rideModel.identifier, rideIds[rideModel.identifier]);
                rideModel.identifier = rideIds[rideModel.identifier];
            }
        }

        // The main selected skins are checked separately because they are not part of the unlock
        // lists.
        if (characterIds.ContainsKey(CharacterSkinSelections.mainSelectedSkin.identifier))
        {
            Debug.LogFormat("Replacing Selected Character identifier '{0}' with '{1}'", CharacterSkinSelections.mainSelectedSkin.identifier, characterIds[CharacterSkinSelections.mainSelectedSkin.identifier]);
            CharacterSkinSelections.mainSelectedSkin.identifier = characterIds[CharacterSkinSelections.mainSelectedSkin.identifier];
        }

        if (rideIds.ContainsKey(RideSkinSelections.mainSelectedSkin.identifier))
        {
            Debug.LogFormat("Replacing Selected Ride identifier '{0}' with '{1}'", RideSkinSelections.mainSelectedSkin.identifier, rideIds[RideSkinSelections.mainSelectedSkin.identifier]);
            RideSkinSelections.mainSelectedSkin.identifier = rideIds[RideSkinSelections.mainSelectedSkin.identifier];
        }
    }


	#endregion
	#endregion
}

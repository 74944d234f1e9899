/*
 * Holds the game's fixed settings: build flags, scene names, resource paths, numeric limits and
 * the string keys under which tunable values are looked up. Nearly every member is a static or
 * constant value. C_LEVELEDITOR_BOUNDS and SUPERHERO_CH_SEX are properties worked out again on
 * every read, the second from the player's saved character skin selection.
 */
using UnityEngine;

public class Constants
{
    /// <summary>
    /// Readonly and false in this build; a different value needs a code change.
    /// </summary>
    public static readonly bool IS_EDITOR = false;

    //useful for ingame multi version support (which character to use)
    public static readonly GameType GAME_TYPE = GameType.ThrillRush;
	public static readonly OperatingType OPERATING_TYPE = OperatingType.Android;

	//This variable determines by what type of quest the daily challenge is determined
	public static readonly DailyChallengeType DAILYCHALLENGE_TYPE = DailyChallengeType.TimeChallenge;

	/// <summary>
	/// Neither field has an initializer and the class has no static constructor, so both hold null.
	/// </summary>
	public static readonly string datasheetLiveID;
	public static readonly string datasheetDevelopID;

    /// <summary>
    /// A new Rect is built on every read. It spans x from -100 to 900 and y from 0 to 300, so it is
    /// 1000 wide and 300 high.
    /// </summary>
    public static Rect C_LEVELEDITOR_BOUNDS => Rect.MinMaxRect(-100f, 0f, 900f, 300f);

    public static string SUPERHERO_CH_SEX
    {
        get
        {
            // Reads saved player data on every call, so PlayerData must already be loaded. Any
            // value other than Male gives the girl identifier.
            if (GameController.PlayerData.CharacterSkinSelections.GetSelectedSex() == Sex.Male)
                return SUPERHERO_BOY_IDENTIFIER;
            else
                return SUPERHERO_GIRL_IDENTIFIER;
        }
    }

    public const string C_ANALYTICS_PARAMETER_SPILUSERID = "daltavik_user_id";

    public const int C_LEVELEDITOR_MAXPIECES = 100;

    /// <summary>
    /// Read from Application.identifier when the class is first used. It is static but not
    /// readonly, so other code could overwrite it.
    /// </summary>
    public static string C_APPID_ANDROID = Application.identifier;
    public static string C_APPID_IOS_ORIGINAL = "IOS_APP_ID_ORIGINAL";
    public static string C_APPID_IOS_USA = "IOS_APP_ID_USA";
    /// <summary>
    /// Left empty, unlike the two iOS identifiers above it.
    /// </summary>
    public static string C_APPID_IOS_THRILLRUSH = string.Empty;

    //Max time for unlocking the 2nd ride
    public const float C_MAX_FASTESTTIME_FOR_UNLOCK = 3600.0f;

    /// <summary>
    /// A bare count; the shown code gives no unit for it.
    /// </summary>
    public const int C_MAX_TIMEOUT_WEBREQUESTS = 10;

    public const int C_TotalStatCount = 20;
    /// <summary>
    /// Like C_TotalStatCount above, this is a plain integer limit, not a lookup key.
    /// </summary>
    public const int C_FIXED_CHARACTER_WIDTH = 256;

	/// <summary>
	/// The two airborne thresholds pair a time of 0.6, labelled in seconds by its name, with a
	/// distance of 2.0.
	/// </summary>
	public const float C_DAILYQUEST_AIRBORNE_THRESHOLD_IN_SECONDS = 0.6f;
    public const float C_DAILYQUEST_AIRBORNE_THRESHOLD_DISTANCE = 2.0f;

	public const string C_IDENTIFIER_MALE = "male";
    public const string C_IDENTIFIER_FEMALE = "female";

    public const string STARTPIECE_PATH = "Track Data/Pieces/Start";

    public const string C_SCENE_LAUNCHSCENE = "LaunchScene";
    public const string C_SCENE_MAINMENU = "MainMenu";
    public const string C_SCENE_LEVELSELECTION = "Level_selection";
    public const string C_SCENE_LEVELSELECTION_WORLD_1 = "Level_selection_world1";
    public const string C_SCENE_LEVELSELECTION_WORLD_2 = "Level_selection_world2";
    public const string C_SCENE_LEVELSELECTION_WORLD_3 = "Level_selection_world3";
    public const string C_SCENE_EDITOR = "LevelEditor";
    public const string C_SCENE_EDITOR_TEST = "EditorTest";
    public const string C_SCENE_GAMETEST = "GameTest";
    public const string C_SCENE_GAMEENDLESS = "GameEndless";
    public const string C_SCENE_GAMEUSERCREATED = "GameUserCreated";
    public const string C_SCENE_TUTORIAL = "Tutorial";
    public const string C_SCENE_CHARACTERRIDEINMENU = "CharacterRideInMenu";
    public const string C_SCENE_DEBUGSCENE = "DebugScene";

    /// <summary>
    /// Eight scene names. "GUI" and "PopupScene" are written here as literals and have no constants
    /// of their own. The array reference is readonly, but its elements can still be changed.
    /// </summary>
    public static readonly string[] MENU_SCENE_UNLOADS = new string[]
    {
        C_SCENE_MAINMENU,
        "GUI",
        "PopupScene",
        C_SCENE_CHARACTERRIDEINMENU,
        C_SCENE_LEVELSELECTION,
        C_SCENE_LEVELSELECTION_WORLD_1,
        C_SCENE_LEVELSELECTION_WORLD_2,
        C_SCENE_LEVELSELECTION_WORLD_3,
    };

    /// <summary>
    /// Thirteen scene names, including low-end variants of each background. "PopupScene" is also in
    /// MENU_SCENE_UNLOADS, so it appears in both lists.
    /// </summary>
    public static readonly string[] GAME_SCENE_UNLOADS = new string[]
    {
        C_SCENE_EDITOR,
        C_SCENE_GAMETEST,
        C_SCENE_GAMEENDLESS,
        C_SCENE_GAMEUSERCREATED,
        "PopupScene",
        "GameBackground_World_1",
        "GameBackground_World_2",
        "GameBackground_World_3",
        "GameBackground_World_1_lowend",
        "GameBackground_World_2_lowend",
        "GameBackground_World_3_lowend",
        "IngameGUI_Normal",
        "IngameGUI_Observer",
    };

    /// <summary>
    /// Both paths end with a slash, so an identifier can be appended straight after them.
    /// </summary>
    public const string C_PATH_PLAYER_CHARACTERS = "Player/Characters/";
    public const string C_PATH_PLAYER_RIDES = "Player/Rides/";

    /// <summary>
    /// From here on, most string constants are lookup keys. What matters is the string value:
    /// renaming a constant is harmless, but editing its text breaks the match with wherever the key
    /// is looked up.
    /// </summary>
    public const string C_DATASHEET_INITIAL = "datasheet_initial";
    public const string C_DATASHEET_INITIAL_VERSION = "raw_SavedDataSheetVersion";

    public const string C_FORCE_CONTINUE_BUTTON_TO_LOAD_NEXT_LEVEL = "force_continue_button_to_load_next_level";
    public const string C_SHOW_RIDE_SELECTION_AFTER_LEVELS = "show_ride_selection_after_levels";

    public const string C_END_TUTORIAL_AFTER_STEP = "end_tutorial_after_step";

    public const string C_DIAMONDS_LIMITED_OFFER_KEY = "limited_offer_diamonds";
    public const string C_PACK_LIMITED_OFFER_KEY_1 = "limited_offer_pack_1";
    public const string C_LIMITED_TIME_OFFER_IS_OVER_GIRLS = "limited_time_is_over_girl_pack_id";
    public const string C_LIMITED_TIME_OFFER_IS_OVER_BOYS = "limited_time_is_over_boy_pack_id";
    public const string C_WORLDMAP_PACK_IDENTIFIER_BOYS = "worldmap_boys_pack_id";
    public const string C_WORLDMAP_PACK_IDENTIFIER_GIRLS = "worldmap_girls_pack_id";
    public const string C_PACKPREVIEW_ORDER_BY_ID = "packpreview_order_by_id";

    public const string C_POPUPS_UNLOCK_ON_LEVEL_COMPLETE = "popups_unlock_on_level_complete";

    public const string C_SINGLE_STUNTS_REWARD = "single_stunt_reward";
    public const string C_DAILYCHALLENGE_RETRY_FOR_FREE = "dailychallenge_retry_for_free";
    public const string C_GHOST_OVERRIDE_ENABLED = "ghost_override_charride_enabled";
    public const string C_GHOST_OVERRIDE_CHARACTERS = "ghost_override_characters";
    public const string C_GHOST_OVERRIDE_RIDES = "ghost_override_rides";

    public const string C_COOLDOWN_WORLDMAP_PACK_TEASE = "worldmap_pack_tease";
    public const string C_POWERUPS_ACTIVATE_RANDOM_REWARDING_FEATURE = "powerups_activate_random_rewarding_video";
    public const string C_SHOW_AD_WHEN_RETURNING_TO_MAIN_MENU = "show_ad_when_returning_to_menu";
    public const string C_SHOW_AD_AFTER_GAME_RESULTS = "show_ad_after_game_results";
    public const string C_FALLBACK_CHARACTER_ID = "fallback_character_identifier";
    public const string C_FALLBACK_RIDE_ID = "fallback_ride_identifier";
    public const string C_SHOW_VIP = "show_vip_button";

    public const string C_SHOW_CHAR_OR_RIDE_TRYOUT_AFTER_X_LEVELS = "show_forced_recommended_ride_or_character_after_levels";
    public const string C_FORCED_RECOMMENDED_CHAR_OR_RIDE_MALE = "forced_recommended_ride_or_character_male";
    public const string C_FORCED_RECOMMENDED_CHAR_OR_RIDE_FEMALE = "forced_recommended_ride_or_character_female";
    public const string C_FORCED_TRYOUT_POPUP_FOR_FREE = "forced_recommended_tryout_for_free";

    public const string C_SETTING_PACKPREVIOUS_PRIORITIZE = "all_pack_preview_id_priority";

    public const string C_SETTING_NO_DIAMONDS_PACK_SHOWN_ID = "no_diamonds_pack_shown_id";
    public const string C_SETTING_NO_DIAMONDS_SHOW_PURCHASE_DIAMONDS = "no_diamonds_show_purchase_diamonds";

    public const string PROMO_ORDER_PER_LEVEL = "promotypes_order_per_level";
    public const string PROMO_ORDER_REWARDED_ADS = "promotypes_rewarded_ads_order";

    public const string C_SETTING_SHOW_CROSS_PROMO_ADS = "show_cross_promo_ads";

    public const string C_TRYOUT_DIAMONDS_COST = "tryoutpopup_diamonds_cost";
    public const string C_TRYOUT_DIAMONDS_COST_ADS_NO_INTERNET = "tryoutpopup_diamonds_cost_no_internet";
    /// <summary>
    /// These cost and restart entries are key names; the numbers they stand for are not in this
    /// class.
    /// </summary>
    public const string C_RESTART_FROM_CHECKPOINT_DIAMONDS_COST = "restart_from_checkpoint_diamonds_cost";
	public const string C_FREE_FULL_RESTARTS_PER_RACE = "free_full_restarts_per_race";
	public const string C_FREE_RESTARTS_FROM_CHECKPOINT_PER_RACE = "free_restarts_from_checkpoint_per_race";

    public const string C_MAX_TIME_IN_SECONDS_DAILYCHALLENGE = "dailychallenge_max_time_in_seconds";

    public const string SCORE_FIRST_DAILYSCORE = "winscoretrialbonus";

    public const string C_SCORE_AIRTIME_SECOND = "score_per_airtime_second";
	public const string C_ENDLESS_MILESTONE_REWARD = "endless_milestone_reward";
    public const string C_STUNT_FRONT_360 = "stunt_front360";
    public const string C_STUNT_BACK_360 = "stunt_back360";

	public const string C_DQ_QUEST_COOLDOWN_IN_DAYS = "quest_cooldown_in_days";
	public const string C_DQ_QUEST_MAX_QUESTTYPES = "max_questtypes_amount";
	public const string C_DQ_QUEST_AMOUNT_REPLACED_PER_DAY = "amount_of_quests_replaced_per_day";
	public const string C_DQ_QUEST_AMOUNT_OF_CLUES_REQUIRED = "amount_of_clues_required_for_grand_prize";
    public const string C_DQ_QUEST_MAX_AMOUNT_CLUES_PER_DAY = "max_amount_of_clues_per_day";

    public const string C_CHARACTER_OFFER_DIAMOND_PRICE_PERCENTAGE = "character_offer_diamonds_percentage";
    public const string C_RIDE_OFFER_DIAMOND_PRICE_PERCENTAGE = "ride_offer_diamonds_percentage";

    public const string C_AD_WATCH_FOR_DIAMONDS_SELECTIONSCREEN = "ad_watchToEarn_Selection";

    public const string C_DAILYCHALLENGE_RESET_IN_HOURS = "dailychallenge_server_reset_after_hours";

    public const string C_ADS_BANNER_ENABLED = "ads_banner_enabled";
    public const string C_ADS_INTERSTITIAL_ENABLED = "ads_interstitial_enabled";

    public const string C_SETTING_SUPERPRIZE_ENABLED = "super_prize_enabled";
    public const string C_SETTING_SUPERPRIZE_TARGET_SECONDS = "super_prize_target_seconds";

    public const string C_SETTING_GAMES_BETWEEN_VIP_POPUP = "games_between_vip_popup";
    /// <summary>
    /// An integer value sitting among the string keys, not a key itself.
    /// </summary>
    public const int C_SUPERPRIZE_SAVE_COOLDOWN_SECONDS = 10;

    public const string C_DAILYQUEST_ENABLED = "dailyquest_enabled";

    public const string CROSS_PROMO_VIDEO_COUNTDOWN = "crosspromo_video_countdown";

    public const string SUPERHERO_POWERUP_FREE_TRIALS = "superhero_free_trials";
    public const string VIP_LEVEL_UNLOCKS = "vip_level_unlocks";

    public const string AMOUNT_OF_TRIES_BEFORE_SKIP_CHECKPOINT = "amount_of_tries_before_skip_checkpoint";

    /// <summary>
    /// The boy has both a character identifier and a ride identifier, while the girl has only a
    /// character identifier. SUPERHERO_CH_SEX picks between the two character identifiers.
    /// </summary>
    public const string SUPERHERO_BOY_IDENTIFIER = "CH_SuperheroMan_Skin01";
    public const string SUPERHERO_BOY_RIDE_IDENTIFIER = "RI_SuperheroMan_Skin01";
    public const string SUPERHERO_GIRL_IDENTIFIER = "CH_SuperheroGirl_Skin01";

    /// <summary>
    /// Contains a slash, so it reads like a path or a grouped name rather than a flat key.
    /// </summary>
    public const string RIDE_OPAQUE_HQ = "Uphill Rush/Opaque HQ";

    public const string C_AUDIO_LEVEL_COMPLETE = "sfx_game_levelcompleted";
    public const string C_AUDIO_MUSIC_LEVEL_COMPLETE = "music_LevelComplete";

    public const string C_ITEM_CATEGORY_GOLD = "gold";
    public const string C_ITEM_CATEGORY_DIAMONDS = "diamonds";
    public const string C_ITEM_CATEGORY_PACK = "pack";

    public const string CELL_TYPE_DEFAULT = "default";
    public const string CELL_TYPE_OFFERWALL = "offerwall";
    public const string CELL_TYPE_VIP = "vip";
    public const string CELL_TYPE_PACK = "pack";

    public const string C_PICKUP_DIAMOND = "pickup_diamond";

    public const string C_DEST_BOY = "des_boy";
    public const string C_DEST_GIRL = "des_girl";
    public const string C_DEST_BEACHBALL = "des_beachball";
    public const string C_DEST_SIGN = "des_sign";
    public const string C_DEST_PLANKS = "des_planks";

    //RemoteSettings
    public const string C_DATASHEET_REMOTESETTINGS_KEY = "DatasheetIdentifier";
	/// <summary>
	/// The RemoteSettings keys use PascalCase, unlike the lower_snake_case keys above.
	/// </summary>
	public const string C_NR_OF_RACES_AFTER_ADS_ENABLED_REMOTESETTINGS_KEY = "NumberOfRacesUntilAdsAreEnabled";
	public const string C_IAP_PLAYERS_ARE_ABLE_TO_SEE_REWARD_ADS_REMOTESETTINGS_KEY = "IAPPlayersAreAbleToSeeRewardAds";
    public const string C_HOURS_UNTIL_CLAIM_YOUR_REWARD_NOTIFICATION_TRIGGERS_REMOTESETTINGS_KEY = "HoursUntilDailyQuestClaimYourRewardNotificationTriggers";

    //Tracks
    public const string C_CONDITION_WORLD1 = "WORLD_1";
    public const string C_CONDITION_WORLD2 = "WORLD_2";
    public const string C_CONDITION_WORLD3 = "WORLD_3";
    /// <summary>
    /// The two language codes use different forms: a bare language code and a language_region code.
    /// </summary>
    public const string LANGUAGE_GERMAN = "de";
    public const string LANGUAGE_INDIA = "hi_IN";
}

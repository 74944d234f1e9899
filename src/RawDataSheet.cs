/*
 * Holds the raw tables of a game data sheet as plain lists of row objects, one list per table.
 * Each row type is nested here as a [Serializable] class with public fields and no logic. The
 * version, game version and identifier accessors read only the first row of SheetVersion. Nothing
 * here checks or links rows across tables; turning them into usable game data is left to the
 * readers of these lists.
 */
using System;
using System.Collections.Generic;

public class RawDataSheet
{
	/// <summary>
	/// Only element 0 of this list is used, through the three accessors below; any extra rows are
	/// never consulted.
	/// </summary>
	public List<RawSheetVersion> SheetVersion;
	public List<RawSheetRegions> SheetRegions;
	public List<RawDataLevel> Levels;
	public List<RawDataCharacter> Characters;
	public List<RawDataRide> Rides;
	public List<RawDataTrackPiece> TrackPieces;
	public List<RawRewardData> Rewards;
	public List<RawDataDestructable> Destructables;
	public List<RawDataSetting> Settings;
	public List<RawDataCooldownTime> CooldownTimes;
	public List<RawPrizeWheelData> PrizeWheel;
	public List<RawUserLevelsData> UserLevels;
	public List<RawDataPowerup> Powerups;
	public List<RawDataStoreItem> StoreItems;
	public List<RawDataIAPPack> Packs;
	public List<RawDataStatUpgrade> StatUpgrades;
	public List<RawDataDailyQuestGrandPrize> DailyQuestGrandPrize;
	public List<RawDailyChallengeRewardData> DailyChallengeRewards;
	public List<RawDailyChallengeLeaguesData> DailyChallengeLeagues;
	public List<RawDataQuest> DailyQuests;
	public List<RawDataSpecialOfferRow> SpecialOfferItems;

	/// <summary>
	/// Each of the three accessors indexes SheetVersion[0] directly and caches nothing. A null list
	/// throws NullReferenceException and an empty list throws ArgumentOutOfRangeException.
	/// </summary>
	public int SheetVersionValue
	{
		get
		{
			return SheetVersion[0].versionnumber;
		}
	}

	public string GameVersionValue
	{
		get
		{
			return SheetVersion[0].gameversion;
		}
	}

	public string IdentifierValue
	{
		get
		{
			return SheetVersion[0].identifier;
		}
	}

	/// <summary>
	/// Eight option slots, o1 to o8, each stored as a Type, Amount and Weight trio of flat fields
	/// rather than an array. Changing the slot count therefore means adding or removing three
	/// fields per slot.
	/// </summary>
	[Serializable]
	public class RawPrizeWheelData
	{
		public string spinIdentifier;
		public string o1Type;
		public int o1Amount;
		public int o1Weight;
		public string o2Type;
		public int o2Amount;
		public int o2Weight;
		public string o3Type;
		public int o3Amount;
		public int o3Weight;
		public string o4Type;
		public int o4Amount;
		public int o4Weight;
		public string o5Type;
		public int o5Amount;
		public int o5Weight;
		public string o6Type;
		public int o6Amount;
		public int o6Weight;
		public string o7Type;
		public int o7Amount;
		public int o7Weight;
		public string o8Type;
		public int o8Amount;
		public int o8Weight;
	}

	/// <summary>
	/// One row per level, holding the XP required and currency rewards; otherPrizes stays a single
	/// string and is not parsed here.
	/// </summary>
	[Serializable]
	public class RawUserLevelsData
	{
		public int level;
		public int requiredXp;
		public int diamondAmount;
		public int goldAmount;
		public int xpAmount;
		public int scoreAmount;
		public string otherPrizes;
	}

	/// <summary>
	/// Reward bundle keyed by identifier, with plain counts for currencies and consumables and
	/// otherPrizes kept as unparsed text.
	/// </summary>
	[Serializable]
	public class RawRewardData
	{
		public string identifier;
		public int diamondAmount;
		public int goldAmount;
		public int xpAmount;
		public int scoreAmount;
		public int coinDoublerAmount;
		public int shieldAmount;
		public int superHeroAmount;
		public string otherPrizes;
	}

	/// <summary>
	/// Reward for a rank range within a league. minimumRank and maximumRank are stored as given,
	/// with no check that the minimum is not above the maximum, and male and female item rewards
	/// are separate text fields.
	/// </summary>
	[Serializable]
	public class RawDailyChallengeRewardData
	{
		public string league;
		public int minimumRank;
		public int maximumRank;
		public int diamondAmount;
		public int goldAmount;
		public int xpAmount;
		public string maleRewards;
		public string femaleRewards;
	}

	/// <summary>
	/// League settings are kept as-is; scoreTrialTimer is the only float and every other numeric
	/// setting is an int.
	/// </summary>
	[Serializable]
	public class RawDailyChallengeLeaguesData
	{
		public string identifier;
		public string league;
		public string localizationIdentifier;
		public int unlockedAtLevel;
		public int xpForWinning;
		public int xpForLosing;
		public int anteAmount;
		public int jackpotAmount;
		public int targetDistance;
		public int trackSegments;
		public int maxScoreDifference;
		public float scoreTrialTimer;
	}

	/// <summary>
	/// Single-row version table read by SheetVersionValue, GameVersionValue and IdentifierValue.
	/// </summary>
	[Serializable]
	public class RawSheetVersion
	{
		public int versionnumber;
		public string gameversion;
		public string identifier;
	}

	[Serializable]
	public class RawSheetRegions
	{
		public string sheetIdentifier;
		public string languageIdentifier;
	}

	/// <summary>
	/// Level row with three star score thresholds and recommended stat values; nothing here
	/// enforces that star2 lies between star1 and star3.
	/// </summary>
	[Serializable]
	public class RawDataLevel
	{
		public int id;
		public int worldId;
		public int star1ScoreRequired;
		public int star2ScoreRequired;
		public int star3ScoreRequired;
		public int rideAcceleration;
		public int rideStrength;
		public int rideSpeed;
		public int characterBalance;
		public int characterBoost;
		public int characterSpecial;
		public string recommendedRide;
		public string recommendedCharacter;
		public string recommendedMale;
		public string recommendedFemale;
	}

	/// <summary>
	/// Each stat has a starting and a max value, and price is given as a diamond cost, a gold cost
	/// with its unlock level, or an iap string. fixedRide and materialOverride are plain strings
	/// with no lookup here.
	/// </summary>
	[Serializable]
	public class RawDataCharacter
	{
		public int id;
		public string identifier;
		public string characterName;
		public string sex;
		public int startingBalance;
		public int maxBalance;
		public int startingBoost;
		public int maxBoost;
		public int startingSpecial;
		public int maxSpecial;
		public int diamondCost;
		public int goldCost;
		public int goldUnlockLevel;
		public bool available;
		public string iap;
		public bool excludeReward;
		public string fixedRide;
		public bool highlightEffect;
		public bool incompatibleGhost;
		public string materialOverride;
		public bool showIfNotPurchased;
	}

	/// <summary>
	/// Follows the character row, with acceleration, speed and strength in place of balance, boost
	/// and special, plus a float camera field of view override.
	/// </summary>
	[Serializable]
	public class RawDataRide
	{
		public int id;
		public string identifier;
		public string rideName;
		public int startingAcceleration;
		public int maxAcceleration;
		public int startingSpeed;
		public int maxSpeed;
		public int startingStrength;
		public int maxStrength;
		public int diamondCost;
		public int goldCost;
		public int goldUnlockLevel;
		public bool available;
		public string iap;
		public bool excludeReward;
		public string fixedCharacter;
		public bool highlightEffect;
		public string characterIconOverride;
		public bool incompatibleGhost;
		public string materialOverride;
		public bool showIfNotPurchased;
		public bool superTurboEffect;
		public float cameraFovOverride;
	}

	[Serializable]
	public class RawDataTrackPiece
	{
		public string identifier;
		public bool visibleForUser;
		public int amount;
	}

	[Serializable]
	public class RawDataDestructable
	{
		public string identifier;
		public string nameReadabilityOnly;
		public int strengthToBreak;
		public int score;
		public int trialScore;
	}

	/// <summary>
	/// Both key and value are strings, so a duplicate key or a non-numeric value is not caught at
	/// this level.
	/// </summary>
	[Serializable]
	public class RawDataSetting
	{
		public string key;
		public string value;
	}

	[Serializable]
	public class RawDataCooldownTime
	{
		public string identifier;
		public int timeInSeconds;
	}

	[Serializable]
	public class RawDataPowerup
	{
		public string identifier;
		public string type;
		public string nameTranslationKey;
		public int diamondCost;
		public bool isConsumable;
		public int amount;
		public string saleBanner;
	}

	[Serializable]
	public class RawDataStoreItem
	{
		public int id;
		public string category;
		public string storeCellType;
		public string name;
		public int value;
		public int costDiamonds;
		public int costGold;
		public string iap;
		public string limitedOfferIap;
		public string limitedOfferKey;
		public string discount;
	}

	/// <summary>
	/// Unlike the other rows, most fields here have initializers, so a freshly constructed pack
	/// holds string.Empty instead of null strings. display has no initializer and starts false.
	/// </summary>
	[Serializable]
	public class RawDataIAPPack
	{
		public int id = 0;
		public string category = string.Empty;
		public string titleLocalizationKey = string.Empty;
		public string iap = string.Empty;
		public string iapOldPrice = string.Empty;
		public string packRewardKey = string.Empty;
		public string limitedOfferKey = string.Empty;
		public string limitedOfferIap = string.Empty;
		public bool display;
		public bool excludeFreeAwardCheck = false;
		public bool shouldShowBanner = false;
		public bool disableIfTimeIsOver = false;
		public string genderSpecific = string.Empty;
		public string flavorTextKey = string.Empty;
		public string ribbonTextKey = string.Empty;
		public string promotionalTextKey = string.Empty;
		public bool highlightCell = false;
		public bool showAnimatedPreview = false;
	}

	/// <summary>
	/// One row per upgradeStep. Each stat has a value, a Visual value and an IsAdvideo flag; boost
	/// carries two value pairs where the others carry one.
	/// </summary>
	[Serializable]
	public class RawDataStatUpgrade
	{
		public int upgradeStep;
		public int diamondCost;
		public int goldCost;
		public float balance1;
		public float balance1Visual;
		public bool balanceIsAdvideo;
		public float boost1;
		public float boost1Visual;
		public float boost2;
		public float boost2Visual;
		public bool boostIsAdvideo;
		public float special1;
		public float special1Visual;
		public bool specialIsAdvideo;
		public float acceleration1;
		public float acceleration1Visual;
		public bool accelerationIsAdvideo;
		public float speed1;
		public float speed1Visual;
		public bool speedIsAdvideo;
		public float strength1;
		public float strength1Visual;
		public bool strengthIsAdvideo;
	}

	[Serializable]
	public class RawDataDailyQuestGrandPrize
	{
		public string chestType;
		public int gold;
		public int diamonds;
		public int xp;
		public string otherPrize;
	}

	/// <summary>
	/// quantity and duration are strings while rewardQuantity is an int, so the first two must be
	/// parsed by whoever reads them.
	/// </summary>
	[Serializable]
	public class RawDataQuest
	{
		public string identifier;
		public string type;
		public string description;
		public string conditionIdentifier;
		public int requiredRank;
		public string quantity;
		public string duration;
		public int rewardQuantity;
		public string rewardType;
	}

	[Serializable]
	public class RawDataSpecialOfferRow
	{
		public string type;
		public int amount;
		public int tier1;
		public string costType;
		public int costAmount;
	}
}

/// <summary>
/// Gathers reward string constants: a comma separator, type prefixes, catch-all ride and character
/// keys, power-up keys, currency and category names, and product keys. REWARD_ALLRIDES and
/// REWARD_ALLCHARACTERS begin with the ride and character prefixes, so a check on the prefix alone
/// also matches them. The power-up strings equal the Identifier labels on PowerupType; for example,
/// POWERUP_TURBO and Turbo both use PU_SuperTurbo. Because they are const, the values are compiled
/// into callers.
/// </summary>
public static class RewardIdentifiers
{
    public const char REWARD_SEPERATOR = ',';
    public const string REWARD_DAILYCHALLENGELEAGUE_PREFIX  = "DCL_";
    public const string REWARD_PACK_PREFIX                  = "PACK_";
    public const string REWARD_PRIZEWHEEL_PREFIX            = "PW_";
    public const string REWARD_RIDE_PREFIX                  = "RI_";
    public const string REWARD_CHARACTER_PREFIX             = "CH_";

    public const string REWARD_ALLRIDES                     = "RI_ALL";
    public const string REWARD_ALLCHARACTERS                = "CH_ALL"; 

    public const string REWARD_AD_SELECTION_SCREEN          = "advertisement_watchvideo_selection";

    public const string POWERUP_TURBO      = "PU_SuperTurbo";
    public const string POWERUP_SHIELD     = "PU_Shield";
    public const string POWERUP_COINDOUBLER= "PU_CoinDoubler";
    public const string POWERUP_SUPERHERO  = "PU_SuperHero";

    public const string GOLD               ="gold";
    public const string DIAMOND            ="diamond";
    public const string XP                 ="xp";
    public const string SCORE              ="score";
    public const string QUESTIONMARK       ="questionmark";
    public const string CHARACTER          ="character";
    public const string RIDE               ="ride";
    public const string PRIZEWHEEL         ="prizewheel";
    public const string PACK               ="pack";
    public const string OTHER              ="otherprizes";
    public const string DAILYCHALLENGELEAGUE="dailychallengeleague";

    public const string NOADSPRODUCT       = "NoAds";
    public const string DAY_7_BONUS        = "day_7_bonus";
}

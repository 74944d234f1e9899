/*
 * Loads per-level tuning rows and answers lookups by level id. DataLevelModel keeps the rows in a
 * list plus an id-keyed cache that GetLevelById fills when an id is missing from it. Star counts
 * come from comparing a time against three thresholds. The lock rule combines those counts with
 * world-map unlocks, VIP status and the fastest times for a level and for the level whose id is
 * one lower. Ghost choices use the recommended ids, stepping to a neighbouring catalogue entry
 * when the player already uses the recommended one.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// One level row; the three star fields are time limits for earning one, two and three stars.
/// </summary>
[Serializable]
public class DataLevel
{
    public int      id;
    public int      worldId;
    
    public int      star1ScoreRequired;
    public int      star2ScoreRequired;
    public int      star3ScoreRequired;
    
    public int 		rideAcceleration;
    public int 	    rideSpeed;
    public int 		rideStrength;
    
    
    public int 		characterBalance;
    public int 		characterBoost;
    public int 	    characterSpecial;
    
    public string   recommendedRide;
    public string   recommendedCharacter;
    
    public string   recommendedMale;
    public string   recommendedFemale;

    public DataLevel() { }

    /// <summary>
    /// Copies each column of the raw sheet row unchanged, with no validation.
    /// </summary>
    public DataLevel(RawDataSheet.RawDataLevel data)
    {
        this.id                 = data.id;
        this.worldId            = data.worldId;
        this.star1ScoreRequired = data.star1ScoreRequired;
        this.star2ScoreRequired = data.star2ScoreRequired;
        this.star3ScoreRequired = data.star3ScoreRequired;
        this.rideAcceleration   = data.rideAcceleration;
        this.rideStrength       = data.rideStrength;
        this.rideSpeed          = data.rideSpeed;
        this.characterBalance   = data.characterBalance;
        this.characterBoost     = data.characterBoost;
        this.characterSpecial   = data.characterSpecial;
        this.recommendedRide    = data.recommendedRide;
        this.recommendedCharacter = data.recommendedCharacter;
        this.recommendedMale    = data.recommendedMale;
        this.recommendedFemale  = data.recommendedFemale;
    }
}

[Serializable]
public class DataLevelModel
{
    public List<DataLevel> levels = new List<DataLevel>();
    
    /// <summary>
    /// The data constructor fills this cache completely. An instance built by the parameterless
    /// constructor starts with it empty and relies on the fallback scan in GetLevelById.
    /// </summary>
    private Dictionary<int, DataLevel> cachedLevelsDict = new Dictionary<int, DataLevel>();

    public DataLevelModel() { }
    
    public DataLevelModel(List<DataLevel> data)
    {
        levels = data;

        // Dictionary.Add throws on a repeated key, so level ids in the sheet must be unique.
        cachedLevelsDict.Clear();
        foreach (var level in data)
        {
            cachedLevelsDict.Add(level.id, level);
        }
    }
    
    private PlayerData PlayerData { get { return GameController.PlayerData; } }
    private ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }


    public int LevelCount {
        get { return levels.Count; }
    }
    
    /// <summary>
    /// Tries the cache first, then scans levels in order and caches the first row with a matching
    /// id. It returns null when no row matches.
    /// </summary>
    private DataLevel GetLevelById(int identifier)
    {
        DataLevel dataLevel = null;
        if (cachedLevelsDict.TryGetValue(identifier, out dataLevel) == false)
        {
            for (int i = 0; i < levels.Count; i++)
            {
                var level = levels[i];
                if (level.id == identifier)
                {
                    cachedLevelsDict.Add(level.id, level);
                    return level;
                }
            }
        }

        return dataLevel;
    }

    /// <summary>
    /// Lower times are better, so the three-star limit is checked first. With limits 60, 45 and 30
    /// for one to three stars, a time of 40 misses 30 but meets 45 and earns 2 stars, while 70
    /// earns 0. An unknown level also gives 0.
    /// </summary>
    public int GetLevelStarCountByTime(int identifier, float time)
    {
        var level = this.GetLevelById(identifier);

        if (level == null)
        {
            return 0;
        }

        if(time <= level.star3ScoreRequired) return 3;
        if(time <= level.star2ScoreRequired) return 2;	
        if(time <= level.star1ScoreRequired) return 1;

        return 0;
    }

    /// <summary>
    /// The translated template receives the level id as format argument 0; an unknown level gives
    /// the literal "levelname".
    /// </summary>
    public string GetLevelName(int identifier)
    {
        var dataLevel = GetLevelById(identifier);
        if(dataLevel != null)
        {
            var localizationKey = "common_levelup_title_txt";
            var translation = TSLocalization.GetTranslation(localizationKey, true);
            return string.Format(translation, dataLevel.id);
        }
        
        return "levelname";
    }

    public int GetWorldIndexForLevelIndex(int index)
    {
        var level = this.GetLevelById(index);
        if (level != null)
        {
            return level.worldId;
        }
        return 0;
    }

    public long[] GetStarScoreRequirements(int identifier)
    {
        var level = GetLevelById(identifier);
        if(level == null)
        {
            Debug.LogWarning("Level of identifier not found: " + identifier);
            return new long[3];
        }

        // The (long) cast on the last element makes the literal a long[] ordered star1, star2,
        // star3. An unknown level instead gets three zeros after a warning.
        return new[]
        {
            level.star1ScoreRequired,
            level.star2ScoreRequired,
            (long)level.star3ScoreRequired
        };
    }

    /// <summary>
    /// Returns false, before any times are read, in three cases: a world-map unlock, a missing
    /// level or predecessor (so the lowest id never locks), and a VIP unlock.
    /// </summary>
    public bool LevelShouldBeLocked(int levelIdentifier)
    {
        var level = this.GetLevelById(levelIdentifier);
        var prevLevel = this.GetLevelById(levelIdentifier - 1);
        if(PlayerData.WorldmapUnlocks.GetIsUnlocked(levelIdentifier))
        {
            return false;
        }

        if (level == null || prevLevel == null)
        {
            return false;
        }

        if (this.PlayerData.HasVIPSubscription && VIPVersionHelper.IsLevelUnlockedForVIPVersion(this.PlayerData.VIPVersion, level))
        {
            return false;
        }

        var level1BestTime = this.PlayerData.LevelScores.GetLevelFastestTimeById(level.id);
        var level2BestTime = this.PlayerData.LevelScores.GetLevelFastestTimeById(prevLevel.id);

        // A current-level best time of exactly 3600 leaves the level open. A predecessor time of
        // 3600 or float.MaxValue locks it.
        if (level1BestTime == 3600f)
        {
            return false;
        }
        
        if(level2BestTime == 3600f || level2BestTime == float.MaxValue)
            return true;

        // Star counts come from GameController.DataSheet.Levels rather than this instance. A
        // predecessor with a positive time that earns a star unlocks the level; a time of 50
        // against a one-star limit of 60, for example, returns false.
        int lvl2StarCount = DataSheet.Levels.GetLevelStarCountByTime(prevLevel.id, level2BestTime);
        int lvl2Stars = (level2BestTime > 0f) ? lvl2StarCount : -1;
        
        if(lvl2Stars > 0)
            return false;

        // Non-positive times map to -1. The level therefore stays locked only when the predecessor
        // earned no star and the level's own best time is zero or negative.
        int lvl1StarCount = DataSheet.Levels.GetLevelStarCountByTime(level.id, level1BestTime);
        int lvl1Stars = (level1BestTime > 0f) ? lvl1StarCount : -1;
        
        if(lvl1Stars >= 0)
            return false;
		
		if(level1BestTime == float.MaxValue)
			return false;
        
        return true;
    }

    public List<DataLevel> GetAllLevelsForWorld(int worldId)
    {
        var levels = new List<DataLevel>();
        for (int i = 0; i < this.levels.Count; i++)
        {
            var level = this.levels[i];
            
            if (level == null || level.worldId != worldId)
            {
                continue;
            }
            
            levels.Add(level);
        }

        return levels;
    }

    /// <summary>
    /// Counts three possible stars per level in the world, not stars earned; a world of 8 levels
    /// gives 24.
    /// </summary>
    public int GetTotalStarsForWorld(int selectedWorldIndex)
    {
        var starCount = 0;
        for (var i = 0; i < this.levels.Count; i++)
        {
            if (this.levels[i].worldId == selectedWorldIndex)
            {
                starCount += 3;
            }
        }

        return starCount;
    }

    public int GetTotalStars()
    {
        return this.levels.Count * 3;
    }
    
    public int GetLevelCountForWorld(int selectedWorldIndex)
    {
        var levelCount = 0;
        for (var i = 0; i < this.levels.Count; i++)
        {
            if (this.levels[i].worldId == selectedWorldIndex)
            {
                levelCount++;
            }
        }

        return levelCount;
    }

    /// <summary>
    /// Each recommended-value getter below returns its column for the level id. An unknown id gives
    /// 0 for numbers and null for strings.
    /// </summary>
    public int GetRecommendedAccelerationById(int levelIdentifier)
    {
        var level = GetLevelById(levelIdentifier);
        if (level == null)
        {
            return 0;
        }
        return level.rideAcceleration;
    }

    public int GetRecommendedStrengthById(int levelIdentifier)
    {
        var level = GetLevelById(levelIdentifier);
        if (level == null)
        {
            return 0;
        }
        return level.rideStrength;
    }

    public int GetRecommendedSpeedById(int levelIdentifier)
    {
        var level = GetLevelById(levelIdentifier);
        if (level == null)
        {
            return 0;
        }
        return level.rideSpeed;
    }

    public int GetRecommendedBalanceById(int levelIdentifier)
    {
        var level = GetLevelById(levelIdentifier);
        if (level == null)
        {
            return 0;
        }
        return level.characterBalance;
    }

    public int GetRecommendedBoostById(int levelIdentifier)
    {
        var level = GetLevelById(levelIdentifier);
        if (level == null)
        {
            return 0;
        }
        return level.characterBoost;
    }

    public int GetRecommendedSpecialById(int levelIdentifier)
    {
        var level = GetLevelById(levelIdentifier);
        if (level == null)
        {
            return 0;
        }
        return level.characterSpecial;
    }

    public string GetRecommendedRideById(int levelIdentifier)
    {
        var level = GetLevelById(levelIdentifier);
        if (level == null)
        {
            return null;
        }
        return level.recommendedRide;
    }

    public string GetRecommendedCharacterById(int levelIdentifier)
    {
        var level = GetLevelById(levelIdentifier);
        if (level == null)
        {
            return null;
        }
        return level.recommendedCharacter;
    }

    public string GetRecommendedMaleCharacterById(int levelIdentifier)
    {
        var level = GetLevelById(levelIdentifier);
        if (level == null)
        {
            return null;
        }

        return level.recommendedMale;
    }

    public string GetRecommendedFemaleCharacterById(int levelIdentifier)
    {
        var level = GetLevelById(levelIdentifier);
        if (level == null)
        {
            return null;
        }

        return level.recommendedFemale;
    }

    /// <summary>
    /// Uses the female or male recommendation according to the sex of the player's main selected
    /// character. It uses the plain recommended character when the selected one is not in the
    /// table.
    /// </summary>
    public string GetGhostCharacterIdForLevelBasedOnSex(int levelIndex)
    {
        var id = (string)this.PlayerData.CharacterSkinSelections.mainSelectedSkin.identifier;
        var selectedCharacter = this.DataSheet.Characters.GetCharacterByIdentifier(id);

        if (selectedCharacter == null)
        {
            return this.DataSheet.Levels.GetRecommendedCharacterById(levelIndex);
        }

        var isFemale = selectedCharacter.sex == Sex.Female;
        var recommendedCharacterId = isFemale ? GetRecommendedFemaleCharacterById(levelIndex) : GetRecommendedMaleCharacterById(levelIndex);

        //if the recommended character is not the same as selected, return it.
        if (recommendedCharacterId != id)
        {
            return recommendedCharacterId;
        }

        //otherwise, we need to return anything else.
        var index = DataSheet.Characters.GetCharacterIndexById(id);
        // Tries the entry after the player's character first, then the one before it if that id is
        // null or empty. For example, a selected character at index 4 yields index 5's id, or
        // index 3's.
        var charId = DataSheet.Characters.GetCharacterIdByIndex(index + 1);
        if (string.IsNullOrEmpty(charId))
        {
            charId = DataSheet.Characters.GetCharacterIdByIndex(index - 1);
        }
        
        return charId;
    }

    /// <summary>
    /// The same choice for rides, without a sex split: the recommended ride, or a neighbour of the
    /// player's selected ride when the two are equal.
    /// </summary>
    public string GetGhostRideIdForLevel(int levelIndex)
    {
        var recommendedRideId = DataSheet.Levels.GetRecommendedRideById(levelIndex);
        var id = (string) this.PlayerData.RideSkinSelections.mainSelectedSkin.identifier;

        if (recommendedRideId != id)
        {
            return recommendedRideId;
        }

        var index = DataSheet.Rides.GetRideIndexById(id);
        var rideId = DataSheet.Rides.GetRideIdByIndex(index + 1);

        if (string.IsNullOrEmpty(rideId))
        {
            rideId = DataSheet.Rides.GetRideIdByIndex(index - 1);
        }
        
        return rideId;
    }
}

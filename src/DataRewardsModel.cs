/*
 * Holds every reward row and answers lookups by identifier. It keeps a dictionary of rows by
 * identifier and a second cache of each row expanded into SingleReward lists. On top of these it
 * derives the rides and items listed in a row, power-up amounts in a pack, star counts from level
 * thresholds, and the xp and gold earned for stars. Star rows are found by formatting names from
 * the game mode.
 */
using System;
using System.Collections.Generic;
using StringExt;

[System.Serializable]
public class DataRewardsModel
{
  public List<DataRewards> collection = new List<DataRewards>();

  /// <summary>
  /// Filled by the list constructor and lazily by GetById; after the parameterless constructor it
  /// starts empty and fills as lookups succeed.
  /// </summary>
  private Dictionary<string, DataRewards> cachedCollection = new Dictionary<string, DataRewards>();
  /// <summary>
  /// Holds, per identifier, the SingleReward list built on first request. Entries are never
  /// removed, and unknown identifiers cache an empty list.
  /// </summary>
  private Dictionary<string, List<SingleReward>> cachedSingleRewardCollection = new Dictionary<string, List<SingleReward>>();

  public DataRewardsModel()
      { }

  public DataRewardsModel(List<DataRewards> data)
  {
    cachedCollection.Clear();
    collection = data;

    // Rows with null or empty identifiers are skipped; a duplicate identifier makes Dictionary.Add
    // throw.
    foreach (DataRewards d in collection)
    {
      if (d != null && !string.IsNullOrEmpty(d.identifier))
      {
        cachedCollection.Add(d.identifier, d);
      }
    }
  }

  private ParsedDataSheet DataSheet
  {
    get { return GameController.DataSheet; }
  }

  private PlayerData PlayerData
  {
    get { return GameController.PlayerData; }
  }

  /// <summary>
  /// Tries the dictionary, then scans the list and caches a hit. Misses are not cached, so an
  /// unknown id rescans each time, and a null id makes TryGetValue throw.
  /// </summary>
  public DataRewards GetById(string identifier)
  {
    DataRewards reward = null;

    if(!cachedCollection.TryGetValue(identifier, out reward))
    {
      for (int i = 0; i < collection.Count; ++i)
      {
        DataRewards c = collection[i];
        
        if (c.identifier == identifier)
        {
          reward = c;
          cachedCollection.Add(identifier, reward);
          break;
        }
      }
    }
    return reward;
  }

  /// <summary>
  /// Returns the items in reward key.
  /// </summary>
  public string[] GetItemsInRewardKey(string rewardKey)
  {
    for (int i = 0; i < collection.Count; ++i)
    {
      DataRewards data = collection[i];
      if (data.identifier == rewardKey)
      {
        // Takes the first matching row found by scanning the list rather than the cache. It
        // removes all spaces before splitting on ',', so "A, B" gives ["A", "B"], while an empty
        // list gives one empty string.
        string results = data.rewardData.otherPrizes.ToString().Replace(" ", string.Empty);
        return results.Split(new char[] { ',' });
      }
    }
    return new string[0];
  }

  /// <summary>
  /// Returns the rides in rewardkey.
  /// </summary>
  public string[] GetRidesInRewardKey(string rewardKey)
  {
    for (int i = 0; i < collection.Count; ++i)
    {
      DataRewards data = collection[i];
      if (data.identifier == rewardKey)
      {
        string results = data.rewardData.otherPrizes;
        // Entries are trimmed and kept, in list order, only when IdentifierUtil recognises them as
        // ride ids.
        string[] separated = results.Split(new char[] { ',' });
        List<string> rides = new List<string>();

        for (int r = 0; r < separated.Length; ++r)
        {
          string current = separated[r].Trim();
          if (IdentifierUtil.IsRideId(current))
          {
            rides.Add(current);
          }
        }
        return rides.ToArray();
      }
    }
    return new string[0];
  }

  public int GetAmountOfPowerUpInPack(string packIdentifier, string powerupIdentifier)
  {
    DataRewards data = GetById(packIdentifier);
    // Only the three power-up identifiers are valid; any other value throws.
    switch (powerupIdentifier)
    {
      case "PU_CoinDoubler": return data.rewardData.coinDoublerAmount;
      case "PU_Shield": return data.rewardData.shieldAmount;
      case "PU_SuperHero": return data.rewardData.superHeroAmount;
    }
    throw new Exception("The specified powerup could not be found in the datasheet. powerupIdentifier = " + powerupIdentifier);
  }

  public List<SingleReward> GetSingleRewardCollectionById(string identifier)
  {
    List<SingleReward> results = null;

    // A null or empty identifier logs and returns null rather than an empty list.
    if (string.IsNullOrEmpty(identifier))
    {
      UnityEngine.Debug.LogError("No identifier has been set, we can't find any rewards!");
      return results;
    }

    if (cachedSingleRewardCollection.TryGetValue(identifier, out results))
    {
      return results;
    }

    DataRewards reward = GetById(identifier);
    if (reward == null || reward.rewardData == null)
    {
      results = new List<SingleReward>();
    }
    else
    {
      results = reward.rewardData.CreateRewardCollection();
    }
    // The cached list instance is handed to every caller, so changes a caller makes to it show up
    // on later calls.
    cachedSingleRewardCollection.Add(identifier, results);
    return results;
  }

  /// <summary>
  /// True if any entry's value equals the identifier exactly, or is "RI_ALL" for a ride id or
  /// "CH_ALL" for a character id.
  /// </summary>
  public bool RewardIsInRewardKey(string rewardKey, string identifier)
  {
    List<SingleReward> rewards = GetSingleRewardCollectionById(rewardKey);
    for(int i = 0; i < rewards.Count; ++i)
    {
      SingleReward reward = rewards[i];
      if (reward.rewardValue == identifier)
      {
        return true;
      }
      else if(reward.rewardValue == "RI_ALL" && IdentifierUtil.IsRideId(identifier))
      {
        return true;
      }
      else if (reward.rewardValue == "CH_ALL" && IdentifierUtil.IsCharacterId(identifier))
      {
        return true;
      }
    }
    return false;
  }
  
  /// <summary>
  /// Counts thresholds met in order and stops at the first miss. For Normal and UserCreated a lower
  /// value is better: thresholds 60, 45, 30 with value 50 give 1 star. UserCreated reads the
  /// settings' thresholds, every other mode those of the selected level.
  /// </summary>
  public int GetStarsRewarded(GameMode levelType, float value)
  {
    long[] starThresholds = null;
    if (levelType != GameMode.UserCreated)
    {
      starThresholds = DataSheet.Levels.GetStarScoreRequirements((int)PlayerData.selectedLevelIndex);
    }
    if (levelType == GameMode.UserCreated)
    {
      starThresholds = DataSheet.Settings.GetUCLStarRequirements();
    }
    int stars = 0;

    // Example for a higher-is-better mode: thresholds 100, 200, 300 and value 250 pass the first
    // two and stop at 300, giving 2.
    for (int i = 0; i < starThresholds.Length; ++i)
    {
      if (!CheckStarAwarded(levelType, value, starThresholds[i]))
      {
        break;
      }
      stars++;
    }
    return stars;
  }

  /// <summary>
  /// Normal and UserCreated treat the value as lower-is-better. Other modes need a value at or above
  /// the requirement.
  /// </summary>
  private bool CheckStarAwarded(GameMode levelType, float value, long requirement)
  {
    if (levelType == GameMode.Normal || levelType == GameMode.UserCreated)
    {
      return value <= requirement;
    }
    return value >= requirement;
  }

  /// <summary>
  /// Reads the xp of one star row through the datasheet's reward model, for star numbers 1 to 3
  /// only; any other number gives 0. The row must exist, since its rewardData is read from the
  /// lookup result directly.
  /// </summary>
  public int GetSingleXPRewardForStar(int starNumber, GameMode levelType)
  {
    string s = GetLevelTypeStringFormat(levelType);

    if (starNumber == 1)
    {
      string rewardIdentifier = string.Format(s, "1");
      DataReward reward = DataSheet.Rewards.GetById(rewardIdentifier).rewardData;
      return reward.xpAmount;
    }
    if (starNumber == 2)
    {
      string rewardIdentifier = string.Format(s, "2");
      DataReward reward = DataSheet.Rewards.GetById(rewardIdentifier).rewardData;
      return reward.xpAmount;
    }
    if (starNumber == 3)
    {
      string rewardIdentifier = string.Format(s, "3");
      DataReward reward = DataSheet.Rewards.GetById(rewardIdentifier).rewardData;
      return reward.xpAmount;
    }
    return 0;
  }

  /// <summary>
  /// Sums the rows for stars 1 up to starCount, capped at 3. For Bonus and starCount 2 this is the
  /// xp of "bonus_star1_reward" plus "bonus_star2_reward". The two daily challenge modes give no xp
  /// and skip the lookups.
  /// </summary>
  public int GetTotalXPRewardForStars(int starCount, GameMode levelType)
  {
    if (levelType == GameMode.DailyChallenge)
    {
      return 0;
    }
    if (levelType == GameMode.DailyScoreChallenge)
    {
      return 0;
    }

    string s = GetLevelTypeStringFormat(levelType);
    int totalXPAmount = 0;
    if (starCount > 0)
    {
      string rewardIdentifier = string.Format(s, "1");
      DataReward reward = DataSheet.Rewards.GetById(rewardIdentifier).rewardData;
      totalXPAmount += reward.xpAmount;
    }
    if (starCount > 1)
    {
      string rewardIdentifier = string.Format(s, "2");
      DataReward reward = DataSheet.Rewards.GetById(rewardIdentifier).rewardData;
      totalXPAmount += reward.xpAmount;
    }
    if (starCount > 2)
    {
      string rewardIdentifier = string.Format(s, "3");
      DataReward reward = DataSheet.Rewards.GetById(rewardIdentifier).rewardData;
      totalXPAmount += reward.xpAmount;
    }
    return totalXPAmount;
  }

  /// <summary>
  /// Uses the same summing as the xp version but reads goldAmount and has no daily challenge
  /// exclusion; a starCount of 0 or less gives 0.
  /// </summary>
  public int GetTotalGoldRewardForStars(int starCount, GameMode levelType)
  {
    string s = GetLevelTypeStringFormat(levelType);

    int totalGoldAmount = 0;

    if (starCount > 0)
    {
      string rewardIdentifier = string.Format(s, "1");
      DataReward reward = DataSheet.Rewards.GetById(rewardIdentifier).rewardData;
      totalGoldAmount += reward.goldAmount;
    }
    if (starCount > 1)
    {
      string rewardIdentifier = string.Format(s, "2");
      DataReward reward = DataSheet.Rewards.GetById(rewardIdentifier).rewardData;
      totalGoldAmount += reward.goldAmount;
    }
    if (starCount > 2)
    {
      string rewardIdentifier = string.Format(s, "3");
      DataReward reward = DataSheet.Rewards.GetById(rewardIdentifier).rewardData;
      totalGoldAmount += reward.goldAmount;
    }
    return totalGoldAmount;
  }

  /// <summary>
  /// Every mode other than Bonus and UserCreated, including the daily challenges, shares the
  /// level_star rows; the {0} slot receives the star number.
  /// </summary>
  public string GetLevelTypeStringFormat(GameMode levelType)
  {
    string s;
    switch (levelType)
    {
      case (GameMode.Bonus): s = "bonus_star{0}_reward"; break;
      case (GameMode.UserCreated): s = "ugc_level_star{0}_reward"; break;
      default: s = "level_star{0}_reward"; break;
    }
    return s;
  }
}

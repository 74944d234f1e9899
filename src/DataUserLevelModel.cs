/*
 * Maps a player's total XP to a level, to progress toward the next level, and to each level's
 * reward. The lookups assume userLevels is sorted by ascending requiredXp and that the first row's
 * requiredXp is at most any XP passed in. Both maximum properties read the last row, so the list
 * must not be empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class DataUserLevelModel
{
    public List<DataUserLevel> userLevels = new List<DataUserLevel>();

    public DataUserLevelModel()
    {
    }

    public DataUserLevelModel(List<DataUserLevel> data)
    {
        userLevels = data;
    }

    public int MaximumLevel
    {
        get
        {
            // The last row is taken as the top level.
            return userLevels[userLevels.Count - 1].level;
        }
    }

    public int MaximumLevelXP
    {
        get
        {
            // One past the last row's threshold; for example, a last requiredXp of 5000 gives
            // 5001.
            return userLevels[userLevels.Count - 1].requiredXp + 1;
        }
    }

    /// <summary>
    /// Returns the index just before the first row whose threshold exceeds totalXP; with thresholds
    /// 0, 100 and 250, an XP of 120 gives index 1 and 300 gives index 2. XP below the first
    /// threshold gives −1.
    /// </summary>
    private int GetUserLevelIndexByXP(int totalXP)
    {
        int i;
        for (i = 0; i < userLevels.Count; i++)
        {
            if (userLevels[i].requiredXp > totalXP)
            {
                return i - 1;
            }
        }

        return i - 1;
    }

    public DataUserLevel GetUserLevelByXP(int totalXP)
    {
        int userLevelIndexByXP = GetUserLevelIndexByXP(totalXP);
        return userLevels[userLevelIndexByXP];
    }
    
    /// <summary>
    /// Fraction of the way from the current level's threshold to the next; from 100 to 250 with 175
    /// XP, that is 75 / 150 = 0.5. At the last level it returns 1.
    /// </summary>
    public float GetNextLevelProgressByXP(int totalExperience)
    {
        int userLevelIndexByXP = GetUserLevelIndexByXP(totalExperience);
        if (userLevels.Count <= userLevelIndexByXP + 1)
        {
            return 1f;
        }

        DataUserLevel currentLevel = userLevels[userLevelIndexByXP];
        DataUserLevel nextLevel = userLevels[userLevelIndexByXP + 1];
        float levelXp = nextLevel.requiredXp - currentLevel.requiredXp;
        float xpIntoLevel = totalExperience - currentLevel.requiredXp;
        return xpIntoLevel / levelXp;
    }

    /// <summary>
    /// Matches on the stored level number rather than the list position; returns null when no row
    /// has that level.
    /// </summary>
    public DataReward GetRewardsForLevel(int level)
    {
        for (int i = 0; i < userLevels.Count; i++)
        {
            if (userLevels[i].level == level)
            {
                return userLevels[i].rewardData;
            }
        }

        return null;
    }
}

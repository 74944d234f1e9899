/*
 * Counts the login days the player has had. A new day is one where at least 24 hours have passed
 * since the last counted login. That time is stored as the "dailylogin" entry of the player's
 * cooldown model, so this model depends on PlayerCooldownTimesModel for its timing state. Merge
 * keeps the higher count.
 */
using System;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class PlayerDailyLoginData
{
    public ObscuredInt dailyLoginCount = 0;
}

[Serializable]
public class PlayerDailyLoginModel
{
    public PlayerDailyLoginData dailyLoginData = new PlayerDailyLoginData();

    PlayerData PlayerData {
        get { return GameController.PlayerData; }
    }

    ParsedDataSheet DataSheet {
        get { return GameController.DataSheet; }
    }

    public int DailyLoginCount {
        get { return dailyLoginData.dailyLoginCount; }
    }

    /// <summary>
    /// Checks player login timestamps and updates them if it is a new login day.
    /// </summary>
    /// <returns>true if at least a day has passed since the previous login.</returns>
    public bool IsANewLoginDay()
    {
        // Also moves the stored timestamp to now when it returns true, so repeating the call right
        // away returns false.
        if (!DaysHavePassedForIdentifier("dailylogin", 1)) {
            return false;
        }

        ++dailyLoginData.dailyLoginCount;
        GameController.Instance.SavePlayerData();

        return true;
    }

    /// <summary>
    /// Whole days are truncated, so 23 hours gives 0 and counts as the same day, and 25 hours gives
    /// 1. With no stored stamp the default timestamp makes the first call succeed. The stamp is set
    /// to local time, and only on success.
    /// </summary>
    bool DaysHavePassedForIdentifier(string cooldownIdentifier, int days)
    {
        var stamp = PlayerData.CooldownTimes.GetTimeStamp(cooldownIdentifier);
        if (((int)DateTime.Now.Subtract(stamp).TotalDays) < days) {
            if (GameController.debugMessagesActive) {
                Debug.LogFormat("{0} : same or previous day since previous login", cooldownIdentifier);
            }
            return false;
        }

        PlayerData.CooldownTimes.SetCooldown(cooldownIdentifier, DateTime.Now);

        return true;
    }

    /// <summary>
    /// Uses the same rule as DaysHavePassedForIdentifier, measured in whole seconds instead of
    /// whole days.
    /// </summary>
    bool SecondsHavePassedForIdentifier(string cooldownIdentifier, int seconds)
    {
        var stamp = PlayerData.CooldownTimes.GetTimeStamp(cooldownIdentifier);
        if (((int)DateTime.Now.Subtract(stamp).TotalSeconds) < seconds) {
            if (GameController.debugMessagesActive) {
                Debug.LogFormat("{0} : same or previous total seconds since previous login", cooldownIdentifier);
            }
            return false;
        }

        PlayerData.CooldownTimes.SetCooldown(cooldownIdentifier, DateTime.Now);

        return true;
    }

    #region Merge

    public static PlayerDailyLoginModel Merge(PlayerDailyLoginModel primary, PlayerDailyLoginModel secondary)
    {
        var merged = new PlayerDailyLoginModel();
        var primaryData = primary.dailyLoginData;
        var secondaryData = secondary.dailyLoginData;
        // Keeps the larger count of the two copies, so merging never lowers the count.
        merged.dailyLoginData.dailyLoginCount = Mathf.Max(secondaryData.dailyLoginCount, primaryData.dailyLoginCount);
        return merged;
    }

    #endregion
}

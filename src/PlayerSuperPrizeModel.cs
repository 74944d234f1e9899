using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System;

[Serializable]
public class PlayerSuperPrizeModel
{
    public ObscuredFloat savedSPTime;
    public ObscuredLong lastSavedSPTimestamp;

    public PlayerSuperPrizeModel()
    {

    }

    private ParsedDataSheet DataSheet
    {
        get { return GameController.DataSheet; }
    }

    private PlayerData PlayerData
    {
        get { return GameController.PlayerData; }
    }

    public float SuperPrizeTime
    {
        get { return (float)savedSPTime; }
    }

    /// <summary>
    /// Also stamps the current local time, so every call restarts the one-hour window. A zero stamp
    /// means year 1, so the first call returns false.
    /// </summary>
    public bool ValidateSavedTime()
    {
        long saved = (long)lastSavedSPTimestamp;
        DateTime lastQuitTime = new DateTime(saved);
        DateTime currentTime = DateTime.Now;
        TimeSpan difference = currentTime - lastQuitTime;
        lastSavedSPTimestamp = currentTime.Ticks;
        return difference.TotalHours < 1;
    }

    //obscured time add
    public void AddTime(float amount)
    {
        // A gap of an hour or more clears the meter and drops this amount.
        if (this.ValidateSavedTime() == false)
        {
            this.ResetTime();
            return;
        }

        savedSPTime += amount;
    }

    public void ResetTime()
    {
        savedSPTime = 0;
    }

    /// <summary>
    /// Keeps the larger time, and ties go to primary. The result's timestamp is the later
    /// of the two saved timestamps.
    /// </summary>
    public static PlayerSuperPrizeModel Merge(PlayerSuperPrizeModel primary, PlayerSuperPrizeModel secondary)
    {
        PlayerSuperPrizeModel result = new PlayerSuperPrizeModel();

        // Just verify which one is the larger one and use that value (it is probably the server one, which is what we want in that case)
        if ((float)primary.savedSPTime >= (float)secondary.savedSPTime)
        {
            result.savedSPTime = primary.savedSPTime;
        }
        else
        {
            result.savedSPTime = secondary.savedSPTime; // Update if necessary
        }

        result.lastSavedSPTimestamp = Math.Max((long)primary.lastSavedSPTimestamp, (long)secondary.lastSavedSPTimestamp);

        return result;
    }
}

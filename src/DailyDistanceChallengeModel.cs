using System.Collections.Generic;

/// <summary>
/// Model for DailyDistanceChallenge data. Acts as an interface to the data
/// </summary>
public class DailyDistanceChallengeModel : DataSheetModel<DailyDistanceChallengeRecord, DailyDistanceChallengeRecordRaw, DailyDistanceChallengeIdentifier>
{
    #region Public methods

    public override DailyDistanceChallengeRecord CreateDataSheetRecordInstance(DailyDistanceChallengeRecordRaw recordRaw)
    {
        return new DailyDistanceChallengeRecord(recordRaw);
    }

    public override DataSheetType GetDataSheetType()
    {
        return DataSheetType.DailyDistanceChallenge;
    }

    /// <summary>
    /// Gets the highest league unlocked for the given player level
    /// </summary>
    public DailyChallengeLeague GetHighestUnlockedLeague(int playerLevel)
    {
        DailyDistanceChallengeRecord highestRecord = null;
        foreach (DailyDistanceChallengeRecord record in dataSheetRecords.Values)
        {
            if (record.unlockLevel <= playerLevel)
            {
                if (highestRecord == null)
                {
                    highestRecord = record;
                }
                else
                {
                    if (highestRecord.unlockLevel < record.unlockLevel)
                    {
                        highestRecord = record;
                    }
                }
            }
        }

        return highestRecord.league;
    }

    /// <summary>
    /// Gets the new unlocked records of given level...
    /// </summary>
    public List<DailyDistanceChallengeRecord> GetNewlyUnlockedRecords(int playerLevel)
    {
        List<DailyDistanceChallengeRecord> outputRecords = new List<DailyDistanceChallengeRecord>();
        foreach (DailyDistanceChallengeRecord record in dataSheetRecords.Values)
        {
            if (record.unlockLevel == playerLevel)
            {
                outputRecords.Add(record);
            }
        }

        return outputRecords;
    }

    /// <summary>
    /// Always checks against the current player's level, not a passed-in one.
    /// </summary>
    public bool IsLeagueUnlocked(DailyDistanceChallengeIdentifier identifier)
    {
        int playerLevel = GameController.PlayerData.Experience.PlayerLevel;
        DailyDistanceChallengeRecord record = GetDataSheetRecord(identifier);
        return record.unlockLevel <= playerLevel;
    }
    #endregion Public methods


    #region Private methods

    // To reduce the split amount of int and identifer, we convert the backend identifier (enum for cs) to a more generic int
    protected override int IdentifierToInt(DailyDistanceChallengeIdentifier identifier)
    {
        // The value is narrowed to short before widening to int. Values outside -32768 to 32767
        // wrap: 40000 becomes -25536.
        return (short)identifier;
    }
    #endregion Private methods
}

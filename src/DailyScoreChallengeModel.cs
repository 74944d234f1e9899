/// <summary>
/// Serves the daily score challenge sheet by building a typed record from each raw row and mapping
/// identifiers to integers through a short cast. It also answers league-unlock queries by player
/// level. GetHighestUnlockedLeague scans all records and keeps the one with the largest unlock
/// level not above the given level, and on ties it keeps the first one met. For example, with
/// unlock levels 1, 5 and 10 and level 7, it returns the league of the level-5 record.
/// GetNewlyUnlockedRecords returns the records whose unlock level equals the level exactly, and
/// IsLeagueUnlocked compares one record with the current player's level.
/// </summary>
public class DailyScoreChallengeModel : DataSheetModel<DailyScoreChallengeRecord, DailyScoreChallengeRecordRaw, DailyScoreChallengeIdentifier>
{
    public override DailyScoreChallengeRecord CreateDataSheetRecordInstance(DailyScoreChallengeRecordRaw recordRaw)
    {
        return new DailyScoreChallengeRecord(recordRaw);
    }

    protected override int IdentifierToInt(DailyScoreChallengeIdentifier identifier)
    {
        return (short)identifier;
    }

    public override DataSheetType GetDataSheetType()
    {
        return DataSheetType.DailyScoreChallenge;
    }

    /// <summary>
    /// Gets the highest league which the user has unlocked
    /// </summary>
    public DailyChallengeLeague GetHighestUnlockedLeague(int playerLevel)
    {
        DailyScoreChallengeRecord highestRecord = null;
        foreach (DailyScoreChallengeRecord record in dataSheetRecords.Values)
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

    public System.Collections.Generic.List<DailyScoreChallengeRecord> GetNewlyUnlockedRecords(int playerLevel)
    {
        System.Collections.Generic.List <DailyScoreChallengeRecord> newlyUnlockedRecords = new System.Collections.Generic.List<DailyScoreChallengeRecord>();
        foreach (DailyScoreChallengeRecord record in dataSheetRecords.Values)
        {
            if (record.unlockLevel == playerLevel)
            {
                newlyUnlockedRecords.Add(record);
            }
        }

        return newlyUnlockedRecords;
    }

    /// <summary>
    /// check if player level is equal to or higher than the leagues unlock level
    /// </summary>
    public bool IsLeagueUnlocked(DailyScoreChallengeIdentifier identifier)
    {
        int playerLevel = GameController.PlayerData.Experience.PlayerLevel;

        DailyScoreChallengeRecord record = GetDataSheetRecord(identifier);
        return record.unlockLevel <= playerLevel;
    }
}

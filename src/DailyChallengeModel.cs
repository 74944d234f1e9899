/*
 * Static facade that answers daily challenge league questions by switching on
 * Constants.DAILYCHALLENGE_TYPE and reading either the distance (time) challenge sheet or the
 * score challenge sheet. Each lookup converts the shared DailyChallengeLeague value into that
 * sheet's own identifier enum, reads one field from the sheet record, and throws ArgumentException
 * when the challenge type matches neither case. Track size reads the distance sheet and max score
 * difference reads the score sheet whichever type is active. The localization key mapping ignores
 * the challenge type.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;

public static class DailyChallengeModel
{
    /// <summary>
    /// Appends each league newly unlocked at the player's current level to the reward's
    /// comma-separated otherPrizes; a comma is added only when the text is already non-empty, so
    /// with leagues A and B an empty value becomes "A,B" and an existing prize P becomes "P,A,B".
    /// Any other challenge type leaves the reward untouched.
    /// </summary>
    public static void AddLeaguesUnlockedForPlayerLevel(DataReward reward)
    {
        switch (Constants.DAILYCHALLENGE_TYPE)
        {
            case DailyChallengeType.TimeChallenge:
            {
                var newleagues = DataSheetManager.DailyDistanceChallengeModel.GetNewlyUnlockedRecords(GameController.PlayerData.Experience.PlayerLevel);
                foreach (var league in newleagues)
                {
                    if (reward.otherPrizes != (ObscuredString)string.Empty)
                    {
                        reward.otherPrizes += ",";
                    }
                    reward.otherPrizes += league.identifier.GetIdentifier();
                }
                break;
            }
            // Same appending as the time branch, but with leagues unlocked on the score challenge
            // sheet.
            case DailyChallengeType.ScoreChallenge:
            {
                var newleagues = DataSheetManager.DailyScoreChallengeModel.GetNewlyUnlockedRecords(GameController.PlayerData.Experience.PlayerLevel);
                foreach (var league in newleagues)
                {
                    if (reward.otherPrizes != (ObscuredString)string.Empty)
                    {
                        reward.otherPrizes += ",";
                    }
                    reward.otherPrizes += league.identifier.GetIdentifier();
                }
                break;
            }
        }
    }
        
    /// <summary>
    /// The unlock decision is made by the active sheet model; this only chooses the model and
    /// converts the league.
    /// </summary>
    public static bool IsLeagueUnlocked(DailyChallengeLeague identifier)
    {
        switch (Constants.DAILYCHALLENGE_TYPE)
        {
            case DailyChallengeType.TimeChallenge:
                return DataSheetManager.DailyDistanceChallengeModel.IsLeagueUnlocked(ConvertToTimeIdentifier(identifier));
            case DailyChallengeType.ScoreChallenge:
                return DataSheetManager.DailyScoreChallengeModel.IsLeagueUnlocked(ConvertToScoreIdentifier(identifier));
        }

        throw new ArgumentException($"trying to get IsLeagueUnlocked with invalid gamemode {Constants.DAILYCHALLENGE_TYPE}");
    }

    /// <summary>
    /// Builds a new DataReward on each call from the sheet record's winner reward data for the
    /// league.
    /// </summary>
    public static DataReward GetRewardWinner(DailyChallengeLeague identifier)
    {
        switch (Constants.DAILYCHALLENGE_TYPE)
        {
            case DailyChallengeType.TimeChallenge:
                return new DataReward(DataSheetManager.DailyDistanceChallengeModel.GetDataSheetRecord(ConvertToTimeIdentifier(identifier)).rewardDataWinner);
            case DailyChallengeType.ScoreChallenge:
                return new DataReward(DataSheetManager.DailyScoreChallengeModel.GetDataSheetRecord(ConvertToScoreIdentifier(identifier)).rewardDataWinner);
        }

        throw new ArgumentException($"trying to get IsLeagueUnlocked with invalid DailyChallengeType {Constants.DAILYCHALLENGE_TYPE}");
    }

	/// <summary>
	/// Reads the level through GameController.PlayerData.Experience directly, so player data has to
	/// be loaded before this is called.
	/// </summary>
	public static DailyChallengeLeague GetHighestUnlockedLeague()
	{
		return GetHighestUnlockedLeague(GameController.PlayerData.Experience.PlayerLevel);
    }

	/// <summary>
	/// The level-to-league rule lives in the active sheet model; this only picks which model
	/// answers.
	/// </summary>
	public static DailyChallengeLeague GetHighestUnlockedLeague(int playerLevel)
	{
        switch (Constants.DAILYCHALLENGE_TYPE)
        {
            case DailyChallengeType.TimeChallenge:
                return DataSheetManager.DailyDistanceChallengeModel.GetHighestUnlockedLeague(playerLevel);
            case DailyChallengeType.ScoreChallenge:
                return DataSheetManager.DailyScoreChallengeModel.GetHighestUnlockedLeague(playerLevel);
        }

		throw new ArgumentException($"trying to GetHighestUnlockedLeague with invalid DailyChallengeType {Constants.DAILYCHALLENGE_TYPE}");
	}

    /// <summary>
    /// Timer duration comes from the record of the active challenge type for the given league.
    /// </summary>
    public static float GetTimerDuration(DailyChallengeLeague identifier)
    {
        switch (Constants.DAILYCHALLENGE_TYPE)
        {
            case DailyChallengeType.TimeChallenge:
                return DataSheetManager.DailyDistanceChallengeModel.GetDataSheetRecord(ConvertToTimeIdentifier(identifier)).timerDuration;
            case DailyChallengeType.ScoreChallenge:
                return DataSheetManager.DailyScoreChallengeModel.GetDataSheetRecord(ConvertToScoreIdentifier(identifier)).timerDuration;
        }

        throw new ArgumentException($"trying to get GetTimerDuration with invalid DailyChallengeType {Constants.DAILYCHALLENGE_TYPE}");
    }

    /// <summary>
    /// Winner experience for the league from the active sheet; GetExperienceLoser below mirrors
    /// this with the loser field.
    /// </summary>
    public static int GetExperienceWinner(DailyChallengeLeague identifier)
    {
        switch (Constants.DAILYCHALLENGE_TYPE)
        {
            case DailyChallengeType.TimeChallenge:
                return DataSheetManager.DailyDistanceChallengeModel.GetDataSheetRecord(ConvertToTimeIdentifier(identifier)).experienceWinner;
            case DailyChallengeType.ScoreChallenge:
                return DataSheetManager.DailyScoreChallengeModel.GetDataSheetRecord(ConvertToScoreIdentifier(identifier)).experienceWinner;
        }
        
        throw new ArgumentException($"trying to get GetExperienceWinner with invalid DailyChallengeType {Constants.DAILYCHALLENGE_TYPE}");
    }

    public static int GetExperienceLoser(DailyChallengeLeague identifier)
    {
        switch (Constants.DAILYCHALLENGE_TYPE)
        {
            case DailyChallengeType.TimeChallenge:
                return DataSheetManager.DailyDistanceChallengeModel.GetDataSheetRecord(ConvertToTimeIdentifier(identifier)).experienceLoser;
            case DailyChallengeType.ScoreChallenge:
                return DataSheetManager.DailyScoreChallengeModel.GetDataSheetRecord(ConvertToScoreIdentifier(identifier)).experienceLoser;
        }

        throw new ArgumentException($"trying to get GetExperienceWinner with invalid DailyChallengeType {Constants.DAILYCHALLENGE_TYPE}");
    }

    /// <summary>
    /// Returns targetDistance for the time challenge and targetScore for the score challenge, so
    /// what the int means depends on the active type.
    /// </summary>
    public static int GetTargetValue(DailyChallengeLeague identifier)
    {
        switch (Constants.DAILYCHALLENGE_TYPE)
        {
            case DailyChallengeType.TimeChallenge:
                return DataSheetManager.DailyDistanceChallengeModel.GetDataSheetRecord(ConvertToTimeIdentifier(identifier)).targetDistance;
            case DailyChallengeType.ScoreChallenge:
                return DataSheetManager.DailyScoreChallengeModel.GetDataSheetRecord(ConvertToScoreIdentifier(identifier)).targetScore;
        }

        throw new ArgumentException($"trying to get IsLeagueUnlocked with invalid DailyChallengeType {Constants.DAILYCHALLENGE_TYPE}");
    }

    /// <summary>
    /// Both types fall through to the distance sheet's trackSegments, so the score challenge also
    /// needs distance sheet records for every league it uses.
    /// </summary>
    public static int GetTrackSize(DailyChallengeLeague identifier)
    {
        switch (Constants.DAILYCHALLENGE_TYPE)
        {
            case DailyChallengeType.TimeChallenge:
            case DailyChallengeType.ScoreChallenge:
                return DataSheetManager.DailyDistanceChallengeModel.GetDataSheetRecord(ConvertToTimeIdentifier(identifier)).trackSegments;
        }

        throw new ArgumentException($"trying to GetTrackSize with invalid DailyChallengeType {Constants.DAILYCHALLENGE_TYPE}");
    }

    /// <summary>
    /// Both types fall through to the score sheet's maxscoredifference, mirroring GetTrackSize with
    /// the other sheet.
    /// </summary>
    public static int GetMaxScoreDifference(DailyChallengeLeague identifier)
    {
        switch (Constants.DAILYCHALLENGE_TYPE)
        {
            case DailyChallengeType.TimeChallenge:
            case DailyChallengeType.ScoreChallenge:
                return DataSheetManager.DailyScoreChallengeModel.GetDataSheetRecord(ConvertToScoreIdentifier(identifier)).maxscoredifference;
        }

        throw new ArgumentException($"trying to GetMaxScoreDifference with invalid DailyChallengeType {Constants.DAILYCHALLENGE_TYPE}");
    }

    /// <summary>
    /// Player level at which the league unlocks, read from the active sheet.
    /// </summary>
    public static int GetUnlockLevel(DailyChallengeLeague identifier)
    {
        switch (Constants.DAILYCHALLENGE_TYPE)
        {
            case DailyChallengeType.TimeChallenge:
                return DataSheetManager.DailyDistanceChallengeModel.GetDataSheetRecord(ConvertToTimeIdentifier(identifier)).unlockLevel;
            case DailyChallengeType.ScoreChallenge:
                return DataSheetManager.DailyScoreChallengeModel.GetDataSheetRecord(ConvertToScoreIdentifier(identifier)).unlockLevel;
        }

        throw new ArgumentException($"trying to get IsLeagueUnlocked with invalid DailyChallengeType {Constants.DAILYCHALLENGE_TYPE}");
    }

    /// <summary>
    /// Localization keys for league names, returned by GetLocalizationKey.
    /// </summary>
    private const string DAILYCHALLENGE_LOCALIZATIONKEY_BRONZE = "dailychallenge_league_bronze";
    private const string DAILYCHALLENGE_LOCALIZATIONKEY_SILVER = "dailychallenge_league_silver";
    private const string DAILYCHALLENGE_LOCALIZATIONKEY_GOLD = "dailychallenge_league_gold";
    /// <summary>
    /// Maps a league to its name key; any value other than Bronze, Silver or Gold throws
    /// ArgumentException.
    /// </summary>
    public static string GetLocalizationKey(DailyChallengeLeague identifier)
    {
        switch (identifier)
        {
            case DailyChallengeLeague.Bronze:
                return DAILYCHALLENGE_LOCALIZATIONKEY_BRONZE;
            case DailyChallengeLeague.Silver:
                return DAILYCHALLENGE_LOCALIZATIONKEY_SILVER;
            case DailyChallengeLeague.Gold:
                return DAILYCHALLENGE_LOCALIZATIONKEY_GOLD;
        }

        throw new ArgumentException($"trying to GetLocalizationKey with invalid DailyChallengeLeague {identifier}");
    }

    /// <summary>
    /// Case-by-case mapping onto the score sheet's enum; a league outside the three throws
    /// MissingMemberException, so adding a league needs a case here and in ConvertToTimeIdentifier.
    /// </summary>
    private static DailyScoreChallengeIdentifier ConvertToScoreIdentifier(DailyChallengeLeague identifier)
    {
        switch (identifier)
        {
            case DailyChallengeLeague.Bronze:
                return DailyScoreChallengeIdentifier.Bronze;
            case DailyChallengeLeague.Silver:
                return DailyScoreChallengeIdentifier.Silver;
            case DailyChallengeLeague.Gold:
                return DailyScoreChallengeIdentifier.Gold;
        }

        throw new MissingMemberException($"Missing conversion from DailyChallengeLeague to DailyScoreChallengeIdentifier for {identifier}");
    }

    /// <summary>
    /// Time challenge counterpart of ConvertToScoreIdentifier, returning the distance sheet's enum.
    /// </summary>
    private static DailyDistanceChallengeIdentifier ConvertToTimeIdentifier(DailyChallengeLeague identifier)
    {
        switch (identifier)
        {
            case DailyChallengeLeague.Bronze:
                return DailyDistanceChallengeIdentifier.Bronze;
            case DailyChallengeLeague.Silver:
                return DailyDistanceChallengeIdentifier.Silver;
            case DailyChallengeLeague.Gold:
                return DailyDistanceChallengeIdentifier.Gold;
        }

        throw new MissingMemberException($"Missing conversion from DailyChallengeLeague to DailyTimeChallengeIdentifier for {identifier}");
    }
}

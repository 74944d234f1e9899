/// <summary>
/// Represents a DailyDistanceChallenge from the datasheet, as typed C# fields
/// </summary>
public class DailyDistanceChallengeRecord : DataSheetRecord<DailyDistanceChallengeRecordRaw, DailyDistanceChallengeIdentifier>
{
    #region Public methods

    /// <summary>
    /// All work is passed to the base constructor; the typed properties below are assigned only in
    /// ParseDataRaw.
    /// </summary>
    public DailyDistanceChallengeRecord(DailyDistanceChallengeRecordRaw recordRaw) : base(recordRaw)
    {
    }

    public int unlockLevel { get; private set; }

    public DailyChallengeLeague league { get; private set; }

    public int trackSegments { get; private set; }

    public int targetDistance { get; private set; }

    public int experienceWinner { get; private set; }

    public int experienceLoser { get; private set; }

    public RewardDataRecord rewardDataWinner { get; private set; }

    public float timerDuration { get; private set; }

    /// <summary>
    /// Copies the raw numbers directly and parses the league enum from the raw identifier. It also
    /// resolves the winner reward identifier to a record from RewardDataModel.
    /// </summary>
    public override void ParseDataRaw()
    {
        unlockLevel = recordRaw.unlocklevel;
        league = EnumExtensions.ParseIdentifierEnum<DailyChallengeLeague>(recordRaw.identifier);
        trackSegments = recordRaw.tracksegments;
        targetDistance = recordRaw.targetdistance;
        rewardDataWinner = DataSheetManager.RewardDataModel.GetDataSheetRecord(recordRaw.rewarddataidentifierwinner);
        experienceWinner = recordRaw.experiencewinner;
        experienceLoser = recordRaw.experienceloser;
        timerDuration = recordRaw.timerduration;
    }

    /// <summary>
    /// Only the winner reward identifier is checked against RewardDataIdentifier; the league
    /// identifier and numeric fields are not validated here.
    /// </summary>
    public override bool ValidateData()
    {
        return EnumExtensions.ValidateIdentifierEnum<RewardDataIdentifier>(recordRaw.rewarddataidentifierwinner);
    }
    #endregion Public methods
}

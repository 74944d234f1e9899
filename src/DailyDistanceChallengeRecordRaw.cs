/// <summary>
/// Represents a DailyDistanceChallenge in string form, exactly how it looks in the datasheet
/// </summary>
[System.Serializable]
public class DailyDistanceChallengeRecordRaw : DataSheetRecordRaw
{
    #region Public fields

    /// <summary>
    /// The lowercase names map one-to-one onto the typed record's properties. The identifier column
    /// comes from DataSheetRecordRaw.
    /// </summary>
    public int unlocklevel;

    public int tracksegments;

    public int targetdistance;

    public string rewarddataidentifierwinner;

    public int experiencewinner;

    public int experienceloser;

    public float timerduration;
    #endregion public fields
}

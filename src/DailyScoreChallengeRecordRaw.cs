/// <summary>
/// Represents a DailyScoreChallenge league in string form, exactly how it looks in the datasheet.
/// The identifier column comes from DataSheetRecordRaw.
/// </summary>
[System.Serializable]
public class DailyScoreChallengeRecordRaw : DataSheetRecordRaw
{
	public int unlocklevel;

	/// <summary>
	/// How far above the player's own score an opponent may be found by matchmaking.
	/// </summary>
	public int maxscoredifference;

	public int targetscore;

	public string rewarddataidentifierwinner;

	public int experiencewinner;

	public int experienceloser;

	public float timerduration;
}

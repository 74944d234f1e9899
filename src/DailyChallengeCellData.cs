/// <summary>
/// One row of the daily challenge leaderboard as the list cells and the replay popup show it,
/// copied from the server's DailyChallengeScoreRankResponse. Rank 1 is the best.
/// </summary>
public class DailyChallengeCellData
{
	public string UserId = string.Empty;
	public int Rank;
	public int PreviousRank;
	public string Name = string.Empty;
	public float Score;
	public float FinishTime = -1;

	/// <summary>
	/// Marks the local player's own row.
	/// </summary>
	public bool IsUser;

	public string characterIdentifier = string.Empty;
	public string RideIdentifier = string.Empty;
	public int PlayerLevel;
	public bool HasGhostData;

	/// <summary>
	/// Upgrade levels of the racer's character (balance, boost, special) and ride (acceleration,
	/// speed, strength) when the race was submitted.
	/// </summary>
	public int StatBalance;
	public int StatBoost;
	public int StatSpecial;
	public int StatAcceleration;
	public int StatSpeed;
	public int StatStrength;

	public bool IsFacebookUser;
	public bool IsVIP;
}

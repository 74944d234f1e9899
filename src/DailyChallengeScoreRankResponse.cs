/// <summary>
/// One leaderboard entry as read from a daily challenge score response: current and previous rank,
/// score, finish time, chosen character and ride, level, stats, and flags such as IsUser,
/// HasGhostData and IsVIP.
/// </summary>
[System.Serializable]
public class DailyChallengeScoreRankResponse
{
	public string UserId;
	public int Rank;
	public int PreviousRank;
	public string Name;
	public float Score;
	public float FinishTime;

	public bool IsUser;

	public string CharacterId;
	public string RideId;
	public int PlayerLevel;
    public bool HasGhostData;

    public int StatBalance;
    public int StatBoost;
    public int StatSpecial;
    public int StatAcceleration;
    public int StatSpeed;
    public int StatStrength;
    
    public bool IsFacebookUser;
    public bool IsVIP;
}

/// <summary>
/// Request that submits one daily challenge result to a leaderboard: score and finish time, the
/// character and ride used, the player's level, six stat values, ghost data as JSON text, VIP
/// status, day and game version.
/// </summary>
public class DailyChallengeLeaderboardScoreRequest : BaseRequest
{
    public string GuestUserId;
    public string LeaderboardIdentifier;
    public float Score;
    public float FinishTime;
    public string CharacterId;
    public string RideId;
    public int PlayerLevel;
    public string JSONGhostData;
    public int statBalance;
    public int statBoost;
    public int statSpecial;
    public int statAcceleration;
    public int statSpeed;
    public int statStrength;
    public string DayIdentifier;
    public bool IsVIP;
    public string GameVersion;
}

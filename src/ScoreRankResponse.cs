using UnityEngine.SocialPlatforms;

/// <summary>
/// One row of a social leaderboard: the entry's rank and score as the platform reports them, the
/// player's name, and whether it is the local player's row.
/// </summary>
[System.Serializable]
public class ScoreRankResponse
{
	public int Rank;
	public string Name;
	public long Score;
	public bool IsUser;

	/// <summary>
	/// An empty row (no rank, name or score).
	/// </summary>
	public ScoreRankResponse()
	{
	}

	public ScoreRankResponse(IScore score, string name, bool isUser)
	{
		this.Rank = score.rank;
		this.Score = score.value;
		this.Name = name;
		this.IsUser = isUser;
	}
}

using System;
using UnityEngine.SocialPlatforms;

/// <summary>
/// One row of a level leaderboard, from the game server or the platform's leaderboard. Rank is
/// zero-based on the game server; the display adds one.
/// </summary>
[Serializable]
public class ScoreRankResponse
{
	public int Rank;
	public string Name = string.Empty;
	public float Score;

	/// <summary>
	/// Marks the local player's own row.
	/// </summary>
	public bool IsUser;

	public ScoreRankResponse()
	{
	}

	/// <summary>
	/// A row from a platform leaderboard score, with the name looked up for its user.
	/// </summary>
	public ScoreRankResponse(IScore score, string name, bool isUser)
	{
		Rank = score.rank;
		Score = score.value;
		Name = name;
		IsUser = isUser;
	}
}

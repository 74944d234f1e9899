/*
 * Serializable leaderboard query for a rank range, endRange defaulting to -1, optionally including
 * the requesting player.
 */
using System;

[Serializable]
public class DailyChallengeRetrieveScoresRequest : BaseRequest
{
    public string guestUserId = string.Empty;
    public string leaderboardIdentifier = string.Empty;
    public int startRange = 0;
	public int endRange = -1;
	public bool includeSelf = false;
	public string DayIdentifier = string.Empty;
    public string GameVersion = string.Empty;
}

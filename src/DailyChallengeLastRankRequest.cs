/*
 * Internal serializable request sending a guest user id, leaderboard identifier and day identifier
 * for last ranks.
 */
using System;

[Serializable]
internal class DailyChallengeLastRankRequest : BaseRequest
{
    public string GuestUserId;
    public string LeaderboardIdentifier;
    public string DayIdentifier;
}

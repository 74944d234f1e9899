/*
 * Serializable matchmaking request carrying score, maximum score, league, day and game version.
 */
using System;

[Serializable]
public class DailyChallengeMatchmakingRequest : BaseRequest
{
    public float Score;
    public float MaxScore;
    public string League;
    public string DayIdentifier;
    public string GameVersion;
}

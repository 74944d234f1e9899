/*
 * Serializable request naming a user, league and day for a daily challenge ghost.
 */
using System;

[Serializable]
public class DailyChallengeGhostRequest : BaseRequest
{
	public string UserId;
	public string League;
	public string DayIdentifier;
}

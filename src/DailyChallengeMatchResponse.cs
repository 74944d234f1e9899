/*
 * Serializable opponent record from matchmaking: identity, score, finish time, ghost data,
 * character and ride, with -1 defaults for finish time and ante amount.
 */
using System;

[Serializable]
public class DailyChallengeMatchResponse
{
	public string UserId = string.Empty;
	public string PlayerName = string.Empty;
	public float Score;
	public float FinishTime = -1;
	public bool isFacebookUser;
	public string JSONGhostData = string.Empty;
	public int AnteAmount = -1;
	public string CharacterId = string.Empty;
	public string RideId = string.Empty;
}

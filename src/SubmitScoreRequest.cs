/*
 * Serializable request payload naming a leaderboard and the score to submit to it.
 */
using UnityEngine;

[System.Serializable]
public class SubmitScoreRequest : BaseRequest 
{
	public string leaderboardIdentifier;
	public float score;
}

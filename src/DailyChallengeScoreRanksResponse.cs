/*
 * A leaderboard response: the player's own entry in ownScore, plus the list of ranked entries.
 */
using RestClient.Core.JSON;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class DailyChallengeScoreRanksResponse
{
    public DailyChallengeScoreRankResponse ownScore;

    public List<DailyChallengeScoreRankResponse> scores = new List<DailyChallengeScoreRankResponse>();
}

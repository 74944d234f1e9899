/*
 * Serializable response listing league-and-rank entries, starting with an empty list.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class DailyChallengeLastRankResponse
{
    public List<DailyChallengeLastRankData> lastRankDataList = new List<DailyChallengeLastRankData>();
}

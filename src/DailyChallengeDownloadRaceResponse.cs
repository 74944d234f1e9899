/*
 * Serializable response holding downloaded daily challenge race data, starting with an empty list.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class DailyChallengeDownloadRaceResponse
{
    public List<DailyChallengeRaceData> RaceData = new List<DailyChallengeRaceData>();
}

/*
 * Serializable response with the server's current UTC time, the day identifier and yesterday's top
 * three players, whose list starts empty.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class DailyChallengeInfoResponse
{
    public long CurrentDateTimeUTCNow;
    public string DayIdentifier;
    public List<TopPlayerData> YesterdayTop3Players = new List<TopPlayerData>();
}

/*
 * Serializable pair of a daily challenge league and the rank held in it.
 */
using System;

[Serializable]
public class DailyChallengeLastRankData
{
	public DailyChallengeLeague league;
	public int rank;
}

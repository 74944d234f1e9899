/*
 * Serializable race layout: randomized track entries, world number, index order and league name.
 */
using System;

[Serializable]
public class DailyChallengeRaceData
{
	public string[] RandomizedEndlesTrack;
	public int WorldNumber;
	public int[] RandomizedIndexOrder;
    public string League;
}

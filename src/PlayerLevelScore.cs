/*
 * Serializable per-level score record: level id, best score, fastest time, a diamond flag and an
 * unlock flag, all held in obscured anti-cheat types.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class PlayerLevelScore
{
	public ObscuredInt levelIdentifier;
	public ObscuredLong highScore;
    public ObscuredFloat fastestTime;
	public ObscuredBool didCollectDiamond;
	public ObscuredBool shouldShowUnlock;

	/// <summary>
	/// Leaves every field at its default.
	/// </summary>
	public PlayerLevelScore ()
	{
	}

	/// <summary>
	/// Records built with this constructor always start with shouldShowUnlock set to true.
	/// </summary>
	public PlayerLevelScore (int levelIdentifier, long score, float fastestTime, bool didCollectDiamond)
	{
		this.levelIdentifier = levelIdentifier;
        this.highScore = score;
        this.fastestTime = fastestTime;
		this.didCollectDiamond = didCollectDiamond;
		this.shouldShowUnlock = true;
	}
}

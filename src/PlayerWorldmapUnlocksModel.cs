using System;
using System.Collections.Generic;

/// <summary>
/// The levels opened on the world map. An opened level stays open.
/// </summary>
[Serializable]
public class PlayerWorldmapUnlocksModel
{
	public List<int> unlockedLevels = new List<int>();

	public bool GetIsUnlocked(int levelIdentifier)
	{
		return unlockedLevels.Contains(levelIdentifier);
	}

	public void UnlockLevel(int levelIdentifier)
	{
		if (!unlockedLevels.Contains(levelIdentifier))
		{
			unlockedLevels.Add(levelIdentifier);
		}
	}

	/// <summary>
	/// Whether a level of the world is open.
	/// </summary>
	public bool HasUnlockedWorld(int worldIndex)
	{
		DataLevelModel levels = GameController.DataSheet.Levels;
		return unlockedLevels.AnySafe(i => levels.GetWorldIndexForLevelIndex(i) == worldIndex);
	}

	/// <summary>
	/// The levels opened in either.
	/// </summary>
	public static PlayerWorldmapUnlocksModel Merge(PlayerWorldmapUnlocksModel primary, PlayerWorldmapUnlocksModel secondary)
	{
		PlayerWorldmapUnlocksModel merged = new PlayerWorldmapUnlocksModel();
		foreach (int level in primary.unlockedLevels)
		{
			merged.UnlockLevel(level);
		}
		foreach (int level in secondary.unlockedLevels)
		{
			merged.UnlockLevel(level);
		}
		return merged;
	}
}

using System;
using System.Collections.Generic;
using static RawDataSheet;

/// <summary>
/// One grand prize chest of the daily quests, in the order the chests are given.
/// </summary>
[Serializable]
public class DataDailyQuestGrandPrize
{
	public string chestType;

	public DataReward rewardData = new DataReward();

	public DataDailyQuestGrandPrize(RawDataDailyQuestGrandPrize data)
	{
		chestType = data.chestType;
		rewardData = new DataReward(data.diamonds, data.gold, data.xp, 0, data.otherPrize ?? string.Empty);
	}
}

[Serializable]
public class DataDailyQuestGrandPrizeModel
{
	public List<DataDailyQuestGrandPrize> data = new List<DataDailyQuestGrandPrize>();

	public DataDailyQuestGrandPrizeModel()
	{
	}

	public DataDailyQuestGrandPrizeModel(List<DataDailyQuestGrandPrize> data)
	{
		this.data = data;
	}

	/// <summary>
	/// The prize for the chest opened after timesOpened others; past the last row the last chest
	/// comes again. Null only for a sheet without chests.
	/// </summary>
	public DataDailyQuestGrandPrize GetGrandPrize(int timesOpened)
	{
		if (timesOpened < 0 || data.Count == 0)
		{
			return null;
		}
		return data[Math.Min(timesOpened, data.Count - 1)];
	}

	/// <summary>
	/// Case-insensitive; an unknown text gives None.
	/// </summary>
	public DailyQuestGrandPrizeChestType GetGrandPrizeChestTypeFromString(string chestType)
	{
		DailyQuestGrandPrizeChestType type;
		if (!string.IsNullOrEmpty(chestType) && Enum.TryParse(chestType, true, out type))
		{
			return type;
		}
		return DailyQuestGrandPrizeChestType.None;
	}
}

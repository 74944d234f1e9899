using System;
using System.Collections.Generic;
using static RawDataSheet;

/// <summary>
/// The reward of one league for the ranks minimumRank to maximumRank. Male and female players get
/// their own list of other prizes.
/// </summary>
[Serializable]
public class DataDailyChallengeReward
{
	public DailyChallengeLeague league;

	public int minimumRank;

	public int maximumRank;

	public DataReward RewardObject = new DataReward();

	public string maleRewards = string.Empty;

	public string femaleRewards = string.Empty;

	public DataDailyChallengeReward(RawDailyChallengeRewardData data)
	{
		league = data.league.ParseIdentifierEnum<DailyChallengeLeague>();
		minimumRank = data.minimumRank;
		maximumRank = data.maximumRank;
		RewardObject = new DataReward(data.diamondAmount, data.goldAmount, data.xpAmount, 0, string.Empty);
		maleRewards = data.maleRewards ?? string.Empty;
		femaleRewards = data.femaleRewards ?? string.Empty;
	}

	public bool ContainsRank(int rank)
	{
		return rank >= minimumRank && rank <= maximumRank;
	}
}

[Serializable]
public class DataDailyChallengeRewardModel
{
	public List<DataDailyChallengeReward> collection = new List<DataDailyChallengeReward>();

	public DataDailyChallengeRewardModel()
	{
	}

	public DataDailyChallengeRewardModel(List<DataDailyChallengeReward> data)
	{
		collection = data;
	}

	/// <summary>
	/// A new reward with the row's amounts and the other prizes for the selected character's sex;
	/// null when no row of the league covers the rank.
	/// </summary>
	public DataReward GetRewardByRankAndLeague(int rank, DailyChallengeLeague league)
	{
		DataDailyChallengeReward row = collection.FindSafe(i => i.league == league && i.ContainsRank(rank));
		if (row == null)
		{
			return null;
		}
		Sex sex = GameController.PlayerData.CharacterSkinSelections.GetSelectedSex();
		string others = sex == Sex.Female ? row.femaleRewards : row.maleRewards;
		return new DataReward(row.RewardObject.diamondAmount, row.RewardObject.goldAmount, row.RewardObject.xpAmount, 0, others);
	}
}

using System.Collections.Generic;

/// <summary>
/// A pack's contents split into two lines: the characters and rides (and other items), and the
/// amounts (currencies and powerups).
/// </summary>
public class PackContentsLineData
{
	public readonly DataIAPPack pack;

	/// <summary>
	/// True where the contents are shown as just received; false where they are on sale, and the
	/// items the player owns already are marked.
	/// </summary>
	public readonly bool isRewardDisplay;

	public readonly List<SingleReward> itemLine = new List<SingleReward>();

	public readonly List<SingleReward> amountLine = new List<SingleReward>();

	public PackContentsLineData(DataIAPPack pack, bool isRewardDisplay = false)
	{
		this.pack = pack;
		this.isRewardDisplay = isRewardDisplay;

		if (pack == null || GameController.DataSheet == null)
		{
			return;
		}

		List<SingleReward> contents = GameController.DataSheet.IAPPacks.GetPackContents(pack.id);
		if (contents == null)
		{
			return;
		}

		for (int i = 0; i < contents.Count; i++)
		{
			SingleReward content = contents[i];
			if (string.IsNullOrEmpty(content.rewardType))
			{
				continue;
			}

			int amount;
			if (int.TryParse(content.rewardValue, out amount))
			{
				amountLine.Add(content);
			}
			else
			{
				itemLine.Add(content);
			}
		}
	}

	/// <summary>
	/// Whether the player owns the item already; "CH_ALL" and "RI_ALL" count as owned once every
	/// available character or ride is.
	/// </summary>
	public static bool IsOwned(SingleReward content)
	{
		PlayerData playerData = GameController.PlayerData;
		ParsedDataSheet dataSheet = GameController.DataSheet;
		if (playerData == null || dataSheet == null)
		{
			return false;
		}

		switch (content.rewardType)
		{
			case RewardIdentifiers.CHARACTER:
				if (content.rewardValue == RewardIdentifiers.REWARD_ALLCHARACTERS)
				{
					return dataSheet.Characters.AvailableCharacters.TrueForAll(i => playerData.CharacterUnlocks.HasUnlocked(i.identifier));
				}
				return playerData.CharacterUnlocks.HasUnlocked(content.rewardValue);

			case RewardIdentifiers.RIDE:
				if (content.rewardValue == RewardIdentifiers.REWARD_ALLRIDES)
				{
					return dataSheet.Rides.AvailableRides.TrueForAll(i => playerData.RideUnlocks.HasUnlocked(i.identifier));
				}
				return playerData.RideUnlocks.HasUnlocked(content.rewardValue);

			default:
				return false;
		}
	}
}

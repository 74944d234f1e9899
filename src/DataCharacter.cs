using System;
using static RawDataSheet;

/// <summary>
/// Character entry built from one raw spreadsheet row. Costs, unlock and reward flags come from
/// DataSelectable.
/// </summary>
[Serializable]
public sealed class DataCharacter : DataSelectable
{
	public Sex sex;

	public string fixedRide = string.Empty;

	public int startingBalance;

	public int startingBoost;

	public int startingSpecial;

	public DataCharacter(RawDataCharacter data)
	{
		id = data.id;
		identifier = data.identifier;
		name = data.characterName;
		sex = data.sex.ParseIdentifierEnum<Sex>();
		startingBalance = data.startingBalance;
		startingBoost = data.startingBoost;
		startingSpecial = data.startingSpecial;
		diamondCost = data.diamondCost;
		goldCost = data.goldCost;
		goldUnlockLevel = data.goldUnlockLevel;
		available = data.available;
		iap = data.iap;
		excludeReward = data.excludeReward;
		fixedRide = data.fixedRide;
		highlightEffect = data.highlightEffect;
		incompatibleGhost = data.incompatibleGhost;
		showIfNotPurchased = data.showIfNotPurchased;
		// A null material override maps to ShadingType.Default, as for rides.
		shadingType = ((data.materialOverride == null) ? ShadingType.Default : data.materialOverride.ParseIdentifierEnum<ShadingType>());
	}

	/// <summary>
	/// For example, identifier "CH_Boy" gives "menu_charselect_item_CH_Boy_txt".
	/// </summary>
	public override string GetTranslationKey()
	{
		return "menu_charselect_item_" + identifier + "_txt";
	}

	public override string GetLargeImagePath()
	{
		return "GUI/Characters/Large/" + identifier;
	}

	public override string GetSmallImagePath()
	{
		return "GUI/Characters/Small/" + identifier;
	}

	public override DataSelectableType GetDataSelectableType()
	{
		return DataSelectableType.Character;
	}
}

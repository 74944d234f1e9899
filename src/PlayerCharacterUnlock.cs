/*
 * Stores a character's stat upgrades as counts above that character's starting level for balance,
 * boost and special. Each getter finds the character's sheet entry by identifier, adds the
 * starting level to the stored count and uses the sum to fetch the matching upgrade record. Each
 * setter reverses this, storing the record's upgrade level minus the starting level. The per-stat
 * queries for level, value, gold cost, diamond cost and ad eligibility all read fields of that
 * same record.
 */
using System;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class PlayerCharacterUnlock : PlayerSelectableUnlock
{
	/// <summary>
	/// Each counter is the number of upgrades above the character's starting level, not the
	/// absolute level; the obscured type hides the value in memory.
	/// </summary>
	[SerializeField] private ObscuredInt statOneUpgradeCounter = 0;
	[SerializeField] private ObscuredInt statTwoUpgradeCounter = 0;
	[SerializeField] private ObscuredInt statThreeUpgradeCounter = 0;

	private ParsedDataSheet DataSheet
	{
		get { return GameController.DataSheet; }
	}

	public BalanceUpgradeRecord GetBalance()
	{
		DataCharacter character = DataSheet.Characters.GetCharacterByIdentifier((string)this.identifier);

		// With a starting balance of 2 and a counter of 3, the record fetched is the one for 5.
		return DataSheetManager.BalanceUpgradeModel.GetDataSheetRecord(statOneUpgradeCounter + character.startingBalance);
	}

	public void SetBalance(BalanceUpgradeIdentifier balanceIdentifier)
	{
		int upgradeLevel = DataSheetManager.BalanceUpgradeModel.GetDataSheetRecord(balanceIdentifier).upgradeLevel;

		DataCharacter character = DataSheet.Characters.GetCharacterByIdentifier((string)this.identifier);

		// Reverses GetBalance: a record at upgrade level 4 with a starting balance of 2 stores a
		// counter of 2.
		statOneUpgradeCounter = upgradeLevel - character.startingBalance;
	}

	public BoostUpgradeRecord GetBoost()
	{
		DataCharacter character = DataSheet.Characters.GetCharacterByIdentifier((string)this.identifier);

		return DataSheetManager.BoostUpgradeModel.GetDataSheetRecord(statTwoUpgradeCounter + character.startingBoost);
	}

	public void SetBoost(BoostUpgradeIdentifier boostIdentifier)
	{
		int upgradeLevel = DataSheetManager.BoostUpgradeModel.GetDataSheetRecord(boostIdentifier).upgradeLevel;

		DataCharacter character = DataSheet.Characters.GetCharacterByIdentifier((string)this.identifier);

		// Like SetBalance: the counter is the record's upgrade level minus the character's
		// starting boost.
		statTwoUpgradeCounter = upgradeLevel - character.startingBoost;
	}

	public SpecialUpgradeRecord GetSpecial()
	{
		DataCharacter character = DataSheet.Characters.GetCharacterByIdentifier((string)this.identifier);

		return DataSheetManager.SpecialUpgradeModel.GetDataSheetRecord(statThreeUpgradeCounter + character.startingSpecial);
	}

	public void SetSpecial(SpecialUpgradeIdentifier specialIdentifier)
	{
		int upgradeLevel = DataSheetManager.SpecialUpgradeModel.GetDataSheetRecord(specialIdentifier).upgradeLevel;

		DataCharacter character = DataSheet.Characters.GetCharacterByIdentifier((string)this.identifier);

		// Like SetBalance: the counter is the record's upgrade level minus the character's
		// starting special.
		statThreeUpgradeCounter = upgradeLevel - character.startingSpecial;
	}

	public int GetUpgradeLevel(CharacterStatType statType)
	{
		// Any stat type other than the three handled throws ArgumentException, as does every
		// switch below.
		switch (statType)
		{
			case CharacterStatType.Balance:
				return GetBalance().upgradeLevel;
			case CharacterStatType.Boost:
				return GetBoost().upgradeLevel;
			case CharacterStatType.Special:
				return GetSpecial().upgradeLevel;
			default:
				throw new ArgumentException($"trying to get GetUpgradeLevel with invalid statType {statType}");
		}
	}

	public int GetStatValue(CharacterStatType statType)
	{
		switch (statType)
		{
			case CharacterStatType.Balance:
				return GetBalance().balance;
			case CharacterStatType.Boost:
				return GetBoost().boost;
			case CharacterStatType.Special:
				return GetSpecial().special;
			default:
				throw new ArgumentException($"trying to get GetUpgradeLevel with invalid statType {statType}");
		}
	}

	public int GetUpgradeCostGold(CharacterStatType statType)
	{
		switch (statType)
		{
			case CharacterStatType.Balance:
				return GetBalance().goldCost;
			case CharacterStatType.Boost:
				return GetBoost().goldCost;
			case CharacterStatType.Special:
				return GetSpecial().goldCost;
			default:
				throw new ArgumentException($"trying to get GetUpgradeCostGold with invalid statType {statType}");
		}
	}

	public int GetUpgradeCostDiamonds(CharacterStatType statType)
	{
		switch (statType)
		{
			case CharacterStatType.Balance:
				return GetBalance().diamondCost;
			case CharacterStatType.Boost:
				return GetBoost().diamondCost;
			case CharacterStatType.Special:
				return GetSpecial().diamondCost;
			default:
				throw new ArgumentException($"trying to get GetUpgradeCostGold with invalid statType {statType}");
		}
	}

	public bool CanUpgradeWithAd(CharacterStatType statType)
	{
		switch (statType)
		{
			case CharacterStatType.Balance:
				return GetBalance().allowAdVideo;
			case CharacterStatType.Boost:
				return GetBoost().allowAdVideo;
			case CharacterStatType.Special:
				return GetSpecial().allowAdVideo;
			default:
				throw new ArgumentException($"trying to get GetUpgradeCostGold with invalid statType {statType}");
		}
	}

	/// <summary>
	/// Raises only the stored counter by one, so the next getter call moves to the following sheet
	/// record; no cost is charged here.
	/// </summary>
	public void UpgradeStat(CharacterStatType statType)
	{
		switch (statType)
		{
			case CharacterStatType.Balance:
				statOneUpgradeCounter = statOneUpgradeCounter += 1;
				break;
			case CharacterStatType.Boost:
				statTwoUpgradeCounter = statTwoUpgradeCounter += 1;
				break;
			case CharacterStatType.Special:
				statThreeUpgradeCounter = statThreeUpgradeCounter += 1;
				break;
			default:
				throw new ArgumentException($"trying to get GetUpgradeCostGold with invalid statType {statType}");
		}
	}
}

using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Catalogue of characters. Lookups go through AvailableCharacters, so characters with available
/// false are invisible to them.
/// </summary>
[Serializable]
public class DataCharacterModel
{
	private List<DataCharacter> availableCharacters = new List<DataCharacter>();

	public List<DataCharacter> characters = new List<DataCharacter>();

	public DataCharacterModel()
	{
	}

	public DataCharacterModel(List<DataCharacter> data)
	{
		characters = data;
	}

	private ParsedDataSheet DataSheet
	{
		get { return GameController.DataSheet; }
	}

	private PlayerData PlayerData
	{
		get { return GameController.PlayerData; }
	}

	/// <summary>
	/// Filled on first read and kept while it holds entries.
	/// </summary>
	public List<DataCharacter> AvailableCharacters
	{
		get
		{
			if (availableCharacters.Count == 0)
			{
				for (int i = 0; i < characters.Count; i++)
				{
					if (characters[i].available)
					{
						availableCharacters.Add(characters[i]);
					}
				}
			}
			return availableCharacters;
		}
	}

	/// <summary>
	/// Throws when no character is available.
	/// </summary>
	public DataCharacter First
	{
		get { return AvailableCharacters[0]; }
	}

	public DataCharacter GetCharacterByIdentifier(string identifier)
	{
		return AvailableCharacters.FindSafe((DataCharacter i) => i.identifier == identifier);
	}

	public bool IsCharacter(string identifier)
	{
		return AvailableCharacters.AnySafe((DataCharacter i) => i.identifier == identifier);
	}

	public bool HasCharacter(string identifier)
	{
		return GetCharacterByIdentifier(identifier) != null;
	}

	public int GetDiamondCost(string identifier)
	{
		DataCharacter character = GetCharacterByIdentifier(identifier);
		return character == null ? 0 : (int)character.diamondCost;
	}

	public string GetSmallImagePath(string identifier)
	{
		DataCharacter character = GetCharacterByIdentifier(identifier);
		return character == null ? string.Empty : character.GetSmallImagePath();
	}

	public string GetLargeImagePath(string identifier)
	{
		DataCharacter character = GetCharacterByIdentifier(identifier);
		return character == null ? string.Empty : character.GetLargeImagePath();
	}

	public ShadingType GetOverrideMaterialForIdentfier(string identifier)
	{
		DataCharacter character = GetCharacterByIdentifier(identifier);
		return character == null ? ShadingType.Default : character.shadingType;
	}

	/// <summary>
	/// A gold unlock level of 0 marks a character as owned from the start.
	/// </summary>
	public List<DataCharacter> GetUnlockedByDefault()
	{
		return AvailableCharacters.WhereSafeList((DataCharacter i) => i.goldUnlockLevel == 0);
	}

	public bool IsCompatibleWithGhostShader(string identifier)
	{
		DataCharacter character = GetCharacterByIdentifier(identifier);
		return character != null && !character.incompatibleGhost;
	}

	public string GetLocalizedNameForCharacter(string identifier)
	{
		DataCharacter character = GetCharacterByIdentifier(identifier);
		if (character == null)
		{
			return string.Empty;
		}
		return TSLocalization.GetTranslation(character.GetTranslationKey(), true);
	}

	/// <summary>
	/// -1 when not found. Indexes refer to AvailableCharacters.
	/// </summary>
	public int GetCharacterIndexById(string identifier)
	{
		return AvailableCharacters.FindIndex((DataCharacter i) => i.identifier == identifier);
	}

	/// <summary>
	/// An index outside the list gives null.
	/// </summary>
	public string GetCharacterIdByIndex(int index)
	{
		if (index >= 0 && index < AvailableCharacters.Count)
		{
			return AvailableCharacters[index].identifier;
		}
		return null;
	}

	/// <summary>
	/// The first character in list order that can be a chest reward and is not yet unlocked; null
	/// when all of them are taken.
	/// </summary>
	public string GetNextLockedCharacterIdentifierForChest()
	{
		foreach (DataCharacter character in AvailableCharacters)
		{
			if (!character.excludeReward && string.IsNullOrEmpty(character.iap) && !DataSheet.IAPPacks.IsPartOfPack(character.identifier)
				&& PlayerData.CharacterUnlocks.GetCharacterById(character.identifier) == null)
			{
				return character.identifier;
			}
		}
		return null;
	}

	/// <summary>
	/// True only when balance, boost and special all meet the level's recommendation; a stat at the
	/// top upgrade level (20) always does, as for rides.
	/// </summary>
	public bool CheckRecommendedStats(string identifier, int levelIndex)
	{
		return HasEnough(PlayerData.CharacterUnlocks.GetBalanceRecord(identifier).upgradeLevel, DataSheet.Levels.GetRecommendedBalanceById(levelIndex))
			&& HasEnough(PlayerData.CharacterUnlocks.GetBoostRecord(identifier).upgradeLevel, DataSheet.Levels.GetRecommendedBoostById(levelIndex))
			&& HasEnough(PlayerData.CharacterUnlocks.GetSpecialRecord(identifier).upgradeLevel, DataSheet.Levels.GetRecommendedSpecialById(levelIndex));
	}

	private static bool HasEnough(int value, int recommendedValue)
	{
		return value >= recommendedValue || value >= Constants.C_TotalStatCount;
	}
}

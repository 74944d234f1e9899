/*
 * Stores text settings from the sheet and reads them as strings, numbers, flags, lists and
 * promotion types. Lookups go through a dictionary built by the list constructor and fall back to
 * a scan of the list, caching any hit. Comma-separated values are split by SeparateStringByComma,
 * which strips spaces and empty items first. Each reader maps a missing setting to its own
 * fallback: null or empty text, int.MinValue, false, 0, -1 or PromoType.Unkown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class DataSettingsModel
{
	private const string SETTINGSKEY_FALLBACK_PACK_BOY = "limited_time_is_over_boy_pack_id";

	private const string SETTINGSKEY_FALLBACK_PACK_GIRL = "limited_time_is_over_girl_pack_id";

	public List<DataSetting> data = new List<DataSetting>();

	/// <summary>
	/// Filled in full by the list constructor and on demand by Get. It must never receive the same
	/// key twice, since Dictionary.Add throws on duplicates.
	/// </summary>
	private Dictionary<string, string> cachedSettingsDict = new Dictionary<string, string>();

	public DataSettingsModel()
	{
	}

	/// <summary>
	/// Duplicate keys in data throw ArgumentException here.
	/// </summary>
	public DataSettingsModel(List<DataSetting> data)
	{
		this.data = data;
		cachedSettingsDict.Clear();
		foreach (DataSetting item in data)
		{
			cachedSettingsDict.Add(item.key, item.value);
		}
	}

	/// <summary>
	/// A null or empty key gives the empty string. A key found neither in the cache nor in data
	/// gives null, because a failed TryGetValue sets value to null.
	/// </summary>
	public string Get(string key)
	{
		string value = string.Empty;
		if (string.IsNullOrEmpty(key))
		{
			return value;
		}
		// The scan covers data assigned without the list constructor, for example a list filled
		// through the parameterless one.
		if (!cachedSettingsDict.TryGetValue(key, out value))
		{
			for (int i = 0; i < data.Count; i++)
			{
				DataSetting dataSetting = data[i];
				if (dataSetting.key == key)
				{
					cachedSettingsDict.Add(key, dataSetting.value);
					return dataSetting.value;
				}
			}
		}
		return value;
	}

	public int GetInt(string key)
	{
		return GetInt(key, true);
	}

	private int GetInt(string key, bool showErrorWhenNotFound)
	{
		// int.MinValue marks a missing value. Text that is present but not a number leaves result
		// at 0 from the failed TryParse, so 0 is returned.
		int result = int.MinValue;
		string text = Get(key);
		if (string.IsNullOrEmpty(text))
		{
			if (showErrorWhenNotFound)
			{
				Debug.LogErrorFormat("Unable to retrieve setting key '{0}' , make sure the key is not empty!", key);
				return result;
			}
			return result;
		}
		if (!int.TryParse(text, out result))
		{
			return result;
		}
		return result;
	}

	/// <summary>
	/// True for any parsed number, including the 0 given for unparseable text; a stored
	/// int.MinValue reads as missing.
	/// </summary>
	public bool TryGetInt(string key, out int value)
	{
		value = GetInt(key, false);
		return value != int.MinValue;
	}

	/// <summary>
	/// bool.TryParse accepts "true" or "false" in any letter case; anything else, and a missing
	/// key, gives false.
	/// </summary>
	public bool GetBool(string key)
	{
		string text = Get(key);
		bool result;
		if (string.IsNullOrEmpty(text) || !bool.TryParse(text, out result))
		{
			return false;
		}
		return result;
	}

	/// <summary>
	/// Each of the three stars defaults to 0 when its setting is missing or not a number.
	/// </summary>
	public long[] GetUCLStarRequirements()
	{
		string star1Text = Get("ucl_star1_requirement");
		string star2Text = Get("ucl_star2_requirement");
		string star3Text = Get("ucl_star3_requirement");
		long[] requirements = new long[3];
		long.TryParse(star1Text, out requirements[0]);
		long.TryParse(star2Text, out requirements[1]);
		long.TryParse(star3Text, out requirements[2]);
		return requirements;
	}

	/// <summary>
	/// For "5, 10,15" the spaces are removed and index 1 gives 10. A missing setting or an index
	/// past the end gives -1, and an item that is not a number gives 0.
	/// </summary>
	public int GetNumberInCommaSeparatedString(string key, int index)
	{
		string source = Get(key);
		string[] numbers = SeparateStringByComma(source);
		if (numbers == null || index > numbers.Length - 1)
		{
			return -1;
		}
		int result = -1;
		int.TryParse(numbers[index], out result);
		return result;
	}

	/// <summary>
	/// The remote order is used first; the sheet setting is read only when that is empty.
	/// </summary>
	public PromoType GetPromotypeForIndex(int index)
	{
		string order = RemoteSettingsUtil.PromoTypeOrderPerLevel;
		if (string.IsNullOrEmpty(order))
		{
			order = Get("promotypes_order_per_level");
		}
		string[] promoCodes = SeparateStringByComma(order);
		if (promoCodes == null)
		{
			return PromoType.Unkown;
		}
		// Indexes past the end wrap, so with three codes index 4 uses code 1. A negative index
		// throws.
		if (index > promoCodes.Length - 1)
		{
			index %= promoCodes.Length;
		}
		string promoCode = promoCodes[index];
		if (promoCode != null)
		{

            switch (promoCode)
            {
                case "ANIMATEDPACK":
                    return PromoType.AnimatedPack;
                case "RATE":
                    return PromoType.Rate;
                case "MDS":
                    return PromoType.MyDolphinShow;
                case "DAILYCHALLENGE":
                    return PromoType.DailychallengePromo;
                case "TR":
                    return PromoType.ThrillRushPromo;
                case "UR":
                    return PromoType.UphillRush;
                case "URUSA":
                    return PromoType.UphillRushUSA;
            }
        }
		return PromoType.Unkown;
	}

	/// <summary>
	/// Wraps the index like GetPromotypeForIndex, but reads its own setting and recognises only
	/// four codes.
	/// </summary>
	public PromoType GetRewardedAdForIndex(int index)
	{
		string order = Get("promotypes_rewarded_ads_order");
		string[] promoCodes = SeparateStringByComma(order);
		if (promoCodes == null)
		{
			return PromoType.Unkown;
		}
		if (index > promoCodes.Length - 1)
		{
			index %= promoCodes.Length;
		}
		string promoCode = promoCodes[index];
		if (promoCode != null)
		{
			if (promoCode == "MDS")
			{
				return PromoType.MyDolphinShow;
			}
			if (promoCode == "TR")
			{
				return PromoType.ThrillRushPromo;
			}
			if (promoCode == "UR")
			{
				return PromoType.UphillRush;
			}
			if (promoCode == "URUSA")
			{
				return PromoType.UphillRushUSA;
			}
		}
		return PromoType.Unkown;
	}

	public string GetRandomOverrideGhostCharacter()
	{
		string source = Get("ghost_override_characters");
		return GetRandomCommaSeparatedString(source);
	}

	public string GetRandomOverrideGhostRide()
	{
		string source = Get("ghost_override_rides");
		return GetRandomCommaSeparatedString(source);
	}

	private string GetRandomCommaSeparatedString(string source)
	{
		if (string.IsNullOrEmpty(source))
		{
			return null;
		}
		string[] array = SeparateStringByComma(source);
		// Random.Range with ints excludes its upper bound, so any item from 0 to Length - 1 can be
		// chosen.
		int num = UnityEngine.Random.Range(0, array.Length);
		return array[num];
	}

	/// <summary>
	/// Only the space character is removed before splitting. Returns null rather than an empty
	/// array when nothing is left.
	/// </summary>
	public static string[] SeparateStringByComma(string source)
	{
		if (string.IsNullOrEmpty(source))
		{
			return null;
		}
		source = source.Replace(" ", string.Empty);
		string[] array = source.Split(new char[1]
		{
			','
		}, StringSplitOptions.RemoveEmptyEntries);
		if (array.Length == 0)
		{
			return null;
		}
		return array;
	}

	/// <summary>
	/// Every sex other than Female uses the boy pack setting. A missing setting logs an error and
	/// gives int.MinValue.
	/// </summary>
	public int GetFallbackPackPromotion()
	{
		Sex num = GameController.PlayerData.CharacterSkinSelections.GetSelectedSex();
		if (Sex.Female == num)
		{
			return GetInt("limited_time_is_over_girl_pack_id");
		}
		return GetInt("limited_time_is_over_boy_pack_id");
	}
}

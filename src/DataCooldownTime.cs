using System;
using System.Collections.Generic;
using static RawDataSheet;

/// <summary>
/// How long the cooldown with this identifier lasts.
/// </summary>
[Serializable]
public class DataCooldownTime
{
	public string identifier;

	public int timeInSeconds;

	public DataCooldownTime(RawDataCooldownTime data)
	{
		identifier = data.identifier;
		timeInSeconds = data.timeInSeconds;
	}
}

[Serializable]
public class DataCooldownTimeModel
{
	public List<DataCooldownTime> data = new List<DataCooldownTime>();

	public DataCooldownTimeModel()
	{
	}

	public DataCooldownTimeModel(List<DataCooldownTime> data)
	{
		this.data = data;
	}

	/// <summary>
	/// Zero for an identifier the sheet does not hold.
	/// </summary>
	public TimeSpan GetTimeById(string identifier)
	{
		DataCooldownTime cooldown = data.FindSafe(i => i.identifier == identifier);
		return TimeSpan.FromSeconds(cooldown == null ? 0 : cooldown.timeInSeconds);
	}

	/// <summary>
	/// Starts, from now, the cooldown of every limited offer of the store items and of the packs.
	/// </summary>
	public void StartTimeLimitedOffers(bool storeItems, bool packs)
	{
		ParsedDataSheet sheet = GameController.DataSheet;
		PlayerCooldownTimesModel cooldowns = GameController.PlayerData.CooldownTimes;
		if (storeItems)
		{
			foreach (DataStoreItem item in sheet.StoreItems.data)
			{
				if (!string.IsNullOrEmpty(item.limitedOfferKey))
				{
					cooldowns.SetCooldownUtcNow(item.limitedOfferKey);
				}
			}
		}
		if (packs)
		{
			foreach (DataIAPPack pack in sheet.IAPPacks.data)
			{
				if (!string.IsNullOrEmpty(pack.limitedOfferKey))
				{
					cooldowns.SetCooldownUtcNow(pack.limitedOfferKey);
				}
			}
		}
	}
}

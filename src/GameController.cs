using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The game's central service. It starts DataManager's local loads of the data sheet and the
/// player data, and hands out both; the other areas of the game reach the game's state and its
/// scene changes through it.
/// </summary>
public class GameController : Singleton<GameController>
{
	#region Data

	public static bool debugMessagesActive = Debug.isDebugBuild;

	/// <summary>
	/// DataManager's data sheet, under the name the game uses.
	/// </summary>
	public static ParsedDataSheet DataSheet
	{
		get { return DataManager.DataSheet; }
	}

	/// <summary>
	/// DataManager's player data, under the name the game uses.
	/// </summary>
	public static PlayerData PlayerData
	{
		get { return DataManager.PlayerData; }
	}

	private void Awake()
	{
		StartCoroutine(LoadLocalDataRoutine());
	}

	/// <summary>
	/// The sheet first, then the player data, which waits for the sheet's default unlocks.
	/// </summary>
	private IEnumerator LoadLocalDataRoutine()
	{
		DataManager dataManager = Singleton<DataManager>.Instance;
		bool sheetLoaded = false;
		dataManager.LoadLocalDataSheet((success) => sheetLoaded = true);
		while (!sheetLoaded)
		{
			yield return null;
		}
		if (debugMessagesActive)
		{
			Debug.Log("GameController: data sheet version " + (DataSheet == null ? "none" : DataSheet.versionNumber.ToString()) + " loaded");
		}
		dataManager.LoadLocalPlayerData((success) =>
		{
			if (debugMessagesActive)
			{
				Debug.Log("GameController: player data loaded " + success);
			}
		});
	}

	/// <summary>
	/// Saves the player data on this device; immediately also sends it to the server now. The
	/// callback gets the result of the last step.
	/// </summary>
	public void SavePlayerData(bool immediately = false, Action<bool> callback = null)
	{
		bool saved = Singleton<DataManager>.Instance.SavePlayerDataLocally();
		if (!immediately)
		{
			if (callback != null)
			{
				callback(saved);
			}
			return;
		}
		Singleton<DataManager>.Instance.UploadPlayerData((uploaded) =>
		{
			if (callback != null)
			{
				callback(uploaded);
			}
		});
	}

	/// <summary>
	/// Asks the server for its data sheet version and downloads its sheet when it is newer than
	/// the one loaded.
	/// </summary>
	public void UpdateDataSheetIfOutOfDate()
	{
		DataManager dataManager = Singleton<DataManager>.Instance;
		dataManager.RequestOnlineDataSheetVersion((onlineVersion, identifier) =>
		{
			int localVersion = DataSheet == null ? 0 : DataSheet.versionNumber;
			if (debugMessagesActive)
			{
				Debug.LogFormat("Data sheet version check: online {0}, local {1}", onlineVersion, localVersion);
			}
			if (onlineVersion > localVersion)
			{
				dataManager.RequestOnlineDataSheetDownload((success) =>
				{
					Debug.Log("Data sheet download " + (success ? "succeeded" : "failed"));
				}, identifier);
			}
		});
	}

	#endregion

	#region Store

	/// <summary>
	/// The player data's timestamp of when the starter pack offer opened.
	/// </summary>
	private const string STARTER_PACK_OFFER_KEY = "starter_pack_offer";

	/// <summary>
	/// Raised when the shown character or ride has to be loaded again, e.g. after a reward
	/// unlocked one.
	/// </summary>
	public event Action onSkinShouldReload;

	public void RaiseSkinShouldReload()
	{
		if (onSkinShouldReload != null)
		{
			onSkinShouldReload();
		}
	}

	/// <summary>
	/// Whether the starter pack of the player's first chosen sex is on offer: not bought yet, the
	/// offer enabled for the player's country (remote settings), and within its time. The offer
	/// opens the first time this is asked in a game version and lasts the remote duration.
	/// </summary>
	public bool StarterPackIsAvailable()
	{
		PlayerData playerData = PlayerData;
		if (playerData == null || DataSheet == null)
		{
			return false;
		}

		int starterPackId = playerData.Packs.StarterPackIndex();
		if (starterPackId < 0 || DataSheet.IAPPacks.GetById(starterPackId) == null)
		{
			return false;
		}

		if (playerData.Packs.DidBuyPack(starterPackId))
		{
			return false;
		}

		if (!IsStarterPackOfferEnabledForCountry())
		{
			return false;
		}

		if (playerData.starterPackGameVersion != Application.version)
		{
			playerData.starterPackGameVersion = Application.version;
			playerData.CooldownTimes.SetCooldownUtcNow(STARTER_PACK_OFFER_KEY);
		}

		double secondsSinceOfferOpened = (DateTime.UtcNow - playerData.CooldownTimes.GetTimeStamp(STARTER_PACK_OFFER_KEY)).TotalSeconds;
		return secondsSinceOfferOpened >= 0 && secondsSinceOfferOpened < RemoteSettingsUtil.StarterPackOfferDurationInSeconds;
	}

	/// <summary>
	/// Enabled everywhere, or for the countries (two-letter codes, comma separated) listed.
	/// </summary>
	private static bool IsStarterPackOfferEnabledForCountry()
	{
		if (RemoteSettingsUtil.StarterPackOfferEnabledForAllCountries)
		{
			return true;
		}

		string countries = RemoteSettingsUtil.StarterPackOfferEnabledCountries;
		if (string.IsNullOrEmpty(countries))
		{
			return false;
		}

		string country = System.Globalization.RegionInfo.CurrentRegion.TwoLetterISORegionName;
		string[] enabledCountries = countries.Split(',');
		for (int i = 0; i < enabledCountries.Length; i++)
		{
			if (string.Equals(enabledCountries[i].Trim(), country, StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}
		}
		return false;
	}

	#endregion
}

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

	#region DailyChallenge

	private string[] endlessTrackData;

	/// <summary>
	/// The endless track names of the daily challenge race to play, in the order the race data
	/// lists them; null until a race was set.
	/// </summary>
	public string[] EndlessTrackData
	{
		get { return endlessTrackData; }
	}

	/// <summary>
	/// Sets the endless tracks that the next daily challenge race loads.
	/// </summary>
	public void SetEndlessTrackData(string[] trackNames)
	{
		endlessTrackData = trackNames;
	}

	/// <summary>
	/// Plays a downloaded ghost race in the given mode with the player watching the ghost instead
	/// of riding. The race's tracks must have been set first.
	/// </summary>
	public void StartObserverWithGameMode(GameMode gameMode)
	{
		GameMode = gameMode;
		IsObserving = true;
		StartCampaignGameFromMenu();
	}

	#endregion
}

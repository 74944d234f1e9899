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
		SaveQuestManagerData();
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

	#region Quests

	private static URQuestManager questManager;

	/// <summary>
	/// The player data the quest manager was loaded from.
	/// </summary>
	private static PlayerData questManagerPlayerData;

	/// <summary>
	/// The daily quests of the loaded player; null until the data sheet and the player data are
	/// loaded. Made on first use, and again when the player data has been replaced (a reset or a
	/// sync): loaded from the player data's quest save, or, for a player whose quests were never
	/// renewed, given its first quests. Each use on a new quest day starts that day: its counters
	/// are reset and the free quest slots get new quests.
	/// </summary>
	public static URQuestManager QuestManager
	{
		get
		{
			PlayerData playerData = PlayerData;
			if (DataSheet == null || playerData == null)
			{
				return null;
			}

			if (questManager == null || !ReferenceEquals(questManagerPlayerData, playerData))
			{
				questManager = new URQuestManager();
				questManagerPlayerData = playerData;
				URQuestManagerSaveData saveData = playerData.QuestManagerSaveData;
				if (saveData != null && saveData.questsRenewedTimestamp != 0)
				{
					questManager.Load(saveData);
				}
				else
				{
					// A new quester keeps the manager's defaults (quests seen for today).
					questManager.RenewQuests();
				}
			}

			if (questManager.IsNewQuestDay())
			{
				questManager.SetNewDayValuesAndRenewQuests();
			}
			return questManager;
		}
	}

	/// <summary>
	/// Puts the quest manager's state into the player data's quest save, which is saved with the
	/// player data.
	/// </summary>
	private static void SaveQuestManagerData()
	{
		PlayerData playerData = PlayerData;
		if (questManager != null && playerData != null && ReferenceEquals(questManagerPlayerData, playerData))
		{
			playerData.QuestManagerSaveData = questManager.Save();
		}
	}

	#endregion

	#region Services

	/// <summary>
	/// Whether banner ads are shown to the player.
	/// </summary>
	public static bool ShouldShowBanners
	{
		get { return CoreSystems.AdVisibility.ShouldShowBanners(PlayerData); }
	}

	/// <summary>
	/// Whether rewarded ads are offered to the player.
	/// </summary>
	public static bool ShouldShowRewardAds
	{
		get { return CoreSystems.AdVisibility.ShouldShowRewardAds(PlayerData); }
	}

	#endregion
}

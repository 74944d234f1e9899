using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Tests.Support;
using UnityEngine;
using Xunit;

namespace Tests.Data
{
	/// <summary>
	/// Runs DataManager's local loads again, as GameController runs them at a start, on the booted
	/// game's data folder (IOUtil keeps the folder it woke with), and afterwards puts back what a
	/// test changed: the saved sheet and player data files, the loaded sheet and player data objects
	/// that other tests hold, the tutorial flag, the server address and the sheet identifier.
	/// </summary>
	public sealed class LocalData : IDisposable
	{
		public readonly string SheetFile;

		public readonly string VersionFile;

		public readonly string PlayerFile;

		private readonly Dictionary<string, string> savedFiles = new Dictionary<string, string>();

		private readonly ParsedDataSheet bootSheet = DataManager.DataSheet;

		private readonly PlayerData bootPlayer = DataManager.PlayerData;

		private readonly bool tutorialShouldPlay = Tutorial.ShouldPlay;

		private readonly string serverUrl = Environment.GetEnvironmentVariable("GAME_SERVER_URL");

		private readonly string sheetIdentifier = RemoteSettingsUtil.DataSheetIdentifier;

		private readonly List<string> servedSheets = new List<string>();

		public LocalData(GameFixture fixture)
		{
			SheetFile = Path.Combine(fixture.DataDir, DataManager.parsedDataSheetSubPath, DataManager.parsedDataSheetFileName + ".txt");
			VersionFile = Path.Combine(fixture.DataDir, DataManager.parsedDataSheetSubPath, "datasheetVersion.txt");
			PlayerFile = Path.Combine(fixture.DataDir, DataManager.playerDataLocalSubPath, DataManager.playerDataLocalFileName + ".txt");
			foreach (string file in new[] { SheetFile, VersionFile, PlayerFile })
			{
				savedFiles[file] = File.Exists(file) ? File.ReadAllText(file) : null;
			}
		}

		public void DeleteSavedFiles()
		{
			foreach (string file in savedFiles.Keys)
			{
				Delete(file);
			}
		}

		private static void Delete(string file)
		{
			if (File.Exists(file))
			{
				File.Delete(file);
			}
		}

		public void WritePlayer(string json)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(PlayerFile));
			File.WriteAllText(PlayerFile, json);
		}

		/// <summary>
		/// A saved copy of the loaded sheet with another version and identifier, and its version
		/// file with the given text.
		/// </summary>
		public void WriteSheet(int version, string identifier, string versionFileText)
		{
			ParsedDataSheet sheet = JsonUtility.FromJson<ParsedDataSheet>(JsonUtility.ToJson(DataManager.DataSheet));
			sheet.versionNumber = version;
			sheet.identifier = identifier;
			Directory.CreateDirectory(Path.GetDirectoryName(SheetFile));
			File.WriteAllText(SheetFile, JsonUtility.ToJson(sheet));
			File.WriteAllText(VersionFile, versionFileText);
		}

		/// <summary>
		/// The data sheet, then the player data, as GameController loads them at a start.
		/// </summary>
		public void Load()
		{
			LoadSheet();
			LoadPlayer();
		}

		public void LoadSheet()
		{
			bool loaded = false;
			Singleton<DataManager>.Instance.LoadLocalDataSheet(success => loaded = success);
			Assert.True(EngineLoop.RunUntil(() => loaded, 300), "The data sheet did not load");
		}

		/// <summary>
		/// Saves this player data and loads it, as a start would: the tutorial flag starts unset
		/// (the load and the tutorial set it for a player who has not played it).
		/// </summary>
		public void LoadSavedPlayer(string json)
		{
			WritePlayer(json);
			Tutorial.ShouldPlay = false;
			LoadPlayer();
		}

		public void LoadPlayer()
		{
			bool loaded = false;
			Singleton<DataManager>.Instance.LoadLocalPlayerData(success => loaded = success);
			Assert.True(EngineLoop.RunUntil(() => loaded, 300), "The player data did not load");
		}

		/// <summary>
		/// Runs frames until the saved sheet's version file names this version (it is written after
		/// the sheet).
		/// </summary>
		public void WaitForSavedSheet(int version)
		{
			Assert.True(EngineLoop.RunUntil(() => File.Exists(VersionFile) && File.ReadAllText(VersionFile) == version.ToString(), 100), "The sheet was not saved");
		}

		public ParsedDataSheet SavedSheet()
		{
			return JsonUtility.FromJson<ParsedDataSheet>(File.ReadAllText(SheetFile));
		}

		public void UseServer(string url)
		{
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", url);
		}

		/// <summary>
		/// Puts a sheet in the server's sheets folder under a new identifier and has the remote
		/// settings name that identifier, as the game's settings service would: the bundled sheet
		/// with another version and CH_Girl's gold cost changed.
		/// </summary>
		public void ServeSheet(ServerProcess server, string identifier, int version, int girlGoldCost)
		{
			JObject sheet = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "IPSpecific", "datasheet_initial.json")));
			sheet["SheetVersion"][0]["versionnumber"] = version;
			sheet["SheetVersion"][0]["identifier"] = identifier;
			foreach (JToken character in sheet["Characters"])
			{
				if ((string)character["identifier"] == "CH_Girl")
				{
					character["goldCost"] = girlGoldCost;
				}
			}
			string file = Path.Combine(server.SheetsFolder, identifier + ".json");
			File.WriteAllText(file, sheet.ToString());
			servedSheets.Add(file);
			RemoteSettings.StandInSetValues(new Dictionary<string, object> { { "DatasheetIdentifier", identifier } });
		}

		public void Dispose()
		{
			// Lets saves still queued land before the files are put back.
			EngineLoop.StandInRun(10);
			foreach (KeyValuePair<string, string> file in savedFiles)
			{
				if (file.Value == null)
				{
					Delete(file.Key);
				}
				else
				{
					File.WriteAllText(file.Key, file.Value);
				}
			}
			foreach (string file in servedSheets)
			{
				Delete(file);
			}
			if (RemoteSettingsUtil.DataSheetIdentifier != sheetIdentifier)
			{
				RemoteSettings.StandInSetValues(new Dictionary<string, object> { { "DatasheetIdentifier", sheetIdentifier ?? string.Empty } });
			}
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", serverUrl);
			// DataManager sets these only by loading; the booted objects are put back as they were.
			typeof(DataManager).GetProperty("DataSheet").SetValue(null, bootSheet);
			typeof(DataManager).GetProperty("PlayerData").SetValue(null, bootPlayer);
			Tutorial.ShouldPlay = tutorialShouldPlay;
		}
	}

	/// <summary>
	/// Player data as the game saves it.
	/// </summary>
	public static class SavedPlayer
	{
		/// <summary>
		/// A player who finished the tutorial, with gold and CH_Girl bought.
		/// </summary>
		public static string Json(int gold, string loginToken = "")
		{
			PlayerData player = new PlayerData();
			player.didPlayTutorial = true;
			player.LoginToken = loginToken;
			player.Currencies.currencyData.goldAmount = gold;
			player.CharacterUnlocks.UnlockCharacter("CH_Girl", "Test", "Test");
			return JsonUtility.ToJson(player, false);
		}

		public static int Gold(PlayerData player)
		{
			return player.Currencies.currencyData.goldAmount;
		}

		/// <summary>
		/// The characters stored as unlocked (asking HasUnlocked adds every character the packs
		/// count as bought).
		/// </summary>
		public static List<string> Characters(PlayerData player)
		{
			return player.CharacterUnlocks.playerCharacterUnlocks.ConvertAll(unlock => (string)unlock.identifier);
		}

		public static List<string> Rides(PlayerData player)
		{
			return player.RideUnlocks.playerRideUnlocks.ConvertAll(unlock => (string)unlock.identifier);
		}
	}

	/// <summary>
	/// What the server stand-in keeps: the player data uploaded under a login token, asked for
	/// as the game asks for it.
	/// </summary>
	public static class ServerData
	{
		private static readonly HttpClient http = new HttpClient();

		/// <summary>
		/// The server's copy, or null when it has none.
		/// </summary>
		public static PlayerData Player(ServerProcess server, string loginToken)
		{
			JObject reply = JObject.Parse(http.GetStringAsync(server.Url + "/playerdata?LoginToken=" + loginToken).Result);
			JObject content = reply["content"] as JObject;
			string json = content == null ? null : (string)content["data"];
			return string.IsNullOrEmpty(json) ? null : JsonUtility.FromJson<PlayerData>(json);
		}

		/// <summary>
		/// Another device's upload of the player's data.
		/// </summary>
		public static void Upload(ServerProcess server, string loginToken, string json)
		{
			server.Post("playerdata", new JObject { { "LoginToken", loginToken }, { "json", json } }.ToString());
		}
	}
}

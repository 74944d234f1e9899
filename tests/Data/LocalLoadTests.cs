using System.IO;
using Tests.Start;
using Tests.Support;
using UnityEngine;
using Xunit;

namespace Tests.Data
{
	/// <summary>
	/// The data sheet and the player data that a start loads from this device, through DataManager
	/// in GameController's order.
	/// </summary>
	[Collection("Game")]
	public class LocalLoadTests
	{
		private readonly GameFixture fixture;

		public LocalLoadTests(GameFixture fixture)
		{
			this.fixture = fixture;
		}

		[Fact]
		public void FirstStart_ParsesAndSavesTheBundledSheet_AndMakesANewPlayerWithTheSheetsDefaults()
		{
			using (LocalData data = new LocalData(fixture))
			{
				data.DeleteSavedFiles();
				Tutorial.ShouldPlay = false;
				ParsedDataSheet bootSheet = DataManager.DataSheet;

				data.Load();

				Assert.NotSame(bootSheet, DataManager.DataSheet);
				Assert.Equal(1, DataManager.DataSheet.versionNumber);
				data.WaitForSavedSheet(1);
				Assert.Equal(JsonUtility.ToJson(DataManager.DataSheet), File.ReadAllText(data.SheetFile));

				PlayerData player = DataManager.PlayerData;
				Assert.True(Tutorial.ShouldPlay);
				Assert.Equal(new[] { "CH_Boy" }, SavedPlayer.Characters(player));
				Assert.Equal(new[] { "RI_Bike" }, SavedPlayer.Rides(player));
				Assert.Equal("CH_Boy", player.CharacterSkinSelections.GetSelectedIdentifier());
				Assert.Equal("RI_Bike", player.RideSkinSelections.GetSelectedIdentifier());

				// A new player's data is held back until the tutorial is done.
				Assert.False(Singleton<DataManager>.Instance.SavePlayerDataLocally());
				Assert.False(File.Exists(data.PlayerFile));
			}
		}

		[Fact]
		public void NextStart_LoadsTheSavedSheetAndTheSavedPlayerData()
		{
			using (LocalData data = new LocalData(fixture))
			using (GameLog log = new GameLog())
			{
				data.DeleteSavedFiles();
				data.Load();
				data.WaitForSavedSheet(1);
				// The tutorial is finished as the game marks it; then gold is earned, a character
				// bought and the game saves.
				PlayerData player = DataManager.PlayerData;
				player.didPlayTutorial = true;
				Tutorial.ShouldPlay = false;
				player.Currencies.AddGold(1200, "Test", "Test", saveAutomatically: false);
				player.CharacterUnlocks.UnlockCharacter("CH_Girl", "Test", "Test");
				bool saved = false;
				Singleton<GameController>.Instance.SavePlayerData(false, success => saved = success);
				Assert.True(saved);
				ParsedDataSheet firstSheet = DataManager.DataSheet;
				int logStart = log.Text.Length;

				data.Load();

				string nextStartLog = log.Text.Substring(logStart);
				Assert.Contains("between raw (1) and saved (1)", nextStartLog);
				Assert.DoesNotContain("Loaded & Parsed raw datasheet", nextStartLog);
				Assert.NotSame(firstSheet, DataManager.DataSheet);
				Assert.Equal(JsonUtility.ToJson(firstSheet), JsonUtility.ToJson(DataManager.DataSheet));

				Assert.NotSame(player, DataManager.PlayerData);
				Assert.Equal(1200, SavedPlayer.Gold(DataManager.PlayerData));
				Assert.Equal(new[] { "CH_Boy", "CH_Girl" }, SavedPlayer.Characters(DataManager.PlayerData));
				Assert.True(DataManager.PlayerData.didPlayTutorial);
				Assert.False(Tutorial.ShouldPlay);
			}
		}

		[Fact]
		public void LocalSheet_TheHigherVersionOfTheBundledAndTheSavedSheetIsLoaded()
		{
			using (LocalData data = new LocalData(fixture))
			{
				// A saved sheet newer than the bundled one, its version file in the object form.
				data.WriteSheet(5, "saved", "{\"SavedVersion\": 5}");
				data.LoadSheet();
				Assert.Equal(5, DataManager.DataSheet.versionNumber);
				Assert.Equal("saved", DataManager.DataSheet.identifier);

				// A saved sheet older than the bundled one: the bundled one is loaded and saved over it.
				data.WriteSheet(0, "saved", "0");
				data.LoadSheet();
				Assert.Equal(1, DataManager.DataSheet.versionNumber);
				Assert.NotEqual("saved", DataManager.DataSheet.identifier);
				data.WaitForSavedSheet(1);
				Assert.Equal(1, data.SavedSheet().versionNumber);

				// A version file that can't be read counts as no saved sheet: the bundled one loads.
				data.WriteSheet(5, "saved", "{\"SavedVersion\": ");
				data.LoadSheet();
				Assert.Equal(1, DataManager.DataSheet.versionNumber);
			}
		}

		[Theory]
		[InlineData("")]
		[InlineData("{\"didPlayTutorial\": true, \"Currencies\": {")]
		public void LocalPlayerData_EmptyOrBrokenFile_GivesANewPlayer(string fileText)
		{
			using (LocalData data = new LocalData(fixture))
			{
				data.WritePlayer(fileText);
				Tutorial.ShouldPlay = false;
				PlayerData bootPlayer = DataManager.PlayerData;

				data.LoadPlayer();

				Assert.NotSame(bootPlayer, DataManager.PlayerData);
				Assert.False(DataManager.PlayerData.didPlayTutorial);
				Assert.True(Tutorial.ShouldPlay);
				Assert.Equal(0, SavedPlayer.Gold(DataManager.PlayerData));
				Assert.Equal("CH_Boy", DataManager.PlayerData.CharacterSkinSelections.GetSelectedIdentifier());
			}
		}

		/// <summary>
		/// A start in a process of its own, where no sheet is loaded yet.
		/// </summary>
		[Fact]
		public void Start_WithABrokenSavedSheet_LoadsTheBundledOne_AndSavesItOverTheBrokenOne()
		{
			string dataDir = Directory.CreateTempSubdirectory("game-data").FullName;
			Directory.CreateDirectory(Path.Combine(dataDir, "data"));
			File.WriteAllText(Path.Combine(dataDir, "data", "datasheet_parsed.txt"), "{\"versionNumber\": 5, \"Levels\": ");
			File.WriteAllText(Path.Combine(dataDir, "data", "datasheetVersion.txt"), "5");

			StartRun run = StartRun.Run(dataDir, fixture.Server.Url);

			Assert.Equal(0, run.ExitCode);
			Assert.Contains("between raw (1) and saved (5)", run.Log);
			Assert.Contains("loading initial data sheet", run.Log);
			Assert.Contains("GameController: data sheet version 1 loaded", run.Log);
			Assert.Equal("1", File.ReadAllText(Path.Combine(dataDir, "data", "datasheetVersion.txt")));
			Assert.Equal(1, JsonUtility.FromJson<ParsedDataSheet>(File.ReadAllText(Path.Combine(dataDir, "data", "datasheet_parsed.txt"))).versionNumber);
		}
	}
}

using System.IO;
using Tests.Data;
using Tests.Support;
using UnityEngine;
using Xunit;

namespace Tests.Start
{
	/// <summary>
	/// The start as its own process: the launch scene booted from a data folder against the
	/// server stand-in, until the splash is done.
	/// </summary>
	[Collection("Game")]
	public class StartTests
	{
		[Fact]
		public void FirstStart_EndsWithTheSplashDone_TheParsedSheetSaved_AndTheNewPlayersSaveHeldBack()
		{
			string dataDir = Directory.CreateTempSubdirectory("game-data").FullName;
			using (ServerProcess server = new ServerProcess())
			{
				StartRun run = StartRun.Run(dataDir, server.Url);

				Assert.Equal(0, run.ExitCode);
				Assert.Contains("Splash screens done", run.Log);
				Assert.Contains("Loaded & Parsed raw datasheet", run.Log);
				Assert.Contains("GameController: player data loaded True", run.Log);
				Assert.Contains("[TUTORIAL] should play: True", run.Log);
				Assert.Contains("Data sheet version check: online 0, local 1", run.Log);
				Assert.DoesNotContain("[Error]", run.Log);
				Assert.Equal("1", File.ReadAllText(Path.Combine(dataDir, "data", "datasheetVersion.txt")));
				Assert.Equal(1, JsonUtility.FromJson<ParsedDataSheet>(File.ReadAllText(Path.Combine(dataDir, "data", "datasheet_parsed.txt"))).versionNumber);
				// A new player's data is not saved while the tutorial is still to be played.
				Assert.False(File.Exists(Path.Combine(dataDir, "Player", "PlayerData.txt")));
			}
		}

		[Fact]
		public void SecondStart_LoadsTheSavedSheetAndAFinishedPlayersData_WithoutStartingANewPlayer()
		{
			string dataDir = Directory.CreateTempSubdirectory("game-data").FullName;
			string playerFile = Path.Combine(dataDir, "Player", "PlayerData.txt");
			using (ServerProcess server = new ServerProcess())
			{
				Assert.Equal(0, StartRun.Run(dataDir, server.Url).ExitCode);
				Directory.CreateDirectory(Path.GetDirectoryName(playerFile));
				File.WriteAllText(playerFile, SavedPlayer.Json(4321));

				StartRun run = StartRun.Run(dataDir, server.Url);

				Assert.Equal(0, run.ExitCode);
				Assert.Contains("Splash screens done", run.Log);
				Assert.Contains("between raw (1) and saved (1)", run.Log);
				Assert.DoesNotContain("Loaded & Parsed raw datasheet", run.Log);
				Assert.Contains("GameController: player data loaded True", run.Log);
				Assert.DoesNotContain("[TUTORIAL] should play", run.Log);
				Assert.DoesNotContain("first_open", run.Log);
				PlayerData saved = JsonUtility.FromJson<PlayerData>(File.ReadAllText(playerFile));
				Assert.Equal(4321, SavedPlayer.Gold(saved));
				Assert.True(saved.didPlayTutorial);
			}
		}

		[Fact]
		public void Start_WithTheServerDown_FinishesFromLocalData_AndLogsTheFailedVersionCheck()
		{
			string dataDir = Directory.CreateTempSubdirectory("game-data").FullName;

			StartRun run = StartRun.Run(dataDir, StartRun.ClosedServerUrl());

			Assert.Equal(0, run.ExitCode);
			Assert.Contains("Splash screens done", run.Log);
			Assert.Contains("Data sheet version check: online -1, local 1", run.Log);
			Assert.Equal("1", File.ReadAllText(Path.Combine(dataDir, "data", "datasheetVersion.txt")));
		}
	}
}

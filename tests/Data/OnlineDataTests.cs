using System;
using System.IO;
using System.Linq;
using Tests.Start;
using Tests.Support;
using UnityEngine;
using Xunit;

namespace Tests.Data
{
	/// <summary>
	/// The data sheet update and the player data upload and sync with the server stand-in.
	/// </summary>
	[Collection("Game")]
	public class OnlineDataTests
	{
		private readonly GameFixture fixture;

		public OnlineDataTests(GameFixture fixture)
		{
			this.fixture = fixture;
		}

		[Fact]
		public void DataSheetUpdate_DownloadsParsesAndSavesTheServersNewerSheet()
		{
			using (LocalData data = new LocalData(fixture))
			{
				data.ServeSheet(fixture.Server, "data-update", 7, 777);

				Singleton<GameController>.Instance.UpdateDataSheetIfOutOfDate();

				Assert.True(EngineLoop.RunUntil(() => DataManager.DataSheet.versionNumber == 7, 100));
				Assert.Equal("data-update", DataManager.DataSheet.identifier);
				Assert.Equal(777, (int)DataManager.DataSheet.Characters.GetCharacterByIdentifier("CH_Girl").goldCost);
				data.WaitForSavedSheet(7);
				Assert.Equal(777, (int)data.SavedSheet().Characters.GetCharacterByIdentifier("CH_Girl").goldCost);
			}
		}

		[Fact]
		public void DataSheetUpdate_KeepsTheLoadedSheet_WhenTheServersIsNotNewerOrNotServed()
		{
			using (LocalData data = new LocalData(fixture))
			using (GameLog log = new GameLog())
			{
				ParsedDataSheet loaded = DataManager.DataSheet;
				data.ServeSheet(fixture.Server, "data-same", loaded.versionNumber, 999);

				Singleton<GameController>.Instance.UpdateDataSheetIfOutOfDate();
				Assert.True(EngineLoop.RunUntil(() => log.Text.Contains("Data sheet version check"), 100));
				EngineLoop.StandInRun(5);
				Assert.Contains("online " + loaded.versionNumber + ", local " + loaded.versionNumber, log.Text);
				Assert.DoesNotContain("Downloading datasheet", log.Text);

				// The server answers "empty_data" for an identifier it has no sheet for.
				bool? downloaded = null;
				Singleton<DataManager>.Instance.RequestOnlineDataSheetDownload(success => downloaded = success, "data-none");
				Assert.True(EngineLoop.RunUntil(() => downloaded.HasValue, 100));
				Assert.False(downloaded.Value);
				Assert.Same(loaded, DataManager.DataSheet);
			}
		}

		[Fact]
		public void SavePlayerDataImmediately_SavesLocallyAndUploadsToTheServer()
		{
			using (LocalData data = new LocalData(fixture))
			{
				string token = NewToken();
				data.LoadSavedPlayer(SavedPlayer.Json(300, token));
				DataManager.PlayerData.Currencies.AddGold(20, "Test", "Test", saveAutomatically: false);

				bool? uploaded = null;
				Singleton<GameController>.Instance.SavePlayerData(true, success => uploaded = success);

				Assert.True(EngineLoop.RunUntil(() => uploaded.HasValue, 100));
				Assert.True(uploaded.Value);
				Assert.Equal(320, SavedPlayer.Gold(JsonUtility.FromJson<PlayerData>(File.ReadAllText(data.PlayerFile))));
				PlayerData onServer = ServerData.Player(fixture.Server, token);
				Assert.Equal(320, SavedPlayer.Gold(onServer));
				Assert.Contains("CH_Girl", SavedPlayer.Characters(onServer));
			}
		}

		/// <summary>
		/// Without a server copy the local one is uploaded; the later syncs add only the changes
		/// the server does not hold yet, after a relaunch too.
		/// </summary>
		[Fact]
		public void SyncPlayerData_WithoutAServerCopy_UploadsTheLocalOne_AndLaterSyncsCountEachChangeOnce()
		{
			using (LocalData data = new LocalData(fixture))
			{
				string token = NewToken();
				data.LoadSavedPlayer(SavedPlayer.Json(450, token));
				PlayerData local = DataManager.PlayerData;
				local.Currencies.AddGold(50, "Test", "Test", saveAutomatically: false);
				Singleton<DataManager>.Instance.SavePlayerDataLocally();
				Assert.Null(ServerData.Player(fixture.Server, token));

				bool? synced = Sync();

				Assert.True(synced);
				Assert.Same(local, DataManager.PlayerData);
				Assert.Equal(500, SavedPlayer.Gold(ServerData.Player(fixture.Server, token)));

				// A later launch logs in again: the server holds the 50 already.
				EngineLoop.StandInRun(10);
				data.LoadPlayer();
				Assert.True(Sync());
				Assert.Equal(500, SavedPlayer.Gold(DataManager.PlayerData));

				// Gold earned and uploaded after that sync counts once at the next.
				DataManager.PlayerData.Currencies.AddGold(30, "Test", "Test", saveAutomatically: false);
				bool? uploaded = null;
				Singleton<GameController>.Instance.SavePlayerData(true, success => uploaded = success);
				Assert.True(EngineLoop.RunUntil(() => uploaded.HasValue, 100));
				Assert.True(Sync());
				Assert.Equal(530, SavedPlayer.Gold(DataManager.PlayerData));
				Assert.Equal(530, SavedPlayer.Gold(ServerData.Player(fixture.Server, token)));
			}
		}

		[Fact]
		public void SyncPlayerData_MergesTheServersCopyWithTheLocalGains_SavesAndUploadsTheResult()
		{
			using (LocalData data = new LocalData(fixture))
			{
				string token = NewToken();
				data.LoadSavedPlayer(SavedPlayer.Json(100, token));
				// Another device uploaded 1000 gold and the hero; this device has earned 50 since.
				PlayerData otherDevice = JsonUtility.FromJson<PlayerData>(SavedPlayer.Json(1000, token));
				otherDevice.CharacterUnlocks.playerCharacterUnlocks.Add(new PlayerCharacterUnlock { identifier = "CH_Hero" });
				ServerData.Upload(fixture.Server, token, JsonUtility.ToJson(otherDevice, false));
				PlayerData local = DataManager.PlayerData;
				local.Currencies.AddGold(50, "Test", "Test", saveAutomatically: false);
				// A race done today counts for the races quest, and the game saves.
				Tests.Quests.QuestMenu.StartDayWith("Q_Races");
				GameController.QuestManager.AddProgressForType(QuestType.RACES);
				Singleton<GameController>.Instance.SavePlayerData();

				bool? synced = Sync();

				Assert.True(synced);
				PlayerData merged = DataManager.PlayerData;
				Assert.NotSame(local, merged);
				Assert.Equal(1050, SavedPlayer.Gold(merged));
				Assert.Contains("CH_Hero", SavedPlayer.Characters(merged));
				Assert.Equal(1f / 3f, GameController.QuestManager.GetAllQuests().Single(q => q.Identifier == "Q_Races").Progress, 4);
				Assert.Equal(1050, SavedPlayer.Gold(ServerData.Player(fixture.Server, token)));
				Assert.True(EngineLoop.RunUntil(() => SavedPlayer.Gold(JsonUtility.FromJson<PlayerData>(File.ReadAllText(data.PlayerFile))) == 1050, 20));

				// The next launch loads the merged save: the tutorial stays played.
				data.LoadPlayer();
				Assert.True(DataManager.PlayerData.didPlayTutorial);
				Assert.Equal(1050, SavedPlayer.Gold(DataManager.PlayerData));
			}
		}

		[Fact]
		public void ServerUnreachable_TheChecksAndTransfersFailWithALog_AndTheLocalDataIsKept()
		{
			using (LocalData data = new LocalData(fixture))
			using (GameLog log = new GameLog())
			{
				data.UseServer(StartRun.ClosedServerUrl());
				ParsedDataSheet sheet = DataManager.DataSheet;
				PlayerData player = DataManager.PlayerData;

				Singleton<GameController>.Instance.UpdateDataSheetIfOutOfDate();
				Assert.True(EngineLoop.RunUntil(() => log.Text.Contains("Data sheet version check: online -1"), 100));
				bool? uploaded = null;
				Singleton<DataManager>.Instance.UploadPlayerData(success => uploaded = success);
				Assert.True(EngineLoop.RunUntil(() => uploaded.HasValue, 100));
				bool? synced = Sync();

				Assert.False(uploaded.Value);
				Assert.False(synced);
				Assert.Contains("An error occurred uploading the playerdata", log.Text);
				Assert.Contains("An error occurred downloading the playerdata", log.Text);
				Assert.Same(sheet, DataManager.DataSheet);
				Assert.Same(player, DataManager.PlayerData);
			}
		}

		private static bool? Sync()
		{
			bool? synced = null;
			Singleton<DataManager>.Instance.SyncOnlinePlayerData(success => synced = success);
			Assert.True(EngineLoop.RunUntil(() => synced.HasValue, 100));
			return synced;
		}

		private static string NewToken()
		{
			return "data-" + Guid.NewGuid().ToString("N");
		}
	}
}

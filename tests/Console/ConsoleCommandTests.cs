using System;
using System.Linq;
using Opencoding.Console;
using Tests.Support;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests.Console
{
	/// <summary>
	/// The debug console's commands, typed as a line into the console.
	/// </summary>
	[Collection("Game")]
	public class ConsoleCommandTests
	{
		public ConsoleCommandTests(GameFixture game)
		{
		}

		private static PlayerData Player
		{
			get { return GameController.PlayerData; }
		}

		/// <summary>
		/// The console and the game's command object, as the debug build's scene holds them; gone
		/// again at the end.
		/// </summary>
		private sealed class ConsoleScene : IDisposable
		{
			public readonly DebugConsole Console = new GameObject("DebugConsole").AddComponent<DebugConsole>();

			public readonly UphillRushConsoleCommands Commands = new GameObject("ConsoleCommands").AddComponent<UphillRushConsoleCommands>();

			public void Dispose()
			{
				Object.Destroy(Commands.gameObject);
				Object.Destroy(Console.gameObject);
				EngineLoop.Step();
			}
		}

		[Fact]
		public void TypedCommands_ChangeTheGame_AndTakingMoreGoldThanHeldIsRefused()
		{
			using (new ConsoleScene())
			using (GameLog log = new GameLog())
			{
				int gold = Player.Currencies.currencyData.goldAmount;
				int diamonds = Player.Currencies.currencyData.diamondAmount;
				Assert.True(DebugConsole.StandInRunCommand("AddGold 250"));
				Assert.True(DebugConsole.StandInRunCommand("adddiamonds 3"));
				Assert.Equal(gold + 250, (int)Player.Currencies.currencyData.goldAmount);
				Assert.Equal(diamonds + 3, (int)Player.Currencies.currencyData.diamondAmount);
				Assert.Empty(log.Errors);

				Assert.True(DebugConsole.StandInRunCommand("AddGold -99999999"));
				Assert.Contains("Not enough gold to take 99999999", log.Errors);
				Assert.Equal(gold + 250, (int)Player.Currencies.currencyData.goldAmount);
			}
		}

		[Fact]
		public void QuestCommands_MakeAQuestOfTheTypeActive_AndAddTickets()
		{
			using (new ConsoleScene())
			{
				URQuestManager quests = GameController.QuestManager;
				int tickets = quests.Tickets.Count;
				Assert.True(DebugConsole.StandInRunCommand("AddQuest XP"));
				Assert.Contains(quests.GetAllQuests(), q => q.Identifier == "Q_Experience" && !q.IsCompleted);
				Assert.True(quests.GetAllQuests().Count <= 3);
				Assert.True(DebugConsole.StandInRunCommand("AddQuestTickets 2"));
				Assert.Equal(tickets + 2, quests.Tickets.Count);

				// No quest of the type in the sheet: the quests stay as they are.
				string before = string.Join(",", quests.GetAllQuests().Select(q => q.Identifier));
				Assert.True(DebugConsole.StandInRunCommand("AddQuest AIRTIME"));
				Assert.Equal(before, string.Join(",", quests.GetAllQuests().Select(q => q.Identifier)));
			}
		}

		[Fact]
		public void CheatValues_CountOnlyWhileTheConsoleIsThere_AndTheCommandsGoWithTheirObject()
		{
			int stars = Player.LevelScores.GetTotalLevelStars();
			ConsoleScene scene = new ConsoleScene();
			try
			{
				Assert.True(DebugConsole.StandInRunCommand("SetStarCount 5"));
				Assert.Equal(stars + 5, Player.LevelScores.GetTotalLevelStars());
			}
			finally
			{
				scene.Dispose();
			}
			// The value set stays, but without a console it does not count.
			Assert.Equal(stars, Player.LevelScores.GetTotalLevelStars());
			using (ConsoleScene again = new ConsoleScene())
			{
				Assert.Equal(stars + 5, Player.LevelScores.GetTotalLevelStars());
				Assert.True(DebugConsole.StandInRunCommand("SetStarCount 0"));
				Assert.Equal(stars, Player.LevelScores.GetTotalLevelStars());
			}
			using (GameLog log = new GameLog())
			{
				Assert.False(DebugConsole.StandInRunCommand("SetStarCount 0"));
				Assert.Contains("Unknown command: SetStarCount", log.Errors);
			}
		}

		[Fact]
		public void ExportedSaves_HoldThePlayersDataAsJson()
		{
			URDebugConsole saves = new GameObject("URDebugConsole").AddComponent<URDebugConsole>();
			try
			{
				EngineLoop.Step();
				SaveFileData file = DebugConsole.StandInGetSaveFiles().Single(f => f.Name == "Player Save Data");
				Assert.Equal(SaveFileDataType.Json, file.Type);
				Assert.Equal(JsonUtility.ToJson(Player), file.Data);
			}
			finally
			{
				Object.Destroy(saves.gameObject);
			}
		}
	}
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Tests.Game;
using Tests.Support;
using UnityEngine;
using Xunit;

namespace Tests.Quests
{
	/// <summary>
	/// The daily quests: drawn from the sheet, advanced by the game's events, claimed on the quest
	/// screen, replaced, saved with the player data, renewed on a new day, and the grand prize
	/// chest their tickets open.
	/// </summary>
	[Collection("Game")]
	public class DailyQuestTests
	{
		private readonly GameFixture game;

		public DailyQuestTests(GameFixture game)
		{
			this.game = game;
		}

		private static ParsedDataSheet Sheet
		{
			get { return GameController.DataSheet; }
		}

		[Fact]
		public void DailyQuests_ComeFromTheSheet_ExperienceAdvancesOne_AndItsRewardIsClaimedOnce()
		{
			QuestMenu menu = QuestMenu.Load();
			URQuest quest = QuestMenu.StartDayWith("Q_Experience");

			List<URQuest> active = QuestMenu.Quests.GetAllQuests();
			Assert.Equal(3, active.Count);
			Assert.All(active, q => Assert.NotNull(Sheet.QuestModel.GetQuestById(q.Identifier)));
			Assert.Equal(3, active.Select(q => q.Identifier).Distinct().Count());
			Assert.Equal(new[] { 0, 1, 2 }, active.Select(q => q.SlotIndex).OrderBy(i => i));

			QuestMenu.Player.Experience.data.experience = 0;
			QuestMenu.Player.Experience.AddExperience(10);
			Assert.Equal(1f / 3f, quest.Progress, 4);
			int diamonds = QuestMenu.Diamonds;
			menu.View.OnClickedClaimQuestReward(quest.SlotIndex);
			Assert.Contains(quest, QuestMenu.Quests.GetAllQuests());

			QuestMenu.Player.Experience.AddExperience(20);
			Assert.True(quest.IsCompleted);
			Assert.True(QuestMenu.Quests.HasUnclaimedQuests());
			menu.View.OnClickedClaimQuestReward(quest.SlotIndex);
			menu.View.OnClickedClaimQuestReward(quest.SlotIndex);
			EngineLoop.StandInRun(2);

			Assert.Equal(diamonds + 2, QuestMenu.Diamonds);
			Assert.DoesNotContain(quest, QuestMenu.Quests.GetAllQuests());
			Assert.Equal(2, QuestMenu.Quests.GetAllQuests().Count);
		}

		[Fact]
		public void ARace_MovesTheQuestsOfItsCheckpoints_Flips_Finish_Stars_AndTheGoldItPays()
		{
			PlayerSetup.FinishTutorial();
			RaceScene.ClearLevelScore(1);
			QuestMenu.Player.Experience.data.experience = 0;
			string[] identifiers = { "Q_Races", "Q_Stars", "Q_Checkpoints", "Q_Gold", "Q_Flips" };
			QuestMenu.Quests.Load(new URQuestManagerSaveData
			{
				questsRenewedTimestamp = DateTime.UtcNow.Ticks,
				quests = identifiers.Select((id, slot) => new URQuestSaveData { identifier = id, quantity = Sheet.QuestModel.GetQuestById(id).quantity, slotIndex = slot }).ToList(),
				questsOnCooldown = new List<URQuestSaveData>(),
				tickets = new List<URQuestTicketSaveData>()
			});
			Dictionary<string, URQuest> quests = QuestMenu.Quests.GetAllQuests().ToDictionary(q => q.Identifier);
			int gold = QuestMenu.Gold;

			using (RaceScene race = RaceScene.StartCampaignLevel(1))
			{
				race.ContinueFromPowerups();
				Assert.True(race.DriveUntil(() => race.Level.currentCheckpointIdentifier != null, 500));
				Assert.Equal(0.25f, quests["Q_Checkpoints"].Progress, 4);

				// Lifted off the track, leaning forward for a full turn: one front flip. Then back
				// where it was, moving as it was.
				Vector3 position = race.Rider.transform.position;
				Quaternion rotation = race.Rider.transform.rotation;
				Vector3 velocity = race.Rider.Rigidbody.velocity;
				race.Rider.Rigidbody.position = position + Vector3.up * 20f;
				race.Hud.OnRotateRightPressed(true);
				Assert.True(EngineLoop.RunUntil(() => quests["Q_Flips"].Progress > 0f, 300));
				race.Hud.OnRotateRightPressed(false);
				Assert.Equal(0.1f, quests["Q_Flips"].Progress, 4);
				race.Rider.PlaceAt(position, rotation);
				race.Rider.Rigidbody.velocity = velocity;

				Assert.True(race.DriveUntil(() => race.Level.GameState == GameState.Finished, 1000));
			}

			Assert.Equal(1f / 3f, quests["Q_Races"].Progress, 4);
			Assert.Equal(3f / 5f, quests["Q_Stars"].Progress, 4);
			Assert.Equal(0.25f, quests["Q_Checkpoints"].Progress, 4);
			Assert.Equal((QuestMenu.Gold - gold) / 500f, quests["Q_Gold"].Progress, 4);
			Assert.True(quests["Q_Gold"].Progress > 0f);
		}

		[Fact]
		public void Quests_ProgressAndTickets_SurviveSaveAndLoad_AndANewDayFillsTheFreeSlot()
		{
			QuestMenu menu = QuestMenu.Load();
			PlayerSetup.FinishTutorial();
			URQuest done = QuestMenu.StartDayWith("Q_Experience");
			QuestMenu.Player.Experience.data.experience = 0;
			QuestMenu.Player.Experience.AddExperience(30);
			menu.View.OnClickedClaimQuestReward(done.SlotIndex);
			URQuest halfway = QuestMenu.Quests.GetAllQuests()[0];
			QuestMenu.Quests.AddProgress(halfway.Identifier, 0.5f);
			menu.View.ViewDidAppear(false);
			Assert.True(QuestMenu.Quests.HasSeenQuestsForToday);
			int tickets = QuestMenu.Quests.Tickets.Count;
			Assert.True(tickets > 0);
			Dictionary<string, (float, int)> kept = QuestMenu.Quests.GetAllQuests().ToDictionary(q => q.Identifier, q => (q.Progress, q.SlotIndex));

			Singleton<GameController>.Instance.SavePlayerData();
			ReloadPlayerData();

			URQuestManager loaded = QuestMenu.Quests;
			Assert.Equal(kept, loaded.GetAllQuests().ToDictionary(q => q.Identifier, q => (q.Progress, q.SlotIndex)));
			Assert.Equal(tickets, loaded.Tickets.Count);
			Assert.True(loaded.HasSeenQuestsForToday);
			Assert.False(loaded.IsNewQuestDay());

			// The save was renewed yesterday: the day has passed, and the free slot gets a quest.
			string file = Path.Combine(game.DataDir, DataManager.playerDataLocalSubPath, DataManager.playerDataLocalFileName + ".txt");
			JObject saved = JObject.Parse(File.ReadAllText(file));
			saved["QuestManagerSaveData"]["questsRenewedTimestamp"] = DateTime.UtcNow.AddDays(-1).Ticks;
			File.WriteAllText(file, saved.ToString());
			ReloadPlayerData();

			List<URQuest> renewed = QuestMenu.Quests.GetAllQuests();
			Assert.Equal(3, renewed.Count);
			Assert.Equal(new[] { 0, 1, 2 }, renewed.Select(q => q.SlotIndex).OrderBy(i => i));
			Assert.Equal(0.5f, renewed.Single(q => q.Identifier == halfway.Identifier).Progress);
			Assert.DoesNotContain(renewed, q => q.Identifier == done.Identifier);
			Assert.False(QuestMenu.Quests.HasSeenQuestsForToday);
		}

		private static void ReloadPlayerData()
		{
			bool? loaded = null;
			Singleton<DataManager>.Instance.LoadLocalPlayerData(success => loaded = success);
			Assert.True(EngineLoop.RunUntil(() => loaded.HasValue, 200));
			Assert.True(loaded.Value);
		}

		[Fact]
		public void GrandPrizeChest_OpensOnTheThirdTicket_GrantsItsPrize_AndSpendsTheTickets()
		{
			QuestMenu menu = QuestMenu.Load();
			QuestMenu.StartDayWith("Q_Races");
			QuestMenu.Quests.Tickets.Clear();
			QuestMenu.Player.Experience.data.experience = 0;
			List<URQuest> active = QuestMenu.Quests.GetAllQuests().ToList();
			QuestMenu.Quests.AddProgress(active[0].Identifier, 1f);
			QuestMenu.Quests.AddProgress(active[1].Identifier, 1f);
			DataDailyQuestGrandPrize prize = QuestMenu.Quests.GetCurrentGrandPrize();
			int gold = QuestMenu.Gold;

			menu.View.OnClickedGrandPrizeButton();
			Assert.Equal(gold, QuestMenu.Gold);
			Assert.Equal(2, QuestMenu.Quests.Tickets.Count);

			QuestMenu.Quests.AddProgress(active[2].Identifier, 1f);
			Assert.True(QuestMenu.Quests.HasEnoughTickets());
			int diamonds = QuestMenu.Diamonds;
			// The chest holds a spin of the daily prize wheel, whose prize comes on top.
			UnityEngine.Random.InitState(1);
			PrizeWheelOptionData spin = Sheet.PrizeWheel.GetById("PW_Daily").options[Sheet.PrizeWheel.GetRandomPrizeIndex("PW_Daily")];
			UnityEngine.Random.InitState(1);
			menu.View.OnClickedGrandPrizeButton();
			EngineLoop.StandInRun(2);

			Assert.Equal("PW_Daily", menu.Rewards.LastPrizeWheelIdentifer);
			Assert.Equal(gold + prize.rewardData.goldAmount + (spin.type == "gold" ? spin.amount : 0), QuestMenu.Gold);
			Assert.Equal(diamonds + prize.rewardData.diamondAmount + (spin.type == "diamond" ? spin.amount : 0), QuestMenu.Diamonds);
			Assert.Equal(Sheet.DailyQuestGrandPrize.GetGrandPrizeChestTypeFromString(prize.chestType), RewardManager.activeRewardChestType);
			Assert.Empty(QuestMenu.Quests.Tickets);

			// Past the sheet's last chest the last one comes again, and the screen still fills.
			int opened = Scene.Get<int>(QuestMenu.Quests, "numberOfTimesOpenedGrandPrize");
			Scene.Set(QuestMenu.Quests, "numberOfTimesOpenedGrandPrize", Sheet.DailyQuestGrandPrize.data.Count + 1);
			Assert.Same(Sheet.DailyQuestGrandPrize.data.Last(), QuestMenu.Quests.GetCurrentGrandPrize());
			menu.View.ViewWillAppear(false);
			menu.View.ViewWillDisappear(false);
			Scene.Set(QuestMenu.Quests, "numberOfTimesOpenedGrandPrize", opened);
		}

		[Fact]
		public void ReplacingAQuest_ThroughItsPopup_KeepsTheSlot_AndIsAllowedOnceADay()
		{
			QuestMenu menu = QuestMenu.Load();
			QuestMenu.StartDayWith("Q_Races");
			URQuest old = QuestMenu.Quests.GetAllQuests().Single(q => q.SlotIndex == 1);

			menu.View.OnClickedReplaceQuest(1);
			ConfirmPopup("PopupReplaceQuest");
			URQuest replacement = QuestMenu.Quests.GetAllQuests().Single(q => q.SlotIndex == 1);
			Assert.NotEqual(old.Identifier, replacement.Identifier);
			Assert.NotNull(Sheet.QuestModel.GetQuestById(replacement.Identifier));
			Assert.Equal(3, QuestMenu.Quests.GetAllQuests().Select(q => q.Identifier).Distinct().Count());
			Assert.False(QuestMenu.Quests.CanReplaceQuest());

			menu.View.OnClickedReplaceQuest(1);
			EngineLoop.StandInRun(3);
			Assert.False(SingleSceneSingleton<PopupController>.Instance.IsShowingAnyPopup);
			Assert.False(QuestMenu.Quests.TryReplaceQuest(replacement.Identifier));
			Assert.Same(replacement, QuestMenu.Quests.GetAllQuests().Single(q => q.SlotIndex == 1));
		}

		private static void ConfirmPopup(string identifier)
		{
			PopupController popups = SingleSceneSingleton<PopupController>.Instance;
			Assert.True(EngineLoop.RunUntil(() => Scene.ShownPopup() == identifier, 50));
			UnityEngine.Object.StandInFindObjectsOfType<PopupViewController>().Single(p => p.name == identifier).OnClose();
			Assert.True(EngineLoop.RunUntil(() => !popups.IsShowingAnyPopup, 100));
		}

		[Fact]
		public void ExperienceInAUserCreatedLevel_GivesNoQuestProgress()
		{
			QuestMenu.Load();
			URQuest quest = QuestMenu.StartDayWith("Q_Experience");
			QuestMenu.Player.Experience.data.experience = 0;
			GameController controller = Singleton<GameController>.Instance;
			controller.InitializeUserCreatedGameMode();
			try
			{
				QuestMenu.Player.Experience.AddExperience(20);
				Assert.Equal(0f, quest.Progress);
			}
			finally
			{
				controller.InitializeNormalGameMode();
			}
			QuestMenu.Player.Experience.AddExperience(20);
			Assert.Equal(20f / 30f, quest.Progress, 4);
		}

		[Fact]
		public void Tickets_AreEarnedForAtMostTheDailyNumberOfCompletedQuests()
		{
			QuestMenu.Load();
			QuestMenu.StartDayWith("Q_Races");
			QuestMenu.Quests.Tickets.Clear();
			int max = Sheet.Settings.GetInt("max_amount_of_clues_per_day");
			Assert.Equal(3, max);
			// A quest that has reached its target takes no more progress and earns no second ticket.
			URQuest first = QuestMenu.Quests.GetAllQuests()[0];
			QuestMenu.Quests.AddProgress(first.Identifier, 1f);
			QuestMenu.Quests.AddProgress(first.Identifier, 1f);
			Assert.Single(QuestMenu.Quests.Tickets);
			foreach (URQuest quest in QuestMenu.Quests.GetAllQuests().ToList())
			{
				QuestMenu.Quests.AddProgress(quest.Identifier, 1f);
			}
			Assert.Equal(max, QuestMenu.Quests.Tickets.Count);
			Assert.False(QuestMenu.Quests.IsAllowedToEarnTicketsToday());

			// A quest that comes the same day into a claimed quest's slot earns no ticket.
			URQuest claimed = QuestMenu.Quests.GetAllQuests()[0];
			Assert.True(QuestMenu.Quests.TryClaimQuestReward(claimed.Identifier));
			Assert.False(QuestMenu.Quests.TryClaimQuestReward(claimed.Identifier));
			QuestMenu.Quests.RenewQuests();
			URQuest next = QuestMenu.Quests.GetAllQuests().Single(q => q.SlotIndex == claimed.SlotIndex);
			QuestMenu.Quests.AddProgress(next.Identifier, 1f);
			Assert.True(next.IsCompleted);
			Assert.Equal(max, QuestMenu.Quests.Tickets.Count);
		}

		[Fact]
		public void ADraw_NeverRepeatsAQuest_KeepsTheDurationCaps_AndKeepsQuestsOnCooldownOut()
		{
			QuestMenu.Load();
			URQuest done = QuestMenu.StartDayWith("Q_Experience");
			QuestMenu.Quests.AddProgress(done.Identifier, 1f);
			for (int seed = 1; seed <= 40; seed++)
			{
				UnityEngine.Random.InitState(seed);
				QuestMenu.Quests.SetNewDayValuesAndRenewQuests(true);
				List<URQuest> drawn = QuestMenu.Quests.GetAllQuests();
				Assert.Equal(3, drawn.Count);
				Assert.Equal(3, drawn.Select(q => q.Identifier).Distinct().Count());
				Assert.Equal(new[] { 0, 1, 2 }, drawn.Select(q => q.SlotIndex).OrderBy(i => i));
				Assert.True(drawn.Count(q => q.QuestDuration == QuestDuration.LONG) <= 1);
				Assert.True(drawn.Count(q => q.QuestDuration == QuestDuration.MEDIUM) <= 2);
				Assert.DoesNotContain(drawn, q => q.Identifier == done.Identifier);
			}
		}

		[Fact]
		public void LoadingQuests_LeavesOutWhatTheSheetNoLongerHas_EmptyTickets_AndEndedCooldowns()
		{
			long now = DateTime.UtcNow.Ticks;
			URQuestManagerSaveData save = new URQuestManagerSaveData
			{
				questsRenewedTimestamp = now,
				quests = new List<URQuestSaveData>
				{
					new URQuestSaveData { identifier = "Q_Removed", progress = 0.5f, slotIndex = 0 },
					new URQuestSaveData { identifier = "Q_Flips", progress = 0.25f, quantity = 10, slotIndex = 1 }
				},
				questsOnCooldown = new List<URQuestSaveData>
				{
					new URQuestSaveData { identifier = "Q_Races", completedTimestampTicks = DateTime.UtcNow.AddDays(-3).Ticks },
					new URQuestSaveData { identifier = "Q_Stars", completedTimestampTicks = now }
				},
				tickets = new List<URQuestTicketSaveData> { new URQuestTicketSaveData(now, true), new URQuestTicketSaveData(0, false) }
			};
			URQuestManager manager = new URQuestManager();
			manager.Load(save);

			URQuest flips = Assert.Single(manager.GetAllQuests());
			Assert.Equal("Q_Flips", flips.Identifier);
			Assert.Equal(0.25f, flips.Progress);
			Assert.Equal(1, flips.SlotIndex);
			Assert.Single(manager.Tickets);
			Assert.Equal("Q_Stars", Assert.Single(save.questsOnCooldown).identifier);

			// The cooldown that goes on is saved with its completion time, so it holds after the
			// next load too.
			URQuestSaveData cooldown = Assert.Single(manager.Save().questsOnCooldown);
			Assert.Equal("Q_Stars", cooldown.identifier);
			Assert.Equal(now, cooldown.completedTimestampTicks);
		}
	}
}

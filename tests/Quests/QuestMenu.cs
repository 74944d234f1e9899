using System;
using System.Collections.Generic;
using System.Linq;
using Tests.Support;
using UnityEngine;
using SceneManager = UnityEngine.SceneManagement.SceneManager;

namespace Tests.Quests
{
	/// <summary>
	/// The main menu scene, loaded fresh, with what its daily quest screen works with: the reward
	/// manager (no reward screens), the popup controller and the daily quest screen.
	/// </summary>
	internal sealed class QuestMenu
	{
		public RewardManager Rewards;

		public DailyQuestViewController View;

		public static URQuestManager Quests
		{
			get { return GameController.QuestManager; }
		}

		public static PlayerData Player
		{
			get { return GameController.PlayerData; }
		}

		public static int Gold
		{
			get { return Player.Currencies.currencyData.goldAmount; }
		}

		public static int Diamonds
		{
			get { return Player.Currencies.currencyData.diamondAmount; }
		}

		public static QuestMenu Load()
		{
			SceneManager.LoadScene(Constants.C_SCENE_MAINMENU);
			EngineLoop.Step();
			QuestMenu menu = new QuestMenu();
			menu.Rewards = Scene.Create<RewardManager>("RewardManager");
			menu.Rewards.gameObject.SetActive(true);
			Scene.Create<PopupController>("PopupController").gameObject.SetActive(true);
			menu.View = Scene.Create<DailyQuestViewController>("DailyQuestViewController");
			menu.View.gameObject.SetActive(true);
			EngineLoop.Step();
			return menu;
		}

		/// <summary>
		/// Loads the quests of a save without quests, tickets or cooldowns, then starts a new quest
		/// day, drawing with one seed after the other until the draw holds the quest asked for.
		/// </summary>
		public static URQuest StartDayWith(string identifier)
		{
			Quests.Load(new URQuestManagerSaveData
			{
				questsRenewedTimestamp = DateTime.UtcNow.Ticks,
				questsOnCooldown = new List<URQuestSaveData>(),
				tickets = new List<URQuestTicketSaveData>()
			});
			for (int seed = 1; seed < 500; seed++)
			{
				UnityEngine.Random.InitState(seed);
				Quests.SetNewDayValuesAndRenewQuests(true);
				URQuest quest = Quests.GetAllQuests().FirstOrDefault(q => q.Identifier == identifier);
				if (quest != null)
				{
					return quest;
				}
			}
			throw new InvalidOperationException("No draw held " + identifier);
		}
	}
}

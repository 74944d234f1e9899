using System.Collections.Generic;
using System.Linq;
using TSGUI;
using Tests.Support;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using SceneManager = UnityEngine.SceneManagement.SceneManager;

namespace Tests.Quests
{
	/// <summary>
	/// The prize wheel: a reward holding a wheel spins it by the sheet's weights, and the wheel
	/// screen plays the result.
	/// </summary>
	[Collection("Game")]
	public class PrizeWheelTests
	{
		private const string Wheel = "PW_Daily";

		/// <summary>
		/// The menu's navigation with a root screen and the prize wheel screen, and the reward
		/// manager that shows it.
		/// </summary>
		private sealed class WheelMenu
		{
			public TSNavigationController Navigation;
			public PrizeWheelViewController Screen;
			public PrizeWheelInteractionController Interaction;
			public RewardManager Rewards;
			public Text[] Texts = new Text[8];

			public static WheelMenu Load()
			{
				SceneManager.LoadScene(Constants.C_SCENE_MAINMENU);
				EngineLoop.Step();
				WheelMenu menu = new WheelMenu();
				TSViewController root = Scene.Create<TSViewController>("MainMenuViewController");
				menu.Navigation = Scene.Create<TSNavigationController>("NavigationController");
				Scene.Set(menu.Navigation, "rootViewController", root);

				menu.Screen = Scene.Create<PrizeWheelViewController>("PrizeWheelViewController");
				GameObject wheelObject = new GameObject("Wheel");
				wheelObject.transform.SetParent(menu.Screen.transform, false);
				menu.Interaction = wheelObject.AddComponent<PrizeWheelInteractionController>();
				GameObject disc = new GameObject("Disc");
				disc.transform.SetParent(wheelObject.transform, false);
				TSEffectsGroup[] pieces = new TSEffectsGroup[8];
				Image[] images = new Image[8];
				for (int i = 0; i < 8; i++)
				{
					pieces[i] = Scene.Child<TSEffectsGroup>(disc, "Piece" + i);
					menu.Texts[i] = Scene.Child<Text>(disc, "Amount" + i);
					images[i] = Scene.Child<Image>(disc, "Icon" + i);
				}
				Scene.Set(menu.Interaction, "Pieces", pieces);
				Scene.Set(menu.Interaction, "pieceRewardTextValues", menu.Texts);
				Scene.Set(menu.Interaction, "pieceRewardImageValues", images);
				Scene.Set(menu.Interaction, "Wheel", disc.AddComponent<RectTransform>());
				Scene.Set(menu.Screen, "prizeWheelInteractionController", menu.Interaction);
				Scene.Set(menu.Screen, "prizeWheelCanvasGroup", menu.Screen.gameObject.AddComponent<CanvasGroup>());

				menu.Rewards = Scene.Create<RewardManager>("RewardManager");
				Scene.Set(menu.Rewards, "navigationController", menu.Navigation);
				Scene.Set(menu.Rewards, "prizeWheelViewController", menu.Screen);

				root.gameObject.SetActive(true);
				menu.Navigation.gameObject.SetActive(true);
				menu.Rewards.gameObject.SetActive(true);
				EngineLoop.StandInRun(2);
				return menu;
			}

			public bool Shows(TSViewController screen)
			{
				return Navigation.TopViewController == screen && !Navigation.IsInTransition;
			}

			/// <summary>
			/// A flick over the wheel, as the event system hands it on.
			/// </summary>
			public void Fling()
			{
				PointerEventData drag = PointerEventData.StandInCreate(new Vector2(0f, 100f), new Vector2(-30f, 0f));
				Interaction.OnBeginDrag(drag);
				Interaction.OnDrag(drag);
				Interaction.OnEndDrag(drag);
			}

			/// <summary>
			/// The segment under the pointer: segment i is centred at (i + 0.5) * 45 degrees, in
			/// [-180, 180).
			/// </summary>
			public int LandedSegment()
			{
				float angle = Interaction.transform.Cast<Transform>().First().rotation.eulerAngles.z;
				angle = ((angle + 180f) % 360f + 360f) % 360f - 180f;
				return (Mathf.FloorToInt(angle / 45f) + 8) % 8;
			}
		}

		private static ParsedDataSheet Sheet
		{
			get { return GameController.DataSheet; }
		}

		/// <summary>
		/// The option a roll of the seeded Random falls on, by the sheet's weights.
		/// </summary>
		private static int OptionForSeed(int seed)
		{
			List<PrizeWheelOptionData> options = Sheet.PrizeWheel.GetById(Wheel).options;
			Random.InitState(seed);
			int roll = Random.Range(0, options.Sum(o => o.weight));
			Random.InitState(seed);
			int sum = 0;
			for (int i = 0; i < options.Count; i++)
			{
				sum += options[i].weight;
				if (sum > roll)
				{
					return i;
				}
			}
			return -1;
		}

		private static Dictionary<string, int> Holdings()
		{
			PlayerData player = GameController.PlayerData;
			return new Dictionary<string, int>
			{
				{ "gold", player.Currencies.currencyData.goldAmount },
				{ "diamond", player.Currencies.currencyData.diamondAmount },
				{ "xp", player.Experience.data.experience },
				{ RewardIdentifiers.POWERUP_SHIELD, player.Powerups.GetPowerupCount(RewardIdentifiers.POWERUP_SHIELD) },
				{ RewardIdentifiers.POWERUP_COINDOUBLER, player.Powerups.GetPowerupCount(RewardIdentifiers.POWERUP_COINDOUBLER) }
			};
		}

		[Fact]
		public void WheelReward_PicksByTheSheetsWeights_TheScreenPlaysIt_AndThePrizeIsGrantedOnce()
		{
			WheelMenu menu = WheelMenu.Load();
			GameController.PlayerData.Experience.data.experience = 0;
			int expected = OptionForSeed(7);
			PrizeWheelOptionData option = Sheet.PrizeWheel.GetById(Wheel).options[expected];
			Dictionary<string, int> before = Holdings();

			menu.Rewards.Reward(RewardSource.Chest, new DataReward(0, 0, 0, 0, Wheel), "Menu");
			Assert.True(EngineLoop.RunUntil(() => menu.Shows(menu.Screen), 100));
			Assert.Equal(expected, menu.Interaction.DesiredResult);
			Assert.Empty(menu.Rewards.PrizewheelRewardedIndexes);
			Assert.Equal(Wheel, menu.Rewards.LastPrizeWheelIdentifer);
			Assert.Equal(option.amount.ToString(), menu.Texts[expected].text);

			menu.Fling();
			Assert.True(EngineLoop.RunUntil(() => menu.Interaction.IsDoneSpinning, 1500));
			Assert.Equal(expected, menu.LandedSegment());
			EngineLoop.StandInRun(15);
			menu.Screen.OnContinueClick();
			Assert.True(EngineLoop.RunUntil(() => !menu.Rewards.RewardScreenIsShowing, 100));
			EngineLoop.StandInRun(5);

			Dictionary<string, int> after = Holdings();
			foreach (string kind in before.Keys)
			{
				Assert.Equal(before[kind] + (kind == option.type ? option.amount : 0), after[kind]);
			}
			Assert.NotSame(menu.Screen, menu.Navigation.TopViewController);
		}

		[Fact]
		public void WheelScreen_WithNoSpinQueued_PopsItself()
		{
			WheelMenu menu = WheelMenu.Load();
			menu.Navigation.PushViewController(menu.Screen, true);
			Assert.True(EngineLoop.RunUntil(() => menu.Navigation.TopViewController != menu.Screen && !menu.Navigation.IsInTransition, 100));
			Assert.False(menu.Screen.gameObject.activeSelf);
		}

		[Fact]
		public void WheelReward_WithoutAWheelScreen_IsGrantedAtOnce_AndAnUnknownWheelGivesNothing()
		{
			QuestMenu menu = QuestMenu.Load();
			GameController.PlayerData.Experience.data.experience = 0;
			PrizeWheelOptionData option = Sheet.PrizeWheel.GetById(Wheel).options[OptionForSeed(3)];
			Dictionary<string, int> before = Holdings();
			menu.Rewards.Reward(RewardSource.Chest, new DataReward(0, 0, 0, 0, Wheel), "Menu");
			Assert.Empty(menu.Rewards.PrizewheelRewardedIndexes);
			menu.Rewards.Reward(RewardSource.Chest, new DataReward(0, 0, 0, 0, "PW_Unknown"), "Menu");
			EngineLoop.StandInRun(2);

			Dictionary<string, int> after = Holdings();
			foreach (string kind in before.Keys)
			{
				Assert.Equal(before[kind] + (kind == option.type ? option.amount : 0), after[kind]);
			}
			Assert.False(menu.Rewards.RewardScreenIsShowing);
		}
	}
}

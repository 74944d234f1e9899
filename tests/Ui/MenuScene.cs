using TSGUI;
using Tests.Support;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Support.Scene;

namespace Tests.Ui
{
	/// <summary>
	/// The main menu scene as its file holds it: the menu screen as the root of the navigation
	/// controller, the screens its fields reference, the player stats header, the pack teaser,
	/// the popup controller, the reward manager with its reward screens, the world map
	/// containers and the scene initializer. Made in a freshly loaded main menu scene.
	/// </summary>
	public sealed class MenuScene
	{
		public readonly TSNavigationController Navigation;
		public readonly MainMenuViewController Menu;
		public readonly SceneInitializer Initializer;
		public readonly PopupController Popups;
		public readonly RewardManager Rewards;
		public readonly MultipleRewardsViewController RewardScreen;
		public readonly PlayerStatsViewController PlayerStats;
		public readonly PackContentDisplay PackDisplay;
		public readonly LevelSelectionViewController LevelSelection;
		public readonly SelectionViewController Selection;
		public readonly StoreViewController Store;
		public readonly SettingsViewController Settings;
		public readonly DailyQuestViewController Missions;
		public readonly DailyChallengeViewController DailyChallenge;
		public readonly LevelCreatorViewController CreatorTopRated;
		public readonly LevelCreatorViewController CreatorNew;
		public readonly DownloadLevelCreatorViewController CreatorDownload;
		public readonly LevelCreatorViewController CreatorCreate;
		public readonly TutorialViewController TutorialScreen;
		public readonly GameObject TutorialContinueButton;
		public readonly GameObject WatchToEarnButton;
		public readonly GameObject VipButton;
		public readonly GameObject LevelEditorButton;
		public readonly GameObject DailyChallengeButton;
		public readonly GameObject LeaderboardButton;
		public readonly GameObject InputBlockOverlay;
		public readonly GameObject NewMissions;

		public MenuScene()
		{
			UiScene.FreshMenuScene();
			Initializer = new GameObject("SceneInitializer").AddComponent<SceneInitializer>();
			Popups = UiScene.Popups(Prefab.Complete(UiScene.Popup<SubscriptionPopupViewController>(PopupUtil.POPUP_VIP_SUBSCRIPTION)));
			Navigation = Create<TSNavigationController>("MainNavigation");
			Rewards = Create<RewardManager>("RewardManager");
			Set(Rewards, "navigationController", Navigation);

			PlayerStats = UiScene.View<PlayerStatsViewController>("PlayerStats");
			PackDisplay = Create<PackContentDisplay>("PackContentDisplay");
			Menu = UiScene.View<MainMenuViewController>("MainMenu");
			LevelSelection = UiScene.View<LevelSelectionViewController>("LevelSelection");
			Selection = UiScene.View<SelectionViewController>("Selection");
			Store = UiScene.View<StoreViewController>("Store");
			Settings = UiScene.View<SettingsViewController>("Settings");
			Missions = UiScene.View<DailyQuestViewController>("DailyQuests");
			DailyChallenge = UiScene.View<DailyChallengeViewController>("DailyChallenge");
			CreatorTopRated = UiScene.View<LevelCreatorViewController>("LevelCreatorTopRated");
			CreatorNew = UiScene.View<LevelCreatorViewController>("LevelCreatorNew");
			CreatorDownload = UiScene.View<DownloadLevelCreatorViewController>("LevelCreatorDownload");
			CreatorCreate = UiScene.View<LevelCreatorViewController>("LevelCreatorCreate");
			TutorialScreen = UiScene.View<TutorialViewController>("TutorialCharacterSelect");
			RewardScreen = UiScene.View<MultipleRewardsViewController>("MultipleRewards");
			Set(Rewards, "multipleRewardsViewController", RewardScreen);
			Set(Rewards, "levelUpViewController", UiScene.View<LevelUpViewController>("LevelUp"));

			// The player stats header.
			Set(PlayerStats, "navController", Navigation);
			Set(PlayerStats, "storeViewController", Store);
			Set(PlayerStats, "textGoldAmount", Scene.Child<Text>(PlayerStats, "Gold"));
			Set(PlayerStats, "textDiamondAmount", Scene.Child<Text>(PlayerStats, "Diamonds"));
			Set(PlayerStats, "textLevelNumber", Scene.Child<Text>(PlayerStats, "Level"));
			Set(PlayerStats, "progressBarFiller", Scene.Child<Image>(PlayerStats, "Progress"));
			Set(PlayerStats, "buttonBack", Scene.Child<CanvasGroup>(PlayerStats, "Back"));
			Set(PlayerStats, "buttonBackInEffect", Scene.Child<TSEffectsGroup>(PlayerStats, "BackIn"));
			Set(PlayerStats, "buttonBackOutEffect", Scene.Child<TSEffectsGroup>(PlayerStats, "BackOut"));
			Set(PlayerStats, "packContentsDisplay", PackDisplay);
			Set(PlayerStats, "addGoldButtonObj", Scene.Child<Transform>(PlayerStats, "AddGold").gameObject);
			Set(PlayerStats, "addDiamondButtonObj", Scene.Child<Transform>(PlayerStats, "AddDiamond").gameObject);
			Set(PackDisplay, "container", Scene.Child<Transform>(PackDisplay, "Container").gameObject);
			Set(PackDisplay, "ownerViewController", Menu);

			// The menu's own elements.
			WatchToEarnButton = Scene.Child<Transform>(Menu, "WatchToEarn").gameObject;
			VipButton = Scene.Child<Transform>(Menu, "VIP").gameObject;
			LevelEditorButton = Scene.Child<Transform>(Menu, "LevelEditor").gameObject;
			DailyChallengeButton = Scene.Child<Transform>(Menu, "DailyChallenge").gameObject;
			LeaderboardButton = Scene.Child<Transform>(Menu, "Leaderboard").gameObject;
			InputBlockOverlay = Scene.Child<Transform>(Menu, "InputBlockOverlay").gameObject;
			NewMissions = Scene.Child<Transform>(Menu, "NewMissions").gameObject;
			Set(Menu, "textWatchToEarnRewardValue", Scene.Child<Text>(WatchToEarnButton.transform, "Value"));
			Set(Menu, "buttonWatchToEarn", WatchToEarnButton);
			Transform platformButtons = Scene.Child<Transform>(Menu, "PlatformButtons");
			Set(Menu, "objectToGooglePlay", Scene.Child<Transform>(platformButtons, "GooglePlay").gameObject);
			Set(Menu, "objectToGameCenter", Scene.Child<Transform>(platformButtons, "GameCenter").gameObject);
			Set(Menu, "objectNewMissions", NewMissions);
			Set(Menu, "objectInputblockOverlay", InputBlockOverlay);
			Set(Menu, "objectVIPButton", VipButton);
			Set(Menu, "objectLevelEditorButton", LevelEditorButton);
			Set(Menu, "objectDailyChallengeButton", DailyChallengeButton);
			Set(Menu, "objectLeaderboardButton", LeaderboardButton);
			Set(Menu, "buttonQuests", Scene.Child<Button>(Menu, "Quests"));
			Set(Menu, "sceneInitializer", Initializer);
			InputBlockOverlay.SetActive(false);

			// The screens the menu leads to.
			Set(Menu, "levelCreatorTopRatedViewController", CreatorTopRated);
			Set(Menu, "levelCreatorNewViewController", CreatorNew);
			Set(Menu, "levelCreatorDownloadViewController", CreatorDownload);
			Set(Menu, "levelCreatorCreateViewController", CreatorCreate);
			Set(Menu, "selectionViewController", Selection);
			Set(Menu, "levelSelectionViewController", LevelSelection);
			Set(Menu, "settingsViewController", Settings);
			Set(Menu, "dailyquestViewController", Missions);
			System.Collections.Generic.List<DailyQuestViewController.QuestPanel> questPanels = new System.Collections.Generic.List<DailyQuestViewController.QuestPanel>();
			for (int i = 0; i < 3; i++)
			{
				questPanels.Add(new DailyQuestViewController.QuestPanel());
				Prefab.Fill(questPanels[i]);
			}
			Set(Missions, "questPanels", questPanels);
			Set(Menu, "storeViewController", Store);
			Set(Menu, "tutorialCharacterSelectViewController", TutorialScreen);
			Set(Menu, "playerStatsViewController", PlayerStats);
			Set(Menu, "dailyChallengeViewController", DailyChallenge);
			Set(Menu, "packContentsDisplay", PackDisplay);

			// The world map screen.
			Set(LevelSelection, "storeViewController", Store);
			Set(LevelSelection, "selectionViewController", Selection);
			Set(LevelSelection, "playerstatsViewController", PlayerStats);
			Set(LevelSelection, "packContentsDisplay", PackDisplay);
			Set(LevelSelection, "bannerParentObject", Scene.Child<Transform>(LevelSelection, "Banner").gameObject);

			// The store: its tab bar sits outside the screen, its table inside.
			TabBarMenuHandler storeTabBar = Create<TabBarMenuHandler>("StoreTabBar");
			Set(Store, "storeTabBar", storeTabBar);
			StoreTableViewHandler storeTable = Scene.Child<StoreTableViewHandler>(Store, "StoreTable");
			Set(storeTable, "storeViewController", Store);
			Set(storeTable, "enhancedScroller", Scene.Child<EnhancedUI.EnhancedScroller.EnhancedScroller>(storeTable, "Scroller"));
			StoreIcons storeIcons = ScriptableObject.CreateInstance<StoreIcons>();
			storeIcons.Sprites = new Sprite[0];
			Set(storeTable, "storeIcons", storeIcons);
			foreach (string cell in new[] { "cellPrefab", "allPackCellPrefab", "vipCellPrefab", "rideCellPrefab", "offerwallCellPrefab" })
			{
				StoreTableViewCell storeCell = Prefab.Complete(Create<StoreTableViewCell>(cell));
				Get<StoreTableViewCell.PurchaseButton>(storeCell, "purchaseButtonNormal").gameObject.AddComponent<HorizontalLayoutGroup>();
				Set(storeTable, cell, storeCell);
			}
			Set(storeTable, "packCellPrefab", Prefab.Complete(Create<StorePackViewCell>("packCellPrefab")));
			Set(Store, "tableViewHandler", storeTable);
			storeTable.instantBuyDiamondsPopupView = Overlay<IAPInstantBuyCurrencyPopupView>(Store, "InstantBuyDiamonds");
			Image purchasingOverlay = Scene.Child<Image>(Store, "PurchasingOverlay");
			purchasingOverlay.gameObject.SetActive(false);
			Set(Store, "imagePurchasingOverlay", purchasingOverlay);
			Set(Store, "tapjoyOfferwallView", Scene.Child<TapjoyOfferwallHandler>(Store, "Offerwall"));

			// The ride and character selection, with its tab bar and its table of cells.
			TabBarMenuHandler selectionTabBar = Create<TabBarMenuHandler>("SelectionTabBar");
			Set(Selection, "tabBarMenuHandler", selectionTabBar);
			Set(Selection, "playerStatsViewController", PlayerStats);
			Set(Selection, "storeViewController", Store);
			SelectableTableViewHandler selectionTable = Scene.Child<SelectableTableViewHandler>(Selection, "SelectionTable");
			Set(selectionTable, "selectionViewController", Selection);
			Set(selectionTable, "transitionInEffect", Scene.Child<TSEffectsGroup>(selectionTable, "In"));
			Set(selectionTable, "transitionOutEffect", Scene.Child<TSEffectsGroup>(selectionTable, "Out"));
			Set(selectionTable, "packPurchasePanel", Prefab.Complete(Scene.Child<PackPurchasePanel>(selectionTable, "PackPurchasePanel")));
			Set(selectionTable, "enhancedScroller", Scene.Child<EnhancedUI.EnhancedScroller.EnhancedScroller>(selectionTable, "Scroller"));
			Set(selectionTable, "characterCellPrefab", Prefab.Complete(Create<RoadPass.SelectableTableViewCell>("CharacterCell")));
			Set(selectionTable, "rideCellPrefab", Prefab.Complete(Create<RoadPass.SelectableTableViewCell>("RideCell")));
			Set(selectionTable, "packCellPrefab", Prefab.Complete(Create<PackCell>("PackCell")));
			Set(Selection, "tableView", selectionTable);
			Set(Selection, "iapPackView", Overlay<IAPPackView>(Selection, "PackView"));
			Set(Selection, "instantBuyCurrencyPopupView", Overlay<IAPInstantBuyCurrencyPopupView>(Selection, "InstantBuy"));
			Set(Selection, "selectionBoostView", Overlay<SelectionBoostView>(Selection, "BoostView"));
			Set(Selection, "tryOutOfferPopup", Overlay<TryOutOfferPopup>(Selection, "TryOutOffer"));

			// The level creator's four tabs share a tab bar.
			TabBarMenuHandler creatorTabBar = Create<TabBarMenuHandler>("LevelCreatorTabBar");
			LevelCreatorViewController[] creators = { CreatorTopRated, CreatorNew, CreatorDownload, CreatorCreate };
			for (int i = 0; i < creators.Length; i++)
			{
				creators[i].levelCreatorType = (LevelCreatorViewController.LevelCreatorType)i;
				Set(creators[i], "levelCreatorTopRatedViewController", CreatorTopRated);
				Set(creators[i], "levelCreatorNewViewController", CreatorNew);
				Set(creators[i], "levelCreatorDownloadViewController", CreatorDownload);
				Set(creators[i], "levelCreatorCreateViewController", CreatorCreate);
				Set(creators[i], "selectionViewController", Selection);
				Set(creators[i], "tabBarMenuHandler", creatorTabBar);
			}

			// The daily challenge screen with its match list.
			DailyChallengeTableViewHandler matchList = Scene.Child<DailyChallengeTableViewHandler>(DailyChallenge, "MatchList");
			Set(matchList, "enhancedScroller", Scene.Child<EnhancedUI.EnhancedScroller.EnhancedScroller>(matchList, "Scroller"));
			Set(matchList, "cellPrefab", Prefab.Complete(Create<DailyChallengeTableViewCell>("MatchCell")));
			Set(matchList, "playerCell", Prefab.Complete(Scene.Child<DailyChallengeTableViewCell>(matchList, "PlayerCell")));
			Prefab.Complete(matchList);
			matchList.gameObject.SetActive(false);
			Set(DailyChallenge, "dailychallengeTableviewHandler", matchList);
			Set(DailyChallenge, "selectionViewController", Selection);
			Set(DailyChallenge, "playerStatsViewController", PlayerStats);

			// The tutorial's character select.
			TutorialViewController.IPSelectTutorialCharacterData characterIds = new TutorialViewController.IPSelectTutorialCharacterData();
			TutorialViewController.IPSelectTutorialCharacterData.TutorialCharacterData ids = new TutorialViewController.IPSelectTutorialCharacterData.TutorialCharacterData { maleIdentifier = "CH_Boy", femaleIdentifier = "CH_Girl" };
			Set(characterIds, "characterIdsOG", ids);
			Set(characterIds, "characterIdsUSA", ids);
			Set(characterIds, "characterIdsTR", ids);
			Set(TutorialScreen, "characterIds", characterIds);
			Set(TutorialScreen, "settingsViewController", Settings);
			TutorialContinueButton = Scene.Child<Transform>(TutorialScreen, "Continue").gameObject;
			TutorialContinueButton.SetActive(false);
			Set(TutorialScreen, "continueButton", TutorialContinueButton.AddComponent<Button>());

			// The world map scenes the menu waits for, and their controller.
			foreach (string world in new[] { Constants.C_SCENE_LEVELSELECTION, Constants.C_SCENE_LEVELSELECTION_WORLD_1, Constants.C_SCENE_LEVELSELECTION_WORLD_2 })
			{
				GameObject container = new GameObject(world);
				container.AddComponent<LevelNodesContainer>();
				container.AddComponent<SceneContainerObject>();
			}
			new GameObject("WorldController").AddComponent<WorldController>();
			// The menu's player shows the chosen character and ride.
			Player menuPlayer = new GameObject("MenuPlayer").AddComponent<Player>();
			menuPlayer.PhysicalPlayer = menuPlayer.gameObject.AddComponent<PhysicalPlayer>();
			menuPlayer.characterContainer = Scene.Child<Transform>(menuPlayer, "Character");
			menuPlayer.rideContainer = Scene.Child<Transform>(menuPlayer, "Ride");
			menuPlayer.MenuCamera = Scene.Child<Camera>(menuPlayer, "MenuCamera");
			// Puts the chosen character and ride on it; the menu waits for that (the models are
			// not written, so it gives up after its wait).
			new GameObject("MenuCharacterRideInitialization").AddComponent<MenuCharacterRideInitialization>();
			// The track manager takes the daily challenge's track order before the race loads.
			new GameObject("TrackManager").AddComponent<TrackManager>();

			foreach (Component made in new Component[] { PlayerStats, Menu, LevelSelection, Selection, selectionTable, Store, storeTable, Settings, Missions, DailyChallenge, CreatorTopRated, CreatorNew, CreatorDownload, CreatorCreate, TutorialScreen, RewardScreen, Get<LevelUpViewController>(Rewards, "levelUpViewController") })
			{
				Prefab.Complete(made);
			}
			Set(Navigation, "rootViewController", Menu);
			PlayerStats.gameObject.SetActive(true);
			PackDisplay.gameObject.SetActive(true);
			Rewards.gameObject.SetActive(true);
			Navigation.gameObject.SetActive(true);
		}

		/// <summary>
		/// A part of a screen that shows only when asked: inactive until then.
		/// </summary>
		private static T Overlay<T>(Component parent, string name) where T : Component
		{
			T overlay = Create<T>(name);
			overlay.transform.SetParent(parent.transform, false);
			return overlay;
		}

		/// <summary>
		/// A new menu scene run until the menu has started.
		/// </summary>
		public static MenuScene Started()
		{
			MenuScene scene = new MenuScene();
			scene.UntilStarted();
			return scene;
		}

		/// <summary>
		/// Presses a button and runs frames until the navigation and the popups have settled.
		/// Returns the screen on top.
		/// </summary>
		public TSViewController Press(System.Action button)
		{
			button();
			Settle();
			return Navigation.TopViewController;
		}

		public void Settle()
		{
			EngineLoop.Step();
			Assert.True(EngineLoop.RunUntil(() => !Navigation.IsInTransition, 500), "the navigation did not settle");
			EngineLoop.StandInRun(30);
		}

		/// <summary>
		/// Goes back to the menu as the player does: the header's back button where the screen
		/// gave it an action, else the screen's own back.
		/// </summary>
		public void BackToMenu()
		{
			if (PlayerStatsViewController.CurrentBackAction != null)
			{
				PlayerStats.OnButtonBackClick();
			}
			else
			{
				Navigation.TopViewController.Back();
			}
			Settle();
			Assert.Same(Menu, Navigation.TopViewController);
			Assert.True(Menu.gameObject.activeSelf);
		}

		/// <summary>
		/// Runs frames until the menu's start is over (it has told the scene initializer) and the
		/// screens it pushed have appeared.
		/// </summary>
		public void UntilStarted()
		{
			EngineLoop.StandInRun(10);
			Assert.True(EngineLoop.RunUntil(() => Initializer.IsInitialized && !Navigation.IsInTransition, 1000), "the menu did not start");
			Settle();
		}
	}
}

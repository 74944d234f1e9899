using EnhancedUI.EnhancedScroller;
using TSGUI;
using UnityEngine;
using UnityEngine.UI;
using Scene = Tests.Support.Scene;

namespace Tests.World
{
	/// <summary>
	/// The menu screens the world map leads to, as the menu scene holds them: the ride and
	/// character selection with its start buttons, the world picker, and the level selection
	/// screen over the map.
	/// </summary>
	public sealed class MenuScreens
	{
		public SelectionViewController Selection;
		public SelectionStartController Start;
		public SelectWorldViewController SelectWorld;
		public LevelSelectionViewController LevelSelection;
		public TSNavigationController Navigation;
		public GameObject StartView;
		public Text LevelName;

		/// <summary>
		/// The screens with the level selection as the navigation's first screen.
		/// </summary>
		public static MenuScreens WithLevelSelection()
		{
			MenuScreens screens = new MenuScreens();
			screens.LevelSelection = Scene.Create<LevelSelectionViewController>("LevelSelectionViewController");
			screens.LevelSelection.gameObject.AddComponent<SceneContainerObject>();
			Scene.Set(screens.LevelSelection, "selectionViewController", screens.Selection);
			Scene.Set(screens.LevelSelection, "packContentsDisplay", Scene.Child<PackContentDisplay>(screens.LevelSelection.gameObject, "PackContents"));
			Scene.Set(screens.LevelSelection, "bannerParentObject", new GameObject("BannerParent"));
			screens.Open(screens.LevelSelection);
			return screens;
		}

		/// <summary>
		/// The screens, not shown until Open.
		/// </summary>
		public MenuScreens()
		{
			SelectWorld = Scene.Create<SelectWorldViewController>("SelectWorldViewController");

			Selection = Scene.Create<SelectionViewController>("SelectionViewController");
			GameObject go = Selection.gameObject;
			Scene.Set(Selection, "tabBarMenuHandler", Scene.Child<TabBarMenuHandler>(go, "TabBar"));

			SelectableTableViewHandler table = Scene.Child<SelectableTableViewHandler>(go, "Table");
			EnhancedScroller scroller = Scene.Child<EnhancedScroller>(table.gameObject, "Scroller");
			scroller.gameObject.AddComponent<ScrollRect>();
			Scene.Set(table, "enhancedScroller", scroller);
			Scene.Set(table, "selectionViewController", Selection);
			Scene.Set(table, "transitionInEffect", Scene.Child<TSEffectsGroup>(table.gameObject, "In"));
			Scene.Set(table, "transitionOutEffect", Scene.Child<TSEffectsGroup>(table.gameObject, "Out"));
			PackPurchasePanel packPurchase = Scene.Child<PackPurchasePanel>(table.gameObject, "PackPurchase");
			Scene.Set(packPurchase, "packPurchaseContainer", Scene.Child<Transform>(packPurchase.gameObject, "Container").gameObject);
			Scene.Set(table, "packPurchasePanel", packPurchase);
			Scene.Set(table, "characterCellPrefab", CellPrefab("CharacterCell"));
			Scene.Set(table, "rideCellPrefab", CellPrefab("RideCell"));
			Scene.Set(Selection, "objectOfferWallForReward", Scene.Child<Transform>(go, "OfferWall").gameObject);
			Selection.tableView = table;

			PlayerStatsViewController stats = Scene.Create<PlayerStatsViewController>("PlayerStats");
			Scene.Set(stats, "buttonBack", stats.gameObject.AddComponent<CanvasGroup>());
			Scene.Set(stats, "buttonBackInEffect", Scene.Child<TSEffectsGroup>(stats.gameObject, "BackIn"));
			Scene.Set(stats, "buttonBackOutEffect", Scene.Child<TSEffectsGroup>(stats.gameObject, "BackOut"));
			Scene.Set(Selection, "playerStatsViewController", stats);

			StartView = Scene.Child<Transform>(go, "StartView").gameObject;
			StartView.SetActive(false);
			Scene.Set(Selection, "objectStartView", StartView);
			LevelName = Scene.Child<Text>(StartView, "LevelName");
			Scene.Set(Selection, "textSelectedLevelName", LevelName);

			Start = Scene.Child<SelectionStartController>(StartView, "Start");
			Scene.Set(Start, "greenStartButtonGameObject", Scene.Child<Transform>(Start.gameObject, "Green").gameObject);
			Scene.Set(Start, "redStartButtonGameObject", Scene.Child<Transform>(Start.gameObject, "Red").gameObject);
			Scene.Set(Start, "goldDailyChallengeStartButtonGameObject", Scene.Child<Transform>(Start.gameObject, "Gold").gameObject);
			Scene.Set(Start, "selectWorldViewController", SelectWorld);
			Scene.Set(Selection, "selectionStartController", Start);
		}

		private static RoadPass.SelectableTableViewCell CellPrefab(string name)
		{
			RoadPass.SelectableTableViewCell cell = Scene.Create<RoadPass.SelectableTableViewCell>(name);
			Scene.Set(cell, "cellIdentifier", name);
			return cell;
		}

		/// <summary>
		/// The navigation with root as its first screen, shown.
		/// </summary>
		public void Open(TSViewController root)
		{
			Navigation = WorldScene.Navigation(root);
		}

		public TSViewController Top
		{
			get { return Navigation.TopViewController; }
		}

		public void Settle()
		{
			WorldScene.Settle(Navigation);
		}
	}
}

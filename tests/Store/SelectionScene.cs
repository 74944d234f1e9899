using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;
using RoadPass;
using TSGUI;
using Tests.Support;
using UnityEngine;

namespace Tests.Store
{
	/// <summary>
	/// The main menu's character and ride selection as its scene holds it: the selection screen on
	/// its navigation controller, with the table of characters, rides and packs, the tab bar, the
	/// stats header, the upgrade, pack, try-out, instant-buy and store popups, the start buttons and
	/// the scene's reward manager.
	/// </summary>
	internal sealed class SelectionScene
	{
		public TSNavigationController Navigation;
		public SelectionViewController View;
		public SelectableTableViewHandler Table;
		public EnhancedScroller Scroller;
		public TabBarMenuHandler Tabs;
		public PlayerStatsViewController Stats;
		public SelectionBoostView Boost;
		public IAPInstantBuyCurrencyPopupView InstantBuy;
		public IAPStoreView StorePopup;
		public IAPPackView PackView;
		public TryOutOfferPopup TryOutOffer;
		public SelectionStartController StartButtons;
		public RewardManager Rewards;
		public PopupController Popups;
		public GameObject StartView;
		public GameObject BuyButtons;

		/// <summary>
		/// A fresh main menu scene with the selection screen shown on the tab for type, for a
		/// normal level.
		/// </summary>
		public static SelectionScene Open(SelectionType type, LevelSelectionType level = LevelSelectionType.Normal)
		{
			StoreSetup.FreshMenuScene();

			SelectionScene s = new SelectionScene();
			GameObject root = new GameObject("MainMenuCanvas");

			s.Rewards = StoreSetup.Make<RewardManager>("RewardManager");
			s.Rewards.gameObject.SetActive(true);
			s.Popups = StoreSetup.Make<PopupController>("PopupController");
			s.Popups.gameObject.SetActive(true);

			s.Navigation = StoreSetup.Make<TSNavigationController>("Navigation");
			s.Navigation.transform.SetParent(root.transform, false);

			s.Stats = StoreSetup.Make<PlayerStatsViewController>("PlayerStats", root.transform);
			Scene.Set(s.Stats, "navController", s.Navigation);
			s.Stats.gameObject.SetActive(true);

			s.InstantBuy = StoreSetup.Make<IAPInstantBuyCurrencyPopupView>("InstantBuyCurrencyPopup", root.transform);
			s.StorePopup = StoreSetup.Make<IAPStoreView>("StoreIAPPopup", root.transform);
			Scene.Set(s.StorePopup, "storeIcons", StoreIcons());
			Scene.Set(s.InstantBuy, "storeIcons", StoreIcons());
			s.PackView = StoreSetup.Make<IAPPackView>("IAPPackView", root.transform);
			s.Boost = StoreSetup.Make<SelectionBoostView>("SelectionBoostView", root.transform);
			s.TryOutOffer = StoreSetup.Make<TryOutOfferPopup>("TryOutOfferPopup", root.transform);
			s.StartButtons = StoreSetup.Make<SelectionStartController>("SelectionStart", root.transform);
			Scene.Set(s.StartButtons, "instantBuyCurrencyPopup", s.InstantBuy);
			s.StartButtons.gameObject.SetActive(true);

			s.Tabs = StoreSetup.Make<TabBarMenuHandler>("SelectionTabBar", root.transform);
			for (int i = 0; i < 3; i++)
			{
				Scene.Get<List<GameObject>>(s.Tabs, "selectedTabObjects").Add(new GameObject("Selected" + i));
				Scene.Get<List<GameObject>>(s.Tabs, "unselectedTabObjects").Add(new GameObject("Unselected" + i));
			}

			s.View = StoreSetup.Make<SelectionViewController>("SelectionViewController", root.transform);
			s.Table = StoreSetup.Make<SelectableTableViewHandler>("SelectableTable", s.View);
			s.Scroller = Scene.Child<EnhancedScroller>(s.Table, "Scroller");
			PackPurchasePanel packPanel = StoreSetup.Make<PackPurchasePanel>("PackPurchasePanel", s.Table);
			Scene.Set(packPanel, "packContents", Scene.Child<PackContentsDoubleLine>(packPanel, "PackContents"));
			Scene.Set(packPanel, "productPriceButton", StoreSetup.Make<ProductPriceButton>("ProductPriceButton", packPanel));
			Scene.Set(s.Table, "selectionViewController", s.View);
			Scene.Set(s.Table, "enhancedScroller", s.Scroller);
			Scene.Set(s.Table, "packPurchasePanel", packPanel);
			Scene.Set(s.Table, "characterCellPrefab", CellPrefab<SelectableTableViewCell>("CharacterCell"));
			Scene.Set(s.Table, "rideCellPrefab", CellPrefab<SelectableTableViewCell>("RideCell"));
			Scene.Set(s.Table, "packCellPrefab", CellPrefab<PackCell>("PackCell"));
			packPanel.gameObject.SetActive(true);
			s.Table.gameObject.SetActive(true);

			Scene.Set(s.View, "tableView", s.Table);
			Scene.Set(s.View, "tabBarMenuHandler", s.Tabs);
			Scene.Set(s.View, "iapPackView", s.PackView);
			Scene.Set(s.View, "selectionBoostView", s.Boost);
			Scene.Set(s.View, "instantBuyCurrencyPopupView", s.InstantBuy);
			Scene.Set(s.View, "tryOutOfferPopup", s.TryOutOffer);
			Scene.Set(s.View, "storeIAPPopupView", s.StorePopup);
			Scene.Set(s.View, "playerStatsViewController", s.Stats);
			Scene.Set(s.View, "selectionStartController", s.StartButtons);
			s.StartView = Scene.Get<GameObject>(s.View, "objectStartView");
			s.BuyButtons = Scene.Get<GameObject>(s.View, "objectButtonsView");

			// The level selection hands the level type and the tab to the screen, then pushes it.
			s.View.SetSelection(level, type);
			Scene.Set(s.Navigation, "rootViewController", s.View);
			s.Navigation.gameObject.SetActive(true);
			EngineLoop.StandInRun(5);
			StoreSetup.Settle(s.Navigation);
			return s;
		}

		/// <summary>
		/// A popup of the scene's popup controller, found by its name as the popups of the scene
		/// are.
		/// </summary>
		public PopupViewController AddPopup(string identifier)
		{
			PopupViewController popup = StoreSetup.Make<PopupViewController>(identifier, Popups);
			Scene.Get<List<PopupViewController>>(Popups, "popups").Add(popup);
			return popup;
		}

		/// <summary>
		/// Clicks the table cell that shows identifier, as the player taps it.
		/// </summary>
		public void Tap(string identifier)
		{
			EngineLoop.StandInRun(15);
			foreach (SelectableTableViewCell cell in Scroller.GetComponentsInChildren<SelectableTableViewCell>())
			{
				DataSelectable data = Scene.Get<DataSelectable>(cell, "cachedData");
				if (data != null && data.identifier == identifier)
				{
					cell.OnCellClicked();
					EngineLoop.Step();
					return;
				}
			}
			throw new System.InvalidOperationException("No cell shows " + identifier);
		}

		/// <summary>
		/// The identifiers the table lists, in order.
		/// </summary>
		public List<string> Listed()
		{
			List<string> listed = new List<string>();
			foreach (DataSelectable selectable in Scene.Get<List<DataSelectable>>(Table, "selectables"))
			{
				listed.Add(selectable.identifier);
			}
			return listed;
		}

		private static T CellPrefab<T>(string name) where T : EnhancedScrollerCellView
		{
			T cell = StoreSetup.Make<T>(name);
			Scene.Set(cell, "cellIdentifier", name);
			return cell;
		}

		public static StoreIcons StoreIcons()
		{
			StoreIcons icons = ScriptableObject.CreateInstance<StoreIcons>();
			Prefab.Fill(icons);
			return icons;
		}
	}
}

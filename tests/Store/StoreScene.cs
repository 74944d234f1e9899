using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;
using TSGUI;
using Tests.Support;
using UnityEngine;
using UnityEngine.UI;

namespace Tests.Store
{
	/// <summary>
	/// The main menu's currency store as its scene holds it: the store screen on its navigation
	/// controller, with its table of rows, its tab bar, its purchasing overlay and popups, and the
	/// scene's reward manager and reward screen.
	/// </summary>
	internal sealed class StoreScene
	{
		public TSNavigationController Navigation;
		public StoreViewController View;
		public StoreTableViewHandler Table;
		public EnhancedScroller Scroller;
		public TabBarMenuHandler Tabs;
		public IAPInstantBuyCurrencyPopupView InstantBuy;
		public IAPStoreView StorePopup;
		public RewardManager Rewards;

		public static StoreScene Open()
		{
			StoreSetup.FreshMenuScene();
			StoreScene s = new StoreScene();
			GameObject root = new GameObject("MainMenuCanvas");

			s.Rewards = StoreSetup.Make<RewardManager>("RewardManager");
			s.Rewards.gameObject.SetActive(true);
			StoreSetup.Make<PopupController>("PopupController").gameObject.SetActive(true);

			s.Navigation = StoreSetup.Make<TSNavigationController>("Navigation", root.transform);
			TSViewController menu = StoreSetup.Make<TSViewController>("MainMenu", root.transform);
			Scene.Set(s.Navigation, "rootViewController", menu);

			s.InstantBuy = StoreSetup.Make<IAPInstantBuyCurrencyPopupView>("InstantBuyCurrencyPopup", root.transform);
			Scene.Set(s.InstantBuy, "storeIcons", SelectionScene.StoreIcons());
			s.StorePopup = StoreSetup.Make<IAPStoreView>("StoreIAPPopup", root.transform);
			Scene.Set(s.StorePopup, "storeIcons", SelectionScene.StoreIcons());

			s.Tabs = StoreSetup.Make<TabBarMenuHandler>("StoreTabBar", root.transform);
			for (int i = 0; i < 4; i++)
			{
				Scene.Get<List<GameObject>>(s.Tabs, "selectedTabObjects").Add(new GameObject("Selected" + i));
			}

			s.View = StoreSetup.Make<StoreViewController>("StoreViewController", root.transform);
			s.Table = StoreSetup.Make<StoreTableViewHandler>("StoreTable", s.View);
			s.Scroller = Scene.Child<EnhancedScroller>(s.Table, "Scroller");
			Scene.Set(s.Table, "storeViewController", s.View);
			Scene.Set(s.Table, "enhancedScroller", s.Scroller);
			Scene.Set(s.Table, "storeIcons", SelectionScene.StoreIcons());
			s.Table.instantBuyDiamondsPopupView = s.InstantBuy;
			s.Table.storeIAPPopupView = s.StorePopup;
			foreach (string prefab in new[] { "cellPrefab", "allPackCellPrefab", "vipCellPrefab", "rideCellPrefab", "offerwallCellPrefab" })
			{
				Scene.Set(s.Table, prefab, CellPrefab(prefab));
			}
			StorePackViewCell packCell = StoreSetup.Make<StorePackViewCell>("packCellPrefab");
			Scene.Set(packCell, "cellIdentifier", "packCellPrefab");
			Scene.Set(packCell, "packContents", Scene.Child<PackContentsDoubleLine>(packCell, "PackContents"));
			Scene.Set(packCell, "productPriceButton", StoreSetup.Make<ProductPriceButton>("ProductPriceButton", packCell));
			Scene.Set(s.Table, "packCellPrefab", packCell);
			s.Table.gameObject.SetActive(true);

			Scene.Set(s.View, "tableViewHandler", s.Table);
			Scene.Set(s.View, "storeTabBar", s.Tabs);
			Scene.Get<Image>(s.View, "imagePurchasingOverlay").gameObject.SetActive(false);

			s.Navigation.gameObject.SetActive(true);
			StoreSetup.Settle(s.Navigation);
			return s;
		}

		/// <summary>
		/// Opens the store as the stats header's store button does.
		/// </summary>
		public void Push(int tab)
		{
			View.SetAutoNavigateTo(tab);
			Navigation.PushViewController(View, true);
			StoreSetup.Settle(Navigation);
			EngineLoop.StandInRun(40);
		}

		/// <summary>
		/// The rows the store lists, in order.
		/// </summary>
		public List<StoreProductData> Rows
		{
			get { return Scene.Get<List<StoreProductData>>(Table, "productsData"); }
		}

		public List<StoreTableViewCell> Cells
		{
			get { return new List<StoreTableViewCell>(Scroller.GetComponentsInChildren<StoreTableViewCell>()); }
		}

		private static StoreTableViewCell CellPrefab(string name)
		{
			StoreTableViewCell cell = StoreSetup.Make<StoreTableViewCell>(name);
			Scene.Set(cell, "cellIdentifier", name);
			foreach (string button in new[] { "purchaseButtonNormal", "purchaseButtonSale", "purchaseButtonLocked" })
			{
				StoreTableViewCell.PurchaseButton purchaseButton = Scene.Get<StoreTableViewCell.PurchaseButton>(cell, button);
				purchaseButton.gameObject.AddComponent<HorizontalLayoutGroup>();
			}
			return cell;
		}
	}
}

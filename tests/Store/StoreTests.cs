using System.Collections.Generic;
using AppStore;
using Tests.Support;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Store
{
	/// <summary>
	/// The currency store: its rows and tabs from the data sheet, and buying through it and
	/// through the pack popup at the app store.
	/// </summary>
	[Collection("Game")]
	public class StoreTests
	{
		public StoreTests(GameFixture fixture)
		{
			StoreSetup.InitializeStore();
		}

		private static int PowerupCount(string identifier)
		{
			PlayerPowerupData powerup = StoreSetup.Player.Powerups.GetById(identifier);
			return powerup == null ? 0 : (int)powerup.powerupAmount;
		}

		private static List<ProductReceiptData.ProductReceiptItem> GameReceipts()
		{
			IAPProductManager products = Scene.Get<IAPProductManager>(Singleton<UnityIAP>.Instance, "products");
			return Scene.Get<ProductReceiptData>(products, "receiptData").items;
		}

		[Fact]
		public void Store_ListsTheSheetsItems_AndItsTabsJumpToTheirRows()
		{
			StoreScene s = StoreScene.Open();
			s.Push((int)StoreTabType.Gold);

			// The sheet's gold and diamond items, in its order; the VIP row stays out (below).
			List<string> rows = s.Rows.ConvertAll(r => r.category + " " + r.title);
			Assert.Equal(new[] { "gold 1000", "gold 5000", "diamonds 50", "diamonds 300" }, rows);
			Assert.Equal(4, s.Cells.Count);
			StoreTableViewCell chest = s.Cells.Find(c => c.cachedData.title == "5000");
			Assert.Equal("40", Scene.Get<StoreTableViewCell.PurchaseButton>(chest, "purchaseButtonNormal").currentPrice.text);
			Assert.True(Scene.Get<Image>(chest, "imagePurchaseWith").gameObject.activeSelf);

			// Each tab brings its first row to the top: gold opens at row 0, diamonds at row 2.
			Assert.Equal(0f, s.Scroller.ScrollPosition);
			s.Tabs.OnTabButtonClick(0);
			EngineLoop.Run(40);
			Assert.Equal(200f, s.Scroller.ScrollPosition);
			s.Tabs.OnTabButtonClick(1);
			EngineLoop.Run(40);
			Assert.Equal(0f, s.Scroller.ScrollPosition);
		}

		[Fact]
		public void StoreGoldRow_IsPaidWithDiamonds_OrOffersDiamondsWhenShort()
		{
			StoreScene s = StoreScene.Open();
			s.Push((int)StoreTabType.Gold);
			StoreTableViewCell pile = s.Cells.Find(c => c.cachedData.title == "1000");
			StoreSetup.SetMoney(100, 15);

			pile.OnPurchaseClicked();
			EngineLoop.Run(3);
			Assert.Equal(1100, StoreSetup.Gold);
			Assert.Equal(5, StoreSetup.Diamonds);

			pile.OnPurchaseClicked();
			EngineLoop.Run(3);
			Assert.Equal(1100, StoreSetup.Gold);
			Assert.Equal(5, StoreSetup.Diamonds);
			Assert.True(s.InstantBuy.IsShowing);
			Assert.True(Scene.Get<GameObject>(s.InstantBuy, "containerBuyWithMoney").activeSelf);
		}

		/// <summary>
		/// The pack popup of the selection's pack cells sells a pack at the app store. Every pack
		/// counts as bought already (PlayerPackDataModel), so the pack tab lists none and the pack is
		/// not added to the player's bought packs; a paid purchase still grants its contents.
		/// </summary>
		[Fact]
		public void BuyPack_AtTheAppStore_UnpaidGrantsNothing_PaidGrantsItsContentsAndKeepsTheReceipt()
		{
			SelectionScene s = SelectionScene.Open(SelectionType.IAPPack);
			Assert.Empty(s.Listed());
			ViewControllerReferencer referencer = StoreSetup.Make<ViewControllerReferencer>("ViewControllerReferencer");
			Scene.Set(referencer, "selectionViewController", s.View);
			referencer.gameObject.SetActive(true);
			PackCell cell = StoreSetup.Make<PackCell>("PackCell", s.Scroller);
			cell.gameObject.SetActive(true);
			cell.data = StoreSetup.Sheet.IAPPacks.GetById(1);
			EngineLoop.Run(15);

			cell.OnCellClicked();
			EngineLoop.Run(2);
			Assert.True(s.PackView.IsShowing);
			Assert.True(Scene.Get<IAPPackView.PurchaseButton>(s.PackView, "purchaseButtonNormal").gameObject.activeSelf);

			StoreSetup.SetMoney(0, 0);
			int coinDoublers = PowerupCount("PU_CoinDoubler");
			int shields = PowerupCount("PU_Shield");
			int receipts = AppStoreService.StandInReceipts.Count;
			StoreSetup.Player.purchasedAnyIAP.value = false;
			try
			{
				s.PackView.OnPurchaseButtonClick();
				EngineLoop.Run(5);
				Assert.Equal("com.game.pack_hero (unpaid)", AppStoreService.StandInPurchases[AppStoreService.StandInPurchases.Count - 1].ToString());
				Assert.Equal(0, StoreSetup.Gold);
				Assert.Equal(receipts, AppStoreService.StandInReceipts.Count);
				Assert.True(s.PackView.IsShowing);
				Assert.False(StoreSetup.Player.purchasedAnyIAP.value);

				AppStoreService.StandInPayNextPurchase();
				s.PackView.OnPurchaseButtonClick();
				EngineLoop.Run(5);

				// PACK_1: 20 diamonds, 1000 gold, a coin doubler and a shield (its hero and rocket
				// count as owned already).
				Assert.Equal(1000, StoreSetup.Gold);
				Assert.Equal(20, StoreSetup.Diamonds);
				Assert.Equal(coinDoublers + 1, PowerupCount("PU_CoinDoubler"));
				Assert.Equal(shields + 1, PowerupCount("PU_Shield"));
				Assert.False(s.PackView.IsShowing);
				Assert.True(StoreSetup.Player.purchasedAnyIAP.value);
				Assert.Empty(StoreSetup.Player.Packs.playerBoughtPacks);

				PurchaseReceipt receipt = AppStoreService.StandInReceipts[AppStoreService.StandInReceipts.Count - 1];
				Assert.Equal(receipts + 1, AppStoreService.StandInReceipts.Count);
				Assert.Equal("com.game.pack_hero", receipt.ProductId);
				Assert.Contains(GameReceipts(), r => r.transactionId == receipt.TransactionId && r.productId == "com.game.pack_hero");
			}
			finally
			{
				StoreSetup.Player.purchasedAnyIAP.value = false;
			}
		}

		[Fact]
		public void BuyPack_WhenTheDeviceMayNotPay_ShowsTheErrorAndGrantsNothing()
		{
			SelectionScene s = SelectionScene.Open(SelectionType.IAPPack);
			PopupViewController error = s.AddPopup("error_generic");
			StoreSetup.SetMoney(0, 0);
			s.View.ShowPackView(1, "pack1");
			EngineLoop.Run(2);
			AppStoreService.StandInSetPaymentsAllowed(false);
			try
			{
				s.PackView.OnPurchaseButtonClick();
				EngineLoop.Run(5);
				Assert.True(error.IsShowing);
				Assert.True(s.PackView.IsShowing);
				Assert.Equal(0, StoreSetup.Gold);
				Assert.Equal(0, StoreSetup.Diamonds);
			}
			finally
			{
				AppStoreService.StandInSetPaymentsAllowed(true);
			}
		}
	}
}

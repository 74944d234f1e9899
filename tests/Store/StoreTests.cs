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

			// The sheet's gold and diamond items, in its order, with the pack not bought after the
			// first diamond row; the VIP row stays out (below). The channel sells the larger
			// diamond pack in its popups only, so the table draws no cell for it.
			List<string> rows = s.Rows.ConvertAll(r => r.category + " " + r.title);
			Assert.Equal(new[] { "gold 1000", "gold 5000", "diamonds 50", "pack pack_hero_title", "diamonds 300" }, rows);
			Assert.Equal(3, s.Cells.Count);
			Assert.NotNull(s.Scroller.GetComponentInChildren<StorePackViewCell>());
			StoreTableViewCell chest = s.Cells.Find(c => c.cachedData.title == "5000");
			Assert.Equal("40", Scene.Get<StoreTableViewCell.PurchaseButton>(chest, "purchaseButtonNormal").currentPrice.text);
			Assert.True(Scene.Get<Image>(chest, "imagePurchaseWith").gameObject.activeSelf);

			// Each tab brings its first row to the top: gold opens at row 0, diamonds at row 2.
			Assert.Equal(0f, s.Scroller.StandInScrollPosition);
			s.Tabs.OnTabButtonClick(0);
			EngineLoop.StandInRun(40);
			Assert.Equal(200f, s.Scroller.StandInScrollPosition);
			s.Tabs.OnTabButtonClick(1);
			EngineLoop.StandInRun(40);
			Assert.Equal(0f, s.Scroller.StandInScrollPosition);
		}

		[Fact]
		public void StoreGoldRow_IsPaidWithDiamonds_OrOffersDiamondsWhenShort()
		{
			StoreScene s = StoreScene.Open();
			s.Push((int)StoreTabType.Gold);
			StoreTableViewCell pile = s.Cells.Find(c => c.cachedData.title == "1000");
			StoreSetup.SetMoney(100, 15);

			pile.OnPurchaseClicked();
			EngineLoop.StandInRun(3);
			Assert.Equal(1100, StoreSetup.Gold);
			Assert.Equal(5, StoreSetup.Diamonds);

			pile.OnPurchaseClicked();
			EngineLoop.StandInRun(3);
			Assert.Equal(1100, StoreSetup.Gold);
			Assert.Equal(5, StoreSetup.Diamonds);
			Assert.True(s.InstantBuy.IsShowing);
			Assert.True(Scene.Get<GameObject>(s.InstantBuy, "containerBuyWithMoney").activeSelf);
		}

		/// <summary>
		/// The real-money rows (the small diamond pack, the hero pack) are sold through the
		/// channel's billing, which answers unpaid: nothing is given. The hero pack's price
		/// button shows the video badge its switch gives that pack.
		/// </summary>
		[Fact]
		public void RealMoneyRows_GoToTheChannelBilling_AndUnpaidGiveNothing()
		{
			StoreScene s = StoreScene.Open();
			s.Push((int)StoreTabType.Diamonds);
			StoreSetup.SetMoney(0, 0);
			using (GameLog log = new GameLog())
			{
				StorePackViewCell packCell = s.Scroller.GetComponentInChildren<StorePackViewCell>();
				// The hero pack's price button shows the video badge in place of a price.
				ProductPriceButton price = Scene.Get<ProductPriceButton>(packCell, "productPriceButton");
				Assert.True(Scene.Get<GameObject>(price, "VideoGroup").activeSelf);
				Assert.False(Scene.Get<Text>(price, "newPriceText").gameObject.activeSelf);
				s.Cells.Find(c => c.cachedData.title == "50").OnPurchaseClicked();
				packCell.OnPress_BuyPack();
				EngineLoop.StandInRun(5);
				Assert.Contains("[UnityCallSDK] FreeGems: not paid", log.Messages);
				Assert.Contains("[UnityCallSDK] MechanicalPack: not paid", log.Messages);
			}
			Assert.Equal(0, StoreSetup.Gold);
			Assert.Equal(0, StoreSetup.Diamonds);
			Assert.False(StoreSetup.Player.Packs.DidBuyPack(1));
		}

		/// <summary>
		/// The pack popup of the selection's pack cells sells a pack at the app store. A paid
		/// purchase grants its contents, its hero and rocket included, and the pack, bought, is
		/// listed no more.
		/// </summary>
		[Fact]
		public void BuyPack_AtTheAppStore_UnpaidGrantsNothing_PaidGrantsItsContentsAndKeepsTheReceipt()
		{
			StoreSetup.Belongings belongings = new StoreSetup.Belongings();
			SelectionScene s = SelectionScene.Open(SelectionType.IAPPack);
			Assert.Equal(new[] { "pack1" }, s.Listed());
			// Made for the other sex than the selected boy's, the pack is not offered.
			DataIAPPack pack1 = StoreSetup.Sheet.IAPPacks.GetById(1);
			pack1.sexSpecificType = SexSpecificType.Female;
			Assert.Empty(StoreSetup.Sheet.IAPPacks.GetActivePacksIdsForType(PackType.CharacterRide));
			pack1.sexSpecificType = SexSpecificType.Both;
			ViewControllerReferencer referencer = StoreSetup.Make<ViewControllerReferencer>("ViewControllerReferencer");
			Scene.Set(referencer, "selectionViewController", s.View);
			referencer.gameObject.SetActive(true);
			PackCell cell = StoreSetup.Make<PackCell>("PackCell", s.Scroller);
			cell.gameObject.SetActive(true);
			cell.data = StoreSetup.Sheet.IAPPacks.GetById(1);
			EngineLoop.StandInRun(15);

			cell.OnCellClicked();
			EngineLoop.StandInRun(2);
			Assert.True(s.PackView.IsShowing);
			Assert.True(Scene.Get<IAPPackView.PurchaseButton>(s.PackView, "purchaseButtonNormal").gameObject.activeSelf);

			StoreSetup.SetMoney(0, 0);
			int coinDoublers = PowerupCount("PU_CoinDoubler");
			int shields = PowerupCount("PU_Shield");
			int receipts = AppStoreService.StandInReceipts.Count;
			string product = (string)StoreSetup.Sheet.IAPPacks.GetById(1).iap;
			Assert.Contains(product, URIAPIds.PackProducts);
			StoreSetup.Player.purchasedAnyIAP.value = false;
			try
			{
				s.PackView.OnPurchaseButtonClick();
				EngineLoop.StandInRun(5);
				Assert.Equal(product + " (unpaid)", AppStoreService.StandInPurchases[AppStoreService.StandInPurchases.Count - 1].ToString());
				Assert.Equal(0, StoreSetup.Gold);
				Assert.False(StoreSetup.Player.CharacterUnlocks.HasUnlocked("CH_Hero"));
				Assert.Equal(receipts, AppStoreService.StandInReceipts.Count);
				Assert.True(s.PackView.IsShowing);
				Assert.False(StoreSetup.Player.purchasedAnyIAP.value);

				AppStoreService.StandInPayNextPurchase();
				s.PackView.OnPurchaseButtonClick();
				EngineLoop.StandInRun(5);

				// PACK_1: 20 diamonds, 1000 gold, a coin doubler, a shield, the hero and the rocket.
				Assert.Equal(1000, StoreSetup.Gold);
				Assert.Equal(20, StoreSetup.Diamonds);
				Assert.Equal(coinDoublers + 1, PowerupCount("PU_CoinDoubler"));
				Assert.Equal(shields + 1, PowerupCount("PU_Shield"));
				Assert.True(StoreSetup.Player.CharacterUnlocks.HasUnlocked("CH_Hero"));
				Assert.True(StoreSetup.Player.RideUnlocks.HasUnlocked("RI_Rocket"));
				Assert.False(s.PackView.IsShowing);
				Assert.True(StoreSetup.Player.purchasedAnyIAP.value);
				Assert.True(StoreSetup.Player.Packs.DidBuyPack(1));
				Assert.Empty(StoreSetup.Sheet.IAPPacks.GetActivePacksIdsForType(PackType.CharacterRide));

				PurchaseReceipt receipt = AppStoreService.StandInReceipts[AppStoreService.StandInReceipts.Count - 1];
				Assert.Equal(receipts + 1, AppStoreService.StandInReceipts.Count);
				Assert.Equal(product, receipt.ProductId);
				Assert.Contains(GameReceipts(), r => r.transactionId == receipt.TransactionId && r.productId == receipt.ProductId);
			}
			finally
			{
				belongings.Dispose();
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
			EngineLoop.StandInRun(2);
			AppStoreService.StandInSetPaymentsAllowed(false);
			try
			{
				s.PackView.OnPurchaseButtonClick();
				EngineLoop.StandInRun(5);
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

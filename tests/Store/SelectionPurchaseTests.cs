using Tests.Support;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Store
{
	/// <summary>
	/// Buying characters and rides on the selection screen, with the popups offered when the money
	/// is short.
	/// </summary>
	[Collection("Game")]
	public class SelectionPurchaseTests
	{
		public SelectionPurchaseTests(GameFixture fixture)
		{
			PlayerSetup.FinishTutorial();
		}

		/// <summary>
		/// A character not owned shows its buy buttons; buying it takes its sheet price once, and
		/// the unlock and the new selection are saved.
		/// </summary>
		[Fact]
		public void BuyCharacter_WithGold_CostsItsPrice_AndTheUnlockIsSaved()
		{
			using (new StoreSetup.Belongings())
			{
				SelectionScene s = SelectionScene.Open(SelectionType.Character);
				StoreSetup.SetMoney(600, 30);
				DataCharacter girl = StoreSetup.Sheet.Characters.GetCharacterByIdentifier("CH_Girl");
				Assert.Equal(500, (int)girl.goldCost);

				s.Tap("CH_Girl");
				Assert.False(s.StartView.activeSelf);
				Assert.True(s.BuyButtons.activeSelf);
				s.View.OnPurchaseSkinButtonClick("gold");
				EngineLoop.StandInRun(5);
				// Owned now, the diamonds button takes nothing more.
				s.View.OnPurchaseSkinButtonClick("diamonds");
				EngineLoop.StandInRun(5);

				// (A first character bought may add its achievement's diamonds.)
				Assert.Equal(100, StoreSetup.Gold);
				Assert.True(StoreSetup.Diamonds >= 30);
				Assert.True(s.StartView.activeSelf);
				Assert.Equal("CH_Girl", (string)StoreSetup.Player.CharacterSkinSelections.mainSelectedSkin.identifier);
				string saved = PlayerSetup.SavedPlayerJson();
				Assert.Contains("{\"identifier\":\"CH_Girl\",\"statOneUpgradeCounter\"", saved);
				Assert.Contains("\"CharacterSkinSelections\":{\"mainSelectedSkin\":{\"identifier\":\"CH_Girl\"}}", saved);
				Assert.False(s.InstantBuy.IsShowing);
			}
		}

		[Fact]
		public void BuyRide_ShortOfGold_OffersTheGoldPopupForTheShortfallInDiamonds()
		{
			SelectionScene s = SelectionScene.Open(SelectionType.Ride);
			StoreSetup.SetMoney(450, 30);

			s.Tap("RI_Rocket");
			s.View.OnPurchaseSkinButtonClick("gold");
			EngineLoop.StandInRun(2);

			// The rocket costs 2000 gold: 1550 are missing, at 100 gold a diamond.
			Assert.True(s.InstantBuy.IsShowing);
			Assert.Equal("1550", Scene.Get<Text>(s.InstantBuy, "goldAmountSubText").text);
			Assert.Equal("16", Scene.Get<Text>(s.InstantBuy, "diamondAmountInButtonText").text);
			Assert.True(Scene.Get<GameObject>(s.InstantBuy, "containerBuyWithDiamonds").activeSelf);
			Assert.Equal(450, StoreSetup.Gold);

			// Paying the diamonds gives exactly the missing gold.
			s.InstantBuy.OnPurchaseGoldButtonClick();
			EngineLoop.StandInRun(2);
			Assert.Equal(2000, StoreSetup.Gold);
			Assert.Equal(14, StoreSetup.Diamonds);
			Assert.False(s.InstantBuy.IsShowing);
		}

		[Fact]
		public void GoldPopup_WithTooFewDiamonds_SwitchesToTheDiamondOffer()
		{
			SelectionScene s = SelectionScene.Open(SelectionType.Character);
			StoreSetup.SetMoney(0, 3);

			s.Tap("CH_Hero");
			s.View.OnPurchaseSkinButtonClick("gold");
			EngineLoop.StandInRun(2);
			s.InstantBuy.OnPurchaseGoldButtonClick();
			EngineLoop.StandInRun(2);

			// 1500 gold would cost 15 diamonds: the gold popup closes and the store's diamond
			// offer opens, with nothing spent.
			Assert.False(s.InstantBuy.gameObject.activeSelf);
			Assert.True(s.StorePopup.IsShowing);
			Assert.Equal(0, StoreSetup.Gold);
			Assert.Equal(3, StoreSetup.Diamonds);
			Assert.False(StoreSetup.Player.CharacterUnlocks.HasUnlocked("CH_Hero"));
		}

		/// <summary>
		/// Short of diamonds, the store's diamond offer opens on the sheet's 50-diamond item with
		/// its video badge; its buy button hands that product to the channel billing, which
		/// answers unpaid, so nothing is given.
		/// </summary>
		[Fact]
		public void BuyCharacter_ShortOfDiamonds_OffersTheStoreDiamondPopup()
		{
			SelectionScene s = SelectionScene.Open(SelectionType.Character);
			StoreSetup.SetMoney(5000, 10);

			s.Tap("CH_Hero");
			s.View.OnPurchaseSkinButtonClick("diamonds");
			EngineLoop.StandInRun(2);

			Assert.True(s.StorePopup.IsShowing);
			Assert.False(s.InstantBuy.IsShowing);
			Assert.True(Scene.Get<GameObject>(s.StorePopup, "m_VideoGroup").activeSelf);
			using (GameLog log = new GameLog())
			{
				s.StorePopup.OnPurchaseButtonClick();
				EngineLoop.StandInRun(5);
				Assert.Contains("[UnityCallSDK] FreeGems: not paid", log.Messages);
			}
			Assert.Equal(10, StoreSetup.Diamonds);
			Assert.False(StoreSetup.Player.CharacterUnlocks.HasUnlocked("CH_Hero"));
		}
	}
}

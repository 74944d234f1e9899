using Tests.Support;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Store
{
	/// <summary>
	/// Choosing a skin and upgrading its stats on the selection screen's upgrade popup, at the
	/// prices of the data-sheet manager's upgrade models.
	/// </summary>
	[Collection("Game")]
	public class UpgradeTests
	{
		public UpgradeTests(GameFixture fixture)
		{
			PlayerSetup.FinishTutorial();
		}

		/// <summary>
		/// Upgrades stat (1 to 3) of the selected item through the popup, one level a purchase,
		/// until the model has no next level; returns the gold spent.
		/// </summary>
		private static int UpgradeToTop(SelectionScene s, string identifier, DataSelectableType type, int stat)
		{
			int spent = 0;
			UpgradeRecord record = UpgradeModel.GetUpgradeRecord(identifier, type, stat);
			while (record.nextUpgradeRecord != null)
			{
				int goldBefore = StoreSetup.Gold;
				s.View.ShowBoostView(stat);
				EngineLoop.StandInRun(2);
				Assert.True(s.Boost.IsShowing);
				Assert.Equal(record.goldCost.ToString(), Scene.Get<Text>(s.Boost, "textGoldPriceOne").text);
				Assert.Equal(record.upgradeLevel.ToString(), Scene.Get<Text>(s.Boost, "textLevelOld").text);
				Assert.Equal((record.upgradeLevel + 1).ToString(), Scene.Get<Text>(s.Boost, "textLevelNew").text);

				s.Boost.OnPurchaseGoldButtonClick();
				EngineLoop.StandInRun(2);

				UpgradeRecord upgraded = UpgradeModel.GetUpgradeRecord(identifier, type, stat);
				Assert.Equal(record.upgradeLevel + 1, upgraded.upgradeLevel);
				Assert.Equal(goldBefore - record.goldCost, StoreSetup.Gold);
				Assert.False(s.Boost.IsShowing);
				spent += record.goldCost;
				record = upgraded;
			}
			return spent;
		}

		/// <summary>
		/// The hero and the quad are bought at their prices, then every stat is upgraded to the
		/// top; maxing them reports their achievements, and nothing that counts as a payment.
		/// </summary>
		[Fact]
		public void BuySkin_ThenUpgradeEveryStatAtTheModelsPrices_UpToTheLastLevel()
		{
			using (new StoreSetup.Belongings())
			{
				StoreSetup.SetMoney(200000, 0);
				StoreSetup.Player.purchasedAnyIAP.value = false;
				SelectionScene s = SelectionScene.Open(SelectionType.Character);
				s.Tap("CH_Hero");
				s.View.OnPurchaseSkinButtonClick("gold");
				EngineLoop.StandInRun(2);
				Assert.Equal("CH_Hero", (string)StoreSetup.Player.CharacterSkinSelections.mainSelectedSkin.identifier);

				// Balance, boost and special of the hero start at level 2 of the twenty-level
				// models: 200 + 300 + ... + 1900 gold each.
				int spent = 1500;
				for (int stat = 1; stat <= 3; stat++)
				{
					spent += UpgradeToTop(s, "CH_Hero", DataSelectableType.Character, stat);
					Assert.Equal(20, UpgradeModel.GetUpgradeRecord("CH_Hero", DataSelectableType.Character, stat).upgradeLevel);
				}

				s.Tabs.OnTabButtonClick(1);
				EngineLoop.StandInRun(20);
				s.Tap("RI_Quad");
				s.View.OnPurchaseSkinButtonClick("gold");
				EngineLoop.StandInRun(2);
				spent += 600;
				Assert.Equal("RI_Quad", (string)StoreSetup.Player.RideSkinSelections.mainSelectedSkin.identifier);
				for (int stat = 1; stat <= 3; stat++)
				{
					spent += UpgradeToTop(s, "RI_Quad", DataSelectableType.Ride, stat);
					Assert.Equal(20, UpgradeModel.GetUpgradeRecord("RI_Quad", DataSelectableType.Ride, stat).upgradeLevel);
				}

				Assert.Equal(200000 - spent, StoreSetup.Gold);
				string saved = PlayerSetup.SavedPlayerJson();
				Assert.Contains("{\"identifier\":\"CH_Hero\",\"statOneUpgradeCounter\":18,\"statTwoUpgradeCounter\":18,\"statThreeUpgradeCounter\":18}", saved);
				Assert.Contains("{\"identifier\":\"RI_Quad\",\"statOneUpgradeCounter\":19,\"statTwoUpgradeCounter\":19,\"statThreeUpgradeCounter\":19}", saved);
				Assert.True(StoreSetup.Player.Achievements.DidCompleteAchievement(AchievementIdentifier.MaxOutACharacter));
				Assert.True(StoreSetup.Player.Achievements.DidCompleteAchievement(AchievementIdentifier.MaxOutARide));
				Assert.False(StoreSetup.Player.Achievements.DidCompleteAchievement(AchievementIdentifier.Special_GuacamoleMaster));
				Assert.False(StoreSetup.Player.purchasedAnyIAP.value);
			}
		}

		[Fact]
		public void Upgrade_ShortOfGold_ClosesThePopupAndOffersTheShortfall_WithoutUpgrading()
		{
			SelectionScene s = SelectionScene.Open(SelectionType.Ride);
			s.Tap("RI_Rocket");
			UpgradeRecord before = UpgradeModel.GetUpgradeRecord("RI_Rocket", DataSelectableType.Ride, 2);
			StoreSetup.SetMoney(before.goldCost - 150, 0);

			s.View.ShowBoostView(2);
			EngineLoop.StandInRun(2);
			s.Boost.OnPurchaseGoldButtonClick();
			EngineLoop.StandInRun(2);

			Assert.False(s.Boost.IsShowing);
			Assert.True(s.InstantBuy.IsShowing);
			Assert.Equal("150", Scene.Get<Text>(s.InstantBuy, "goldAmountSubText").text);
			Assert.Equal("2", Scene.Get<Text>(s.InstantBuy, "diamondAmountInButtonText").text);
			Assert.Equal(before.goldCost - 150, StoreSetup.Gold);
			Assert.Equal(before.upgradeLevel, UpgradeModel.GetUpgradeRecord("RI_Rocket", DataSelectableType.Ride, 2).upgradeLevel);
		}
	}
}

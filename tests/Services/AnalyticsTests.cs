using System.Collections.Generic;
using System.Linq;
using SelriNex.Unity.Helpers.GameData;
using Tests.Support;
using UnityEngine;
using Xunit;

namespace Tests.Services
{
	/// <summary>
	/// Analytics: the events a game action sends, with the values the game passes.
	/// </summary>
	[Collection("Game")]
	public class AnalyticsTests
	{
		public AnalyticsTests(GameFixture game)
		{
		}

		[Fact]
		public void ALevelUp_SendsTheNewLevel_AndItsRewardSendsTheWalletChange()
		{
			SocialTests.LoadMenu();
			PlayerData player = GameController.PlayerData;
			player.Experience.data.experience = 90;
			int gold = player.Currencies.currencyData.goldAmount;
			int diamonds = player.Currencies.currencyData.diamondAmount;
			int recorded = DaltavikEvents.StandInRecordedEvents.Count;
			using (GameLog log = new GameLog())
			{
				player.Experience.AddExperience(20);
				EngineLoop.StandInRun(2);

				List<DaltavikEvents.RecordedEvent> events = DaltavikEvents.StandInRecordedEvents.Skip(recorded).ToList();
				Assert.Equal(2, events.Single(e => e.Name == "player_level_up").Parameters["level"]);
				DaltavikEvents.RecordedEvent wallet = events.Single(e => e.Name == "wallet_inventory");
				Assert.Equal("Level Up", wallet.Parameters["reason"]);
				Assert.Equal("Menu", wallet.Parameters["location"]);
				List<TrackingCurrency> currencies = ((IEnumerable<TrackingCurrency>)wallet.Parameters["currencies"]).ToList();
				Assert.Contains(currencies, c => c.name == "Gold" && c.currentBalance == gold + 100 && c.delta == 100);
				Assert.Contains(currencies, c => c.name == "Diamond" && c.currentBalance == diamonds + 2 && c.delta == 2);

				Assert.Contains("[UREvents] level_up {level=2}", log.Messages);
				Assert.Contains("[UREvents] add_gold {amount=100, reason=Level Up, location=Menu}", log.Messages);
				Assert.Contains("[UREvents] add_diamond {amount=2, reason=Level Up, location=Menu}", log.Messages);
			}
		}

		[Fact]
		public void SpendingGold_SendsANegativeAmountWithTheItem_AndNoEarnEvent()
		{
			PlayerData player = GameController.PlayerData;
			player.Currencies.AddGold(500, DaltavikWalletUtil.Reason_Cheat, DaltavikWalletUtil.Location_Cheat, string.Empty, true, false);
			using (GameLog log = new GameLog())
			{
				Assert.True(player.Currencies.AddGold(-120, DaltavikWalletUtil.Reason_ItemBought, "Selection", "RI_Quad", true, false));
				Assert.Equal(new[] { "[UREvents] spend_gold {amount=-120, reason=" + DaltavikWalletUtil.Reason_ItemBought + ", location=Selection, item=RI_Quad}" }, log.Messages.Where(m => m.StartsWith("[UREvents]")));

				// More than the player has is refused, and sends nothing.
				int gold = player.Currencies.currencyData.goldAmount;
				Assert.False(player.Currencies.AddGold(-(gold + 1), DaltavikWalletUtil.Reason_ItemBought, "Selection", "RI_Quad", true, false));
				Assert.Single(log.Messages, m => m.StartsWith("[UREvents]"));
			}
		}
	}
}

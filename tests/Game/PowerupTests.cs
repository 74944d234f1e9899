using Tests.Support;
using UnityEngine;
using Xunit;

namespace Tests.Game
{
	/// <summary>
	/// The powerup screen a campaign level opens with: shield, coin doubler and super hero, and
	/// what each does in the race.
	/// </summary>
	[Collection("Game")]
	public class PowerupTests
	{
		private const string SHIELD = "PU_Shield";
		private const string COIN_DOUBLER = "PU_CoinDoubler";
		private const string SUPER_HERO = "PU_SuperHero";

		public PowerupTests(GameFixture fixture)
		{
		}

		private static PlayerData PlayerData
		{
			get { return RaceScene.PlayerData; }
		}

		private static void SetPowerupCount(string identifier, int count)
		{
			PlayerData.Powerups.AddPowerupCount(identifier, count - PlayerData.Powerups.GetPowerupCount(identifier), "Test", "Test", true, false);
		}

		private static void LockSuperHeroRide()
		{
			PlayerData.RideUnlocks.playerRideUnlocks.RemoveAll(r => r != null && r.identifier != null && r.identifier.Equals(Constants.SUPERHERO_BOY_RIDE_IDENTIFIER));
		}

		private static int TimesSelectedSuperHero
		{
			get { return PlayerData.PlayerSuperHeroPowerupSelection.TimesSelectedSuperHeroPowerup; }
			set { PlayerData.PlayerSuperHeroPowerupSelection.playerSuperHeroPowerupSelectionData.timesSelectedSuperHeroPowerup = value; }
		}

		/// <summary>
		/// A player who holds one shield and one coin doubler, has diamonds, has not bought the super
		/// hero and has not tried it yet.
		/// </summary>
		private static void GivePowerups()
		{
			PlayerSetup.FinishTutorial();
			SetPowerupCount(SHIELD, 1);
			SetPowerupCount(COIN_DOUBLER, 1);
			SetPowerupCount(SUPER_HERO, 0);
			LockSuperHeroRide();
			TimesSelectedSuperHero = 0;
			PlayerData.Currencies.AddDiamonds(10, "Test", "Test", string.Empty, true, false, true);
		}

		private static bool Shows(PowerupContainer container, string part)
		{
			return Scene.Get<GameObject>(container, part).activeSelf;
		}

		[Fact]
		public void PowerupScreen_UsesTheHeldShieldAndDoubler_AndASuperHeroTrialForDiamonds_AndTheRaceFeelsThem()
		{
			GivePowerups();
			string ownCharacter = PlayerData.CharacterSkinSelections.mainSelectedSkin.identifier;
			string ownRide = PlayerData.RideSkinSelections.mainSelectedSkin.identifier;
			int diamonds = PlayerData.Currencies.currencyData.diamondAmount;

			using (RaceScene race = RaceScene.StartCampaignLevel(1))
			{
				Assert.True(race.WaitForView(race.PowerupView));
				PowerupContainer shield = race.PowerupContainers[PowerupType.Shield];
				PowerupContainer doubler = race.PowerupContainers[PowerupType.CoinDoubler];
				PowerupContainer superHero = race.PowerupContainers[PowerupType.SuperHero];
				// The held ones are free to take; the super hero is a trial to buy.
				Assert.True(Shows(shield, "getFreeContainer"));
				Assert.Equal("1", Scene.Get<UnityEngine.UI.Text>(shield, "amountIndicatorText").text);
				Assert.True(Shows(doubler, "getFreeContainer"));
				Assert.False(Shows(superHero, "getFreeContainer"));
				Assert.True(Shows(superHero, "watchAdContainer") || Shows(superHero, "buyWithDiamondsContainer"));

				shield.OnPress_GetFree();
				doubler.OnPress_GetFree();
				superHero.OnPress_BuyWithDiamonds();

				Assert.Equal(0, PlayerData.Powerups.GetPowerupCount(SHIELD));
				Assert.Equal(0, PlayerData.Powerups.GetPowerupCount(COIN_DOUBLER));
				Assert.Equal(0, PlayerData.Powerups.GetPowerupCount(SUPER_HERO));
				Assert.Equal(diamonds - 2, (int)PlayerData.Currencies.currencyData.diamondAmount);
				Assert.Equal(1, TimesSelectedSuperHero);
				Assert.True(Shows(shield, "purchasedContainer") && Shows(doubler, "purchasedContainer") && Shows(superHero, "purchasedContainer"));
				Assert.True(race.Level.ShieldIsActive && race.Level.CoinDoublerIsActive && race.Level.SuperHeroPowerupIsActive);

				// The super hero races this level in its own character and ride.
				EngineLoop.StandInRun(3);
				Assert.Equal(Constants.SUPERHERO_CH_SEX, race.Player.CharInstance.CharData.Name);
				Assert.Equal(Constants.SUPERHERO_BOY_RIDE_IDENTIFIER, race.Player.RideInstance.rideIdentifier);

				// The race starts shielded, and the coin on the way counts twice.
				race.ContinueFromPowerups();
				Assert.True(race.Player.CharInstance.IsInvincible);
				Assert.True(race.Player.CharInstance.ShieldObject.activeSelf);
				Assert.True(race.Rider.ShieldCollider.gameObject.activeSelf);
				Assert.True(race.DriveUntil(() => race.Level.CoinsCollected > 0, 400));
				Assert.Equal(2, race.Level.CoinsCollected);

				// A crash under the shield is taken by the shield, which is gone a moment later.
				race.CrashHeadFirst();
				Assert.Equal(GameState.Playing, race.Level.GameState);
				Assert.True(race.Player.CharInstance.GetComponent<Animator>().enabled);
				EngineLoop.StandInRun(60);
				Assert.False(race.Level.ShieldIsActive);
				Assert.False(race.Player.CharInstance.IsInvincible);
				Assert.False(race.Rider.ShieldCollider.gameObject.activeSelf);
				race.CrashHeadFirst();
				Assert.True(race.WaitForView(race.GameOverView));
			}

			// Back in the menu the player has the own character and ride again.
			Assert.Equal(ownCharacter, (string)PlayerData.CharacterSkinSelections.mainSelectedSkin.identifier);
			Assert.Equal(ownRide, (string)PlayerData.RideSkinSelections.mainSelectedSkin.identifier);
		}

		[Fact]
		public void SuperHeroTrials_RunOut_ThenOnlyTheStoreOffersIt()
		{
			GivePowerups();
			TimesSelectedSuperHero = GameController.DataSheet.Settings.GetInt("superhero_free_trials");

			using (RaceScene race = RaceScene.StartCampaignLevel(1))
			{
				Assert.True(race.WaitForView(race.PowerupView));
				PowerupContainer superHero = race.PowerupContainers[PowerupType.SuperHero];
				Assert.False(PowerupType.SuperHero.HasTrialUsesLeft());
				Assert.True(Shows(superHero, "buyIAPContainer"));
				Assert.False(Shows(superHero, "watchAdContainer") || Shows(superHero, "buyWithDiamondsContainer") || Shows(superHero, "getFreeContainer"));
			}
		}

		[Fact]
		public void OnPowerupUsed_RefusesWhatIsNotHeldOrNotARacePowerup_AndDoesNotUseOneTwice()
		{
			GivePowerups();
			SetPowerupCount(SHIELD, 0);

			using (RaceScene race = RaceScene.StartCampaignLevel(1))
			{
				LevelManager level = race.Level;
				Assert.False(level.OnPowerupUsed(SHIELD, false));
				Assert.False(level.ShieldIsActive);
				Assert.False(level.OnPowerupUsed("PU_SuperTurbo", true));
				Assert.False(level.OnPowerupUsed("PU_Unknown", true));

				// A free one costs nothing; taking an active one again uses none.
				Assert.True(level.OnPowerupUsed(SHIELD, true));
				Assert.True(level.ShieldIsActive);
				Assert.True(level.OnPowerupUsed(COIN_DOUBLER, false));
				Assert.True(level.OnPowerupUsed(COIN_DOUBLER, false));
				Assert.Equal(0, PlayerData.Powerups.GetPowerupCount(COIN_DOUBLER));
				Assert.Equal(0, PlayerData.Powerups.GetPowerupCount(SHIELD));

				// Powerups last for the level: a restart keeps them.
				race.ContinueFromPowerups();
				level.ResetGame(true, false, false);
				Assert.True(level.ShieldIsActive && level.CoinDoublerIsActive);
				Assert.True(race.Player.CharInstance.IsInvincible);
			}
		}
	}
}

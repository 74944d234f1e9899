using Tests.Support;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests.Store
{
	/// <summary>
	/// Trying out a ride or character for one race after a rewarded ad, from the selection screen.
	/// </summary>
	[Collection("Game")]
	public class TryOutTests
	{
		public TryOutTests(GameFixture fixture)
		{
			PlayerSetup.FinishTutorial();
		}

		private static string ActiveScene
		{
			get { return SceneManager.GetActiveScene().name; }
		}

		/// <summary>
		/// The race the try-out starts is left for the menu again, as after a race; no menu is made,
		/// so the screens it would open are dropped.
		/// </summary>
		private static void BackToMenu()
		{
			Singleton<GameController>.Instance.NavigateToMainMenuFromGame();
			EngineLoop.StandInRun(3);
			StoreSetup.Player.navigateToToken = NavigateToType.None;
			StoreSetup.Player.navigateToTokenTwo = NavigateToType.None;
		}

		[Fact]
		public void TryOutRide_AfterAWatchedAd_RacesWithItOnce()
		{
			SelectionScene s = SelectionScene.Open(SelectionType.Ride);
			Assert.False(StoreSetup.Player.TryOuts.DidTryOutId("RI_Rocket"), "the rocket was not tried out before");
			string ride = StoreSetup.Player.RideSkinSelections.mainSelectedSkin.identifier;
			using (new StoreSetup.Belongings())
			{
				s.Tap("RI_Rocket");
				int races = StoreSetup.Player.NumberOfTimesStartedNormalRace;

				// No ad to watch: nothing is tried out.
				s.View.OnTryOutButtonClick();
				EngineLoop.StandInRun(2);
				Assert.False(StoreSetup.Player.TryOuts.DidTryOutId("RI_Rocket"));
				Assert.Equal(Constants.C_SCENE_MAINMENU, ActiveScene);

				DaltavikAds.StandInMakeNextRewardedAdWatched();
				s.View.OnTryOutButtonClick();
				EngineLoop.StandInRun(5);

				PlayerTryOutModel tryOuts = StoreSetup.Player.TryOuts;
				Assert.True(tryOuts.DidTryOutId("RI_Rocket"));
				Assert.Equal("RI_Rocket", (string)tryOuts.CurrentTryingOutIdentifier);
				Assert.Equal(ride, (string)tryOuts.previousIdentifier);
				Assert.Equal("RI_Rocket", (string)StoreSetup.Player.RideSkinSelections.mainSelectedSkin.identifier);
				Assert.Equal(races + 1, StoreSetup.Player.NumberOfTimesStartedNormalRace);
				Assert.Equal(Constants.C_SCENE_GAMEENDLESS, ActiveScene);
				Assert.Matches("\"triedOut\":\\[[^\\]]*\"RI_Rocket\"", PlayerSetup.SavedPlayerJson());
				BackToMenu();

				// The race over, the try-out ends: the ride chosen before is back, the rocket not owned.
				Assert.Equal(string.Empty, (string)tryOuts.CurrentTryingOutIdentifier);
				Assert.Equal(ride, (string)StoreSetup.Player.RideSkinSelections.mainSelectedSkin.identifier);
				Assert.False(StoreSetup.Player.RideUnlocks.HasUnlocked("RI_Rocket"));

				// The one trial is used: a second try-out asks for no ad and starts nothing.
				s = SelectionScene.Open(SelectionType.Ride);
				s.Tap("RI_Rocket");
				int adsAsked = DaltavikAds.StandInRewardedAdsRequested;
				s.View.OnTryOutButtonClick();
				EngineLoop.StandInRun(5);
				Assert.Equal(adsAsked, DaltavikAds.StandInRewardedAdsRequested);
				Assert.Equal(races + 1, StoreSetup.Player.NumberOfTimesStartedNormalRace);
				Assert.Equal(Constants.C_SCENE_MAINMENU, ActiveScene);
			}
		}
	}
}

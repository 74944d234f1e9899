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
			EngineLoop.Run(3);
			StoreSetup.Player.navigateToToken = NavigateToType.None;
			StoreSetup.Player.navigateToTokenTwo = NavigateToType.None;
		}

		[Fact]
		public void TryOutRide_AfterAWatchedAd_RacesWithItOnce()
		{
			SelectionScene s = SelectionScene.Open(SelectionType.Ride);
			Assert.False(StoreSetup.Player.TryOuts.DidTryOutId("RI_Rocket"), "the rocket was not tried out before");
			try
			{
				s.Tap("RI_Rocket");
				int races = StoreSetup.Player.NumberOfTimesStartedNormalRace;

				// No ad to watch: nothing is tried out.
				s.View.OnTryOutButtonClick();
				EngineLoop.Run(2);
				Assert.False(StoreSetup.Player.TryOuts.DidTryOutId("RI_Rocket"));
				Assert.Equal(Constants.C_SCENE_MAINMENU, ActiveScene);

				DaltavikAds.StandInMakeNextRewardedAdWatched();
				s.View.OnTryOutButtonClick();
				EngineLoop.Run(5);

				PlayerTryOutModel tryOuts = StoreSetup.Player.TryOuts;
				Assert.True(tryOuts.DidTryOutId("RI_Rocket"));
				Assert.Equal("RI_Rocket", (string)tryOuts.CurrentTryingOutIdentifier);
				// Every sheet item counts as owned, so tapping the rocket already made it the main
				// ride: the try-out replaces the rocket itself.
				Assert.Equal("RI_Rocket", (string)tryOuts.previousIdentifier);
				Assert.Equal("RI_Rocket", (string)StoreSetup.Player.RideSkinSelections.mainSelectedSkin.identifier);
				Assert.Equal(races + 1, StoreSetup.Player.NumberOfTimesStartedNormalRace);
				Assert.Equal(Constants.C_SCENE_GAMEENDLESS, ActiveScene);
				Assert.Matches("\"triedOut\":\\[[^\\]]*\"RI_Rocket\"", PlayerSetup.SavedPlayerJson());
				BackToMenu();

				// The one trial is used: a second try-out asks for no ad and starts nothing.
				s = SelectionScene.Open(SelectionType.Ride);
				s.Tap("RI_Rocket");
				int adsAsked = DaltavikAds.RewardedAdsRequested;
				s.View.OnTryOutButtonClick();
				EngineLoop.Run(5);
				Assert.Equal(adsAsked, DaltavikAds.RewardedAdsRequested);
				Assert.Equal(races + 1, StoreSetup.Player.NumberOfTimesStartedNormalRace);
				Assert.Equal(Constants.C_SCENE_MAINMENU, ActiveScene);
			}
			finally
			{
				// Nothing in the game ends a try-out; it is ended here so later tests start clear.
				StoreSetup.Player.TryOuts.CurrentTryingOutIdentifier = string.Empty;
			}
		}
	}
}

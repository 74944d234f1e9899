/*
 * Promo view that, before appearing, fills up to three header prize slots with the rewards for
 * ranks 1 to 3 in the daily challenge controller's current league, and reports its screen name
 * once shown. Its race button sets the player data navigation tokens to the daily challenge, then
 * either pops the linked main menu to its root or, with no menu linked, loads the main menu scene.
 */
using TSGUI;
using UnityEngine;

public class DailyChallengePromoViewController : TSViewController
{
	[Header("Header Prizes")]
	[SerializeField]private DailyPrizeObject firstprize;
	[SerializeField]private DailyPrizeObject secondprize;
	[SerializeField]private DailyPrizeObject thirdprize;

	[Header("Optional")]
	[SerializeField]private MainMenuViewController mainmenuViewController;

    private ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }
    private PlayerData PlayerData { get { return GameController.PlayerData; } }

    public override void ViewWillAppear(bool animated)
	{
		base.ViewWillAppear(animated);

		var league = Singleton<DailyChallengeController>.Instance.league;

		// Each slot is optional; an unassigned slot is skipped and its rank is not looked up.
		if (firstprize != null)
        {
            var reward = DataSheet.DailyChallengeRewards.GetRewardByRankAndLeague(1, league);
			firstprize.SetHeaderPrize(reward);
		}

        if (secondprize != null)
        {
            var reward = DataSheet.DailyChallengeRewards.GetRewardByRankAndLeague(2, league);
			secondprize.SetHeaderPrize(reward);
		}

        if (thirdprize != null)
        {
            var reward = DataSheet.DailyChallengeRewards.GetRewardByRankAndLeague(3, league);
			thirdprize.SetHeaderPrize(reward);
		}
	}

	public override void ViewDidAppear(bool animated)
	{
		base.ViewDidAppear(animated);

		UREvents.SetCurrentScreen("Daily Challenge Promo");
	}

	public void OnClickedRaceButton()
	{
        if (mainmenuViewController != null)
        {
            // Both branches set the tokens before navigating, resetting the second token to None.
            PlayerData.navigateToToken = NavigateToType.DailyChallenge;
            PlayerData.navigateToTokenTwo = NavigateToType.None;
            mainmenuViewController.PopToRootAndNavigateToOtherViewControllers();
        }
        else
        {
            PlayerData.navigateToToken = NavigateToType.DailyChallenge;
            PlayerData.navigateToTokenTwo = NavigateToType.None;
			// Without a linked menu the main menu scene is loaded with UI shown and the stockpile
			// not refilled.
			Singleton<GameController>.Instance.LoadMainMenuScene(fillStockpile: false, showUi: true, animateOnResponse: true);
		}
	}
}

/*
 * Popup listing daily challenge rewards. Before appearing it fills the top three header prizes and
 * picks a header sprite for the daily challenge controller's current league; after appearing it
 * reloads the reward table and reports its screen name.
 */
using TSGUI;
using UnityEngine;
using UnityEngine.UI;

public class DailyChallengeRewardsPopupViewController : TSViewController
{
	/// <summary>
	/// Optional; when unassigned the table is never reloaded.
	/// </summary>
	[SerializeField] private DailyChallengeRewardTableViewHandler dailychallengerewardTableviewHandler;

	[Header("Header Prizes")]
	[SerializeField]private DailyPrizeObject firstprize;
	[SerializeField]private DailyPrizeObject secondprize;
	[SerializeField]private DailyPrizeObject thirdprize;

	[Header("Images & Sprites")]
    [SerializeField] private Image headerImageObject;
    [SerializeField] private Sprite bronzeHeaderSprite;
    [SerializeField] private Sprite silverHeaderSprite;
    [SerializeField] private Sprite goldHeaderSprite;

    private ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }

    public override void ViewWillAppear(bool animated)
	{
		base.ViewWillAppear(animated);

		// The header is filled before the view appears, while the table reload waits until
		// ViewDidAppear.
		UpdateHeader();
	}

	public override void ViewDidAppear(bool animated)
	{
		base.ViewDidAppear(animated);

		UpdateTable();

		UREvents.SetCurrentScreen("Daily Challenge Rewards");
	}

	private void UpdateHeader()
	{
		var league = Singleton<DailyChallengeController>.Instance.league;

		// Same rank 1 to 3 lookups as the promo view; unassigned slots are skipped.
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

		// Bronze and Silver get their own sprites; every other league falls through to the gold
		// sprite.
		if (headerImageObject != null)
        {
			if (league == DailyChallengeLeague.Bronze)
			{
				headerImageObject.sprite = bronzeHeaderSprite;
			}
			else if (league == DailyChallengeLeague.Silver)
			{
				headerImageObject.sprite = silverHeaderSprite;
			}
			else
			{
				headerImageObject.sprite = goldHeaderSprite;
			}
        }
	}

	private void UpdateTable()
	{
		if (dailychallengerewardTableviewHandler != null)
		{
			dailychallengerewardTableviewHandler.ReloadData();
		}
	}
}

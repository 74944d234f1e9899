/*
 * Extends the multiple-rewards view with a rank label. SetRankText formats the localized
 * "your_rank_plus_number" text with the rank and does nothing when no label is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyChallengeRewardViewController : MultipleRewardsViewController
{
    [SerializeField]
    private Text yourRankText;

    private TSLocalization TSLocalization { get { return Singleton<TSLocalization>.Instance; } }

    public void SetRankText(int rank)
    {
        if (yourRankText == null)
        {
            return;
        }
        yourRankText.text = string.Format(TSLocalization.GetTranslation("your_rank_plus_number", true), rank);
    }
}

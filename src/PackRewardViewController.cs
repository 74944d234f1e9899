using UnityEngine;
using UnityEngine.UI;

public class PackRewardViewController : MultipleRewardsViewController
{
    [SerializeField]
    private Text textPackTitle = null;

    [SerializeField]
    private PackContentsDoubleLine ridesContainer = null;

    public void SetData(
        DataIAPPack rewardedPack)
    {
        ridesContainer.SetData(
            new PackContentsLineData(rewardedPack, true)
            );

        textPackTitle.text = TSLocalization.GetTranslation(rewardedPack.titleKey);
    }
}

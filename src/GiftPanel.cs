/*
 * Binds reward and cost data to the UI parts of one gift panel. SetRewards spreads a reward list
 * over several panels, and each panel picks its icon and amount text in SetReward, depending on
 * whether the reward value parses as an integer. SetSpriteValues must be called before
 * SetNoAdsCurrencyValues, which picks the gold or diamond cost icon from the stored sprites.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class GiftPanel 
{
    public GameObject ParentObj;
    public SpecialOfferTier GiftTierType;
    public Image RewardImg;
    public Image CostImg;
    public Text AmountText;
    public Text CostText;
    public Button WatchAdsButton;
    

    [HideInInspector]
    public string RewardType;
    
    private Sprite diamondIconSprite;
    private Sprite goldIconSprite;
    
    public void SetSpriteValues(Sprite diamondIconSprite, Sprite goldIconSprite)
    {
        this.diamondIconSprite = diamondIconSprite;
        this.goldIconSprite = goldIconSprite;
    }

    public void SetReward(SingleReward currentReward)
    {
        // A numeric rewardValue is an amount: the icon key becomes rewardType and the amount is
        // shown, so a value of "500" displays 500. Otherwise rewardValue itself is the key and the
        // text is blank, unless it equals the type, in which case 0 is shown.
        string rewardType = currentReward.rewardValue;
        int currencyAmount = 0;
        
        bool success = int.TryParse(currentReward.rewardValue, out currencyAmount);
        if (success)
        {
            rewardType = currentReward.rewardType;
        }

        RewardType = currentReward.rewardType;

        Sprite rewardIcon = RewardManager.GetSprite(SpriteSize.Large, currentReward.rewardType, rewardType);
        RewardImg.sprite = rewardIcon;

        if (AmountText != null)
        {
            if (currentReward.rewardType != rewardType)
            {
                AmountText.text = string.Empty;
            }
            else
            {
                AmountText.text = currencyAmount.ToString();
            }
        }
    }

    /// <summary>
    /// Fills the panels in order, one reward each; the panels past the last reward are hidden.
    /// </summary>
    public static void SetRewards(List<GiftPanel> panels, List<SingleReward> rewards)
    {
        for (int i = 0; i < panels.Count; i++)
        {
            GiftPanel panel = panels[i];
            if (panel == null)
            {
                continue;
            }

            // Rewards beyond the panel count are ignored, and null panels are skipped.
            bool hasReward = i < rewards.Count;
            if (panel.ParentObj != null)
            {
                panel.ParentObj.SetActive(hasReward);
            }
            if (hasReward)
            {
                panel.SetReward(rewards[i]);
            }
        }
    }

    public void SetNoAdsCurrencyValues(URCurrency currency)
    {
        Sprite currencyIcon = null;
        // Currency types other than gold and diamonds leave the icon null.
        switch (currency.currencyType)
        {
            case CurrencyType.Gold:
                currencyIcon = goldIconSprite;
                break;
            case CurrencyType.Diamonds:
                currencyIcon = diamondIconSprite;
                break;
       
        }

        // Native size is reapplied only when the sprite changes, so repeated calls with the same
        // currency keep the current size.
        bool setNative = CostImg.sprite != currencyIcon;
        CostImg.sprite = currencyIcon;
        if (setNative)
        {
            CostImg.SetNativeSize();
        }
		
		Debug.LogError("赋值的数量:"+currency.amount);
        CostText.text = currency.amount.ToString();
    }
}

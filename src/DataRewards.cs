/*
 * Pairs a reward identifier with the DataReward built from that raw row's amount columns and
 * other-prizes text, copied as is without unlock checks.
 */
using System;
using UnityEngine;

[System.Serializable]
public class DataRewards
{
  public string identifier;
  public DataReward rewardData;

  public DataRewards(RawDataSheet.RawRewardData raw)
  {
    identifier = raw.identifier;
    rewardData = new DataReward(raw.diamondAmount, raw.goldAmount, raw.xpAmount, raw.scoreAmount, raw.coinDoublerAmount, raw.shieldAmount, raw.superHeroAmount, raw.otherPrizes);
  }

  public bool ContainsContent(string contentIdentifier)
  {
    return rewardData.ContainsContentIdentifier(contentIdentifier);
  }
}

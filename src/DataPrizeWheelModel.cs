/*
 * Stores the loaded prize wheels and finds one by identifier with a linear scan. A spin resolves
 * in two steps: GetRandomPrizeIndex picks an option index by weight, and GetReward later turns a
 * PrizeOption carrying the wheel identifier and that index into a DataReward. Both log an error
 * and fall back to index 0 or null when the wheel or option is missing.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class DataPrizeWheelModel
{
  public List<DataPrizeWheel> data;

  public DataPrizeWheelModel()
      { }

  public DataPrizeWheelModel(List<DataPrizeWheel> data)
  {
    this.data = data;
  }

  public DataPrizeWheel GetById(string identifier)
  {
    for (int i = 0; i < data.Count; ++i)
    {
      if (data[i].spinIdentifier == identifier)
      {
        return data[i];
      }
    }

    return null;
  }

  public int GetRandomPrizeIndex(string identifier)
  {
    DataPrizeWheel wheel = GetById(identifier);

    if (wheel == null)
    {
      Debug.LogError(string.Format("Prizewheel \"{0}\" not found!", identifier));
      return 0;
    }

    if (wheel.options.Count != 8)
    {
      Debug.LogError("Need 8 options to calculate index");
      return 0;
    }

    int totalWeight = 0;
    for(int i = 0; i < 8; i++)
    {
      totalWeight += wheel.options[i].weight;
    }

    int rand = UnityEngine.Random.Range(0, totalWeight);

    // Example: weights 5, 5, 10 and five zeros give a total of 20 and rand in 0..19. Running
    // totals 5, 10, 20 map rand 0-4 to index 0, 5-9 to 1 and 10-19 to 2, and a zero-weight option
    // is never chosen.
    totalWeight = 0;
    for(int i = 0; i < 8; i++)
    {
      totalWeight += wheel.options[i].weight;

      if (totalWeight>rand)
      {
        return i;
      }
    }

    // Reached when every weight is zero, since no running total can then exceed rand.
    return 0;
  }

  public DataReward GetReward(PrizeOption prizeOption)
  {
    DataPrizeWheel wheel = GetById(prizeOption.PrizeWheelIdentifier);
    if (wheel == null)
    {
      Debug.LogError(string.Format("Prizewheel \"{0}\" not found!", prizeOption.PrizeWheelIdentifier));
      return null;
    }

    if (wheel.options.Count <= prizeOption.RewardedIndex)
    {
      Debug.LogError(string.Format("Prizewheel index out of range! wheel doesn't have {0} options!", prizeOption.RewardedIndex.ToString()));
      return null;
    }
    PrizeWheelOptionData option = wheel.options[prizeOption.RewardedIndex];
          
    DataReward dataReward = new DataReward(option);
    
    return dataReward;
  }
}

/*
 * Builds one quest definition from a raw datasheet row. It parses the type, duration and reward
 * type enums and resolves the quantity, which is either a fixed number or a min-max range rolled
 * once at construction.
 */
using System;
using UnityEngine;

[System.Serializable]
public class DataQuest
{
  public string identifier;

  public QuestType type;
  public string typeString;

  public string conditionIdentifier;

  public int requiredRank;

  public int quantity;

  public QuestDuration duration;

  public int rewardQuantity;

  public QuestRewardType rewardType;

  private const char C_SEPARATOR = '-';

  public DataQuest(RawDataSheet.RawDataQuest raw)
  {
    identifier = raw.identifier;

    type = EnumExtensions.ParseIdentifierEnum<QuestType>(raw.type);
    duration = EnumExtensions.ParseIdentifierEnum<QuestDuration>(raw.duration);
    rewardType = EnumExtensions.ParseIdentifierEnum<QuestRewardType>(raw.rewardType);
    conditionIdentifier = raw.conditionIdentifier;
    requiredRank = raw.requiredRank;
    rewardQuantity = raw.rewardQuantity;

    // Runs after identifier is assigned so the parse error can name the quest. A range is rolled
    // here, so two quests built from the same row can differ.
    ParseQuantityValue(raw.quantity);

    typeString = raw.type;
  }

  private void ParseQuantityValue(string value)
  {

    // The default of 1 survives only the malformed-range case. int.TryParse writes 0 on failure,
    // so a non-numeric value gives 0.
    quantity = 1; 

    if (value.Contains(C_SEPARATOR.ToString()))
    {
      string[] values = value.Split(C_SEPARATOR);

      if (values.Length != 2)
      {
        Debug.LogErrorFormat("Unable to parse quantity value for quest {0} , please check the datasheet!",identifier); 
        return;
      }

      int min = 0;
      int max = 1;

      int.TryParse(values[0], out min);
      int.TryParse(values[1], out max);

      // Range's int overload excludes max, hence max + 1: "3-7" yields 3 to 7 inclusive.
      quantity = UnityEngine.Random.Range(min, max + 1);
    }
    else
    {
      int tmp = 1;
      int.TryParse(value, out tmp);
      quantity = tmp;
    }



  }

}

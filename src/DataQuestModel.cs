/*
 * Holds the loaded quest definitions and finds one by identifier or by type with linear scans. The
 * scans skip null entries, return the first match and return null when nothing matches.
 */
using System;
using System.Collections.Generic;

[System.Serializable]
public class DataQuestModel
{
  public List<DataQuest> data = new List<DataQuest>();

  public DataQuestModel()
  { }

  public DataQuestModel(List<DataQuest> data)
  {
    this.data = data;
  }

  public DataQuest GetQuestById(string identifier)
  {

    for (int i = 0; i < data.Count; ++i)
    {
      DataQuest q = data[i];
      if (q == null)
      {
        continue;
      }

      if (q.identifier == identifier)
      {
        return q;
      }

    }
    return null;
  }

  public DataQuest GetQuestByType(QuestType type)
  {
    for (int i = 0; i < data.Count; ++i)
    {
      DataQuest q = data[i];

      if (q == null)
      {
        continue;
      }

      // Several quests may share a type; only the earliest in list order is returned.
      if (q.type == type)
      {
        return q;
      }
    }
    return null;
  }

}

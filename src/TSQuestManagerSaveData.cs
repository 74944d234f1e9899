using System;
using System.Collections.Generic;

/// <summary>
/// What every quest manager saves: its active quests, in list order. Games add their own fields in
/// a subclass.
/// </summary>
[Serializable]
public class TSQuestManagerSaveData<T> where T : TSQuestSaveData
{
	public List<T> quests = new List<T>();
}

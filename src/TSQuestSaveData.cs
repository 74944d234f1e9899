using System;

/// <summary>
/// What every saved quest holds: the identifier of its data-sheet record and its progress as a
/// fraction of the target (1 is done). Games add their own fields in a subclass.
/// </summary>
[Serializable]
public class TSQuestSaveData
{
	public string identifier;
	public float progress;
}

using System;
using System.Collections.Generic;
using static RawDataSheet;

/// <summary>
/// A breakable obstacle: the strength needed to break it and the score it gives.
/// </summary>
[Serializable]
public class DataDestructable
{
	public string identifier;

	public int strengthToBreak;

	public int score;

	public int trialScore;

	public DataDestructable(RawDataDestructable data)
	{
		identifier = data.identifier;
		strengthToBreak = data.strengthToBreak;
		score = data.score;
		trialScore = data.trialScore;
	}
}

[Serializable]
public class DataDestructableModel
{
	public List<DataDestructable> data = new List<DataDestructable>();

	public DataDestructableModel()
	{
	}

	public DataDestructableModel(List<DataDestructable> data)
	{
		this.data = data;
	}

	/// <summary>
	/// Zero for an identifier the sheet does not hold.
	/// </summary>
	public int GetStrengthById(string identifier)
	{
		DataDestructable destructable = data.FindSafe(i => i.identifier == identifier);
		return destructable == null ? 0 : destructable.strengthToBreak;
	}
}

/*
 * Menu entry for a pack cell, identified as "pack" plus its index, so index 3 gives "pack3".
 */
using System;

[Serializable]
public class DataSelectablePack : DataSelectable
{
	public int cellPackIndex { get; private set; }

	public DataSelectablePack(int cellPackIndex)
	{
		this.cellPackIndex = cellPackIndex;
		identifier = "pack" + cellPackIndex;
	}
}

/*
 * Common raw row fields: identifier is the text parsed into an enum, and index is the value tuning
 * updates use to find the row.
 */
using System;

[Serializable]
public abstract class DataSheetRecordRaw
{
	public string identifier;

	public int index;
}

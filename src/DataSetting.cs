/*
 * One key and value pair copied from a raw settings row, both kept as text.
 */
using System;
using static RawDataSheet;

[Serializable]
public class DataSetting
{
	public string key;

	public string value;

	public DataSetting(RawDataSetting data)
	{
		key = data.key;
		value = data.value;
	}
}

/*
 * Response pairing a datasheet identifier with its version, which stays -1 until set.
 */
using System;
using Newtonsoft.Json;

[Serializable]
public class DatasheetVersionResponse
{
	public int DatasheetVersion = -1;

	public string DatasheetIdentifier = string.Empty;
}

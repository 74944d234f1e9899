using System;

/// <summary>
/// The version file that sits beside a data sheet.
/// </summary>
[Serializable]
public class SavedDataSheetVersion
{
	public int SavedVersion;
}

using System;

/// <summary>
/// A language the game can be shown in: its name in the language table and its culture code
/// (for example "de-DE"). Two settings are equal when their codes are.
/// </summary>
[Serializable]
public class LanguageSetting
{
	public string languageName;

	public string languageString;

	public LanguageSetting(string languageName, string languageString)
	{
		this.languageName = languageName;
		this.languageString = languageString;
	}

	public override bool Equals(object obj)
	{
		LanguageSetting other = obj as LanguageSetting;
		return other != null && string.Equals(languageString, other.languageString, StringComparison.OrdinalIgnoreCase);
	}

	public override int GetHashCode()
	{
		return languageString == null ? 0 : languageString.ToLowerInvariant().GetHashCode();
	}

	public override string ToString()
	{
		return languageName + " (" + languageString + ")";
	}
}

using System;

/// <summary>
/// Ordinal prefix and suffix checks, which skip the culture-aware comparison of
/// string.StartsWith.
/// </summary>
public static class StringUtil
{
	public static bool StartsWithFast(this string str, string startsWith)
	{
		return StartsWithFast(str, startsWith, false);
	}

	public static bool StartsWithFast(this string str, string startsWith, bool ignoreCase)
	{
		if (str == null || startsWith == null)
		{
			return false;
		}
		return str.StartsWith(startsWith, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
	}

	public static bool EndsWithFast(this string str, string endsWith)
	{
		return EndsWithFast(str, endsWith, false);
	}

	public static bool EndsWithFast(this string str, string endsWith, bool ignoreCase)
	{
		if (str == null || endsWith == null)
		{
			return false;
		}
		return str.EndsWith(endsWith, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
	}
}

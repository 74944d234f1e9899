/*
 * String helpers. ObscuredStringUtil casts an ObscuredString to a plain string and forwards prefix
 * and suffix checks to StringUtil. StringExtensions turns sheet text into a bool and splits
 * comma-separated sheet cells.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

namespace StringExt
{
    public static class ObscuredStringUtil
    {
        public static bool StartsWithFast(this ObscuredString str, string startsWith)
        {
            // The cast gives the plain string value that StringUtil works on.
            var realstring = (string)str;
            return StringUtil.StartsWithFast(realstring, startsWith);
        }

        public static bool StartsWithFast(this ObscuredString str, string startsWith, bool ignoreCase)
        {
            var realstring = (string)str;
            return StringUtil.StartsWithFast(realstring, startsWith, ignoreCase);
        }

        public static bool EndsWithFast(this ObscuredString str, string endsWith)
        {
            var realstring = (string)str;
            return StringUtil.EndsWithFast(realstring, endsWith);
        }

        public static bool EndsWithFast(this ObscuredString str, string endsWith, bool ignoreCase)
        {
            var realstring = (string)str;
            return StringUtil.EndsWithFast(realstring, endsWith, ignoreCase);
        }
    }
}

public static class StringExtensions
{
	public const string TRUE_VALUE = "true";
	public const char SPLIT_CHAR = ',';

	/// <summary>
	/// Case-insensitive match against "true" only: "TRUE" gives true; "yes", "1", " true" with
	/// spaces, null and empty give false.
	/// </summary>
	public static bool ConvertToBool(this string value)
	{
		return string.IsNullOrEmpty(value) == false && string.Equals(value.ToLowerInvariant(), TRUE_VALUE) == true;
	}

	/// <summary>
	/// Splits on commas and trims each part: "a, b ,c" gives "a","b","c". An empty string gives one
	/// empty entry, and empty parts are kept.
	/// </summary>
	public static string[] DatasheetSplit(this string value)
	{
		string[] split = value.Split(SPLIT_CHAR);
		for (int i = 0; i < split.Length; i++)
		{
			split[i] = split[i].Trim();
		}

		return split;
	}
}

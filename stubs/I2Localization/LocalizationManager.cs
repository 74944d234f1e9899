// Stand-in for the localisation library (I2.Loc): LocalizationManager looks terms up in the game's language table and keeps the current language, raising its localize event when the language changes.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
	/// <summary>
	/// The table is the text asset "I2Languages" (Resources/I2Languages.json): the languages (name
	/// and code) and the terms, each with one translation per language, in the languages' order.
	/// For example:
	/// {
	///   "languages": [ { "name": "English", "code": "en" }, { "name": "German", "code": "de" } ],
	///   "terms": [ { "term": "common_buy_btn", "translations": [ "Buy", "Kaufen" ] } ]
	/// }
	/// </summary>
	public static class LocalizationManager
	{
		[Serializable]
		private class LanguageEntry
		{
			public string name;

			public string code;
		}

		[Serializable]
		private class TermEntry
		{
			public string term;

			public List<string> translations;
		}

		[Serializable]
		private class LanguageTable
		{
			public List<LanguageEntry> languages;

			public List<TermEntry> terms;
		}

		public delegate void OnLocalizeCallback();

		/// <summary>
		/// Raised when the current language changes.
		/// </summary>
		public static event OnLocalizeCallback OnLocalizeEvent;

		/// <summary>
		/// The PlayerPrefs key that keeps the chosen language between runs.
		/// </summary>
		private const string LanguagePrefsKey = "I2 Language";

		private static bool initialized;

		private static readonly List<LanguageEntry> languages = new List<LanguageEntry>();

		private static readonly Dictionary<string, List<string>> terms = new Dictionary<string, List<string>>();

		private static string currentLanguage = string.Empty;

		private static string currentLanguageCode = string.Empty;

		/// <summary>
		/// The name of the current language: the one chosen before (kept in PlayerPrefs) if the
		/// table has it, else the table's first. Setting a language the table lacks is ignored.
		/// </summary>
		public static string CurrentLanguage
		{
			get
			{
				InitializeIfNeeded();
				return currentLanguage;
			}
			set
			{
				InitializeIfNeeded();
				LanguageEntry entry = FindLanguage(value, true);
				if (entry != null)
				{
					SetLanguage(entry, true);
				}
			}
		}

		public static string CurrentLanguageCode
		{
			get
			{
				InitializeIfNeeded();
				return currentLanguageCode;
			}
		}

		/// <summary>
		/// Loads the table on first use.
		/// </summary>
		public static void InitializeIfNeeded()
		{
			if (initialized)
			{
				return;
			}
			initialized = true;
			LoadTable();
			LanguageEntry start = null;
			string saved = PlayerPrefs.GetString(LanguagePrefsKey, string.Empty);
			if (!string.IsNullOrEmpty(saved))
			{
				start = FindLanguage(saved, true);
			}
			if (start == null && languages.Count > 0)
			{
				start = languages[0];
			}
			if (start != null)
			{
				SetLanguage(start, false);
			}
		}

		private static void LoadTable()
		{
			languages.Clear();
			terms.Clear();
			TextAsset asset = Resources.Load<TextAsset>("I2Languages");
			if (asset == null)
			{
				Debug.LogWarning("I2 Localization: the language table I2Languages was not found; no language or term is known.");
				return;
			}
			LanguageTable table;
			try
			{
				table = JsonUtility.FromJson<LanguageTable>(asset.text);
			}
			catch (Exception e)
			{
				Debug.LogError("I2 Localization: the language table I2Languages could not be read: " + e.Message);
				return;
			}
			if (table == null)
			{
				return;
			}
			if (table.languages != null)
			{
				foreach (LanguageEntry entry in table.languages)
				{
					if (entry != null && !string.IsNullOrEmpty(entry.name))
					{
						languages.Add(entry);
					}
				}
			}
			if (table.terms != null)
			{
				foreach (TermEntry entry in table.terms)
				{
					if (entry == null || string.IsNullOrEmpty(entry.term))
					{
						continue;
					}
					terms[entry.term] = entry.translations ?? new List<string>();
				}
			}
		}

		private static void SetLanguage(LanguageEntry entry, bool save)
		{
			bool changed = currentLanguage != entry.name;
			currentLanguage = entry.name;
			currentLanguageCode = entry.code ?? string.Empty;
			if (!save)
			{
				return;
			}
			PlayerPrefs.SetString(LanguagePrefsKey, entry.name);
			if (changed && OnLocalizeEvent != null)
			{
				OnLocalizeEvent();
			}
		}

		/// <summary>
		/// By name, ignoring case; allowDiscardingRegion also matches "English (Canada)" to
		/// "English".
		/// </summary>
		private static LanguageEntry FindLanguage(string name, bool allowDiscardingRegion)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}
			foreach (LanguageEntry entry in languages)
			{
				if (string.Equals(entry.name, name, StringComparison.OrdinalIgnoreCase))
				{
					return entry;
				}
			}
			if (allowDiscardingRegion)
			{
				string baseName = WithoutRegion(name);
				foreach (LanguageEntry entry in languages)
				{
					if (string.Equals(WithoutRegion(entry.name), baseName, StringComparison.OrdinalIgnoreCase))
					{
						return entry;
					}
				}
			}
			return null;
		}

		private static string WithoutRegion(string name)
		{
			int bracket = name.IndexOfAny(new[] { '(', '[' });
			return (bracket > 0 ? name.Substring(0, bracket) : name).Trim();
		}

		/// <summary>
		/// By code, ignoring case; unless exactMatch, "en-US" also matches "en" and the other way.
		/// </summary>
		private static LanguageEntry FindByCode(string code, bool exactMatch)
		{
			if (string.IsNullOrEmpty(code))
			{
				return null;
			}
			foreach (LanguageEntry entry in languages)
			{
				if (string.Equals(entry.code, code, StringComparison.OrdinalIgnoreCase))
				{
					return entry;
				}
			}
			if (!exactMatch)
			{
				string baseCode = code.Split('-')[0];
				foreach (LanguageEntry entry in languages)
				{
					if (!string.IsNullOrEmpty(entry.code) && string.Equals(entry.code.Split('-')[0], baseCode, StringComparison.OrdinalIgnoreCase))
					{
						return entry;
					}
				}
			}
			return null;
		}

		public static List<string> GetAllLanguages()
		{
			InitializeIfNeeded();
			return languages.ConvertAll(l => l.name);
		}

		/// <summary>
		/// The code of a language name, or an empty string.
		/// </summary>
		public static string GetLanguageCode(string Language)
		{
			InitializeIfNeeded();
			LanguageEntry entry = FindLanguage(Language, true);
			return entry == null ? string.Empty : entry.code ?? string.Empty;
		}

		/// <summary>
		/// The name of the language with that code, or null.
		/// </summary>
		public static string GetLanguageFromCode(string Code, bool exactMatch = true)
		{
			InitializeIfNeeded();
			LanguageEntry entry = FindByCode(Code, exactMatch);
			return entry == null ? null : entry.name;
		}

		/// <summary>
		/// The translation of the term in the current language. An empty translation falls back to
		/// the first language that has one. An unknown term, or one with no translation at all,
		/// gives null. Text is returned as stored: no right-to-left reshaping is applied.
		/// </summary>
		public static string GetTranslation(string Term, bool FixForRTL = true)
		{
			InitializeIfNeeded();
			List<string> translations;
			if (string.IsNullOrEmpty(Term) || !terms.TryGetValue(Term, out translations))
			{
				return null;
			}
			LanguageEntry language = FindLanguage(currentLanguage, true);
			int index = language == null ? -1 : languages.IndexOf(language);
			if (index >= 0 && index < translations.Count && !string.IsNullOrEmpty(translations[index]))
			{
				return translations[index];
			}
			for (int i = 0; i < translations.Count && i < languages.Count; i++)
			{
				if (!string.IsNullOrEmpty(translations[i]))
				{
					return translations[i];
				}
			}
			return null;
		}
	}
}

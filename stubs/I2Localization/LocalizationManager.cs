// Stand-in for the localisation library (I2.Loc): LocalizationManager looks terms up in the game's language table and keeps the current language; Localize sets a text from a term.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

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
	/// A term may carry a category as a prefix ("Menu/common_buy_btn").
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

		private static readonly string[] rightToLeftCodes = { "ar", "arc", "dv", "fa", "ha", "he", "khw", "ks", "ku", "ps", "sd", "ur", "yi" };

		private static bool initialized;

		private static readonly List<LanguageEntry> languages = new List<LanguageEntry>();

		private static readonly Dictionary<string, List<string>> terms = new Dictionary<string, List<string>>();

		private static readonly List<string> termOrder = new List<string>();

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
			set
			{
				InitializeIfNeeded();
				LanguageEntry entry = FindByCode(value, false);
				if (entry != null)
				{
					SetLanguage(entry, true);
				}
			}
		}

		/// <summary>
		/// Whether the current language is written right to left.
		/// </summary>
		public static bool IsRight2Left
		{
			get { return IsRTL(CurrentLanguageCode); }
		}

		public static bool IsRTL(string code)
		{
			if (string.IsNullOrEmpty(code))
			{
				return false;
			}
			string baseCode = code.Split('-')[0].ToLowerInvariant();
			return Array.IndexOf(rightToLeftCodes, baseCode) >= 0;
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
			termOrder.Clear();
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
					if (!terms.ContainsKey(entry.term))
					{
						termOrder.Add(entry.term);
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
			if (changed)
			{
				LocalizeAll(true);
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

		public static List<string> GetAllLanguages(bool SkipDisabled = true)
		{
			InitializeIfNeeded();
			return languages.ConvertAll(l => l.name);
		}

		public static List<string> GetAllLanguagesCode(bool allowRegions = true, bool SkipDisabled = true)
		{
			InitializeIfNeeded();
			List<string> codes = new List<string>();
			foreach (LanguageEntry entry in languages)
			{
				string code = entry.code ?? string.Empty;
				if (!allowRegions)
				{
					code = code.Split('-')[0];
				}
				if (!codes.Contains(code))
				{
					codes.Add(code);
				}
			}
			return codes;
		}

		public static bool HasLanguage(string Language, bool AllowDiscartingRegion = true, bool Initialize = true, bool SkipDisabled = true)
		{
			InitializeIfNeeded();
			return FindLanguage(Language, AllowDiscartingRegion) != null;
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
		/// The terms in table order; with a category, those of that category ("Category/term").
		/// </summary>
		public static List<string> GetTermsList(string Category = null)
		{
			InitializeIfNeeded();
			if (string.IsNullOrEmpty(Category))
			{
				return new List<string>(termOrder);
			}
			return termOrder.FindAll(t => t.StartsWith(Category + "/", StringComparison.Ordinal));
		}

		/// <summary>
		/// The translation of the term in the current language (or overrideLanguage). An empty
		/// translation falls back to the first language that has one. An unknown term, or one
		/// with no translation at all, gives null. Text is returned as stored: no right-to-left
		/// reshaping and no parameters are applied.
		/// </summary>
		public static string GetTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true, bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null)
		{
			string translation;
			TryGetTranslation(Term, out translation, FixForRTL, maxLineLengthForRTL, ignoreRTLnumbers, applyParameters, localParametersRoot, overrideLanguage);
			return translation;
		}

		public static bool TryGetTranslation(string Term, out string Translation, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true, bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null)
		{
			InitializeIfNeeded();
			Translation = null;
			List<string> translations;
			if (string.IsNullOrEmpty(Term) || !terms.TryGetValue(Term, out translations))
			{
				return false;
			}
			LanguageEntry language = FindLanguage(string.IsNullOrEmpty(overrideLanguage) ? currentLanguage : overrideLanguage, true);
			int index = language == null ? -1 : languages.IndexOf(language);
			if (index >= 0 && index < translations.Count && !string.IsNullOrEmpty(translations[index]))
			{
				Translation = translations[index];
				return true;
			}
			for (int i = 0; i < translations.Count && i < languages.Count; i++)
			{
				if (!string.IsNullOrEmpty(translations[i]))
				{
					Translation = translations[i];
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Raises OnLocalizeEvent and updates every active Localize component.
		/// </summary>
		public static void LocalizeAll(bool Force = false)
		{
			foreach (Localize localize in UnityEngine.Object.FindObjectsOfType<Localize>())
			{
				localize.OnLocalize(Force);
			}
			if (OnLocalizeEvent != null)
			{
				OnLocalizeEvent();
			}
		}
	}

	/// <summary>
	/// Sets the text of the TMP_Text or Text on its object to the translation of its term when
	/// enabled and when the language changes. A term without translation leaves the text as it is.
	/// </summary>
	public class Localize : MonoBehaviour
	{
		public string mTerm = string.Empty;

		private string lastLocalizedLanguage;

		public string Term
		{
			get { return mTerm; }
			set { SetTerm(value); }
		}

		/// <summary>
		/// The term's translation set last, or null.
		/// </summary>
		public string FinalTranslation { get; private set; }

		private void OnEnable()
		{
			OnLocalize(false);
		}

		public void SetTerm(string primary)
		{
			mTerm = primary;
			OnLocalize(true);
		}

		/// <summary>
		/// Returns whether a text was set.
		/// </summary>
		public bool OnLocalize(bool Force = false)
		{
			string language = LocalizationManager.CurrentLanguage;
			if (!Force && lastLocalizedLanguage == language)
			{
				return false;
			}
			lastLocalizedLanguage = language;
			string translation = LocalizationManager.GetTranslation(mTerm);
			if (translation == null)
			{
				return false;
			}
			FinalTranslation = translation;
			TMP_Text tmp = GetComponent<TMP_Text>();
			if (tmp != null)
			{
				tmp.text = translation;
				return true;
			}
			Text text = GetComponent<Text>();
			if (text != null)
			{
				text.text = translation;
				return true;
			}
			return false;
		}
	}
}

using System;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

/// <summary>
/// The game's localisation, on top of the language table (I2.Loc's LocalizationManager). A term
/// resolves in the chosen language; a term that language lacks falls back to the first
/// language of the table that has it, and a term no language has gives the term itself. The
/// chosen language is kept between runs.
/// </summary>
public class TSLocalization : Singleton<TSLocalization>
{
	private readonly List<LanguageSetting> availableLanguages = new List<LanguageSetting>();

	/// <summary>
	/// The language the game is shown in.
	/// </summary>
	public EventVariable<TSLocalization, LanguageSetting> localizationSetting;

	/// <summary>
	/// Raised after the language changed, once the table's texts are in the new language.
	/// </summary>
	public event Action OnLocalizationUpdated;

	/// <summary>
	/// The languages of the table, in its order.
	/// </summary>
	public IList<LanguageSetting> AvailableLanguages
	{
		get { return availableLanguages.AsReadOnly(); }
	}

	private void Awake()
	{
		LocalizationManager.InitializeIfNeeded();
		List<string> names = LocalizationManager.GetAllLanguages();
		for (int i = 0; i < names.Count; i++)
		{
			availableLanguages.Add(new LanguageSetting(names[i], LocalizationManager.GetLanguageCode(names[i])));
		}
		localizationSetting = new EventVariable<TSLocalization, LanguageSetting>(this, CurrentLanguageSetting());
		LocalizationManager.OnLocalizeEvent += OnLocalize;
		if (GameController.debugMessagesActive)
		{
			Debug.Log("TSLocalization: language " + localizationSetting.value);
		}
	}

	public override void OnDestroy()
	{
		LocalizationManager.OnLocalizeEvent -= OnLocalize;
		base.OnDestroy();
	}

	/// <summary>
	/// The translation of term in the chosen language, falling back as the class tells.
	/// fixForRTL is handed to the table for right-to-left languages.
	/// </summary>
	public static string GetTranslation(string term, bool fixForRTL = true)
	{
		if (string.IsNullOrEmpty(term))
		{
			return string.Empty;
		}
		string translation = LocalizationManager.GetTranslation(term, fixForRTL);
		if (translation == null)
		{
			Debug.LogWarning("TSLocalization: no translation for term \"" + term + "\".");
			return term;
		}
		return translation;
	}

	/// <summary>
	/// Shows the game in the language with that culture code ("de-DE", or "de"). Returns false
	/// when the table has no such language.
	/// </summary>
	public bool SetLanguage(string languageString)
	{
		string languageName = LocalizationManager.GetLanguageFromCode(languageString, false);
		if (string.IsNullOrEmpty(languageName))
		{
			Debug.LogWarning("TSLocalization: no language " + languageString + ".");
			return false;
		}
		if (languageName != LocalizationManager.CurrentLanguage)
		{
			// The table raises its localize event, which updates localizationSetting.
			LocalizationManager.CurrentLanguage = languageName;
		}
		return true;
	}

	private LanguageSetting CurrentLanguageSetting()
	{
		return new LanguageSetting(LocalizationManager.CurrentLanguage, LocalizationManager.CurrentLanguageCode);
	}

	private void OnLocalize()
	{
		localizationSetting.value = CurrentLanguageSetting();
		if (OnLocalizationUpdated != null)
		{
			OnLocalizationUpdated();
		}
	}
}

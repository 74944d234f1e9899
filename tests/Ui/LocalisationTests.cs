using Tests.Support;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Ui
{
	/// <summary>
	/// Terms resolved in the chosen language over the language table, with its fall-backs.
	/// </summary>
	[Collection("Game")]
	public class LocalisationTests
	{
		[Fact]
		public void ATerm_ResolvesInTheChosenLanguage_FallsBackToTheFirstThatHasIt_ElseGivesTheTerm()
		{
			TSLocalization localization = Singleton<TSLocalization>.Instance;
			using (GameLog log = new GameLog())
			{
				try
				{
					int updates = 0;
					System.Action counted = () => updates++;
					localization.OnLocalizationUpdated += counted;

					Assert.True(localization.SetLanguage("de-DE"));
					localization.OnLocalizationUpdated -= counted;
					Assert.Equal(1, updates);
					Assert.Equal("de-DE", localization.localizationSetting.value.languageString);
					Assert.Equal("German", localization.localizationSetting.value.languageName);
					Assert.Equal("Kaufen", TSLocalization.GetTranslation("common_buy_btn"));
					// German lacks this one: the first language that has it.
					Assert.Equal("Ghost", TSLocalization.GetTranslation("generic_ghost_name_txt"));
					// No language has it: the term itself, with a warning.
					Assert.Equal("menu_no_such_term", TSLocalization.GetTranslation("menu_no_such_term"));
					Assert.True(log.Contains("no translation for term \"menu_no_such_term\""));
					Assert.Equal(string.Empty, TSLocalization.GetTranslation(null));
					// The choice is kept for the next run.
					Assert.Equal("German", PlayerPrefs.GetString("I2 Language"));

					Assert.True(localization.SetLanguage("en-US"));
					Assert.Equal("Buy", TSLocalization.GetTranslation("common_buy_btn"));
				}
				finally
				{
					localization.SetLanguage("en-US");
				}
			}
		}

		[Fact]
		public void SetLanguage_TakesABaseCode_RefusesAnUnknownOne_AndTheSettingsButtonStepsThroughTheTable()
		{
			TSLocalization localization = Singleton<TSLocalization>.Instance;
			int updates = 0;
			System.Action counted = () => updates++;
			try
			{
				localization.SetLanguage("en-US");
				localization.OnLocalizationUpdated += counted;
				// The language already shown: nothing changes.
				Assert.True(localization.SetLanguage("en-US"));
				Assert.Equal(0, updates);
				Assert.False(localization.SetLanguage("fr-FR"));
				Assert.Equal("en-US", localization.localizationSetting.value.languageString);
				Assert.True(localization.SetLanguage("de"));
				Assert.Equal("de-DE", localization.localizationSetting.value.languageString);
				Assert.Equal(1, updates);

				// The settings screen's language button: the next language, after the last the first.
				UiScene.FreshMenuScene();
				SettingsViewController settings = UiScene.View<SettingsViewController>("Settings");
				Text languageText = new GameObject("Language").AddComponent<Text>();
				Tests.Support.Scene.Set(settings, "languageText", languageText);
				settings.gameObject.SetActive(true);
				Assert.Equal(2, localization.AvailableLanguages.Count);
				settings.OnLanguageButtonClick();
				Assert.Equal("en-US", localization.localizationSetting.value.languageString);
				Assert.Equal("English", languageText.text);
				Assert.Equal("Level Creator", TSLocalization.GetTranslation("levelselect_levelcreator_btn"));
				settings.OnLanguageButtonClick();
				Assert.Equal("German", languageText.text);
				Assert.Equal("Level-Editor", TSLocalization.GetTranslation("levelselect_levelcreator_btn"));
				Assert.Equal(3, updates);
			}
			finally
			{
				localization.OnLocalizationUpdated -= counted;
				localization.SetLanguage("en-US");
			}
		}
	}
}

using Tests.Support;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Ui
{
	/// <summary>
	/// The game's localisation: the language chosen, from the settings screen, and its terms.
	/// </summary>
	[Collection("Game")]
	public class LocalisationTests
	{
		[Fact]
		public void SettingsButton_StepsThroughTheLanguages_ATermResolvesInTheChosenOne_AndAMissingTermGivesItself()
		{
			TSLocalization localization = Singleton<TSLocalization>.Instance;
			int updates = 0;
			System.Action counted = () => updates++;
			using (GameLog log = new GameLog())
			{
				try
				{
					localization.SetLanguage("en-US");
					localization.OnLocalizationUpdated += counted;
					// A language the table lacks is refused.
					Assert.False(localization.SetLanguage("fr-FR"));

					// The settings screen's language button: the next language, after the last the first.
					UiScene.FreshMenuScene();
					SettingsViewController settings = UiScene.View<SettingsViewController>("Settings");
					Text languageText = new GameObject("Language").AddComponent<Text>();
					Tests.Support.Scene.Set(settings, "languageText", languageText);
					settings.gameObject.SetActive(true);
					settings.OnLanguageButtonClick();
					Assert.Equal("de-DE", localization.localizationSetting.value.languageString);
					Assert.Equal("German", languageText.text);
					Assert.Equal(1, updates);
					Assert.Equal("Kaufen", TSLocalization.GetTranslation("common_buy_btn"));
					settings.OnLanguageButtonClick();
					Assert.Equal("English", languageText.text);
					Assert.Equal("Buy", TSLocalization.GetTranslation("common_buy_btn"));

					// A term the table lacks gives the term itself, with a warning.
					Assert.Equal("menu_no_such_term", TSLocalization.GetTranslation("menu_no_such_term"));
					Assert.True(log.Contains("no translation for term \"menu_no_such_term\""));
					Assert.Equal(string.Empty, TSLocalization.GetTranslation(null));
				}
				finally
				{
					localization.OnLocalizationUpdated -= counted;
					localization.SetLanguage("en-US");
				}
			}
		}
	}
}

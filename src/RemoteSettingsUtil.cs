/*
 * Caches game flags and values from Unity RemoteSettings in static properties. The static
 * constructor reads every key once on first use, then rereads all of them whenever RemoteSettings
 * raises Updated. Callers only read the properties and never fetch keys themselves. Each key has a
 * fallback for when it is absent, and the VIP values also depend on build type and platform.
 */
using UnityEngine;

public static class RemoteSettingsUtil
{
	const string SHOW_PROMO_BANNERS = "ShowPromoBanners";
	const string VIP_PROMOTION_AB_TEST = "VIPPromotionABTest";
	const string DISABLE_NEW_QUEST_NOTIFICATION = "DisableNewQuestNotification";
	const string DISABLE_QUEST_REWARD_NOTIFICATION = "DisableQuestRewardNotification";

	const string SHOW_VIP_KEY = "ShowVIP";
	const string SHOW_SUBSCRIPTION_ONLY = "ShowSubscriptionOnly";
	const string PROMOTYPES_ORDER_PER_LEVEL = "PromoTypesOrderPerLevel";

	const string DISABLE_DAILY_CHALLENGE_FOR_LANGUAGE_01 = "DisableDailyChallengeForLanguage_01";
	const string DISABLE_DAILY_CHALLENGE_FOR_LANGUAGE_02 = "DisableDailyChallengeForLanguage_02";
	const string DISABLE_DAILY_CHALLENGE_FOR_SEGMENT = "DisableDailyChallengeForSegment";

	const string DISABLE_LEVEL_EDITOR_FOR_LANGUAGE_01 = "DisableLevelEditorForLanguage_01";
	const string DISABLE_LEVEL_EDITOR_FOR_LANGUAGE_02 = "DisableLevelEditorForLanguage_02";
	const string DISABLE_LEVEL_EDITOR_FOR_SEGMENT = "DisableLevelEditorForSegment";

	const string ENABLE_GHOST_RACING_FOR_SEGMENT = "EnableGhostRacingForSegment";

	const string STARTERPACK_OFFER_DURATION = "StarterPackOfferDuration";
	/// <summary>
	/// Fallback for StarterPackOfferDurationInSeconds: 3600 seconds, which is one hour.
	/// </summary>
	const float STARTERPACK_OFFER_DEEFAULT_DURATION = 3600;

	const string STARTERPACK_OFFER_ENABLED_COUNTRIES = "StarterPackOfferEnabledCountries";
	const string STARTERPACK_OFFER_ENABLED_ALL_COUNTRIES = "StarterPackOfferEnabledForAllCountries";

	const string ENABLE_DIAMONDS_WATCH_AD = "EnableDiamondsWatchAd";
	const string ENABLE_DIAMONDS_OFFER_WALL = "EnableDiamondsOfferWall";

	const string DISABLE_POPUPS_WHEN_COMING_FROM_MAINMENU = "DisablePackPopupsWhenComingBackToMenu";
	const string DATASHEET_IDENTIFIER = "DatasheetIdentifier";

	const string NUMBER_OF_RACES_AFTER_ADS_ENABLED = "NumberOfRacesUntilAdsAreEnabled";
	const string IAP_PLAYERS_ARE_ABLE_TO_SEE_REWARD_ADS = "IAPPlayersAreAbleToSeeRewardAds";

	const string HOURS_UNTIL_DAILYQUEST_NOTIFICATION_TRIGGERS = "HoursUntilDailyQuestClaimYourRewardNotificationTriggers";

	/// <summary>
	/// Runs before the first access to any member. The initial read happens before the handler is
	/// attached, so values exist even if no update ever arrives.
	/// </summary>
	static RemoteSettingsUtil()
	{
		UpdateSettings();
		RemoteSettings.Updated += OnSettingsUpdated;
	}

	/// <summary>
	/// Setters are private, so values change only inside UpdateSettings.
	/// </summary>
	public static bool ShouldShowPromoBanner { get; private set; }
	public static bool ShouldPromoteVIPTest { get; private set; }
	public static bool ShouldScheduleNewQuestNotification { get; private set; }
	public static bool ShouldScheduleQuestRewardNotification { get; private set; }
	public static bool ShouldShowVIP { get; private set; }
	public static bool ShouldShowSubscriptionOnly { get; private set; }

	public static string PromoTypeOrderPerLevel { get; private set; }
	public static string DisableDailyChallengeForLanguage_01 { get; private set; }
	public static string DisableDailyChallengeForLanguage_02 { get; private set; }
	public static bool ShouldDisableDailyChallengeForSegment { get; private set; }

	public static string DisableLevelEditorForLanguage_01 { get; private set; }
	public static string DisableLevelEditorForLanguage_02 { get; private set; }
	public static bool ShouldDisableLevelEditorForSegment { get; private set; }

	public static bool ShouldEnableGhostPlayerForSegment { get; private set; }

	public static float StarterPackOfferDurationInSeconds { get; private set; }
	/// <summary>
	/// The country list is kept as one raw string; any splitting is left to its readers.
	/// </summary>
	public static string StarterPackOfferEnabledCountries { get; private set; }
	public static bool StarterPackOfferEnabledForAllCountries { get; private set; }

	public static bool ShouldEnableWatchAdForDiamonds { get; private set; }
	public static bool ShouldEnableOfferWallForDiamonds { get; private set; }

	public static bool DisablePopupsWhenComingFromMainMenu { get; private set; }
	public static string DataSheetIdentifier { get; private set; }

	public static int NumberOfRacesAfterAdsEnabled { get; private set; }

	public static bool iapPlayersAreAbleToSeeRewardsAds { get; private set; }

	public static int hoursUntilDailyQuestClaimYourRewardNotificationTriggers { get; private set; }

	private static void OnSettingsUpdated()
	{
		UpdateSettings();
	}

	/// <summary>
	/// Every refresh reads all keys again, not only the changed ones, so a key removed remotely
	/// falls back to its default on the next update.
	/// </summary>
	private static void UpdateSettings()
	{
		// Fallbacks differ by key: promo banners, ghost racing, the VIP test and the popup flag
		// default to true, the remaining bools read false when absent, and strings default to
		// empty.
		ShouldShowPromoBanner = RemoteSettings.GetBool(SHOW_PROMO_BANNERS, true);
		PromoTypeOrderPerLevel = RemoteSettings.GetString(PROMOTYPES_ORDER_PER_LEVEL, string.Empty);
		DisableDailyChallengeForLanguage_01 = RemoteSettings.GetString(DISABLE_DAILY_CHALLENGE_FOR_LANGUAGE_01, string.Empty);
		DisableDailyChallengeForLanguage_02 = RemoteSettings.GetString(DISABLE_DAILY_CHALLENGE_FOR_LANGUAGE_02, string.Empty);
		ShouldDisableDailyChallengeForSegment = RemoteSettings.GetBool(DISABLE_DAILY_CHALLENGE_FOR_SEGMENT, false);
		DisableLevelEditorForLanguage_01 = RemoteSettings.GetString(DISABLE_LEVEL_EDITOR_FOR_LANGUAGE_01, string.Empty);
		DisableLevelEditorForLanguage_02 = RemoteSettings.GetString(DISABLE_LEVEL_EDITOR_FOR_LANGUAGE_02, string.Empty);
		ShouldDisableLevelEditorForSegment = RemoteSettings.GetBool(DISABLE_LEVEL_EDITOR_FOR_SEGMENT, false);
		ShouldEnableGhostPlayerForSegment = RemoteSettings.GetBool(ENABLE_GHOST_RACING_FOR_SEGMENT, true);
		ShouldEnableWatchAdForDiamonds = RemoteSettings.GetBool(ENABLE_DIAMONDS_WATCH_AD, false);
		ShouldEnableOfferWallForDiamonds = RemoteSettings.GetBool(ENABLE_DIAMONDS_OFFER_WALL, false);
		StarterPackOfferDurationInSeconds = RemoteSettings.GetFloat(STARTERPACK_OFFER_DURATION, STARTERPACK_OFFER_DEEFAULT_DURATION);
		StarterPackOfferEnabledCountries = RemoteSettings.GetString(STARTERPACK_OFFER_ENABLED_COUNTRIES, string.Empty);
		StarterPackOfferEnabledForAllCountries = RemoteSettings.GetBool(STARTERPACK_OFFER_ENABLED_ALL_COUNTRIES, false);
		ShouldPromoteVIPTest = RemoteSettings.GetBool(VIP_PROMOTION_AB_TEST, true);
		// These keys name a disable switch, so the result is negated: an absent key reads false
		// and the notification is scheduled, while setting the key true turns it off.
		ShouldScheduleNewQuestNotification = !RemoteSettings.GetBool(DISABLE_NEW_QUEST_NOTIFICATION, false);
		ShouldScheduleQuestRewardNotification = !RemoteSettings.GetBool(DISABLE_QUEST_REWARD_NOTIFICATION, false);
		DisablePopupsWhenComingFromMainMenu = RemoteSettings.GetBool(DISABLE_POPUPS_WHEN_COMING_FROM_MAINMENU, true);
		DataSheetIdentifier = RemoteSettings.GetString(DATASHEET_IDENTIFIER, string.Empty);
		// These three calls pass no fallback, so an absent key gives 0 for the ints and false for
		// the bool.
		NumberOfRacesAfterAdsEnabled = RemoteSettings.GetInt(NUMBER_OF_RACES_AFTER_ADS_ENABLED);
		iapPlayersAreAbleToSeeRewardsAds = RemoteSettings.GetBool(IAP_PLAYERS_ARE_ABLE_TO_SEE_REWARD_ADS);

		hoursUntilDailyQuestClaimYourRewardNotificationTriggers = RemoteSettings.GetInt(HOURS_UNTIL_DAILYQUEST_NOTIFICATION_TRIGGERS);

		// VIP and subscription-only values apply only to PRO builds on iOS; on every other build
		// both are forced false, whatever the remote keys say.
		if (Constants.GAME_TYPE == GameType.PRO && Constants.OPERATING_TYPE == OperatingType.IOS)
		{
			// The fallback comes from the data sheet setting show_vip_button, so on that build
			// GameController.DataSheet must be loaded before this class is first touched and
			// before each update.
			ShouldShowVIP = RemoteSettings.GetBool(SHOW_VIP_KEY, GameController.DataSheet.Settings.GetBool("show_vip_button"));
			ShouldShowSubscriptionOnly = RemoteSettings.GetBool(SHOW_SUBSCRIPTION_ONLY, false);
		}
		else
		{
			ShouldShowVIP = false;
			ShouldShowSubscriptionOnly = false;
		}
	}
}

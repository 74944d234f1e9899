/// <summary>
/// Where the cross-promotion finds each promoted game: its video clip among the IP-specific
/// resources, and its page in the platform's app store.
/// </summary>
public static class CrossGameTypeExtensions
{
	private const string videoFolder = "CrossPromoVideos/";
	private const string appIdSettingPrefix = "crosspromo_app_id_";
	private const string androidStoreUrlFormat = "market://details?id={0}";
	private const string iosStoreUrlFormat = "itms-apps://itunes.apple.com/app/id{0}";

	/// <summary>
	/// The IP-specific resource path of the game's promo video, e.g. "CrossPromoVideos/USA".
	/// </summary>
	public static string GetVideoPath(this CrossGameType gameType)
	{
		return videoFolder + gameType.ToString();
	}

	/// <summary>
	/// The data-sheet setting that holds the game's app id in this platform's store, e.g.
	/// "crosspromo_app_id_1" for the game type numbered 1.
	/// </summary>
	public static string GetAppIdSettingKey(this CrossGameType gameType)
	{
		return appIdSettingPrefix + ((int)gameType).ToString();
	}

	/// <summary>
	/// The address of the game's store page on this platform (Android: the Play store, any other
	/// platform: the App Store), built from the app id in the data sheet's settings. Null when the
	/// sheet has no app id for the game.
	/// </summary>
	public static string GetStoreUrl(this CrossGameType gameType, DataSettingsModel settings)
	{
		if (gameType == CrossGameType.None || settings == null)
		{
			return null;
		}

		string appId = settings.Get(gameType.GetAppIdSettingKey());
		if (string.IsNullOrEmpty(appId))
		{
			return null;
		}

		string format = Constants.OPERATING_TYPE == OperatingType.Android ? androidStoreUrlFormat : iosStoreUrlFormat;
		return string.Format(format, appId);
	}
}

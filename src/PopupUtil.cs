/// <summary>
/// Holds the string identifiers of popups and static helpers that forward show and close requests
/// to the scene's PopupController singleton. Each Show overload passes true and fills the yes, no,
/// cancel and extra-action callback slots it has, leaving the others null. Close, CloseAll and
/// IsShowingAnyPopup check that the controller exists first, so they do nothing or report false
/// when no controller is in the scene.
/// </summary>
public class PopupUtil
{
	/// <summary>
	/// Popup identifiers, used as the first argument to Show and Close. Their naming styles differ,
	/// so they must be used exactly as written.
	/// </summary>
	public const string POPUP_INSTALL_CORRUPT = "installIsCorruptAndroid";
	public const string POPUP_ERROR_NO_INTERNET = "error_nointernet";
	public const string POPUP_ERROR_DOWNLOADING_MATCH = "failed_download_ghost";
	public const string POPUP_ERROR_GENERIC = "error_generic";
	public const string POPUP_ERROR_LEVEL_CREATOR_NOT_FOUND = "levelcreator_levelnotfound";
	public const string POPUP_ERROR_LEVEL_CREATOR_INVALID_KEY = "levelcreator_invalidkey";

	public const string POPUP_VIP_SUBSCRIPTION = "PopupVIPSubscription";
	public const string POPUP_PURCHASE_DIAMONDS = "purchase_notenoughdiamonds";
	public const string POPUP_PURCHASE_GOLD = "purchase_notenoughgold";
	public const string POPUP_FACEBOOK_CONNECT_REWARD_PREVIEW = "FacebookConnectRewardPreview";
	public const string POPUP_FACEBOOK_CONNECT_REWARD_GIVE = "FacebookConnectRewardGive";
	public const string POPUP_FACEBOOK_LOGIN_SUCCES = "facebook_login_success";
	public const string POPUP_FACEBOOK_LOGIN_FAILED = "facebook_login_failed";
	public const string POPUP_REPLACE_QUEST = "PopupReplaceQuest";
	public const string POPUP_PLAY_LEVEL = "PopupPlayLevelBefore";
	public const string POPUP_SAVED_LEVEL = "PopupLevelSaved";
	public const string POPUP_RATE_LEVEL = "PopupRateLevel";
	public const string POPUP_SHARE_LEVEL_WARNING = "share_warning";
	public const string POPUP_DOWNLOADING_MATCH = "downloading_match_with_x";

	public const string POPUP_DAILYCHALLENGE_ENDED = "dailychallenge_ended";
	public const string POPUP_SKIP_TUTORIAL = "PopupSkipTutorial";

    // Loadings 
    public const string POPUP_LOADING_MATCH_LIST = "multiplayer_loading_match_list";
	public const string POPUP_LOADING_LEVEL_CREATOR = "levelcreator_downloading";
	public const string POPUP_SOCIAL_LOGIN = "social_logging_in";

    // Updates
    public const string POPUP_UCL_APP_UPDATE = "PopupUCLAppUpdate";
    public const string POPUP_APP_UPDATE = "PopupAppUpdate";

    // IAP
    public const string POPUP_ERROR_IAP_PURCHASE_PENDING = "iap_error_existingpurchasepending";
    public const string POPUP_ERROR_IAP_PRODUCT_UNAVAILABLE = "iap_error_productunavailable";
    public const string POPUP_ERROR_IAP_PURCHASE_UNAVAILABLE = "iap_error_purchasingunavailable";
    public const string POPUP_ERROR_IAP_SAVE_FAILED = "iap_error_savefailed";

    #region Public functions

    /// <summary>
    /// onClose goes into the same argument slot that the three- and four-callback overloads use for
    /// onCancel.
    /// </summary>
    public static void Show(string identifier, System.Action onClose = null, bool animated = true)
	{
		SingleSceneSingleton<PopupController>.Instance.ShowNewPopup(identifier, true, null, null, onClose, null);
	}

	/// <summary>
	/// Yes/no form that supplies no close or cancel callback.
	/// </summary>
	public static void Show(string identifier, System.Action onYes, System.Action onNo, bool animated = true)
	{
		SingleSceneSingleton<PopupController>.Instance.ShowNewPopup(identifier, true, onYes, onNo, null, null);
	}

	public static void Show(string identifier, System.Action onYes, System.Action onNo, System.Action onCancel, bool animated = true)
	{
		SingleSceneSingleton<PopupController>.Instance.ShowNewPopup(identifier, true, onYes, onNo, onCancel, null);
	}

	/// <summary>
	/// The only overload that supplies the extra-action callback.
	/// </summary>
	public static void Show(string identifier, System.Action onYes, System.Action onNo, System.Action onCancel, System.Action onExtraAction, bool animated = true)
	{
		SingleSceneSingleton<PopupController>.Instance.ShowNewPopup(identifier, true, onYes, onNo, onCancel, onExtraAction);
	}

	/// <summary>
	/// Does nothing when no PopupController instance exists.
	/// </summary>
	public static void CloseAll(bool animated)
	{
		if (SingleSceneSingleton<PopupController>.Instance != null)
		{
			SingleSceneSingleton<PopupController>.Instance.CloseAllPopups(animated);
		}
	}

	/// <summary>
	/// actionType tells the controller which action closed the popup, and defaults to Close.
	/// </summary>
	public static void Close(string identifier, bool animated = true, PopupActionType actionType = PopupActionType.Close)
	{
		if (SingleSceneSingleton<PopupController>.Instance != null)
		{
			SingleSceneSingleton<PopupController>.Instance.ClosePopup(identifier, animated, actionType);
		}
	}

	/// <summary>
	/// Returns false both when there is no controller and when nothing is showing.
	/// </summary>
	public static bool IsShowingAnyPopup
	{
		get
		{
			return SingleSceneSingleton<PopupController>.Instance != null && SingleSceneSingleton<PopupController>.Instance.IsShowingAnyPopup;
		}
	}

	#endregion Public functions
}

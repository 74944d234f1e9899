/*
 * Labels a rate prompt with localized text and opens the game's store page for the platform.
 * OpenRateAppView records that the player rated, saving only the first time, then opens the store;
 * DeterminePromoPopup reads that flag to stop offering the Rate promo.
 */
using UnityEngine;
using UnityEngine.UI;

public class RateAppView : MonoBehaviour
{
	[SerializeField]
	private Text titleText;

	[SerializeField]
	private Text messageText;

	private void Awake()
	{
		string key = "rate_popup_ratebutton";
		string key2 = "menu_worldmap_popup_txt";
		if (titleText != null)
		{
			titleText.text = TSLocalization.GetTranslation(key).ToUpper();
		}
		if (messageText != null)
		{
			messageText.text = TSLocalization.GetTranslation(key2);
		}
	}

	public void OnRateButtonClick()
	{
		OpenRateAppView();
	}

	public static void OpenRateAppView()
	{
		if (GameController.PlayerData != null && !GameController.PlayerData.DidUserRateApp)
		{
			GameController.PlayerData.DidUserRateApp = true;
			Singleton<GameController>.Instance.SavePlayerData();
		}
		OpenAppStore();
	}

	public static void OpenAppStore()
	{
		if (Constants.OPERATING_TYPE == OperatingType.Android)
		{
			string text = Constants.C_APPID_ANDROID;
			Application.OpenURL($"market://details?id={text}");
			return;
		}
		// GAME_TYPE 0 selects the original iOS app id; any other value selects the USA one.
		string arg = (Constants.GAME_TYPE != 0) ? Constants.C_APPID_IOS_USA : Constants.C_APPID_IOS_ORIGINAL;
		Application.OpenURL($"itms-apps://itunes.apple.com/app/id{arg}");
	}

	public static bool IsNewRatingSupported()
	{
		return false;
	}
}

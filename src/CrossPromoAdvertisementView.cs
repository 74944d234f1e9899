using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The button of a cross-promoted game on the promo screen. Showing it for a game records that
/// the player has seen that game's promo; pressing it opens the game's store page, whose address
/// is the data sheet setting "crosspromo_url_" plus the game type.
/// </summary>
public class CrossPromoAdvertisementView : DataDrivenUI<CrossGameType>
{
	private const string UrlSettingPrefix = "crosspromo_url_";

	[SerializeField] private Image advertisementImage;

	protected override void OnValueChanged_Data(CrossGameType oldValue, CrossGameType newValue)
	{
		if (newValue == CrossGameType.None)
		{
			return;
		}
		if (advertisementImage != null)
		{
			Sprite sprite = URResources.Load<Sprite>(ResourceType.IP_SPECIFIC, "CrossPromo/" + newValue);
			if (sprite != null)
			{
				advertisementImage.sprite = sprite;
			}
		}
		PlayerData playerData = GameController.PlayerData;
		if (playerData != null && !playerData.DidUserSeeAppList.Contains(newValue))
		{
			playerData.DidUserSeeAppList.Add(newValue);
			Singleton<GameController>.Instance.SavePlayerData();
		}
	}

	public void OnAdvertisementButtonClick()
	{
		if (Data == CrossGameType.None || GameController.DataSheet == null)
		{
			return;
		}
		string url = GameController.DataSheet.Settings.Get(UrlSettingPrefix + Data.ToString().ToLowerInvariant());
		if (string.IsNullOrEmpty(url))
		{
			Debug.LogWarning("CrossPromoAdvertisementView: no store address for " + Data + ".");
			return;
		}
		Application.OpenURL(url);
	}
}

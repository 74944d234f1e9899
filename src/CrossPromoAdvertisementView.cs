using UnityEngine;

/// <summary>
/// The button of the cross-promotion screen that advertises another game. Clicking it opens the
/// game's store page and records that the player has looked at that game.
/// </summary>
public class CrossPromoAdvertisementView : MonoBehaviour
{
	private CrossGameType crossGameType = CrossGameType.None;

	public void SetData(CrossGameType gameType)
	{
		this.crossGameType = gameType;
	}

	/// <summary>
	/// Wired to the button. Does nothing before SetData, or when the data sheet has no app id for
	/// the game.
	/// </summary>
	public void OnAdvertisementClick()
	{
		string url = this.crossGameType.GetStoreUrl(GameController.DataSheet == null ? null : GameController.DataSheet.Settings);
		if (string.IsNullOrEmpty(url))
		{
			Debug.LogWarning("No store address for cross promotion of " + this.crossGameType);
			return;
		}

		PlayerData playerData = GameController.PlayerData;
		if (playerData != null && !playerData.DidUserSeeAppList.Contains(this.crossGameType))
		{
			playerData.DidUserSeeAppList.Add(this.crossGameType);
			Singleton<GameController>.Instance.SavePlayerData();
		}

		Application.OpenURL(url);
	}
}

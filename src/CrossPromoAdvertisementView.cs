using UnityEngine;

/// <summary>
/// The button of the cross-promotion screen that advertises another game. Showing it for a game
/// records that the player has seen that game; clicking it opens the game's store page.
/// </summary>
public class CrossPromoAdvertisementView : MonoBehaviour
{
	private CrossGameType crossGameType = CrossGameType.None;

	public void SetData(CrossGameType gameType)
	{
		this.crossGameType = gameType;
		PlayerData playerData = GameController.PlayerData;
		if (gameType != CrossGameType.None && playerData != null && !playerData.DidUserSeeAppList.Contains(gameType))
		{
			playerData.DidUserSeeAppList.Add(gameType);
			Singleton<GameController>.Instance.SavePlayerData();
		}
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
		Application.OpenURL(url);
	}
}

using System.Collections;
using UnityEngine;

/// <summary>
/// Puts the player's selected character and ride on the main menu's player. Until that is done
/// (or has given up after maxWaitSeconds of real time), IsWaitingForCompletion is set, and the
/// menu waits for it.
/// </summary>
public class MenuCharacterRideInitialization : MonoBehaviour
{
	[SerializeField] private float maxWaitSeconds = 5f;

	public static bool IsWaitingForCompletion { get; private set; }

	private void Awake()
	{
		IsWaitingForCompletion = true;
	}

	private void OnDestroy()
	{
		IsWaitingForCompletion = false;
	}

	private IEnumerator Start()
	{
		while (GameController.PlayerData == null || GameController.DataSheet == null || Player.PlayerReference == null)
		{
			yield return null;
		}
		// The player decides in its Start whether it is the menu player; its loads come after.
		yield return null;
		Player player = Player.PlayerReference;
		PlayerData playerData = GameController.PlayerData;
		player.InitByIds(playerData.CharacterSkinSelections.mainSelectedSkin.identifier, playerData.RideSkinSelections.mainSelectedSkin.identifier);
		float waited = 0f;
		while (player != null && !player.IsFullyInitialized && waited < maxWaitSeconds)
		{
			yield return null;
			waited += Time.unscaledDeltaTime;
		}
		if (player == null || !player.IsFullyInitialized)
		{
			Debug.LogWarning("MenuCharacterRideInitialization: the menu character and ride are not complete.");
		}
		IsWaitingForCompletion = false;
	}
}

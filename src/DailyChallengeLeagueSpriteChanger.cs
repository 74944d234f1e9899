/*
 * Keeps a UI image showing the sprite for the player's highest unlocked daily challenge league, or
 * the VIP sprite when the player has a VIP subscription and that sprite is assigned. Start waits
 * for player data, then subscribes to level updates and paints once. OnEnable repaints when the
 * controller's league differs from the last league painted, and OnDestroy unsubscribes.
 */
using System.Collections.Generic;
using TSGUI;
using UnityEngine;
using UnityEngine.UI;

public class DailyChallengeLeagueSpriteChanger : MonoBehaviour
{
	/// <summary>
	/// Scanned in order; the first pair whose league matches wins, and a league with no pair leaves
	/// the image unchanged.
	/// </summary>
	[SerializeField]private List<DailyChallengeSpritePair> dailyChallengeLeagueSprites = new List<DailyChallengeSpritePair>();

    [SerializeField] private Image image;
    [SerializeField] private Image textBackground;
    [SerializeField] private Sprite VIPSprite;

	/// <summary>
	/// League painted by the last non-VIP update; OnEnable compares against it to skip repaints
	/// that would change nothing.
	/// </summary>
	private DailyChallengeLeague lastSetLeague;

	private ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }
	private PlayerData PlayerData { get { return GameController.PlayerData; } }

	private System.Collections.IEnumerator Start()
	{
		// We need to wait until the GameController has been initialized and the PlayerData has been loaded
		// Otherwise we will break
		while (PlayerData == null)
		{
			yield return null;
		}

		PlayerExperienceModel.onUserLevelDataUpdated += OnPlayerLevelUpdate;
		UpdateSpriteBasedOnPlayerLevel(PlayerData.Experience.PlayerLevel);
	}

	private void OnEnable()
	{
		var highestUnlockedLeague = Singleton<DailyChallengeController>.Instance.league;
		// While player data is still loading this skips, and Start does the first paint once it
		// arrives.
		if (PlayerData != null && lastSetLeague != highestUnlockedLeague)
		{
			// Player might have dynamically unlocked a new league, so we need to update!
			UpdateSpriteBasedOnPlayerLevel(PlayerData.Experience.PlayerLevel);
		}
	}

	private void OnPlayerLevelUpdate(int playerLevel, float notused)
	{
		UpdateSpriteBasedOnPlayerLevel(playerLevel);
	}

	private void OnDestroy()
	{
		PlayerExperienceModel.onUserLevelDataUpdated -= OnPlayerLevelUpdate;
	}

	private void UpdateSpriteBasedOnPlayerLevel(int playerLevel)
	{
		// VIP takes precedence and returns early, so lastSetLeague and the label background keep
		// their previous values.
		if (PlayerData.HasVIPSubscription && VIPSprite != null)
        {
            image.sprite = VIPSprite;
			return;
        }
		var unlockedLastet = DailyChallengeModel.GetHighestUnlockedLeague();

		for (int i = 0; i < dailyChallengeLeagueSprites.Count; i++)
		{
			var pair = dailyChallengeLeagueSprites[i];
			if (pair.League == unlockedLastet)
			{
				image.sprite = pair.sprite;
                // The label background is optional both on this component and on each pair.
                if (textBackground != null && pair.labelBackground != null)
                {
                    textBackground.sprite = pair.labelBackground;
                }
				break;
			}
		}

		lastSetLeague = unlockedLastet;
	}
}

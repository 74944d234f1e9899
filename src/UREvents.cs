using System.Text;
using UnityEngine;

/// <summary>
/// The game's analytics events. The analytics service (DaltavikEvents) is called directly where it
/// has a matching event (level up, milestone, wallet, level download); the events here have none
/// there, so each is written to the log with its parameters.
/// </summary>
public static class UREvents
{
	#region Screens and buttons

	public static void SetCurrentScreen(string screenName)
	{
		Log("current_screen", "screen", screenName);
	}

	public static void TrackClickedMainMenuButton(string buttonName)
	{
		Log("main_menu_button_click", "button", buttonName);
	}

	public static void TrackFirstOpen()
	{
		Log("first_open");
	}

	public static void TrackLevelUp(int level)
	{
		Log("level_up", "level", level);
	}

	public static void TrackUnlockAchievement(string achievementName)
	{
		Log("unlock_achievement", "achievement", achievementName);
	}

	#endregion Screens and buttons

	#region Ads, purchases and currencies

	public static void TrackShowVideoAdEvent(string location)
	{
		Log("show_video_ad", "location", location);
	}

	public static void TrackIAPPurchase(string productId, string origin, string location)
	{
		Log("iap_purchase", "product", productId, "origin", origin, "location", location);
	}

	public static void TrackBoughtItemInPopup(string itemId, string origin, PopupEventType popupType)
	{
		Log("bought_item_in_popup", "item", itemId, "origin", origin, "popup", popupType);
	}

	public static void TrackPreviewPackPopupClick(string packId, string clickAction, string selectedIdentifier, string origin)
	{
		Log("preview_pack_popup_click", "pack", packId, "action", clickAction, "selected", selectedIdentifier, "origin", origin);
	}

	public static void TrackClickedSubscriptionPopup(string action)
	{
		Log("subscription_popup_click", "action", action);
	}

	public static void AddGoldEvent(int amount, string reason, string location)
	{
		Log("add_gold", "amount", amount, "reason", reason, "location", location);
	}

	public static void SpendGoldEvent(int amount, string reason, string location, string itemId)
	{
		Log("spend_gold", "amount", amount, "reason", reason, "location", location, "item", itemId);
	}

	public static void AddDiamondEvent(int amount, string reason, string location)
	{
		Log("add_diamond", "amount", amount, "reason", reason, "location", location);
	}

	public static void SpendDiamondEvent(int amount, string reason, string itemId, string location)
	{
		Log("spend_diamond", "amount", amount, "reason", reason, "item", itemId, "location", location);
	}

	#endregion Ads, purchases and currencies

	#region Selection and try-outs

	public static void TrackSelectedLockedRide(string rideName)
	{
		Log("selected_locked_ride", "ride", rideName);
	}

	public static void TrackSelectedLockedCharacter(string characterName)
	{
		Log("selected_locked_character", "character", characterName);
	}

	public static void TrackTryoutRide(string rideName, string reason)
	{
		Log("tryout_ride", "ride", rideName, "reason", reason);
	}

	public static void TrackTryoutCharacter(string characterName, string reason)
	{
		Log("tryout_character", "character", characterName, "reason", reason);
	}

	public static void TrackNormalGamePowerup(string powerup, bool afk)
	{
		Log("normal_game_powerup", "powerup", powerup, "afk", afk);
	}

	#endregion Selection and try-outs

	#region Daily quests and challenges

	public static void TrackCompletedDailyQuest(string questIdentifier)
	{
		Log("daily_quest_completed", "quest", questIdentifier);
	}

	public static void TrackClaimedDailyQuest(string questIdentifier)
	{
		Log("daily_quest_claimed", "quest", questIdentifier);
	}

	public static void TrackReplacedDailyQuest(string questIdentifier)
	{
		Log("daily_quest_replaced", "quest", questIdentifier);
	}

	public static void TrackDCSubmitScoreState(DC_SUBMITSCORE_STATUS state)
	{
		Log("dc_submit_score", "state", state);
	}

	public static void TrackDCFinishResults(WinState winState)
	{
		Log("dc_finish_results", "result", winState);
	}

	public static void TrackDCFailTimeoutClick(CLICK_DC_GAMEOVER click)
	{
		Log("dc_fail_timeout_click", "click", click);
	}

	public static void TrackDCFailNoCheckpointClick(CLICK_DC_GAMEOVER click)
	{
		Log("dc_fail_no_checkpoint_click", "click", click);
	}

	public static void TrackDCFailAfterCheckpointClick(CLICK_DC_GAMEOVER click)
	{
		Log("dc_fail_after_checkpoint_click", "click", click);
	}

	#endregion Daily quests and challenges

	/// <summary>
	/// Writes "[UREvents] name {key=value, ...}" from name and key, value pairs.
	/// </summary>
	private static void Log(string eventName, params object[] keysAndValues)
	{
		StringBuilder builder = new StringBuilder("[UREvents] ");
		builder.Append(eventName).Append(" {");
		for (int i = 0; i + 1 < keysAndValues.Length; i += 2)
		{
			if (i > 0)
			{
				builder.Append(", ");
			}
			builder.Append(keysAndValues[i]).Append('=').Append(keysAndValues[i + 1] == null ? "null" : keysAndValues[i + 1].ToString());
		}
		builder.Append('}');
		Debug.Log(builder.ToString());
	}
}

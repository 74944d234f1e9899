/*
 * Counts unscaled play time toward a super prize. Update adds frame time to an in-memory total and
 * moves it into saved player data every 10 seconds. Once saved plus unsaved time reaches the
 * target setting and the saved timestamp validates, the prize is marked ready. Claiming grants the
 * reward and resets the time. Nothing accumulates while the feature setting is off.
 */
using System;

public class SuperPrize : Singleton<SuperPrize>
{
	#region Member Variables

	private float unsavedTimePlaying = 0.0f;
	/// <summary>
	/// Set to 5 on pause, so the first five Update calls after resuming add no time.
	/// </summary>
	private int skipUpdateFramesBecausePause = 0;

	#endregion

	#region Public properties

	public bool IsSuperPrizeReady { get; private set; }

	#endregion

	#region MonoBehavior

	void Start()
	{
		ValidateTimestamp();
	}

	void OnApplicationPause(bool isPaused)
	{
		if (isPaused)
		{
			skipUpdateFramesBecausePause = 5;
		}
	}

	void OnApplicationFocus(bool isFocused)
	{
		if (isFocused)
		{
			ValidateTimestamp();
		}
	}

	void Update()
	{
		if (skipUpdateFramesBecausePause > 0)
		{
			skipUpdateFramesBecausePause--;
			return;
		}
		
		if (IsSuperPrizeReady)
		{
			return;
		}

		if (IsSuperPrizeEnabled == false)
		{
			return;
		}

		unsavedTimePlaying += UnityEngine.Time.unscaledDeltaTime;

		bool didSave = false;
		// Moves time into player data in 10-second chunks; at 60 fps this is about every 600
		// frames. Player data is saved on each chunk or on reaching the target.
		if (unsavedTimePlaying >= 10.0f)
		{
			PlayerData.SuperPrize.AddTime(unsavedTimePlaying);
			unsavedTimePlaying = 0.0f;

			didSave = true;
		}

		bool didReachSuperPrizeTime = CheckDidReachSuperPrizeTime();

		if (didSave || didReachSuperPrizeTime)
		{
			GameController.Instance.SavePlayerData();
		}
	}

	#endregion

	#region Prize check

	private bool CheckDidReachSuperPrizeTime()
	{
		if (IsSuperPrizeEnabled == false)
		{
			return false;
		}

		int superPrizeTargetTime = DataSheet.Settings.GetInt("super_prize_target_seconds");

		// The time we've been playing merged with the time we played from a previous session
		float currentTotalPlayingTime = PlayerData.SuperPrize.SuperPrizeTime + unsavedTimePlaying;

		if (currentTotalPlayingTime < superPrizeTargetTime)
		{
			return false;
		}

		if (ValidateTimestamp() == false)
		{
			return false;
		}

		IsSuperPrizeReady = true;

		return true;
	}

	/// <summary>
	/// Once the prize is ready, the saved time is not checked again. When the check fails, saved
	/// time is reset to zero and saved, and the prize is not granted.
	/// </summary>
	private bool ValidateTimestamp()
	{
		if (IsSuperPrizeReady)
		{
			// Timestamp has already been validated
			return true;
		}

		if (PlayerData.SuperPrize.ValidateSavedTime() == false)
		{
			PlayerData.SuperPrize.ResetTime();
			GameController.Instance.SavePlayerData();
			return false;
		}

		// The timestamp was valid
		return true;
	}
	#endregion

	#region Prize claim

	/// <summary>
	/// Grants the reward only when ready. Then it clears the ready flag and resets both saved and
	/// unsaved time, starting the next cycle.
	/// </summary>
	public bool ClaimSuperPrize(string location)
	{
		if (IsSuperPrizeReady == false)
		{
			return false;
		}

		DataRewards dataReward = DataSheet.Rewards.GetById("superprize_reward");
		SingleSceneSingleton<RewardManager>.Instance.Reward (RewardSource.SuperPrize, dataReward.rewardData, location, String.Empty);

		IsSuperPrizeReady = false;

		PlayerData.SuperPrize.ResetTime();
		unsavedTimePlaying = 0;

		return true;
	}

	public float GetTimeLeftForPrize()
	{
		int superPrizeTargetTime = DataSheet.Settings.GetInt("super_prize_target_seconds");
		float currentTotalPlayingTime = PlayerData.SuperPrize.SuperPrizeTime + unsavedTimePlaying;
		// Turns negative once play time passes the target: 3700 played against 3600 gives -100.
		return superPrizeTargetTime - currentTotalPlayingTime;
	}

	#endregion

	#region Cheat

	public void SuperPrizeTo10sCheat()
	{
		int superPrizeTargetTime = DataSheet.Settings.GetInt("super_prize_target_seconds");

		PlayerData.SuperPrize.ResetTime();
		// Leaves 10 seconds to go: a target of 600 stores 590.
		PlayerData.SuperPrize.AddTime(superPrizeTargetTime - 10);
		unsavedTimePlaying = 0;
	}

	#endregion

	#region Public static properties

	public static bool IsSuperPrizeEnabled
	{
		get { return DataSheet.Settings.GetBool("super_prize_enabled"); }
	}

	#endregion

	#region Computed properties

	private static ParsedDataSheet DataSheet
	{
		get { return GameController.DataSheet; }
	}

	private static PlayerData PlayerData
	{
		get { return GameController.PlayerData; }
	}

	#endregion	
}

/*
 * Links game achievement identifiers to the platform social achievements API. Each public call
 * runs a coroutine that authenticates through SocialAuth and loads the platform achievement list
 * if it is not already cached, waiting up to ten seconds. Progress is saved in player data first,
 * with the reward granted at 100, and is then reported to the platform. Completion checks read the
 * cached list.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class SocialAchievements : Singleton<SocialAchievements>
{
	private List<IAchievement> achievements;

	private bool didAchievementLoadFail;

	private bool areAchievementsLoaded => achievements != null;

	private PlayerData PlayerData => GameController.PlayerData;

	private ParsedDataSheet DataSheet => GameController.DataSheet;

	private void OnAchievementsLoaded(IAchievement[] data)
	{
		achievements = new List<IAchievement>(data);
	}

	public void LoadAchievements(Action<bool> callback = null)
	{
		StartCoroutine(AuthenticateAndLoadAchievementsRoutine(false, callback));
	}

	public void SetAchievementProgress(AchievementIdentifier identifier, double progress = 100.0)
	{
		string value;
		if (DataSheetManager.AchievementModel.TryGetSocialIdentifier(identifier, out value))
		{
			PlayerAchievementModel playerAchievements = GameController.PlayerData.Achievements;
			// Achievements already completed locally are skipped, so the reward is granted only
			// once and nothing is reported again.
			if (!playerAchievements.DidCompleteAchievement(identifier))
			{
				playerAchievements.SetAchievementProgress(identifier, (ObscuredDouble)progress);
				if (progress >= 100.0)
				{
					playerAchievements.GiveAchievementReward(identifier);
				}
				StartCoroutine(AuthenticateAndLoadAchievementsRoutine(false, delegate(bool success)
				{
					if (success)
					{
						Social.ReportProgress(value, progress, delegate
						{
						});
					}
				}));
			}
		}
	}

	public void DidCompletedAchievement(AchievementIdentifier identifier, Action<bool> callback)
	{
		string value;
		if (!DataSheetManager.AchievementModel.TryGetSocialIdentifier(identifier, out value))
		{
			// An unmapped identifier reports false at once, without authenticating.
			callback(false);
		}
		else
		{
			StartCoroutine(AuthenticateAndLoadAchievementsRoutine(false, delegate(bool success)
			{
				if (!success)
				{
					callback(false);
				}
				else
				{
					IAchievement achievement = achievements.FindSafe((IAchievement i) => i.id == value);
					// A missing entry or progress below 100 gives false.
					callback((achievement != null && achievement.percentCompleted >= 100.0) ? true : false);
				}
			}));
		}
	}

	private System.Collections.IEnumerator AuthenticateAndLoadAchievementsRoutine(bool forced, Action<bool> callback)
	{
		bool isAuthenticated = false;
		// When Authenticate skips and returns null, its callback has already run, so yielding null
		// only waits one frame.
		yield return Singleton<SocialAuth>.Instance.Authenticate(forced, delegate(bool success)
		{
			isAuthenticated = success;
		});
		// Failed authentication ends the routine with false before any loading.
		if (!isAuthenticated)
		{
			callback?.Invoke(false);
			yield break;
		}
		if (!areAchievementsLoaded)
		{
			Social.LoadAchievements(OnAchievementsLoaded);
			float timeout = 10f;
			// Unscaled time keeps the timeout running while the game is paused; if nothing arrives
			// within ten seconds the callback receives false.
			while (timeout > 0f && !areAchievementsLoaded)
			{
				timeout -= Time.unscaledDeltaTime;
				yield return null;
			}
		}
		callback?.Invoke(areAchievementsLoaded);
	}
}

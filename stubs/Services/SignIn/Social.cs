// Stand-in for the platform sign-in service behind Social (UnityEngine.Social): a local user that
// signs in, the game's achievements with the progress it reports, and its scores, kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		public static ILocalUser localUser
		{
			get { return LocalPlatform.user; }
		}

		/// <summary>
		/// The stand-in's own (not in the engine): while false, sign-in answers false and the local
		/// user is signed out; true lets sign-in succeed again.
		/// </summary>
		public static void StandInSetSignInAvailable(bool available)
		{
			LocalPlatform.signInAvailable = available;
			if (!available)
			{
				LocalPlatform.user.SignOut();
			}
		}

		/// <summary>
		/// Progress is a percentage; an achievement keeps the highest progress reported and is
		/// completed at 100.
		/// </summary>
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (!SignedIn("ReportProgress") || string.IsNullOrEmpty(achievementID))
			{
				Answer(callback, false);
				return;
			}
			LocalAchievement achievement = LocalPlatform.achievements.FirstOrDefault(a => a.id == achievementID);
			if (achievement == null)
			{
				achievement = new LocalAchievement { id = achievementID };
				LocalPlatform.achievements.Add(achievement);
			}
			if (progress > achievement.percentCompleted)
			{
				achievement.percentCompleted = Math.Min(progress, 100.0);
			}
			Answer(callback, true);
		}

		/// <summary>
		/// Answers with the game's achievements and their progress, unreported ones at 0% (none when
		/// not signed in).
		/// </summary>
		public static void LoadAchievements(Action<IAchievement[]> callback)
		{
			IAchievement[] loaded = SignedIn("LoadAchievements")
				? LocalPlatform.achievements.Select(a => (IAchievement)a.Copy()).ToArray()
				: new IAchievement[0];
			if (callback != null)
			{
				callback(loaded);
			}
		}

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			if (!SignedIn("ReportScore") || string.IsNullOrEmpty(board))
			{
				Answer(callback, false);
				return;
			}
			LocalPlatform.scores.Add(new LocalScore
			{
				order = LocalPlatform.scores.Count,
				leaderboardID = board,
				value = score,
				userID = LocalPlatform.user.id
			});
			Answer(callback, true);
		}

		public static ILeaderboard CreateLeaderboard()
		{
			return new LocalLeaderboard();
		}

		/// <summary>
		/// Answers with the profiles of the known users among the ids: the local user is the only
		/// one this service knows.
		/// </summary>
		public static void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
		{
			List<IUserProfile> profiles = new List<IUserProfile>();
			if (SignedIn("LoadUsers") && userIDs != null && userIDs.Contains(LocalPlatform.user.id))
			{
				profiles.Add(LocalPlatform.user.Profile());
			}
			if (callback != null)
			{
				callback(profiles.ToArray());
			}
		}

		/// <summary>
		/// There is no platform screen to open: the achievements are written to the log.
		/// </summary>
		public static void ShowAchievementsUI()
		{
			Debug.Log("Social.ShowAchievementsUI: no achievements screen; " + LocalPlatform.achievements.Count + " achievement(s) reported");
		}

		private static bool SignedIn(string call)
		{
			if (LocalPlatform.user.authenticated)
			{
				return true;
			}
			Debug.LogWarning("Social." + call + ": the local user must sign in first");
			return false;
		}

		private static void Answer(Action<bool> callback, bool success)
		{
			if (callback != null)
			{
				callback(success);
			}
		}
	}
}

// Stand-in for the sign-in service behind Social: one local user, the game's achievements with the
// progress it reports, and its scores, kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SocialPlatforms
{
	internal sealed class LocalUserProfile : IUserProfile
	{
		public string userName { get; internal set; }

		public string id { get; internal set; }
	}

	/// <summary>
	/// The user of this machine. Signing in succeeds while sign-in is available.
	/// </summary>
	internal sealed class LocalUser : ILocalUser
	{
		private bool signedIn;

		public string userName
		{
			get { return signedIn ? LocalName() : string.Empty; }
		}

		public string id
		{
			get { return signedIn ? "local-" + LocalName() : string.Empty; }
		}

		public bool authenticated
		{
			get { return signedIn; }
		}

		public void Authenticate(Action<bool, string> callback)
		{
			signedIn = LocalPlatform.signInAvailable;
			if (callback != null)
			{
				callback(signedIn, signedIn ? null : "Sign-in is not available");
			}
		}

		internal void SignOut()
		{
			signedIn = false;
		}

		internal IUserProfile Profile()
		{
			return new LocalUserProfile { id = id, userName = userName };
		}

		private static string LocalName()
		{
			return string.IsNullOrEmpty(Environment.UserName) ? "Player" : Environment.UserName;
		}
	}

	internal sealed class LocalAchievement : IAchievement
	{
		public string id { get; set; }

		public double percentCompleted { get; set; }

		internal LocalAchievement Copy()
		{
			return new LocalAchievement { id = id, percentCompleted = percentCompleted };
		}
	}

	internal sealed class LocalScore : IScore
	{
		internal long order;

		public string leaderboardID { get; set; }

		public long value { get; set; }

		public string userID { get; internal set; }

		public int rank { get; internal set; }

		internal LocalScore Ranked(int newRank)
		{
			return new LocalScore { order = order, leaderboardID = leaderboardID, value = value, userID = userID, rank = newRank };
		}
	}

	internal sealed class LocalLeaderboard : ILeaderboard
	{
		private IScore[] loadedScores = new IScore[0];

		private IScore loadedLocalScore;

		public LocalLeaderboard()
		{
			range = new Range(1, 10);
			userScope = UserScope.Global;
			timeScope = TimeScope.AllTime;
		}

		public string id { get; set; }

		public UserScope userScope { get; set; }

		public Range range { get; set; }

		public TimeScope timeScope { get; set; }

		public IScore localUserScore
		{
			get { return loadedLocalScore ?? new LocalScore { leaderboardID = id, userID = LocalPlatform.user.id }; }
		}

		public IScore[] scores
		{
			get { return loadedScores; }
		}

		/// <summary>
		/// Fills scores with the ranks in range (rank 1 is the highest value), over all users and
		/// all time (the scopes the game sets), and localUserScore with the local user's entry.
		/// </summary>
		public void LoadScores(Action<bool> callback)
		{
			if (!LocalPlatform.user.authenticated || string.IsNullOrEmpty(id))
			{
				if (!LocalPlatform.user.authenticated)
				{
					Debug.LogError("Leaderboard.LoadScores: the local user must sign in first");
				}
				if (callback != null)
				{
					callback(false);
				}
				return;
			}
			List<LocalScore> ranked = LocalPlatform.Ranked(id);
			int first = Math.Max(range.from, 1);
			int count = range.count > 0 ? range.count : ranked.Count;
			loadedScores = ranked.Where(s => s.rank >= first && s.rank < first + count).Cast<IScore>().ToArray();
			loadedLocalScore = ranked.FirstOrDefault(s => s.userID == LocalPlatform.user.id);
			if (callback != null)
			{
				callback(true);
			}
		}
	}

	/// <summary>
	/// What the service keeps: the local user, the game's achievements and every score it reported.
	/// </summary>
	internal static class LocalPlatform
	{
		internal static readonly LocalUser user = new LocalUser();

		internal static bool signInAvailable = true;

		/// <summary>
		/// The achievements the game has on the platform (the social ids of its data sheet's
		/// achievement rows), each at 0% until progress is reported.
		/// </summary>
		internal static readonly List<LocalAchievement> achievements = new[] { "ach_0", "ach_1", "ach_2", "ach_3", "ach_4", "ach_5", "ach_6", "ach_7", "ach_8" }
			.Select(id => new LocalAchievement { id = id }).ToList();

		internal static readonly List<LocalScore> scores = new List<LocalScore>();

		/// <summary>
		/// Each user's best score on the board, highest first; equal values keep the order they
		/// were reported in.
		/// </summary>
		internal static List<LocalScore> Ranked(string board)
		{
			List<LocalScore> best = scores.Where(s => s.leaderboardID == board)
				.GroupBy(s => s.userID)
				.Select(g => g.OrderByDescending(s => s.value).ThenBy(s => s.order).First())
				.OrderByDescending(s => s.value)
				.ThenBy(s => s.order)
				.ToList();
			List<LocalScore> ranked = new List<LocalScore>();
			for (int i = 0; i < best.Count; i++)
			{
				ranked.Add(best[i].Ranked(i + 1));
			}
			return ranked;
		}
	}
}

// Stand-in for the social platform types (UnityEngine.SocialPlatforms) that the sign-in service answers with.
using System;

namespace UnityEngine.SocialPlatforms
{
	public enum UserScope
	{
		Global
	}

	public enum TimeScope
	{
		AllTime
	}

	/// <summary>
	/// Ranks from 'from' (1 is the top), 'count' of them.
	/// </summary>
	public struct Range
	{
		public int from;

		public int count;

		public Range(int fromValue, int valueCount)
		{
			from = fromValue;
			count = valueCount;
		}
	}

	public interface IUserProfile
	{
		string userName { get; }

		string id { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		bool authenticated { get; }

		void Authenticate(Action<bool, string> callback);
	}

	public interface IAchievement
	{
		string id { get; set; }

		/// <summary>
		/// 0 to 100.
		/// </summary>
		double percentCompleted { get; set; }
	}

	public interface IScore
	{
		long value { get; set; }

		string userID { get; }

		int rank { get; }
	}

	public interface ILeaderboard
	{
		string id { get; set; }

		UserScope userScope { get; set; }

		Range range { get; set; }

		TimeScope timeScope { get; set; }

		/// <summary>
		/// The local user's entry; rank 0 when the user has no score on the board.
		/// </summary>
		IScore localUserScore { get; }

		IScore[] scores { get; }

		void LoadScores(Action<bool> callback);
	}
}

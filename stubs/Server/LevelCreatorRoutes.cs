// Stand-in for the game's HTTP server: the level creator's shared levels. A level editor uploads a
// track and gets its code back ("UCL_" and eight characters); the newest and the best rated
// levels are listed; a level is downloaded by its code; players rate levels up or down. Everything
// clients send is kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public static class LevelCreatorRoutes
	{
		private const string C_ID_PREFIX = "UCL_";
		private const int C_CODE_LENGTH = 8;

		/// <summary>
		/// Letters and digits of a code, without those read alike (0/O, 1/I).
		/// </summary>
		private const string C_CODE_CHARACTERS = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";

		/// <summary>
		/// Levels a list holds at most.
		/// </summary>
		private const int C_LIST_LENGTH = 50;

		private static readonly Dictionary<string, Level> levels = new Dictionary<string, Level>();

		private static readonly Random random = new Random();

		private static long uploadCounter;

		/// <summary>
		/// One shared level: its track, who made it with which game version, when, and the votes
		/// cast on it.
		/// </summary>
		private sealed class Level
		{
			public string UclId;
			public string CreatorId;
			public string AppVersion;
			public string Data;
			public long TimeStampUTC;
			public long Order;

			/// <summary>
			/// +1 or -1 by voter (a login token); votes without one are counted in anonymousScore.
			/// </summary>
			public readonly Dictionary<string, int> votes = new Dictionary<string, int>();
			public int anonymousScore;

			public int RatingScore
			{
				get { return anonymousScore + votes.Values.Sum(); }
			}

			public Dictionary<string, object> View()
			{
				return new Dictionary<string, object>
				{
					{ "UclId", UclId },
					{ "CreatorId", CreatorId },
					{ "RatingScore", RatingScore },
					{ "TimeStampUTC", TimeStampUTC },
					{ "AppVersion", AppVersion }
				};
			}
		}

		public static void Register(Server server)
		{
			server.Add("POST", "ucl/upload", Upload);
			server.Add("GET", "ucl/download", Download);
			server.Add("GET", "ucl/new", request => List(levels.Values.OrderByDescending(l => l.TimeStampUTC).ThenByDescending(l => l.Order)));
			server.Add("GET", "ucl/toprated", request => List(levels.Values.OrderByDescending(l => l.RatingScore).ThenByDescending(l => l.Order)));
			server.Add("POST", "ucl/rate", Rate);
		}

		/// <summary>
		/// Keeps an uploaded track (a JSON object with a list of blocks) under a new code and answers
		/// with its view.
		/// </summary>
		private static Reply Upload(Request request)
		{
			string data = request.Get("LevelData");
			if (string.IsNullOrWhiteSpace(data))
			{
				return Reply.Fail("empty_data");
			}

			JObject track;
			try
			{
				track = JObject.Parse(data);
			}
			catch (Exception)
			{
				return Reply.Fail("invalid_data");
			}

			JArray blocks = track["Blocks"] as JArray;
			if (blocks == null || blocks.Count == 0)
			{
				return Reply.Fail("invalid_data");
			}

			Level level = new Level
			{
				UclId = NewId(),
				CreatorId = request.Get("CreatorId"),
				AppVersion = request.Get("AppVersion"),
				Data = data,
				TimeStampUTC = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
				Order = ++uploadCounter
			};
			levels[level.UclId] = level;
			return Reply.Ok(level.View());
		}

		/// <summary>
		/// The level of a code ("UCL_" and eight characters, in any case): its track and its view.
		/// </summary>
		private static Reply Download(Request request)
		{
			string id;
			Reply error = FindLevelId(request.Get("data"), out id);
			if (error != null)
			{
				return error;
			}

			Level level = levels[id];
			if (string.IsNullOrEmpty(level.Data))
			{
				return Reply.Fail("empty_data");
			}

			return Reply.Ok(new Dictionary<string, object>
			{
				{ "data", level.Data },
				{ "uclViewData", level.View() }
			});
		}

		/// <summary>
		/// A player's vote on a level: up adds one to its rating, down takes one off. A player who
		/// votes again (by login token) changes the earlier vote. Answers with the level's view.
		/// </summary>
		private static Reply Rate(Request request)
		{
			string id;
			Reply error = FindLevelId(request.Get("UCLKey"), out id);
			if (error != null)
			{
				return error;
			}

			Level level = levels[id];
			int vote = string.Equals(request.Get("IsRatedUp"), "true", StringComparison.OrdinalIgnoreCase) ? 1 : -1;
			string voter = request.Get("LoginToken");
			if (string.IsNullOrEmpty(voter))
			{
				level.anonymousScore += vote;
			}
			else
			{
				level.votes[voter] = vote;
			}

			return Reply.Ok(level.View());
		}

		private static Reply List(IEnumerable<Level> ordered)
		{
			return Reply.Ok(new Dictionary<string, object>
			{
				{ "views", ordered.Take(C_LIST_LENGTH).Select(l => l.View()).ToList() }
			});
		}

		/// <summary>
		/// The stored id for a code as clients send it; an error reply when it is malformed or
		/// unknown.
		/// </summary>
		private static Reply FindLevelId(string key, out string id)
		{
			id = null;
			if (string.IsNullOrEmpty(key))
			{
				return Reply.Fail("invalid_key");
			}

			key = key.Trim().ToUpperInvariant();
			if (!key.StartsWith(C_ID_PREFIX) || key.Length != C_ID_PREFIX.Length + C_CODE_LENGTH)
			{
				return Reply.Fail("invalid_key");
			}

			if (!levels.ContainsKey(key))
			{
				return Reply.Fail("key_not_found");
			}

			id = key;
			return null;
		}

		private static string NewId()
		{
			while (true)
			{
				char[] code = new char[C_CODE_LENGTH];
				for (int i = 0; i < code.Length; i++)
				{
					code[i] = C_CODE_CHARACTERS[random.Next(C_CODE_CHARACTERS.Length)];
				}

				string id = C_ID_PREFIX + new string(code);
				if (!levels.ContainsKey(id))
				{
					return id;
				}
			}
		}
	}
}

// Stand-in for the game's HTTP server: the daily challenge (the day's races, server time and day,
// matchmaking against stored races, ghosts, scores and ranks, last ranks for rewards, the endless
// track names the races are built from and the track pieces version check) and the level
// leaderboards. Everything clients send is kept in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public static class DailyChallengeRoutes
	{
		/// <summary>
		/// The game's leagues in the order of its DailyChallengeLeague enum, whose number the game
		/// reads in the last rank and top player lists.
		/// </summary>
		private static readonly string[] leagues = { "Bronze", "Silver", "Gold" };

		private const string C_LEADERBOARD_PREFIX = "DailyChallenge_";

		/// <summary>
		/// Tracks in one race: the bundled data sheet's trackSegments of every league.
		/// </summary>
		private const int C_TRACK_SEGMENTS = 10;

		/// <summary>
		/// Length of a race's track order, as the game's own endless order.
		/// </summary>
		private const int C_INDEX_ORDER_LENGTH = 256;

		/// <summary>
		/// Hours a challenge day lasts, counted from midnight UTC: the game's
		/// dailychallenge_server_reset_after_hours setting (24 in the bundled data sheet), or the
		/// DAILYCHALLENGE_RESET_HOURS environment variable.
		/// </summary>
		private static readonly int resetAfterHours = ReadResetAfterHours();

		/// <summary>
		/// Added to the machine's clock; moved by debug/clock so a test can reach the next day.
		/// </summary>
		private static TimeSpan clockOffset = TimeSpan.Zero;

		private static readonly List<string> endlessTrackFilenames = new List<string>();

		private static int[] endlessIndexOrder = new int[0];

		/// <summary>
		/// The game version that uploaded the endless track names; older versions lack their track
		/// pieces.
		/// </summary>
		private static string endlessTracksAppVersion = string.Empty;

		/// <summary>
		/// Races of each day, built on the first request of that day and kept for the whole day.
		/// </summary>
		private static readonly Dictionary<string, JArray> racesByDay = new Dictionary<string, JArray>();

		/// <summary>
		/// Leaderboard entries by day and leaderboard identifier, best first.
		/// </summary>
		private static readonly Dictionary<string, Dictionary<string, List<Entry>>> boards = new Dictionary<string, Dictionary<string, List<Entry>>>();

		/// <summary>
		/// "day|user" of every last rank already handed out, so each is rewarded once.
		/// </summary>
		private static readonly HashSet<string> claimedLastRanks = new HashSet<string>();

		/// <summary>
		/// Level leaderboards: best score by login token, by leaderboard identifier.
		/// </summary>
		private static readonly Dictionary<string, List<LevelScore>> levelBoards = new Dictionary<string, List<LevelScore>>();

		private static readonly Random random = new Random();

		private static long submissionCounter;

		/// <summary>
		/// One player's best race of a day on one leaderboard.
		/// </summary>
		private sealed class Entry
		{
			public string UserId;
			public string Name;
			public float Score;
			public float FinishTime;
			public string CharacterId;
			public string RideId;
			public int PlayerLevel;
			public string JSONGhostData;
			public int StatBalance;
			public int StatBoost;
			public int StatSpecial;
			public int StatAcceleration;
			public int StatSpeed;
			public int StatStrength;
			public bool IsVIP;
			public string GameVersion;
			public long Order;
			public int PreviousRank;
		}

		private sealed class LevelScore
		{
			public string LoginToken;
			public string Name;
			public float Score;
			public long Order;
		}

		public static void Register(Server server)
		{
			server.Add("GET", "dailychallenge/getinformation", request => GetInformation());
			server.Add("GET", "dailychallenge/download", request => DownloadRaces());
			server.Add("POST", "dailychallenge/uploadendlessfilenames", UploadEndlessFileNames);
			server.Add("POST", "dailychallenge/matchmaking", Matchmaking);
			server.Add("POST", "dailychallenge/downloadghostdata", DownloadGhostData);
			server.Add("POST", "dailychallenge/submitscore", SubmitScore);
			server.Add("POST", "dailychallenge/list", ListScores);
			server.Add("POST", "dailychallenge/getlastrank", GetLastRank);
			server.Add("GET", "settings/trackpiecesgameversion", CheckTrackPiecesGameVersion);
			server.Add("POST", "leaderboard/submitscore", SubmitLevelScore);
			server.Add("POST", "leaderboard/list", ListLevelScores);
			server.Add("POST", "debug/clock", MoveClock);
		}

		#region Days

		private static int ReadResetAfterHours()
		{
			int hours;
			if (!int.TryParse(Environment.GetEnvironmentVariable("DAILYCHALLENGE_RESET_HOURS"), out hours))
			{
				hours = 24;
			}
			return Math.Min(24, Math.Max(1, hours));
		}

		private static DateTime Now
		{
			get { return DateTime.UtcNow + clockOffset; }
		}

		/// <summary>
		/// Days start at midnight UTC and every resetAfterHours after it, as the game counts its
		/// remaining seconds; the last one of a date ends at midnight.
		/// </summary>
		private static DateTime DayStart(DateTime time)
		{
			int period = (int)(time.TimeOfDay.TotalHours / resetAfterHours);
			return time.Date.AddHours(period * resetAfterHours);
		}

		/// <summary>
		/// E.g. "2024-05-01-00"; identifiers sort in the order of their days.
		/// </summary>
		private static string DayIdentifier(DateTime dayStart)
		{
			return dayStart.ToString("yyyy-MM-dd-HH", CultureInfo.InvariantCulture);
		}

		private static string Today
		{
			get { return DayIdentifier(DayStart(Now)); }
		}

		private static string Yesterday
		{
			get { return DayIdentifier(DayStart(DayStart(Now).AddSeconds(-1))); }
		}

		/// <summary>
		/// Test hook: moves the server's clock by AddSeconds and answers the new day.
		/// </summary>
		private static Reply MoveClock(Request request)
		{
			double seconds;
			if (!double.TryParse(request.Get("AddSeconds"), NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
			{
				return Reply.Fail("invalid_seconds");
			}
			clockOffset += TimeSpan.FromSeconds(seconds);
			return Reply.Data(Today);
		}

		#endregion

		#region Challenge information and races

		private static Reply GetInformation()
		{
			DateTime now = Now;
			JArray topPlayers = new JArray();
			string yesterday = Yesterday;
			for (int leagueIndex = 0; leagueIndex < leagues.Length; leagueIndex++)
			{
				List<Entry> board = GetBoard(yesterday, C_LEADERBOARD_PREFIX + leagues[leagueIndex], false);
				for (int i = 0; board != null && i < board.Count && i < 3; i++)
				{
					topPlayers.Add(new JObject
					{
						{ "name", board[i].Name },
						{ "playerLevel", board[i].PlayerLevel },
						{ "rank", i + 1 },
						{ "league", leagueIndex }
					});
				}
			}
			return Reply.Ok(new JObject
			{
				{ "CurrentDateTimeUTCNow", now.ToBinary() },
				{ "DayIdentifier", DayIdentifier(DayStart(now)) },
				{ "YesterdayTop3Players", topPlayers }
			});
		}

		private static Reply DownloadRaces()
		{
			JArray races = GetRaces(Today);
			if (races == null)
			{
				return Reply.Fail("no_endless_tracks");
			}
			return Reply.Ok(new JObject { { "RaceData", races } });
		}

		/// <summary>
		/// The names of the endless tracks that races are built from, and the order (RandomId) in
		/// which a race plays them. Days whose races were already built keep them.
		/// </summary>
		private static Reply UploadEndlessFileNames(Request request)
		{
			List<string> names = new List<string>();
			JArray nameArray = request.Body["EndlessTrackFilenames"] as JArray;
			if (nameArray != null)
			{
				foreach (JToken token in nameArray)
				{
					string name = token.Type == JTokenType.String ? ((string)token).Trim() : string.Empty;
					if (name.Length > 0 && !names.Contains(name))
					{
						names.Add(name);
					}
				}
			}
			if (names.Count == 0)
			{
				return Reply.Fail("no_filenames");
			}
			List<int> order = new List<int>();
			JArray orderArray = request.Body["RandomId"] as JArray;
			if (orderArray != null)
			{
				foreach (JToken token in orderArray)
				{
					if (token.Type == JTokenType.Integer)
					{
						order.Add((int)token);
					}
				}
			}
			endlessTrackFilenames.Clear();
			endlessTrackFilenames.AddRange(names);
			endlessIndexOrder = order.ToArray();
			endlessTracksAppVersion = request.Get("AppVersion");
			return Reply.Data(true);
		}

		/// <summary>
		/// Holds the names of the endless tracks among the game's track files in a folder
		/// (Endless*.json), as an upload of them with no track order and no app version would.
		/// </summary>
		public static void HoldEndlessTracks(string folder)
		{
			string[] files = Directory.Exists(folder) ? Directory.GetFiles(folder, "Endless*.json") : new string[0];
			Array.Sort(files, StringComparer.Ordinal);
			endlessTrackFilenames.Clear();
			foreach (string file in files)
			{
				endlessTrackFilenames.Add(Path.GetFileNameWithoutExtension(file));
			}
			Console.WriteLine("Endless tracks from " + folder + ": " + string.Join(", ", endlessTrackFilenames));
		}

		/// <summary>
		/// One race a league: up to C_TRACK_SEGMENTS of the uploaded tracks, shuffled by a seed of
		/// the day and league so every player gets the same races that day. Null while no track
		/// names were uploaded.
		/// </summary>
		private static JArray GetRaces(string day)
		{
			JArray races;
			if (racesByDay.TryGetValue(day, out races))
			{
				return races;
			}
			if (endlessTrackFilenames.Count == 0)
			{
				return null;
			}
			races = new JArray();
			foreach (string league in leagues)
			{
				Random seeded = new Random(StableHash(day + "|" + league));
				List<string> tracks = new List<string>(endlessTrackFilenames);
				for (int i = tracks.Count - 1; i > 0; i--)
				{
					int j = seeded.Next(i + 1);
					string swap = tracks[i];
					tracks[i] = tracks[j];
					tracks[j] = swap;
				}
				if (tracks.Count > C_TRACK_SEGMENTS)
				{
					tracks.RemoveRange(C_TRACK_SEGMENTS, tracks.Count - C_TRACK_SEGMENTS);
				}
				races.Add(new JObject
				{
					{ "RandomizedEndlesTrack", new JArray(tracks) },
					// The stand-in's races all play in the first world.
					{ "WorldNumber", 1 },
					{ "RandomizedIndexOrder", new JArray(GetIndexOrder(tracks.Count, seeded)) },
					{ "League", "dailychallenge_league_" + league.ToLowerInvariant() }
				});
			}
			racesByDay[day] = races;
			return races;
		}

		/// <summary>
		/// The uploaded order when the game can play it with this many tracks, else a random one.
		/// The game places track 0 first and keeps two neighbouring tracks live, so an order starts
		/// at 0 and never repeats a track right after itself.
		/// </summary>
		private static int[] GetIndexOrder(int trackCount, Random seeded)
		{
			if (IsPlayableOrder(endlessIndexOrder, trackCount))
			{
				return (int[])endlessIndexOrder.Clone();
			}
			int[] order = new int[C_INDEX_ORDER_LENGTH];
			for (int i = 1; i < order.Length; i++)
			{
				if (trackCount < 2)
				{
					order[i] = 0;
					continue;
				}
				int next = seeded.Next(trackCount - 1);
				order[i] = next >= order[i - 1] ? next + 1 : next;
			}
			return order;
		}

		private static bool IsPlayableOrder(int[] order, int trackCount)
		{
			if (order.Length == 0 || order[0] != 0)
			{
				return false;
			}
			for (int i = 0; i < order.Length; i++)
			{
				if (order[i] < 0 || order[i] >= trackCount || (i > 0 && trackCount > 1 && order[i] == order[i - 1]))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// FNV-1a, the same in every run (string.GetHashCode is not).
		/// </summary>
		private static int StableHash(string text)
		{
			unchecked
			{
				uint hash = 2166136261;
				foreach (char c in text)
				{
					hash = (hash ^ c) * 16777619;
				}
				return (int)hash;
			}
		}

		private static Reply CheckTrackPiecesGameVersion(Request request)
		{
			string version = request.Get("data");
			if (string.IsNullOrEmpty(endlessTracksAppVersion))
			{
				return Reply.Data(true);
			}
			return Reply.Data(CompareVersions(version, endlessTracksAppVersion) >= 0);
		}

		/// <summary>
		/// Compares dotted versions part by part, numerically where both parts are numbers.
		/// </summary>
		private static int CompareVersions(string a, string b)
		{
			string[] partsA = (a ?? string.Empty).Split('.');
			string[] partsB = (b ?? string.Empty).Split('.');
			for (int i = 0; i < Math.Max(partsA.Length, partsB.Length); i++)
			{
				string partA = i < partsA.Length ? partsA[i] : "0";
				string partB = i < partsB.Length ? partsB[i] : "0";
				long numberA;
				long numberB;
				int result = long.TryParse(partA, out numberA) && long.TryParse(partB, out numberB)
					? numberA.CompareTo(numberB)
					: string.CompareOrdinal(partA, partB);
				if (result != 0)
				{
					return result;
				}
			}
			return 0;
		}

		#endregion

		#region Scores, matchmaking and ghosts

		private static float GetFloat(Request request, string name, float fallback = 0f)
		{
			float value;
			return float.TryParse(request.Get(name), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : fallback;
		}

		private static bool GetBool(Request request, string name)
		{
			bool value;
			return bool.TryParse(request.Get(name), out value) && value;
		}

		/// <summary>
		/// The league name of a daily challenge leaderboard, e.g. "Silver" for
		/// "DailyChallenge_Silver"; null for any other identifier.
		/// </summary>
		private static string LeagueOf(string leaderboardIdentifier)
		{
			if (leaderboardIdentifier == null || !leaderboardIdentifier.StartsWith(C_LEADERBOARD_PREFIX, StringComparison.Ordinal))
			{
				return null;
			}
			string league = leaderboardIdentifier.Substring(C_LEADERBOARD_PREFIX.Length);
			return leagues.Contains(league) ? league : null;
		}

		private static List<Entry> GetBoard(string day, string leaderboardIdentifier, bool create)
		{
			Dictionary<string, List<Entry>> dayBoards;
			if (!boards.TryGetValue(day, out dayBoards))
			{
				if (!create)
				{
					return null;
				}
				dayBoards = new Dictionary<string, List<Entry>>();
				boards[day] = dayBoards;
			}
			List<Entry> board;
			if (!dayBoards.TryGetValue(leaderboardIdentifier, out board) && create)
			{
				board = new List<Entry>();
				dayBoards[leaderboardIdentifier] = board;
			}
			return board;
		}

		/// <summary>
		/// Best first: the higher score, then the shorter finish time (a race without one comes
		/// after those with one), then the earlier race.
		/// </summary>
		private static int CompareEntries(Entry a, Entry b)
		{
			int result = b.Score.CompareTo(a.Score);
			if (result != 0)
			{
				return result;
			}
			bool aTimed = a.FinishTime >= 0f;
			bool bTimed = b.FinishTime >= 0f;
			if (aTimed != bTimed)
			{
				return aTimed ? -1 : 1;
			}
			if (aTimed)
			{
				result = a.FinishTime.CompareTo(b.FinishTime);
				if (result != 0)
				{
					return result;
				}
			}
			return a.Order.CompareTo(b.Order);
		}

		/// <summary>
		/// A guest is shown as the game shows its own guest name: "Guest " and the first 8
		/// characters of the id.
		/// </summary>
		private static string GuestName(string userId)
		{
			return "Guest " + (userId.Length <= 8 ? userId : userId.Substring(0, 8));
		}

		/// <summary>
		/// Keeps a player's best race of the day: a score that is not higher than the stored one
		/// is refused. Every entry's rank before the change becomes its previous rank.
		/// </summary>
		private static Reply SubmitScore(Request request)
		{
			string userId = request.Get("GuestUserId");
			if (string.IsNullOrEmpty(userId))
			{
				return Reply.Fail("invalid_user");
			}
			if (request.Get("DayIdentifier") != Today)
			{
				return Reply.Fail("invalid_day");
			}
			string leaderboardIdentifier = request.Get("LeaderboardIdentifier");
			if (LeagueOf(leaderboardIdentifier) == null)
			{
				return Reply.Fail("invalid_leaderboard");
			}
			float score = GetFloat(request, "Score");
			List<Entry> board = GetBoard(Today, leaderboardIdentifier, true);
			Entry entry = board.FirstOrDefault(e => e.UserId == userId);
			if (entry != null && score <= entry.Score)
			{
				return Reply.Fail("score_is_not_higher");
			}
			for (int i = 0; i < board.Count; i++)
			{
				board[i].PreviousRank = i + 1;
			}
			bool isNew = entry == null;
			if (isNew)
			{
				entry = new Entry { UserId = userId, Name = GuestName(userId) };
				board.Add(entry);
			}
			entry.Score = score;
			entry.FinishTime = GetFloat(request, "FinishTime", -1f);
			entry.CharacterId = request.Get("CharacterId");
			entry.RideId = request.Get("RideId");
			entry.PlayerLevel = request.GetInt("PlayerLevel");
			entry.JSONGhostData = request.Get("JSONGhostData");
			entry.StatBalance = request.GetInt("statBalance");
			entry.StatBoost = request.GetInt("statBoost");
			entry.StatSpecial = request.GetInt("statSpecial");
			entry.StatAcceleration = request.GetInt("statAcceleration");
			entry.StatSpeed = request.GetInt("statSpeed");
			entry.StatStrength = request.GetInt("statStrength");
			entry.IsVIP = GetBool(request, "IsVIP");
			entry.GameVersion = request.Get("GameVersion");
			entry.Order = ++submissionCounter;
			board.Sort(CompareEntries);
			if (isNew)
			{
				entry.PreviousRank = board.IndexOf(entry) + 1;
			}
			return Reply.Data(true);
		}

		private static JObject Row(Entry entry, int rank, string ownUserId)
		{
			return new JObject
			{
				{ "UserId", entry.UserId },
				{ "Rank", rank },
				{ "PreviousRank", entry.PreviousRank },
				{ "Name", entry.Name },
				{ "Score", entry.Score },
				{ "FinishTime", entry.FinishTime },
				{ "IsUser", entry.UserId == ownUserId },
				{ "CharacterId", entry.CharacterId },
				{ "RideId", entry.RideId },
				{ "PlayerLevel", entry.PlayerLevel },
				{ "HasGhostData", !string.IsNullOrEmpty(entry.JSONGhostData) },
				{ "StatBalance", entry.StatBalance },
				{ "StatBoost", entry.StatBoost },
				{ "StatSpecial", entry.StatSpecial },
				{ "StatAcceleration", entry.StatAcceleration },
				{ "StatSpeed", entry.StatSpeed },
				{ "StatStrength", entry.StatStrength },
				{ "IsFacebookUser", false },
				{ "IsVIP", entry.IsVIP }
			};
		}

		/// <summary>
		/// Today's ranks startRange (inclusive) to endRange (exclusive, -1 for all), rank 1 the
		/// best; with includeSelf also the player's own row wherever it ranks.
		/// </summary>
		private static Reply ListScores(Request request)
		{
			if (request.Get("DayIdentifier") != Today)
			{
				return Reply.Fail("invalid_day");
			}
			string userId = request.Get("guestUserId");
			List<Entry> board = GetBoard(Today, request.Get("leaderboardIdentifier"), false) ?? new List<Entry>();
			int start = Math.Max(0, request.GetInt("startRange"));
			int endRange = request.GetInt("endRange");
			int end = endRange < 0 ? board.Count : Math.Min(board.Count, endRange);
			JArray scores = new JArray();
			for (int i = start; i < end; i++)
			{
				scores.Add(Row(board[i], i + 1, userId));
			}
			JObject content = new JObject { { "scores", scores } };
			int ownIndex = string.IsNullOrEmpty(userId) ? -1 : board.FindIndex(e => e.UserId == userId);
			if (GetBool(request, "includeSelf") && ownIndex >= 0)
			{
				content["ownScore"] = Row(board[ownIndex], ownIndex + 1, userId);
			}
			return Reply.Ok(content);
		}

		/// <summary>
		/// Pairs the player with a race stored today in the league whose score lies between the
		/// player's own score and MaxScore, picked at random; no_opponent_found when there is none.
		/// </summary>
		private static Reply Matchmaking(Request request)
		{
			if (request.Get("DayIdentifier") != Today)
			{
				return Reply.Fail("invalid_day");
			}
			string league = request.Get("League");
			if (!leagues.Contains(league))
			{
				return Reply.Fail("invalid_league");
			}
			float score = GetFloat(request, "Score");
			float maxScore = GetFloat(request, "MaxScore");
			float low = Math.Min(score, maxScore);
			float high = Math.Max(score, maxScore);
			List<Entry> board = GetBoard(Today, C_LEADERBOARD_PREFIX + league, false) ?? new List<Entry>();
			List<Entry> candidates = board.Where(e => !string.IsNullOrEmpty(e.JSONGhostData) && e.Score >= low && e.Score <= high).ToList();
			if (candidates.Count == 0)
			{
				return Reply.Fail("no_opponent_found");
			}
			Entry opponent = candidates[random.Next(candidates.Count)];
			return Reply.Ok(new JObject
			{
				{ "UserId", opponent.UserId },
				{ "PlayerName", opponent.Name },
				{ "Score", opponent.Score },
				{ "FinishTime", opponent.FinishTime },
				{ "isFacebookUser", false },
				{ "JSONGhostData", opponent.JSONGhostData },
				{ "AnteAmount", -1 },
				{ "CharacterId", opponent.CharacterId },
				{ "RideId", opponent.RideId }
			});
		}

		private static Reply DownloadGhostData(Request request)
		{
			if (request.Get("DayIdentifier") != Today)
			{
				return Reply.Fail("invalid_day");
			}
			string userId = request.Get("UserId");
			List<Entry> board = GetBoard(Today, C_LEADERBOARD_PREFIX + request.Get("League"), false);
			Entry entry = board == null ? null : board.FirstOrDefault(e => e.UserId == userId);
			if (entry == null || string.IsNullOrEmpty(entry.JSONGhostData))
			{
				return Reply.Fail("no_ghost_data");
			}
			return Reply.Ok(new JObject { { "JSONGhostData", entry.JSONGhostData } });
		}

		/// <summary>
		/// The player's final ranks, every league, of the last finished day they raced in. Each
		/// day's ranks are handed out once; after that, and for a player without races, the answer
		/// is no_last_rank_available.
		/// </summary>
		private static Reply GetLastRank(Request request)
		{
			string userId = request.Get("GuestUserId");
			if (string.IsNullOrEmpty(userId))
			{
				return Reply.Fail("invalid_user");
			}
			string today = Today;
			if (request.Get("DayIdentifier") != today)
			{
				return Reply.Fail("invalid_day");
			}
			string lastDay = null;
			foreach (KeyValuePair<string, Dictionary<string, List<Entry>>> day in boards)
			{
				if (string.CompareOrdinal(day.Key, today) >= 0 || (lastDay != null && string.CompareOrdinal(day.Key, lastDay) <= 0))
				{
					continue;
				}
				if (day.Value.Values.Any(board => board.Any(e => e.UserId == userId)))
				{
					lastDay = day.Key;
				}
			}
			if (lastDay == null || !claimedLastRanks.Add(lastDay + "|" + userId))
			{
				return Reply.Fail("no_last_rank_available");
			}
			JArray ranks = new JArray();
			for (int leagueIndex = 0; leagueIndex < leagues.Length; leagueIndex++)
			{
				List<Entry> board = GetBoard(lastDay, C_LEADERBOARD_PREFIX + leagues[leagueIndex], false);
				int index = board == null ? -1 : board.FindIndex(e => e.UserId == userId);
				if (index >= 0)
				{
					ranks.Add(new JObject { { "league", leagueIndex }, { "rank", index + 1 } });
				}
			}
			return Reply.Ok(new JObject { { "lastRankDataList", ranks } });
		}

		#endregion

		#region Level leaderboards

		/// <summary>
		/// Keeps the best score of a logged in player on a level leaderboard.
		/// </summary>
		private static Reply SubmitLevelScore(Request request)
		{
			string token = request.Get("LoginToken");
			if (string.IsNullOrEmpty(token))
			{
				return Reply.Fail("not_logged_in");
			}
			string leaderboardIdentifier = request.Get("leaderboardIdentifier");
			if (string.IsNullOrEmpty(leaderboardIdentifier))
			{
				return Reply.Fail("invalid_leaderboard");
			}
			float score = GetFloat(request, "score");
			List<LevelScore> board;
			if (!levelBoards.TryGetValue(leaderboardIdentifier, out board))
			{
				board = new List<LevelScore>();
				levelBoards[leaderboardIdentifier] = board;
			}
			LevelScore entry = board.FirstOrDefault(e => e.LoginToken == token);
			if (entry != null && score <= entry.Score)
			{
				return Reply.Fail("score_is_not_higher");
			}
			if (entry == null)
			{
				// The name shows a short hash of the token, never the token itself.
				entry = new LevelScore { LoginToken = token, Name = "Guest " + ((uint)StableHash(token)).ToString("x8") };
				board.Add(entry);
			}
			entry.Score = score;
			entry.Order = ++submissionCounter;
			board.Sort((a, b) => a.Score != b.Score ? b.Score.CompareTo(a.Score) : a.Order.CompareTo(b.Order));
			return Reply.Data(true);
		}

		/// <summary>
		/// Rows startRange (inclusive) to endRange (exclusive, -1 for all) of a level leaderboard,
		/// rank 0 the best. The stand-in is the only server, so every score counts whether or not
		/// the scores of all servers are asked for (multiServer).
		/// </summary>
		private static Reply ListLevelScores(Request request)
		{
			string token = request.Get("LoginToken");
			List<LevelScore> board;
			if (!levelBoards.TryGetValue(request.Get("leaderboardIdentifier"), out board))
			{
				board = new List<LevelScore>();
			}
			int start = Math.Max(0, request.GetInt("startRange"));
			int endRange = request.GetInt("endRange");
			int end = endRange < 0 ? board.Count : Math.Min(board.Count, endRange);
			JArray scores = new JArray();
			for (int i = start; i < end; i++)
			{
				scores.Add(new JObject
				{
					{ "Rank", i },
					{ "Name", board[i].Name },
					{ "Score", board[i].Score },
					{ "IsUser", !string.IsNullOrEmpty(token) && board[i].LoginToken == token }
				});
			}
			return Reply.Ok(new JObject { { "scores", scores } });
		}

		#endregion
	}
}

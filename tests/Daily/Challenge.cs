using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Tests.Support;
using UnityEngine;

namespace Tests.Daily
{
	/// <summary>
	/// The game's daily challenge service (DailyChallengeController, internal to the game's
	/// assembly, so reached by its member names), the server stand-in's daily challenge routes
	/// called with the game's own request classes, and the game's log.
	/// </summary>
	internal static class Challenge
	{
		public const string League = "Bronze";

		private static readonly Type type = typeof(GameController).Assembly.GetType("DailyChallengeController");

		private static readonly List<string> log = new List<string>();

		private static bool listening;

		public static MonoBehaviour Controller
		{
			get { return (MonoBehaviour)typeof(Singleton<>).MakeGenericType(type).GetProperty("Instance").GetValue(null); }
		}

		public static T Get<T>(string member)
		{
			PropertyInfo property = type.GetProperty(member, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (property != null)
			{
				return (T)property.GetValue(Controller);
			}
			return (T)type.GetField(member, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(Controller);
		}

		public static object Call(string method, params object[] args)
		{
			MethodInfo info = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.First(m => m.Name == method && m.GetParameters().Length == args.Length);
			return info.Invoke(Controller, args);
		}

		public static DailyChallengeState State
		{
			get { return Get<DailyChallengeState>("DailyChallengeState"); }
		}

		public static DailyChallengePlayer Opponent
		{
			get { return Get<DailyChallengePlayer>("CurrentOtherPlayer"); }
		}

		public static PlayerData PlayerData
		{
			get { return GameController.PlayerData; }
		}

		#region The day's challenge

		/// <summary>
		/// What the daily challenge screen does on opening: the day's races, the server's time and
		/// day, and the last ranks' rewards. Returns whether it succeeded.
		/// </summary>
		public static bool Initialize()
		{
			bool? result = null;
			Call("InitializeDailyChallengeMode", (Action)(() => result = true), (Action)(() => result = false));
			if (!EngineLoop.RunUntil(() => result.HasValue, 500))
			{
				throw new InvalidOperationException("The daily challenge did not load");
			}
			return result.Value;
		}

		/// <summary>
		/// The race button's matchmaking, run until it is over; false when it ended with the
		/// popup that the day's challenge has ended instead of going on to the race.
		/// </summary>
		public static bool FindMatch()
		{
			bool? found = null;
			Call("StartMatchmakingSearch", (Action)(() => found = true), (Action)(() => found = false));
			if (!EngineLoop.RunUntil(() => found.HasValue || Scene.ShownPopup() == "dailychallenge_ended", 500))
			{
				throw new InvalidOperationException("Matchmaking did not end");
			}
			return found == true;
		}

		/// <summary>
		/// The match list's scores of the selected league (null when the list got none).
		/// </summary>
		public static DailyChallengeScoreRanksResponse Scores()
		{
			bool done = false;
			DailyChallengeScoreRanksResponse scores = null;
			Call("GetScores", (Action<DailyChallengeScoreRanksResponse>)(response =>
			{
				scores = response;
				done = true;
			}));
			EngineLoop.RunUntil(() => done, 500);
			return scores;
		}

		/// <summary>
		/// Moves the server on to its next challenge day and lets the game notice: its next request
		/// for the day's scores is refused as invalid_day, upon which it loads the new day (and
		/// the last day's rewards). Each test starts on a day of its own.
		/// </summary>
		public static void NextDay(GameFixture fixture)
		{
			Initialize();
			MoveServerClock(fixture, TimeSpan.FromDays(1).TotalSeconds);
			string today = Today;
			Coroutine lastDaysRewards = Get<Coroutine>("getLastRankAndGiveRewardsRoutine");
			Scores();
			if (!EngineLoop.RunUntil(() => Get<string>("dayIdentifier") == today && Get<Coroutine>("getLastRankAndGiveRewardsRoutine") != lastDaysRewards, 500))
			{
				throw new InvalidOperationException("The game did not load the next day");
			}
			WaitFor(Get<Coroutine>("getLastRankAndGiveRewardsRoutine"));
			if (!EngineLoop.RunUntil(() => State == DailyChallengeState.NotYetStarted, 100))
			{
				throw new InvalidOperationException("The next day's races did not load");
			}
		}

		/// <summary>
		/// Runs frames until one of the service's routines has ended.
		/// </summary>
		private static void WaitFor(Coroutine routine)
		{
			bool done = false;
			Controller.StartCoroutine(WaitRoutine(routine, () => done = true));
			if (!EngineLoop.RunUntil(() => done, 500))
			{
				throw new InvalidOperationException("The routine did not end");
			}
		}

		private static IEnumerator WaitRoutine(Coroutine routine, Action onDone)
		{
			yield return routine;
			onDone();
		}

		public static PopupController Popups
		{
			get { return SingleSceneSingleton<PopupController>.Instance; }
		}

		#endregion

		#region Server

		/// <summary>
		/// Sends one of the game's requests and runs frames until its answer has come.
		/// </summary>
		public static WebResponse<T> Send<T>(string path, HttpRequestMethod method, BaseRequest request = null, bool loginRequired = false) where T : class
		{
			WebRequest<T> webRequest = new WebRequest<T>(path, method, request, loginRequired);
			EngineLoop.RunUntil(webRequest.IsDone, 500);
			return webRequest.GetResponse();
		}

		/// <summary>
		/// The server's current challenge day.
		/// </summary>
		public static string Today
		{
			get { return Send<DailyChallengeInfoResponse>("dailychallenge/getinformation", HttpRequestMethod.GET).content.DayIdentifier; }
		}

		/// <summary>
		/// The track names the day's races are built from, as the game's upload sends them.
		/// </summary>
		public static void UploadTracks(params string[] names)
		{
			DailyChallengeUploadEndlessFileNamesRequest request = new DailyChallengeUploadEndlessFileNamesRequest();
			request.EndlessTrackFilenames = names;
			request.RandomId = new int[0];
			request.AppVersion = Application.version;
			Send<BoolResponse>("dailychallenge/uploadendlessfilenames", HttpRequestMethod.POST, request);
		}

		/// <summary>
		/// Another player's race of today, submitted the way the game submits its own: its
		/// distance and its recording as ghost data.
		/// </summary>
		public static WebResponse<BoolResponse> StoreRace(string userId, float score, byte[] recording, string league = League)
		{
			DailyChallengeLeaderboardScoreRequest request = new DailyChallengeLeaderboardScoreRequest();
			request.GuestUserId = userId;
			request.LeaderboardIdentifier = "DailyChallenge_" + league;
			request.Score = score;
			request.FinishTime = -1f;
			request.CharacterId = "CH_Boy";
			request.RideId = "RI_Bike";
			request.PlayerLevel = 7;
			request.JSONGhostData = recording == null ? string.Empty : JsonUtility.ToJson(new SerializedGhostData { Data = recording });
			request.DayIdentifier = Today;
			request.GameVersion = Application.version;
			return Send<BoolResponse>("dailychallenge/submitscore", HttpRequestMethod.POST, request, true);
		}

		/// <summary>
		/// Today's ranks of a league as the server lists them, with the player's own row.
		/// </summary>
		public static DailyChallengeScoreRanksResponse Ranks(string league = League)
		{
			DailyChallengeRetrieveScoresRequest request = new DailyChallengeRetrieveScoresRequest();
			request.guestUserId = PlayerData.DaltavikUserId;
			request.leaderboardIdentifier = "DailyChallenge_" + league;
			request.includeSelf = true;
			request.DayIdentifier = Today;
			return Send<DailyChallengeScoreRanksResponse>("dailychallenge/list", HttpRequestMethod.POST, request, true).content;
		}

		/// <summary>
		/// Moves the server's clock on, e.g. to its next challenge day.
		/// </summary>
		public static void MoveServerClock(GameFixture fixture, double seconds)
		{
			fixture.Server.Post("debug/clock", "{\"AddSeconds\": " + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture) + "}");
		}

		/// <summary>
		/// A recording of a run along the track from start at the given speed, one sample
		/// every 0.2 s, as the game's ghost recorder packs it.
		/// </summary>
		public static byte[] Recording(Vector3 start, float speed, float seconds)
		{
			RecordingContainerBinary container = new RecordingContainerBinary();
			List<RecordObjectBinary> samples = new List<RecordObjectBinary>();
			for (float time = 0f; time <= seconds + 1e-3f; time += 0.2f)
			{
				samples.Add(new RecordObjectBinary(start + Vector3.right * speed * time, Quaternion.identity, time, 0));
			}
			container.recordingArray = samples.ToArray();
			container.checkpointArray = new CheckpointObject[0];
			container.characterId = "CH_Boy";
			container.rideId = "RI_Bike";
			return RecordingContainerBinary.ToByteArray(container);
		}

		/// <summary>
		/// Points the game at a server address where nothing answers, until disposed.
		/// </summary>
		public static IDisposable ServerDown(GameFixture fixture)
		{
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:1");
			return new Restore(() => Environment.SetEnvironmentVariable("GAME_SERVER_URL", fixture.Server.Url));
		}

		private sealed class Restore : IDisposable
		{
			private readonly Action undo;

			public Restore(Action undo)
			{
				this.undo = undo;
			}

			public void Dispose()
			{
				undo();
			}
		}

		/// <summary>
		/// The challenge states the service reports to its listeners (the screen's loading button)
		/// while the recorder is open.
		/// </summary>
		public sealed class StateRecorder : IDisposable
		{
			public readonly List<DailyChallengeState> States = new List<DailyChallengeState>();

			private readonly EventInfo stateUpdated = type.GetEvent("OnDailyChallengeStateUpdated");

			private readonly Delegate handler;

			public StateRecorder()
			{
				Action<DailyChallengeState> record = States.Add;
				handler = Delegate.CreateDelegate(stateUpdated.EventHandlerType, record.Target, record.Method);
				stateUpdated.AddEventHandler(Controller, handler);
			}

			public void Dispose()
			{
				stateUpdated.RemoveEventHandler(Controller, handler);
			}
		}

		#endregion

		#region Log

		/// <summary>
		/// From now on the game's log is kept, and what was kept so far is dropped.
		/// </summary>
		public static void ClearLog()
		{
			if (!listening)
			{
				listening = true;
				Application.StandInLogMessageReceived += (condition, stackTrace, logType) =>
				{
					lock (log)
					{
						log.Add(logType + ": " + condition);
					}
				};
			}
			lock (log)
			{
				log.Clear();
			}
		}

		public static List<string> Log
		{
			get
			{
				lock (log)
				{
					return log.ToList();
				}
			}
		}

		/// <summary>
		/// The exceptions the game logged since the log was cleared.
		/// </summary>
		public static List<string> Exceptions
		{
			get { return Log.Where(line => line.StartsWith("Exception")).ToList(); }
		}

		#endregion
	}
}

// Engine stand-in: Application. persistentDataPath is the folder that GAME_DATA_DIR names (by
// default a game-data folder in the system's temp folder).
using System;
using System.IO;

namespace UnityEngine
{
	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaLocalAreaNetwork = 2
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback StandInLogMessageReceived;

		/// <summary>
		/// Read at each call, so a test can point it elsewhere.
		/// </summary>
		public static string persistentDataPath
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(dir))
				{
					dir = Path.Combine(Path.GetTempPath(), "game-data");
				}
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		public static string version
		{
			get { return "2.0.0"; }
		}

		public static string identifier
		{
			get { return "com.example.racinggame"; }
		}

		public static bool isEditor
		{
			get { return false; }
		}

		public static bool isPlaying
		{
			get { return true; }
		}

		public static NetworkReachability internetReachability
		{
			get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
		}

		/// <summary>
		/// No browser or store here: the address is logged.
		/// </summary>
		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
		}

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			LogCallback handler = StandInLogMessageReceived;
			if (handler != null)
			{
				handler(condition, stackTrace, type);
			}
		}
	}
}

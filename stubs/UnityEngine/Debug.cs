// Engine stand-in: Debug. Each message is printed to standard output with its level and handed
// to Application.StandInLogMessageReceived.
using System;

namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	public static class Debug
	{
		private static readonly object consoleLock = new object();

		public static bool isDebugBuild
		{
			get { return true; }
		}

		public static void Log(object message)
		{
			Write(LogType.Log, message);
		}

		public static void LogFormat(string format, params object[] args)
		{
			Write(LogType.Log, string.Format(format, args));
		}

		public static void LogWarning(object message)
		{
			Write(LogType.Warning, message);
		}

		public static void LogWarning(object message, Object context)
		{
			Write(LogType.Warning, message);
		}

		public static void LogWarningFormat(string format, params object[] args)
		{
			Write(LogType.Warning, string.Format(format, args));
		}

		public static void LogError(object message)
		{
			Write(LogType.Error, message);
		}

		public static void LogError(object message, Object context)
		{
			Write(LogType.Error, message);
		}

		public static void LogErrorFormat(string format, params object[] args)
		{
			Write(LogType.Error, string.Format(format, args));
		}

		public static void LogErrorFormat(Object context, string format, params object[] args)
		{
			Write(LogType.Error, string.Format(format, args));
		}

		public static void LogException(Exception exception)
		{
			Write(LogType.Exception, exception);
		}

		public static void DrawRay(Vector3 start, Vector3 dir)
		{
		}

		private static void Write(LogType type, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			lock (consoleLock)
			{
				Console.Out.WriteLine("[" + type + "] " + text);
			}
			Application.RaiseLog(text, type == LogType.Exception ? text : string.Empty, type);
		}
	}
}

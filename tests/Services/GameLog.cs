using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Tests.Services
{
	/// <summary>
	/// What the game writes to its log while the capture is open.
	/// </summary>
	internal sealed class GameLog : IDisposable
	{
		private readonly List<KeyValuePair<LogType, string>> lines = new List<KeyValuePair<LogType, string>>();

		public GameLog()
		{
			Application.logMessageReceived += OnLog;
		}

		public IEnumerable<string> Messages
		{
			get { return lines.Select(l => l.Value); }
		}

		public IEnumerable<string> Errors
		{
			get { return lines.Where(l => l.Key == LogType.Error || l.Key == LogType.Exception).Select(l => l.Value); }
		}

		private void OnLog(string condition, string stackTrace, LogType type)
		{
			lines.Add(new KeyValuePair<LogType, string>(type, condition));
		}

		public void Dispose()
		{
			Application.logMessageReceived -= OnLog;
		}
	}
}

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests.Support
{
	/// <summary>
	/// What the game writes to its log while the capture is open.
	/// </summary>
	public sealed class GameLog : IDisposable
	{
		private sealed class Entry
		{
			public LogType Type;
			public string Condition;
			public string StackTrace;
		}

		private readonly List<Entry> entries = new List<Entry>();

		public GameLog()
		{
			Application.StandInLogMessageReceived += OnLog;
		}

		private void OnLog(string condition, string stackTrace, LogType type)
		{
			entries.Add(new Entry { Type = type, Condition = condition, StackTrace = stackTrace });
		}

		public IEnumerable<string> Messages
		{
			get { return entries.Select(e => e.Condition); }
		}

		/// <summary>
		/// The errors and exceptions.
		/// </summary>
		public IEnumerable<string> Errors
		{
			get { return entries.Where(e => e.Type == LogType.Error || e.Type == LogType.Exception).Select(e => e.Condition); }
		}

		/// <summary>
		/// Each message on a line of its own after its level.
		/// </summary>
		public string Text
		{
			get { return string.Concat(entries.Select(e => "[" + e.Type + "] " + e.Condition + Environment.NewLine)); }
		}

		public bool Contains(string part)
		{
			return entries.Exists(e => e.Condition != null && e.Condition.Contains(part));
		}

		public void AssertNoExceptions()
		{
			AssertNone(Problems(false));
		}

		/// <summary>
		/// No exception was raised in code whose stack trace names one of the parts.
		/// </summary>
		public void AssertNoExceptionsThrough(params string[] parts)
		{
			AssertNone(Problems(false).FindAll(p => Array.Exists(parts, part => p.Contains(part))));
		}

		/// <summary>
		/// No error and no exception.
		/// </summary>
		public void AssertClean()
		{
			AssertNone(Problems(true));
		}

		private List<string> Problems(bool withErrors)
		{
			return entries.Where(e => e.Type == LogType.Exception || withErrors && e.Type == LogType.Error)
				.Select(e => e.Type + ": " + e.Condition + "\n" + e.StackTrace).ToList();
		}

		private static void AssertNone(List<string> problems)
		{
			Assert.True(problems.Count == 0, string.Join("\n", problems));
		}

		public void Dispose()
		{
			Application.StandInLogMessageReceived -= OnLog;
		}
	}
}

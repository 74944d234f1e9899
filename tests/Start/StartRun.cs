using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Tests.Support;

namespace Tests.Start
{
	/// <summary>
	/// One run of the start as a process of its own (the game keeps its state in statics, so a
	/// process boots once), on a data folder and a server address: its exit code and its log.
	/// </summary>
	public sealed class StartRun
	{
		public int ExitCode;

		public string Log;

		public static StartRun Run(string dataDir, string serverUrl)
		{
			ProcessStartInfo start = new ProcessStartInfo("dotnet")
			{
				UseShellExecute = false,
				RedirectStandardOutput = true,
				RedirectStandardError = true
			};
			start.ArgumentList.Add(Path.Combine(Repo.Root, "start", "bin", "Debug", "net10.0", "Start.dll"));
			start.Environment["GAME_DATA_DIR"] = dataDir;
			start.Environment["GAME_SERVER_URL"] = serverUrl;

			StringBuilder log = new StringBuilder();
			using (Process process = new Process { StartInfo = start })
			{
				process.OutputDataReceived += (sender, e) => Append(log, e.Data);
				process.ErrorDataReceived += (sender, e) => Append(log, e.Data);
				process.Start();
				process.BeginOutputReadLine();
				process.BeginErrorReadLine();
				if (!process.WaitForExit(60000))
				{
					process.Kill();
					throw new TimeoutException("The start did not end:\n" + log);
				}
				process.WaitForExit();
				lock (log)
				{
					return new StartRun { ExitCode = process.ExitCode, Log = log.ToString() };
				}
			}
		}

		private static void Append(StringBuilder log, string line)
		{
			if (line != null)
			{
				lock (log)
				{
					log.AppendLine(line);
				}
			}
		}

		/// <summary>
		/// The address of a port on this machine that nothing listens on: a server that is down.
		/// </summary>
		public static string ClosedServerUrl()
		{
			return "http://127.0.0.1:" + ServerProcess.FreePort();
		}
	}
}

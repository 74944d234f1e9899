using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Tests.Support
{
	/// <summary>
	/// The game server stand-in (stubs/Server) run as its own process on a free 127.0.0.1 port,
	/// with a folder of data sheets it offers and, as the README starts it, the game's endless
	/// tracks.
	/// </summary>
	public sealed class ServerProcess : IDisposable
	{
		private static readonly HttpClient http = new HttpClient();

		private Process process;

		public int Port { get; private set; }

		public readonly string SheetsFolder;

		public string Url
		{
			get { return "http://127.0.0.1:" + Port; }
		}

		/// <summary>
		/// The free port can be taken by another program before the server binds it; the server
		/// then exits and is started again on another port.
		/// </summary>
		public ServerProcess()
		{
			SheetsFolder = Directory.CreateTempSubdirectory("sheets").FullName;
			for (int attempt = 0; attempt < 5; attempt++)
			{
				Port = FreePort();
				process = Launch();
				if (WaitUntilListening())
				{
					return;
				}
			}
			throw new InvalidOperationException("The server stand-in did not start");
		}

		private Process Launch()
		{
			string dll = Path.Combine(Repo.Root, "stubs", "Server", "bin", "Debug", "net10.0", "GameServer.dll");
			ProcessStartInfo start = new ProcessStartInfo("dotnet")
			{
				UseShellExecute = false,
				RedirectStandardOutput = true,
				RedirectStandardError = true
			};
			start.ArgumentList.Add(dll);
			start.ArgumentList.Add(Port.ToString());
			start.ArgumentList.Add(SheetsFolder);
			start.ArgumentList.Add("--endless-tracks");
			start.ArgumentList.Add(Path.Combine(Repo.Root, "src", "Resources", "IPSpecific", "Track Data", "Tracks"));
			Process started = Process.Start(start);
			started.BeginOutputReadLine();
			started.BeginErrorReadLine();
			return started;
		}

		/// <summary>
		/// A port on this machine that nothing listens on at the moment.
		/// </summary>
		public static int FreePort()
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		private bool WaitUntilListening()
		{
			for (int i = 0; i < 200 && !process.HasExited; i++)
			{
				try
				{
					using (TcpClient client = new TcpClient())
					{
						client.Connect(IPAddress.Loopback, Port);
					}
					return !process.HasExited;
				}
				catch (SocketException)
				{
					Thread.Sleep(50);
				}
			}
			return false;
		}

		/// <summary>
		/// Posts JSON to a path of the server (for the server's own test routes).
		/// </summary>
		public string Post(string path, string json)
		{
			HttpResponseMessage response = http.PostAsync(Url + "/" + path, new StringContent(json, Encoding.UTF8, "application/json")).Result;
			return response.Content.ReadAsStringAsync().Result;
		}

		public void Dispose()
		{
			if (!process.HasExited)
			{
				process.Kill();
				process.WaitForExit();
			}
		}
	}

	/// <summary>
	/// Where the repository is, found from the test's output folder.
	/// </summary>
	public static class Repo
	{
		public static string Root
		{
			get
			{
				string dir = AppContext.BaseDirectory;
				while (dir != null && !Directory.Exists(Path.Combine(dir, "stubs", "Server")))
				{
					dir = Path.GetDirectoryName(dir);
				}
				return dir;
			}
		}
	}
}

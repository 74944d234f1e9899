// Stand-in for the game's HTTP server: the console program that starts it.
// Usage: GameServer <port> [sheets-folder] [--endless-tracks <tracks-folder>]
// The sheets folder holds data sheets (<identifier>.json, in the game's raw data sheet format)
// that the server offers for download, and text files it serves by their path under it; without
// one it offers none. The tracks folder holds the game's track files: the server starts with the
// names of its endless tracks, as the operator's upload of them would give it, so daily
// challenge races can be built at once.
using System;

namespace GameServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port;
			if (args.Length < 1 || !int.TryParse(args[0], out port))
			{
				Console.Error.WriteLine("Usage: GameServer <port> [sheets-folder] [--endless-tracks <tracks-folder>]");
				return 2;
			}
			string sheetsFolder = null;
			string tracksFolder = null;
			for (int i = 1; i < args.Length; i++)
			{
				if (args[i] == "--endless-tracks" && i + 1 < args.Length)
				{
					tracksFolder = args[++i];
				}
				else if (sheetsFolder == null)
				{
					sheetsFolder = args[i];
				}
			}
			Server server = new Server(port, sheetsFolder);
			DataRoutes.Register(server);
			DailyChallengeRoutes.Register(server);
			if (tracksFolder != null)
			{
				DailyChallengeRoutes.HoldEndlessTracks(tracksFolder);
			}
			LevelCreatorRoutes.Register(server);
			LoginRoutes.Register(server);
			server.Run();
			return 0;
		}
	}
}

// Stand-in for the game's HTTP server: the console program that starts it.
// Usage: GameServer <port> [sheets-folder]
// The sheets folder holds data sheets (<identifier>.json, in the game's raw data sheet format)
// that the server offers for download; without one it offers none.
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
				Console.Error.WriteLine("Usage: GameServer <port> [sheets-folder]");
				return 2;
			}
			Server server = new Server(port, args.Length > 1 ? args[1] : null);
			DataRoutes.Register(server);
			DailyChallengeRoutes.Register(server);
			LevelCreatorRoutes.Register(server);
			LoginRoutes.Register(server);
			server.Run();
			return 0;
		}
	}
}

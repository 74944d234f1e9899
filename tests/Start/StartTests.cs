using System.IO;
using Tests.Support;
using Xunit;

namespace Tests.Start
{
	/// <summary>
	/// The start as its own process: the launch scene booted from a data folder against the
	/// server stand-in, until the splash is done.
	/// </summary>
	[Collection("Game")]
	public class StartTests
	{
		[Fact]
		public void FirstStart_LoadsTheSheetAndThePlayerData_AndEndsWithTheSplashDone()
		{
			string dataDir = Directory.CreateTempSubdirectory("game-data").FullName;
			using (ServerProcess server = new ServerProcess())
			{
				StartRun run = StartRun.Run(dataDir, server.Url);

				Assert.Equal(0, run.ExitCode);
				Assert.Contains("Loaded & Parsed raw datasheet", run.Log);
				Assert.Contains("GameController: player data loaded True", run.Log);
				Assert.Contains("Splash screens done", run.Log);
				Assert.DoesNotContain("[Error]", run.Log);
			}
		}
	}
}

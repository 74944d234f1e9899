using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Tests.Ui
{
	/// <summary>
	/// The game server's daily challenge races: the endless tracks they are built from, and the
	/// app version they need, as the server is given them.
	/// </summary>
	public static class DailyChallengeRaces
	{
		public static void Offer(Tests.Support.ServerProcess server, string appVersion = null)
		{
			JObject body = new JObject
			{
				{ "EndlessTrackFilenames", new JArray("endless_01", "endless_02", "endless_03", "endless_04", "endless_05") },
				{ "RandomId", new JArray(0, 1, 2, 3, 4) },
				{ "AppVersion", appVersion ?? Application.version }
			};
			server.Post("dailychallenge/uploadendlessfilenames", body.ToString());
		}
	}
}

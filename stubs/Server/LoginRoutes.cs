// Stand-in for the game's HTTP server: the Facebook login. A Facebook user gets one player and one
// login token, made at its first login and answered again at every later one.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public static class LoginRoutes
	{
		/// <summary>
		/// The player of each Facebook id that has logged in.
		/// </summary>
		private static readonly Dictionary<string, Dictionary<string, object>> players = new Dictionary<string, Dictionary<string, object>>();

		public static void Register(Server server)
		{
			server.Add("POST", "login/facebook", request =>
			{
				string facebookId = request.Get("FacebookId");
				if (!IsTokenOf(request.Get("AccessToken"), facebookId))
				{
					return Reply.Fail("invalid_access_token");
				}
				Dictionary<string, object> player;
				bool isNew = !players.TryGetValue(facebookId, out player);
				if (isNew)
				{
					player = new Dictionary<string, object>
					{
						{ "Id", players.Count + 1 },
						{ "FacebookId", facebookId },
						{ "LoginToken", "fb-" + Guid.NewGuid().ToString("N") }
					};
					players[facebookId] = player;
				}
				player["Name"] = request.Get("Name");
				return Reply.Ok(new Dictionary<string, object>(player) { { "IsNewConnection", isNew } });
			});
		}

		/// <summary>
		/// A Facebook access token names its user (the id, a '.', then the session key): it is
		/// taken only for that user, where the game's server asks Facebook.
		/// </summary>
		private static bool IsTokenOf(string accessToken, string facebookId)
		{
			return !string.IsNullOrEmpty(facebookId) && accessToken.StartsWith(facebookId + ".", StringComparison.Ordinal) && accessToken.Length > facebookId.Length + 1;
		}
	}
}

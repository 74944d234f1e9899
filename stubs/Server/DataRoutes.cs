// Stand-in for the game's HTTP server: the data sheet version check and download, and the player
// data upload and download.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public static class DataRoutes
	{
		/// <summary>
		/// Uploaded player data (its JSON text) by login token.
		/// </summary>
		private static readonly Dictionary<string, string> playerData = new Dictionary<string, string>();

		public static void Register(Server server)
		{
			server.Add("POST", "datasheet/versionwithidentifier", request =>
			{
				JObject sheet = LoadSheet(server, request.Get("DatasheetIdentifier"));
				return Reply.Data(sheet == null ? 0 : (int)sheet["SheetVersion"][0]["versionnumber"]);
			});
			server.Add("POST", "datasheet/getspecificsheet", request =>
			{
				JObject sheet = LoadSheet(server, request.Get("Identifier"));
				return Reply.Data(sheet == null ? "empty_data" : sheet.ToString(Newtonsoft.Json.Formatting.None));
			});
			server.Add("GET", "playerdata", request =>
			{
				string json;
				if (!playerData.TryGetValue(request.Get("LoginToken"), out json))
				{
					return Reply.Fail("no_data");
				}
				return Reply.Data(json);
			});
			server.Add("POST", "playerdata", request =>
			{
				playerData[request.Get("LoginToken")] = request.Get("json");
				return Reply.Data(true);
			});
		}

		/// <summary>
		/// The sheet with this identifier from the sheets folder, read at each request so a newer
		/// file is picked up; null when there is none.
		/// </summary>
		private static JObject LoadSheet(Server server, string identifier)
		{
			if (string.IsNullOrEmpty(server.SheetsFolder) || string.IsNullOrEmpty(identifier))
			{
				return null;
			}
			string file = Path.Combine(server.SheetsFolder, Path.GetFileName(identifier) + ".json");
			return File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : null;
		}
	}
}

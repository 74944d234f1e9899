// Engine stand-in: PlayerPrefs, kept in a JSON file under GAME_DATA_DIR and written at each change.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		private static Dictionary<string, string> values;

		private static string loadedFrom;

		private static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
		}

		private static Dictionary<string, string> Values
		{
			get
			{
				string path = FilePath;
				if (values == null || loadedFrom != path)
				{
					loadedFrom = path;
					values = File.Exists(path)
						? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>()
						: new Dictionary<string, string>();
				}
				return values;
			}
		}

		private static void Set(string key, string value)
		{
			Values[key] = value;
			Save();
		}

		private static string Get(string key)
		{
			string value;
			return Values.TryGetValue(key, out value) ? value : null;
		}

		public static void SetInt(string key, int value)
		{
			Set(key, value.ToString(CultureInfo.InvariantCulture));
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			int result;
			return int.TryParse(Get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			Set(key, value);
		}

		public static string GetString(string key, string defaultValue = "")
		{
			return Get(key) ?? defaultValue;
		}

		public static void DeleteAll()
		{
			Values.Clear();
			Save();
		}

		public static void Save()
		{
			File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values));
		}
	}
}

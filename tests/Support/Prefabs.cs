using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Tests.Support
{
	/// <summary>
	/// The game's prefabs are not written, so the tests make the objects they need as the engine
	/// would instantiate them: the data-sheet manager with its spreadsheet models, filled from
	/// tests/data/DataSheetManager.json (one list of raw rows per model).
	/// </summary>
	public static class Prefabs
	{
		public static DataSheetManager DataSheetManager()
		{
			JObject data = JObject.Parse(File.ReadAllText(Path.Combine(Repo.Root, "tests", "data", "DataSheetManager.json")));
			DataSheetManager manager = Scene.Create<DataSheetManager>("DataSheetManager");
			List<BaseDataSheetModel> models = new List<BaseDataSheetModel>();
			foreach (KeyValuePair<string, JToken> entry in data)
			{
				Type type = typeof(DataSheetManager).Assembly.GetType(entry.Key);
				BaseDataSheetModel model = (BaseDataSheetModel)ScriptableObject.CreateInstance(type);
				model.name = entry.Key;
				JsonUtility.FromJsonOverwrite(new JObject { { "dataSheetRecordsRaw", entry.Value } }.ToString(), model);
				Scene.Set(manager, entry.Key + "Internal", model);
				models.Add(model);
			}
			Scene.Set(manager, "DailyBonusModelInternal", ScriptableObject.CreateInstance<DailyBonusModel>());
			manager.models = models;
			manager.gameObject.SetActive(true);
			return manager;
		}
	}
}

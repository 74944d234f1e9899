using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json.Linq;
using SelriNex.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Does the engine's part for the game's first scene and no more: loads the launch scene, creates
/// its two objects (URSingletonCreator with its SDK component, SplashScreenShower with the main
/// menu as its next scene, a CanvasGroup and no logos) with their serialized fields set, then runs
/// the frame loop until the splash is done or the frame limit is reached. The game instantiates its
/// data-sheet manager from a Resources prefab, which is not written, so the start makes it first,
/// as the prefab would be.
/// Usage: Start [frame-limit]. GAME_DATA_DIR and GAME_SERVER_URL point the game at this machine.
/// </summary>
public static class Program
{
	private const int DefaultFrameLimit = 3000;

	/// <summary>
	/// The data-sheet manager prefab's models: one list of raw rows per model type.
	/// </summary>
	private const string DataSheetManagerPrefabData = "DataSheetObjects/DataSheetManager";

	public static int Main(string[] args)
	{
		int frameLimit = DefaultFrameLimit;
		if (args.Length > 0 && !int.TryParse(args[0], out frameLimit))
		{
			Console.Error.WriteLine("Usage: Start [frame-limit]");
			return 2;
		}
		Console.WriteLine("GAME_DATA_DIR=" + Application.persistentDataPath);
		Console.WriteLine("GAME_SERVER_URL=" + (Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "(the game's own server address)"));

		MakeDataSheetManager();
		LoadLaunchScene();

		bool done = EngineLoop.RunUntil(() => SplashScreenShower.IsDoneWithSplashScreens, frameLimit);
		Console.WriteLine(done
			? "Splash screens done after " + Time.frameCount + " frames; active scene: " + SceneManager.GetActiveScene().name
			: "Frame limit of " + frameLimit + " reached before the splash screens were done");
		return done ? 0 : 1;
	}

	/// <summary>
	/// Loads the launch scene and creates its objects, with their serialized fields set before
	/// they wake, as the scene file would.
	/// </summary>
	public static void LoadLaunchScene()
	{
		SceneManager.LoadScene(Constants.C_SCENE_LAUNCHSCENE);
		EngineLoop.Step();

		GameObject sdkObject = new GameObject("DaltavikSDK");
		sdkObject.SetActive(false);
		Daltavik sdk = sdkObject.AddComponent<Daltavik>();

		GameObject creatorObject = new GameObject("URSingletonCreator");
		creatorObject.SetActive(false);
		URSingletonCreator creator = creatorObject.AddComponent<URSingletonCreator>();
		SetField(creator, "DaltavikSDK", sdk);

		GameObject splashObject = new GameObject("SplashScreenShower");
		splashObject.SetActive(false);
		CanvasGroup canvasGroup = splashObject.AddComponent<CanvasGroup>();
		SplashScreenShower splash = splashObject.AddComponent<SplashScreenShower>();
		SetField(splash, "nextScene", Constants.C_SCENE_MAINMENU);
		SetField(splash, "splashScreenGroup", canvasGroup);
		SetField(splash, "logoImages", new SplashScreenShower.SplashScreenObject[0]);

		sdkObject.SetActive(true);
		creatorObject.SetActive(true);
		splashObject.SetActive(true);
	}

	/// <summary>
	/// Makes the data-sheet manager as the engine would instantiate its prefab: its spreadsheet
	/// models filled from the prefab's data and its fields set before it wakes.
	/// </summary>
	public static DataSheetManager MakeDataSheetManager()
	{
		JObject data = JObject.Parse(Resources.Load<TextAsset>(DataSheetManagerPrefabData).text);
		GameObject managerObject = new GameObject("DataSheetManager");
		managerObject.SetActive(false);
		DataSheetManager manager = managerObject.AddComponent<DataSheetManager>();
		List<BaseDataSheetModel> models = new List<BaseDataSheetModel>();
		foreach (KeyValuePair<string, JToken> entry in data)
		{
			Type type = typeof(DataSheetManager).Assembly.GetType(entry.Key);
			BaseDataSheetModel model = (BaseDataSheetModel)ScriptableObject.CreateInstance(type);
			model.name = entry.Key;
			JsonUtility.FromJsonOverwrite(new JObject { { "dataSheetRecordsRaw", entry.Value } }.ToString(), model);
			SetField(manager, entry.Key + "Internal", model);
			models.Add(model);
		}
		SetField(manager, "DailyBonusModelInternal", ScriptableObject.CreateInstance<DailyBonusModel>());
		manager.models = models;
		managerObject.SetActive(true);
		return manager;
	}

	/// <summary>
	/// Sets a serialized field as the scene file would.
	/// </summary>
	private static void SetField(object target, string name, object value)
	{
		FieldInfo field = target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		field.SetValue(target, value);
	}
}

using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Tests.Support
{
	/// <summary>
	/// Boots the game once for the whole test run, as the start does: a fresh GAME_DATA_DIR, the
	/// server stand-in on a free port, then the launch scene until the splash screens are done.
	/// The game keeps its state in statics, so every test class shares this boot.
	/// </summary>
	public sealed class GameFixture : IDisposable
	{
		public readonly ServerProcess Server;

		public readonly string DataDir;

		public GameFixture()
		{
			DataDir = Directory.CreateTempSubdirectory("game-data").FullName;
			Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
			Server = new ServerProcess();
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", Server.Url);
			Program.MakeDataSheetManager();
			Program.LoadLaunchScene();
			if (!EngineLoop.RunUntil(() => SplashScreenShower.IsDoneWithSplashScreens, 3000))
			{
				throw new InvalidOperationException("The game did not boot");
			}
		}

		public void Dispose()
		{
			Server.Dispose();
		}
	}

	[CollectionDefinition("Game")]
	public class GameCollection : ICollectionFixture<GameFixture>
	{
	}

	/// <summary>
	/// What the engine does from a scene or prefab file: serialized fields set before the object
	/// wakes.
	/// </summary>
	public static class Scene
	{
		public static void Set(object target, string name, object value)
		{
			for (Type type = target.GetType(); type != null; type = type.BaseType)
			{
				FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (field != null)
				{
					field.SetValue(target, value);
					return;
				}
			}
			throw new ArgumentException(target.GetType().Name + " has no field " + name);
		}

		public static T Get<T>(object target, string name)
		{
			for (Type type = target.GetType(); type != null; type = type.BaseType)
			{
				FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (field != null)
				{
					return (T)field.GetValue(target);
				}
			}
			throw new ArgumentException(target.GetType().Name + " has no field " + name);
		}

		/// <summary>
		/// A child object of parent, at its origin, with the component (for Transform, its own).
		/// </summary>
		public static T Child<T>(GameObject parent, string name) where T : Component
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(parent.transform, false);
			return typeof(T) == typeof(Transform) ? (T)(Component)go.transform : go.AddComponent<T>();
		}

		public static T Child<T>(Component parent, string name) where T : Component
		{
			return Child<T>(parent.gameObject, name);
		}

		/// <summary>
		/// An inactive object with the component, so its fields can be set before Awake.
		/// </summary>
		public static T Create<T>(string name) where T : Component
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			return go.AddComponent<T>();
		}

		/// <summary>
		/// The identifier of the popup on screen (a popup's object carries it as its name), or null.
		/// </summary>
		public static string ShownPopup()
		{
			return UnityEngine.Object.StandInFindObjectsOfType<PopupViewController>().Where(p => p.IsShowing).Select(p => p.name).FirstOrDefault();
		}
	}
}

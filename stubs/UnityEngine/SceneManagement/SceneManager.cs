// Engine stand-in: scenes. Scenes are not written here: loading one makes an empty scene of that
// name and completes on the next frame; a single load destroys every object that is not kept with
// DontDestroyOnLoad; unloading destroys that scene's objects.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single,
		Additive
	}

	internal sealed class SceneData
	{
		private static int nextHandle = 1;

		internal readonly int handle = nextHandle++;

		internal readonly string name;

		internal readonly List<GameObject> roots = new List<GameObject>();

		internal bool isLoaded;

		internal SceneData(string name)
		{
			this.name = name;
		}
	}

	public struct Scene
	{
		internal readonly SceneData data;

		internal Scene(SceneData data)
		{
			this.data = data;
		}

		public string name
		{
			get { return data == null ? null : data.name; }
		}

		public bool isLoaded
		{
			get { return data != null && data.isLoaded; }
		}

		public int handle
		{
			get { return data == null ? 0 : data.handle; }
		}

		public bool IsValid()
		{
			return data != null && data.isLoaded;
		}

		public static bool operator ==(Scene a, Scene b)
		{
			return a.data == b.data;
		}

		public static bool operator !=(Scene a, Scene b)
		{
			return a.data != b.data;
		}

		public override bool Equals(object other)
		{
			return other is Scene && this == (Scene)other;
		}

		public override int GetHashCode()
		{
			return handle;
		}
	}

	/// <summary>
	/// Loads a scene over later frames; with allowSceneActivation off it holds at 0.9.
	/// </summary>
	internal sealed class SceneLoadOperation : AsyncOperation
	{
		private readonly Action finish;

		internal SceneLoadOperation(Action finish)
		{
			this.finish = finish;
		}

		internal override void Update()
		{
			progressValue = 0.9f;
			if (allowSceneActivation)
			{
				finish();
				Complete();
			}
		}
	}

	public static class SceneManager
	{
		private static readonly List<SceneData> scenes = new List<SceneData>();

		private static SceneData active;

		private static readonly SceneData dontDestroyOnLoad = new SceneData("DontDestroyOnLoad") { isLoaded = true };

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		private static SceneData Active
		{
			get
			{
				if (active == null)
				{
					active = new SceneData("Untitled") { isLoaded = true };
					scenes.Add(active);
				}
				return active;
			}
		}

		public static int sceneCount
		{
			get { return scenes.Count; }
		}

		public static Scene GetActiveScene()
		{
			return new Scene(Active);
		}

		public static Scene GetSceneAt(int index)
		{
			return new Scene(scenes[index]);
		}

		public static Scene GetSceneByName(string name)
		{
			return new Scene(scenes.FirstOrDefault(s => s.name == name));
		}

		public static bool SetActiveScene(Scene scene)
		{
			if (!scene.IsValid() || !scenes.Contains(scene.data))
			{
				return false;
			}
			active = scene.data;
			return true;
		}

		/// <summary>
		/// The scene is loaded at the start of the next frame, as in the engine.
		/// </summary>
		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			LoadSceneAsync(sceneName, mode);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			return new SceneLoadOperation(() => FinishLoad(sceneName, mode));
		}

		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			return UnloadSceneAsync(GetSceneByName(sceneName));
		}

		public static AsyncOperation UnloadSceneAsync(Scene scene)
		{
			if (!scene.IsValid() || scenes.Count <= 1)
			{
				return null;
			}
			SceneData data = scene.data;
			return new SceneLoadOperation(() => Unload(data));
		}

		private static void FinishLoad(string sceneName, LoadSceneMode mode)
		{
			SceneData scene = new SceneData(sceneName) { isLoaded = true };
			if (mode == LoadSceneMode.Single)
			{
				foreach (SceneData old in scenes.ToArray())
				{
					Unload(old);
				}
				scenes.Add(scene);
				active = scene;
			}
			else
			{
				scenes.Add(scene);
			}
			if (sceneLoaded != null)
			{
				sceneLoaded(new Scene(scene), mode);
			}
		}

		private static void Unload(SceneData scene)
		{
			if (!scenes.Contains(scene))
			{
				return;
			}
			foreach (GameObject root in scene.roots.ToArray())
			{
				if (root)
				{
					EngineLoop.DestroyNow(root);
				}
			}
			scene.isLoaded = false;
			scenes.Remove(scene);
			if (active == scene)
			{
				active = scenes.FirstOrDefault();
			}
		}

		internal static void AddRoot(GameObject go, SceneData scene)
		{
			SceneData target = scene ?? Active;
			go.sceneData = target;
			target.roots.Add(go);
		}

		internal static void RemoveRoot(GameObject go)
		{
			if (go.sceneData != null)
			{
				go.sceneData.roots.Remove(go);
			}
		}

		internal static void MoveToDontDestroyOnLoad(GameObject go)
		{
			if (go.transform.parent != null)
			{
				return;
			}
			RemoveRoot(go);
			AddRoot(go, dontDestroyOnLoad);
		}
	}
}

// Engine stand-in: Resources and TextAsset. A TextAsset reads Resources/<path>.json, .txt or
// .bytes from the output folder; art (sprites, textures, audio and video clips) is a blank
// placeholder named after its path; prefabs and other assets are not written, so loading one
// gives null (none, for LoadAll), unless a test has put an object at that path in their place
// (StandInAddAsset).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		private readonly byte[] data;

		public TextAsset() : this(string.Empty)
		{
		}

		public TextAsset(string text)
		{
			data = Encoding.UTF8.GetBytes(text);
		}

		internal TextAsset(byte[] bytes)
		{
			data = bytes;
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(data); }
		}

		public byte[] bytes
		{
			get { return data; }
		}

		public override string ToString()
		{
			return text;
		}
	}

	public sealed class ResourceRequest : AsyncOperation
	{
		private readonly Func<Object> load;

		private Object loaded;

		internal ResourceRequest(Func<Object> load)
		{
			this.load = load;
		}

		public Object asset
		{
			get { return loaded; }
		}

		internal override void Update()
		{
			loaded = load();
			Complete();
		}
	}

	public static class Resources
	{
		private static readonly string[] textExtensions = { ".json", ".txt", ".bytes" };

		private static readonly HashSet<string> artTypes = new HashSet<string> { "Sprite", "Texture", "Texture2D", "AudioClip", "VideoClip" };

		/// <summary>
		/// Objects a test has put where the game loads a prefab or asset, by path.
		/// </summary>
		private static readonly Dictionary<string, Object> standInAssets = new Dictionary<string, Object>(StringComparer.Ordinal);

		/// <summary>
		/// Test hook: loading the path gives this object, as a prefab file there would. A prefab
		/// is an object outside the scenes: a test hands over an object whose own Awake and
		/// OnEnable the engine would not run (e.g. an active child of an inactive holder).
		/// </summary>
		public static void StandInAddAsset(string path, Object asset)
		{
			standInAssets[path] = asset;
		}

		public static void StandInRemoveAsset(string path)
		{
			standInAssets.Remove(path);
		}

		/// <summary>
		/// The handed-over object at the path as the asked type: the object itself, or the
		/// component of that type on a prefab's root (or the root of a component), else null.
		/// </summary>
		private static Object FindStandInAsset(string path, Type type)
		{
			Object asset;
			if (!standInAssets.TryGetValue(path, out asset) || asset == null)
			{
				return null;
			}
			return AsType(asset, type);
		}

		private static Object AsType(Object asset, Type type)
		{
			if (type.IsInstanceOfType(asset))
			{
				return asset;
			}
			GameObject go = asset as GameObject;
			Component component = asset as Component;
			if (go == null && component != null)
			{
				go = component.gameObject;
			}
			if (go == null)
			{
				return null;
			}
			if (type.IsInstanceOfType(go))
			{
				return go;
			}
			return typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;
		}

		private static string Root
		{
			get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
		}

		private static string FindFile(string path)
		{
			foreach (string extension in textExtensions)
			{
				string file = Path.Combine(Root, path + extension);
				if (File.Exists(file))
				{
					return file;
				}
			}
			return null;
		}

		private static bool IsArt(Type type)
		{
			return artTypes.Contains(type.Name) && type.Namespace != null && type.Namespace.StartsWith("UnityEngine");
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			Object standIn = FindStandInAsset(path, systemTypeInstance);
			if (standIn != null)
			{
				return standIn;
			}
			if (IsArt(systemTypeInstance))
			{
				Object art = (Object)Activator.CreateInstance(systemTypeInstance, true);
				art.name = Path.GetFileName(path);
				return art;
			}
			if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
			{
				return null;
			}
			string file = FindFile(path);
			if (file == null)
			{
				return null;
			}
			return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
		}

		public static ResourceRequest LoadAsync(string path)
		{
			return LoadAsync(path, typeof(Object));
		}

		public static ResourceRequest LoadAsync<T>(string path) where T : Object
		{
			return LoadAsync(path, typeof(T));
		}

		public static ResourceRequest LoadAsync(string path, Type type)
		{
			return new ResourceRequest(() => Load(path, type));
		}

		/// <summary>
		/// Text assets in the folder and the objects handed over for paths in it (by name);
		/// art and other assets are not written, so none of those.
		/// </summary>
		public static T[] LoadAll<T>(string path) where T : Object
		{
			return LoadAll(path, typeof(T)).Cast<T>().ToArray();
		}

		public static Object[] LoadAll(string path, Type type)
		{
			string folder = path.TrimEnd('/') + "/";
			Object[] handedOver = standInAssets
				.Where(entry => entry.Key.StartsWith(folder, StringComparison.Ordinal) && entry.Key.IndexOf('/', folder.Length) < 0)
				.OrderBy(entry => entry.Key, StringComparer.Ordinal)
				.Select(entry => entry.Value == null ? null : AsType(entry.Value, type))
				.Where(asset => asset != null)
				.ToArray();
			string dir = Path.Combine(Root, path);
			if (!type.IsAssignableFrom(typeof(TextAsset)) || !Directory.Exists(dir))
			{
				return handedOver;
			}
			return handedOver.Concat(Directory.GetFiles(dir)
				.Where(f => textExtensions.Contains(Path.GetExtension(f)))
				.OrderBy(f => f, StringComparer.Ordinal)
				.Select(f => (Object)new TextAsset(File.ReadAllBytes(f)) { name = Path.GetFileNameWithoutExtension(f) }))
				.ToArray();
		}

		public static void UnloadAsset(Object assetToUnload)
		{
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation();
		}
	}
}

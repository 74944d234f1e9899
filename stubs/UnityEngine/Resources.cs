// Engine stand-in: Resources and TextAsset. A TextAsset reads Resources/<path>.json, .txt or
// .bytes from the output folder; art (sprites, textures, audio and video clips) is a blank
// placeholder named after its path; prefabs and other assets are not written, so loading one
// gives null (none, for LoadAll).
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
		/// Text assets in the folder; art and other assets are not written, so none of those.
		/// </summary>
		public static T[] LoadAll<T>(string path) where T : Object
		{
			return LoadAll(path, typeof(T)).Cast<T>().ToArray();
		}

		public static Object[] LoadAll(string path, Type type)
		{
			string dir = Path.Combine(Root, path);
			if (!type.IsAssignableFrom(typeof(TextAsset)) || !Directory.Exists(dir))
			{
				return new Object[0];
			}
			return Directory.GetFiles(dir)
				.Where(f => textExtensions.Contains(Path.GetExtension(f)))
				.OrderBy(f => f, StringComparer.Ordinal)
				.Select(f => (Object)new TextAsset(File.ReadAllBytes(f)) { name = Path.GetFileNameWithoutExtension(f) })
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

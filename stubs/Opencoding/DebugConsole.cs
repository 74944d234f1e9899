// Stand-in for the in-game debug console (Opencoding.Console): DebugConsole and its instance, the save files the game offers, and, for tests, the console's export of those files and its typed command line.
using System;
using System.Collections.Generic;
using Opencoding.CommandHandlerSystem;
using UnityEngine;

namespace Opencoding.Console
{
	public enum SaveFileDataType
	{
		Json
	}

	/// <summary>
	/// One save file: a name, its content and the kind of content.
	/// </summary>
	public class SaveFileData
	{
		public SaveFileData(string name, string data, SaveFileDataType type)
		{
			Name = name;
			Data = data;
			Type = type;
		}

		public string Name { get; private set; }

		public string Data { get; private set; }

		public SaveFileDataType Type { get; private set; }
	}

	/// <summary>
	/// The console: one instance, kept across scene loads. Nothing is drawn; typed command lines
	/// run through CommandHandlers.
	/// </summary>
	public class DebugConsole : MonoBehaviour
	{
		/// <summary>
		/// The providers are asked for their save files when the console exports them.
		/// </summary>
		public static event Func<IEnumerable<SaveFileData>> SaveFileProvider;

		/// <summary>
		/// The live console, or null when there is none.
		/// </summary>
		public static DebugConsole Instance { get; private set; }

		private void Awake()
		{
			if (Instance != null && Instance != this)
			{
				Destroy(gameObject);
				return;
			}
			Instance = this;
			DontDestroyOnLoad(gameObject);
		}

		private void OnDestroy()
		{
			if (ReferenceEquals(Instance, this))
			{
				Instance = null;
			}
		}

		/// <summary>
		/// The stand-in's own, for tests (the real console's export button): every provider's save
		/// files; a provider that throws is logged and skipped.
		/// </summary>
		public static List<SaveFileData> StandInGetSaveFiles()
		{
			List<SaveFileData> files = new List<SaveFileData>();
			if (SaveFileProvider == null)
			{
				return files;
			}
			foreach (Func<IEnumerable<SaveFileData>> provider in SaveFileProvider.GetInvocationList())
			{
				try
				{
					IEnumerable<SaveFileData> provided = provider();
					if (provided != null)
					{
						files.AddRange(provided);
					}
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
			return files;
		}

		/// <summary>
		/// The stand-in's own, for tests (the real console's input field): runs a line typed into
		/// the console ("name arg1 arg2").
		/// </summary>
		public static bool StandInRunCommand(string commandLine)
		{
			return CommandHandlers.ExecuteCommand(commandLine);
		}
	}
}

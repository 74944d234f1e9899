// Engine stand-in: LayerMask, a bit mask of layers, and the layer names of the project's settings.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		/// <summary>
		/// The project's layers: the engine's built-in ones and the user layers the game's scripts
		/// name (the project's layer settings are not part of the scripts).
		/// </summary>
		private static readonly Dictionary<int, string> layerNames = new Dictionary<int, string>
		{
			{ 0, "Default" },
			{ 1, "TransparentFX" },
			{ 2, "Ignore Raycast" },
			{ 4, "Water" },
			{ 5, "UI" },
			{ 8, "Track" },
			{ 9, "Obstacle" },
			{ 10, "Destructible" },
			{ 11, "Character" },
			{ 12, "Ride" },
			{ 13, "Ghost" }
		};

		private int m_Mask;

		/// <summary>
		/// The layer's index, or -1 when no layer has that name.
		/// </summary>
		public static int NameToLayer(string layerName)
		{
			foreach (KeyValuePair<int, string> entry in layerNames)
			{
				if (entry.Value == layerName)
				{
					return entry.Key;
				}
			}
			return -1;
		}
	}
}

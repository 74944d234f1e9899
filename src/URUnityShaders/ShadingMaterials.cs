using System.Collections.Generic;
using UnityEngine;

namespace URUnityShaders
{
	/// <summary>
	/// The UI materials that give character and ride images their special shading (neon, xmas).
	/// Default shading uses the UI's own material, which is null here. Each material is loaded once
	/// from Resources/Materials/UI/Shading_&lt;identifier&gt; and kept.
	/// </summary>
	public static class ShadingMaterials
	{
		private const string C_MATERIAL_PATH_FORMAT = "Materials/UI/Shading_{0}";

		private static readonly Dictionary<ShadingType, Material> loadedMaterials = new Dictionary<ShadingType, Material>();

		public static Material GetMaterial(ShadingType shadingType)
		{
			if (shadingType == ShadingType.Default)
			{
				return null;
			}
			Material material;
			if (!loadedMaterials.TryGetValue(shadingType, out material))
			{
				material = Resources.Load<Material>(string.Format(C_MATERIAL_PATH_FORMAT, shadingType.GetIdentifier()));
				loadedMaterials.Add(shadingType, material);
			}
			return material;
		}
	}
}

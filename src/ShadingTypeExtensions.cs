using UnityEngine;
using URUnityShaders;

/// <summary>
/// The material that an image of a character or ride with this shading is drawn with.
/// </summary>
public static class ShadingTypeExtensions
{
	public static Material GetMaterial(this ShadingType shadingType)
	{
		return ShadingMaterials.GetMaterial(shadingType);
	}
}

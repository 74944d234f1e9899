// Engine stand-in: UnityEngine.Rendering. The game imports the namespace but uses none of its
// types; its shadow casting enum holds the namespace.
namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode
	{
		Off = 0,
		On = 1,
		TwoSided = 2,
		ShadowsOnly = 3
	}
}

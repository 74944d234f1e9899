// Engine stand-in: RenderSettings (fog, skybox). Nothing is lit or drawn; the settings are kept.
namespace UnityEngine
{
	public enum FogMode
	{
		Linear = 1,
		ExponentialSquared = 3
	}

	/// <summary>
	/// The scene's render settings, with the engine's defaults.
	/// </summary>
	public static class RenderSettings
	{
		public static bool fog { get; set; }

		public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;

		public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);

		public static float fogDensity { get; set; } = 0.01f;

		public static float fogStartDistance { get; set; }

		public static float fogEndDistance { get; set; } = 300f;

		public static Material skybox { get; set; }
	}
}

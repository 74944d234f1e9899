// Engine stand-in: Light and RenderSettings (fog, ambient light, skybox). Nothing is lit or drawn;
// the settings are kept.
namespace UnityEngine
{
	public enum LightType
	{
		Spot = 0,
		Directional = 1,
		Point = 2,
		Area = 3,
		Rectangle = 3,
		Disc = 4
	}

	public enum LightShadows
	{
		None = 0,
		Hard = 1,
		Soft = 2
	}

	public enum FogMode
	{
		Linear = 1,
		Exponential = 2,
		ExponentialSquared = 3
	}

	public sealed class Light : Behaviour
	{
		[SerializeField]
		private LightType typeValue = LightType.Point;

		[SerializeField]
		private Color colorValue = Color.white;

		[SerializeField]
		private float intensityValue = 1f;

		[SerializeField]
		private float rangeValue = 10f;

		[SerializeField]
		private float spotAngleValue = 30f;

		[SerializeField]
		private LightShadows shadowsValue = LightShadows.None;

		[SerializeField]
		private int cullingMaskValue = -1;

		public LightType type
		{
			get { return typeValue; }
			set { typeValue = value; }
		}

		public Color color
		{
			get { return colorValue; }
			set { colorValue = value; }
		}

		public float intensity
		{
			get { return intensityValue; }
			set { intensityValue = value; }
		}

		public float range
		{
			get { return rangeValue; }
			set { rangeValue = value; }
		}

		public float spotAngle
		{
			get { return spotAngleValue; }
			set { spotAngleValue = value; }
		}

		public LightShadows shadows
		{
			get { return shadowsValue; }
			set { shadowsValue = value; }
		}

		public int cullingMask
		{
			get { return cullingMaskValue; }
			set { cullingMaskValue = value; }
		}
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

		public static Color ambientLight { get; set; } = new Color(0.212f, 0.227f, 0.259f, 1f);

		public static float ambientIntensity { get; set; } = 1f;

		public static Material skybox { get; set; }

		public static Light sun { get; set; }
	}
}

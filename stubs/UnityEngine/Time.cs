// Engine stand-in: Time. The frame loop advances it by a fixed step a frame, scaled by timeScale.
namespace UnityEngine
{
	public static class Time
	{
		private static float frameDelta;

		private static float unscaledDelta;

		private static double timeValue;

		private static double unscaledTimeValue;

		private static double fixedTimeValue;

		public static float time
		{
			get { return (float)timeValue; }
		}

		public static double timeAsDouble
		{
			get { return timeValue; }
		}

		public static float unscaledTime
		{
			get { return (float)unscaledTimeValue; }
		}

		public static float realtimeSinceStartup
		{
			get { return (float)unscaledTimeValue; }
		}

		public static int frameCount { get; private set; }

		public static float timeScale { get; set; } = 1f;

		internal static float fixedDeltaTime { get; } = 0.02f;

		public static double fixedTimeAsDouble
		{
			get { return fixedTimeValue; }
		}

		public static bool inFixedTimeStep { get; private set; }

		/// <summary>
		/// Inside FixedUpdate this is the fixed step, as in the engine.
		/// </summary>
		public static float deltaTime
		{
			get { return inFixedTimeStep ? fixedDeltaTime : frameDelta; }
		}

		public static float unscaledDeltaTime
		{
			get { return unscaledDelta; }
		}

		internal static void Advance(float step)
		{
			frameCount++;
			unscaledDelta = step;
			frameDelta = step * timeScale;
			timeValue += (double)step * timeScale;
			unscaledTimeValue += step;
		}

		internal static void BeginFixedStep()
		{
			inFixedTimeStep = true;
			fixedTimeValue += fixedDeltaTime;
		}

		internal static void EndFixedStep()
		{
			inFixedTimeStep = false;
		}
	}
}

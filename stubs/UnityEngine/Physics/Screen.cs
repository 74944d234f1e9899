// Engine stand-in: Screen, a fixed 1920x1080 landscape screen, and SleepTimeout.
namespace UnityEngine
{
	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;

		public const int SystemSetting = -2;
	}

	public sealed class Screen
	{
		public static int width
		{
			get { return 1920; }
		}

		public static int height
		{
			get { return 1080; }
		}

		/// <summary>
		/// Seconds without input before the screen dims, or a SleepTimeout value.
		/// </summary>
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}
}

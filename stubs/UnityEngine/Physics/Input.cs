// Engine stand-in: Input. There is no device: keys, touches, the accelerometer and the gyroscope
// report what a test or the start sets through the stand-in's own Set... methods, else nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public struct Touch
	{
		public int fingerId { get; set; }

		public Vector2 position { get; set; }

		public Vector2 deltaPosition { get; set; }

		public float deltaTime { get; set; }

		public int tapCount { get; set; }

		public TouchPhase phase { get; set; }
	}

	public class Gyroscope
	{
		internal Vector3 rate;

		internal Vector3 rateUnbiased;

		internal Quaternion attitudeValue = Quaternion.identity;

		internal Gyroscope()
		{
		}

		public bool enabled { get; set; }

		/// <summary>
		/// Seconds between readings.
		/// </summary>
		public float updateInterval { get; set; } = 1f / 60f;

		/// <summary>
		/// Radians a second about each axis; zero while the gyroscope is not enabled.
		/// </summary>
		public Vector3 rotationRate
		{
			get { return enabled ? rate : Vector3.zero; }
		}

		public Vector3 rotationRateUnbiased
		{
			get { return enabled ? rateUnbiased : Vector3.zero; }
		}

		public Quaternion attitude
		{
			get { return enabled ? attitudeValue : Quaternion.identity; }
		}
	}

	public class Input
	{
		// Keys held as set; the frame's snapshot and the one before it give down and up.
		private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();

		private static HashSet<KeyCode> thisFrame = new HashSet<KeyCode>();

		private static HashSet<KeyCode> lastFrame = new HashSet<KeyCode>();

		private static Touch[] touchList = new Touch[0];

		private static Vector3 accelerationValue;

		private static readonly Gyroscope gyroscope = new Gyroscope();

		static Input()
		{
			EngineLoop.FrameStart += RollFrame;
		}

		/// <summary>
		/// At each frame's start the keys held become this frame's keys.
		/// </summary>
		private static void RollFrame()
		{
			lastFrame = thisFrame;
			thisFrame = new HashSet<KeyCode>(held);
		}

		/// <summary>
		/// True while the key is held (from the frame after it was pressed).
		/// </summary>
		public static bool GetKey(KeyCode key)
		{
			return thisFrame.Contains(key);
		}

		/// <summary>
		/// True in the first frame the key is held.
		/// </summary>
		public static bool GetKeyDown(KeyCode key)
		{
			return thisFrame.Contains(key) && !lastFrame.Contains(key);
		}

		/// <summary>
		/// True in the first frame after the key was released.
		/// </summary>
		public static bool GetKeyUp(KeyCode key)
		{
			return !thisFrame.Contains(key) && lastFrame.Contains(key);
		}

		public static int touchCount
		{
			get { return touchList.Length; }
		}

		public static Touch GetTouch(int index)
		{
			return touchList[index];
		}

		/// <summary>
		/// The accelerometer's reading, in g.
		/// </summary>
		public static Vector3 acceleration
		{
			get { return accelerationValue; }
		}

		public static Gyroscope gyro
		{
			get { return gyroscope; }
		}

		/// <summary>
		/// Stand-in only: presses or releases the key; the frames that follow see it.
		/// </summary>
		public static void SetKey(KeyCode key, bool isDown)
		{
			if (isDown)
			{
				held.Add(key);
			}
			else
			{
				held.Remove(key);
			}
		}

		/// <summary>
		/// Stand-in only: the fingers on the screen from now on (none when called without any).
		/// </summary>
		public static void SetTouches(params Touch[] touches)
		{
			touchList = touches == null ? new Touch[0] : (Touch[])touches.Clone();
		}

		/// <summary>
		/// Stand-in only: the accelerometer's reading from now on.
		/// </summary>
		public static void SetAcceleration(Vector3 value)
		{
			accelerationValue = value;
		}

		/// <summary>
		/// Stand-in only: the gyroscope's readings from now on.
		/// </summary>
		public static void SetGyroscope(Vector3 rotationRate, Vector3 rotationRateUnbiased, Quaternion attitude)
		{
			gyroscope.rate = rotationRate;
			gyroscope.rateUnbiased = rotationRateUnbiased;
			gyroscope.attitudeValue = attitude;
		}

		/// <summary>
		/// Stand-in only: releases every key and clears the touches and the sensors.
		/// </summary>
		public static void ResetAll()
		{
			held.Clear();
			thisFrame = new HashSet<KeyCode>();
			lastFrame = new HashSet<KeyCode>();
			touchList = new Touch[0];
			accelerationValue = Vector3.zero;
			SetGyroscope(Vector3.zero, Vector3.zero, Quaternion.identity);
		}
	}
}

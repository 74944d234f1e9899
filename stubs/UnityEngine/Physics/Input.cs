// Engine stand-in: Input. There is no device: keys report what a test sets through the stand-in's
// own StandInSetKey, the accelerometer what a test sets through StandInSetAcceleration; touches and
// the gyroscope report nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Touch
	{
		public Vector2 position { get; set; }

		public Vector2 deltaPosition { get; set; }
	}

	public class Gyroscope
	{
		internal Gyroscope()
		{
		}

		public bool enabled { get; set; }

		/// <summary>
		/// Seconds between readings.
		/// </summary>
		public float updateInterval { get; set; } = 1f / 60f;

		/// <summary>
		/// Radians a second about each axis: zero, as nothing turns the device.
		/// </summary>
		public Vector3 rotationRate
		{
			get { return Vector3.zero; }
		}

		public Vector3 rotationRateUnbiased
		{
			get { return Vector3.zero; }
		}
	}

	public class Input
	{
		// Keys held as set; the frame's snapshot and the one before it give down and up.
		private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();

		private static HashSet<KeyCode> thisFrame = new HashSet<KeyCode>();

		private static HashSet<KeyCode> lastFrame = new HashSet<KeyCode>();

		private static readonly Touch[] touchList = new Touch[0];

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

		public static int touchCount
		{
			get { return touchList.Length; }
		}

		public static Touch GetTouch(int index)
		{
			return touchList[index];
		}

		private static Vector3 accelerationReading;

		/// <summary>
		/// The accelerometer's reading, in g: what a test set, else none.
		/// </summary>
		public static Vector3 acceleration
		{
			get { return accelerationReading; }
		}

		public static Gyroscope gyro
		{
			get { return gyroscope; }
		}

		/// <summary>
		/// Stand-in only: presses or releases the key; the frames that follow see it.
		/// </summary>
		public static void StandInSetKey(KeyCode key, bool isDown)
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
		/// Stand-in only: sets the accelerometer's reading (a device tilted sideways reads x).
		/// </summary>
		public static void StandInSetAcceleration(Vector3 reading)
		{
			accelerationReading = reading;
		}

		/// <summary>
		/// Stand-in only: releases every key and levels the device.
		/// </summary>
		public static void StandInResetAll()
		{
			accelerationReading = Vector3.zero;
			held.Clear();
			thisFrame = new HashSet<KeyCode>();
			lastFrame = new HashSet<KeyCode>();
		}
	}
}

// Engine stand-in: AnimationCurve and Keyframe, a curve through keys evaluated by Hermite
// interpolation of their values and tangents.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public struct Keyframe
	{
		[SerializeField]
		private float m_Time;

		[SerializeField]
		private float m_Value;

		[SerializeField]
		private float m_InTangent;

		[SerializeField]
		private float m_OutTangent;

		public Keyframe(float time, float value)
		{
			m_Time = time;
			m_Value = value;
			m_InTangent = 0f;
			m_OutTangent = 0f;
		}

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			m_Time = time;
			m_Value = value;
			m_InTangent = inTangent;
			m_OutTangent = outTangent;
		}

		public float time
		{
			get { return m_Time; }
			set { m_Time = value; }
		}

		public float value
		{
			get { return m_Value; }
			set { m_Value = value; }
		}

		/// <summary>
		/// The slope arriving at the key; an infinite one holds the previous value (a step).
		/// </summary>
		public float inTangent
		{
			get { return m_InTangent; }
			set { m_InTangent = value; }
		}

		/// <summary>
		/// The slope leaving the key; an infinite one holds the key's value up to the next key.
		/// </summary>
		public float outTangent
		{
			get { return m_OutTangent; }
			set { m_OutTangent = value; }
		}
	}

	[Serializable]
	public class AnimationCurve
	{
		[SerializeField]
		private List<Keyframe> m_Curve = new List<Keyframe>();

		[SerializeField]
		private WrapMode m_PreInfinity = WrapMode.ClampForever;

		[SerializeField]
		private WrapMode m_PostInfinity = WrapMode.ClampForever;

		public AnimationCurve()
		{
		}

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		/// <summary>
		/// A copy of the keys, in time order. Setting them sorts them by time.
		/// </summary>
		public Keyframe[] keys
		{
			get { return m_Curve.ToArray(); }
			set
			{
				m_Curve = new List<Keyframe>(value ?? new Keyframe[0]);
				m_Curve.Sort((a, b) => a.time.CompareTo(b.time));
			}
		}

		/// <summary>
		/// The curve's value at time: Hermite interpolation between the keys around it.
		/// </summary>
		public float Evaluate(float time)
		{
			int count = m_Curve.Count;
			if (count == 0)
			{
				return 0f;
			}
			if (count == 1)
			{
				return m_Curve[0].value;
			}
			float start = m_Curve[0].time;
			float end = m_Curve[count - 1].time;
			if (time < start)
			{
				time = Wrap(time, start, end, m_PreInfinity);
			}
			else if (time > end)
			{
				time = Wrap(time, start, end, m_PostInfinity);
			}
			if (time <= start)
			{
				return m_Curve[0].value;
			}
			if (time >= end)
			{
				return m_Curve[count - 1].value;
			}
			int next = 1;
			while (m_Curve[next].time < time)
			{
				next++;
			}
			return Hermite(m_Curve[next - 1], m_Curve[next], time);
		}

		private static float Wrap(float time, float start, float end, WrapMode mode)
		{
			float span = end - start;
			if (span <= 0f)
			{
				return start;
			}
			if (mode == WrapMode.Loop)
			{
				return start + Repeat(time - start, span);
			}
			if (mode == WrapMode.PingPong)
			{
				float cycle = Repeat(time - start, span * 2f);
				return start + (cycle > span ? span * 2f - cycle : cycle);
			}
			return Mathf.Clamp(time, start, end);
		}

		private static float Repeat(float t, float span)
		{
			return Mathf.Clamp(t - Mathf.Floor(t / span) * span, 0f, span);
		}

		private static float Hermite(Keyframe from, Keyframe to, float time)
		{
			float span = to.time - from.time;
			if (float.IsInfinity(from.outTangent) || float.IsInfinity(to.inTangent))
			{
				return from.value;
			}
			float t = (time - from.time) / span;
			float t2 = t * t;
			float t3 = t2 * t;
			float h00 = 2f * t3 - 3f * t2 + 1f;
			float h10 = t3 - 2f * t2 + t;
			float h01 = -2f * t3 + 3f * t2;
			float h11 = t3 - t2;
			return h00 * from.value + h10 * span * from.outTangent + h01 * to.value + h11 * span * to.inTangent;
		}

		/// <summary>
		/// A straight line from (timeStart, valueStart) to (timeEnd, valueEnd).
		/// </summary>
		public static AnimationCurve StandInLinear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			if (timeStart == timeEnd)
			{
				return new AnimationCurve(new Keyframe(timeStart, valueStart));
			}
			float slope = (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
		}

		public static AnimationCurve StandInConstant(float timeStart, float timeEnd, float value)
		{
			return StandInLinear(timeStart, value, timeEnd, value);
		}
	}
}

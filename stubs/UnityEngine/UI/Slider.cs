// Stand-in for the engine's UI slider (UnityEngine.UI.Slider): a value clamped to its range
// (rounded when whole numbers), reported to onValueChanged, with the fill and handle rects'
// anchors following it. Nothing is drawn.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class Slider : Selectable
	{
		public enum Direction
		{
			LeftToRight = 0,
			RightToLeft = 1,
			TopToBottom = 3
		}

		[Serializable]
		public class SliderEvent : UnityEvent<float>
		{
		}

		[SerializeField]
		private RectTransform m_FillRect;

		[SerializeField]
		private RectTransform m_HandleRect;

		[SerializeField]
		private Direction m_Direction = Direction.LeftToRight;

		[SerializeField]
		private float m_MinValue;

		[SerializeField]
		private float m_MaxValue = 1f;

		[SerializeField]
		private bool m_WholeNumbers;

		[SerializeField]
		protected float m_Value;

		[SerializeField]
		private SliderEvent m_OnValueChanged = new SliderEvent();

		public float minValue
		{
			get { return m_MinValue; }
			set
			{
				m_MinValue = value;
				Set(m_Value, true);
				UpdateVisuals();
			}
		}

		public float maxValue
		{
			get { return m_MaxValue; }
			set
			{
				m_MaxValue = value;
				Set(m_Value, true);
				UpdateVisuals();
			}
		}

		/// <summary>
		/// Setting it clamps it to the range and invokes onValueChanged when it changes.
		/// </summary>
		public virtual float value
		{
			get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; }
			set { Set(value, true); }
		}

		/// <summary>
		/// The value's place in the range, 0..1.
		/// </summary>
		public float normalizedValue
		{
			get
			{
				if (Mathf.Approximately(minValue, maxValue))
				{
					return 0f;
				}
				return Mathf.Clamp01((value - minValue) / (maxValue - minValue));
			}
			set { this.value = Mathf.Lerp(minValue, maxValue, value); }
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			Set(m_Value, false);
			UpdateVisuals();
		}

		private float ClampValue(float input)
		{
			float newValue = Mathf.Clamp(input, minValue, maxValue);
			if (m_WholeNumbers)
			{
				newValue = Mathf.Round(newValue);
			}
			return newValue;
		}

		protected virtual void Set(float input, bool sendCallback)
		{
			float newValue = ClampValue(input);
			if (m_Value == newValue)
			{
				return;
			}
			m_Value = newValue;
			UpdateVisuals();
			if (sendCallback)
			{
				m_OnValueChanged.Invoke(newValue);
			}
		}

		private int Axis
		{
			get { return m_Direction == Direction.LeftToRight || m_Direction == Direction.RightToLeft ? 0 : 1; }
		}

		private bool ReverseValue
		{
			get { return m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom; }
		}

		/// <summary>
		/// The fill stretches from its start edge to the value; the handle's anchors sit at it.
		/// </summary>
		private void UpdateVisuals()
		{
			float n = normalizedValue;
			if (m_FillRect != null)
			{
				Vector2 anchorMin = Vector2.zero;
				Vector2 anchorMax = Vector2.one;
				if (ReverseValue)
				{
					SetAxis(ref anchorMin, Axis, 1f - n);
				}
				else
				{
					SetAxis(ref anchorMax, Axis, n);
				}
				m_FillRect.anchorMin = anchorMin;
				m_FillRect.anchorMax = anchorMax;
			}
			if (m_HandleRect != null)
			{
				Vector2 anchorMin = Vector2.zero;
				Vector2 anchorMax = Vector2.one;
				float at = ReverseValue ? 1f - n : n;
				SetAxis(ref anchorMin, Axis, at);
				SetAxis(ref anchorMax, Axis, at);
				m_HandleRect.anchorMin = anchorMin;
				m_HandleRect.anchorMax = anchorMax;
			}
		}

		private static void SetAxis(ref Vector2 v, int axis, float value)
		{
			if (axis == 0)
			{
				v.x = value;
			}
			else
			{
				v.y = value;
			}
		}
	}
}

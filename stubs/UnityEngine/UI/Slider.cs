// Stand-in for the engine's UI slider (UnityEngine.UI.Slider): a value clamped to its range,
// reported to onValueChanged. Nothing is drawn.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class Slider : Selectable
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float>
		{
		}

		[SerializeField]
		private float m_MinValue;

		[SerializeField]
		private float m_MaxValue = 1f;

		[SerializeField]
		protected float m_Value;

		[SerializeField]
		private SliderEvent m_OnValueChanged = new SliderEvent();

		/// <summary>
		/// Setting it clamps it to the range and invokes onValueChanged when it changes.
		/// </summary>
		public virtual float value
		{
			get { return m_Value; }
			set { Set(value, true); }
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			Set(m_Value, false);
		}

		protected virtual void Set(float input, bool sendCallback)
		{
			float newValue = Mathf.Clamp(input, m_MinValue, m_MaxValue);
			if (m_Value == newValue)
			{
				return;
			}
			m_Value = newValue;
			if (sendCallback)
			{
				m_OnValueChanged.Invoke(newValue);
			}
		}
	}
}

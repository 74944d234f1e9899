// Stand-in for the engine's UI toggle (UnityEngine.UI.Toggle): isOn flips when the toggle is
// clicked or submitted while active and interactable, and onValueChanged reports it. Nothing is
// drawn, so the checkmark does not fade.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		/// <summary>
		/// The checkmark.
		/// </summary>
		public Graphic graphic;

		public ToggleEvent onValueChanged = new ToggleEvent();

		[SerializeField]
		private bool m_IsOn;

		public bool isOn
		{
			get { return m_IsOn; }
			set { Set(value, true); }
		}

		public void SetIsOnWithoutNotify(bool value)
		{
			Set(value, false);
		}

		private void Set(bool value, bool sendCallback)
		{
			if (m_IsOn == value)
			{
				return;
			}
			m_IsOn = value;
			if (sendCallback)
			{
				onValueChanged.Invoke(m_IsOn);
			}
		}

		private void InternalToggle()
		{
			if (!IsActive() || !IsInteractable())
			{
				return;
			}
			isOn = !isOn;
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
			{
				return;
			}
			InternalToggle();
		}

		public virtual void OnSubmit(BaseEventData eventData)
		{
			InternalToggle();
		}
	}
}

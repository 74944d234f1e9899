// Stand-in for the engine's UI input field (UnityEngine.UI.InputField): the text (cut to the
// character limit) is shown in its text component and reported to onValueChanged; editing starts
// when it is selected, clicked or submitted and ends, reporting onEndEdit, when it is deselected
// or DeactivateInputField is called. There is no keyboard: the text is set by code.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class InputField : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable]
		public class SubmitEvent : UnityEvent<string>
		{
		}

		[Serializable]
		public class OnChangeEvent : UnityEvent<string>
		{
		}

		[SerializeField]
		protected Text m_TextComponent;

		[SerializeField]
		protected Graphic m_Placeholder;

		[SerializeField]
		private int m_CharacterLimit;

		[SerializeField]
		protected string m_Text = string.Empty;

		[SerializeField]
		private SubmitEvent m_OnEndEdit = new SubmitEvent();

		[SerializeField]
		private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

		private bool m_HasFocus;

		public string text
		{
			get { return m_Text; }
			set { SetText(value, true); }
		}

		public bool isFocused
		{
			get { return m_HasFocus; }
		}

		private void SetText(string value, bool sendCallback)
		{
			if (value == null)
			{
				value = string.Empty;
			}
			if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit)
			{
				value = value.Substring(0, m_CharacterLimit);
			}
			if (m_Text == value)
			{
				return;
			}
			m_Text = value;
			UpdateLabel();
			if (sendCallback)
			{
				m_OnValueChanged.Invoke(m_Text);
			}
		}

		/// <summary>
		/// The text component shows the text; the placeholder shows while it is empty.
		/// </summary>
		protected void UpdateLabel()
		{
			if (m_TextComponent != null)
			{
				m_TextComponent.text = m_Text;
			}
			if (m_Placeholder != null)
			{
				m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			UpdateLabel();
		}

		protected override void OnDisable()
		{
			m_HasFocus = false;
			base.OnDisable();
		}

		public void ActivateInputField()
		{
			if (!IsActive() || !IsInteractable())
			{
				return;
			}
			m_HasFocus = true;
		}

		/// <summary>
		/// Ends editing and reports the text to onEndEdit.
		/// </summary>
		public void DeactivateInputField()
		{
			if (!m_HasFocus)
			{
				return;
			}
			m_HasFocus = false;
			m_OnEndEdit.Invoke(m_Text);
		}

		public override void OnSelect(BaseEventData eventData)
		{
			base.OnSelect(eventData);
			ActivateInputField();
		}

		public override void OnDeselect(BaseEventData eventData)
		{
			DeactivateInputField();
			base.OnDeselect(eventData);
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
			{
				return;
			}
			ActivateInputField();
		}

		public virtual void OnSubmit(BaseEventData eventData)
		{
			if (!IsActive() || !IsInteractable())
			{
				return;
			}
			if (!isFocused)
			{
				ActivateInputField();
			}
		}
	}
}

// Stand-in for the engine's selectable UI controls (UnityEngine.UI.Selectable, Button): they keep
// interactable. A button invokes onClick when clicked or submitted while active and interactable.
// Nothing is drawn, so pointer, press and selection states are not kept; there is no event system
// or input module, so nothing is selected and no move navigates.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour, IMoveHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
	{
		[SerializeField]
		private bool m_Interactable = true;

		[SerializeField]
		private Graphic m_TargetGraphic;

		/// <summary>
		/// A control that is not interactable ignores clicks and submits.
		/// </summary>
		public bool interactable
		{
			get { return m_Interactable; }
			set { m_Interactable = value; }
		}

		public Graphic targetGraphic
		{
			get { return m_TargetGraphic; }
			set { m_TargetGraphic = value; }
		}

		protected override void Awake()
		{
			if (m_TargetGraphic == null)
			{
				m_TargetGraphic = GetComponent<Graphic>();
			}
		}

		/// <summary>
		/// Interactable itself and not under an enabled canvas group that is not interactable
		/// (up to a group that ignores its parents).
		/// </summary>
		public virtual bool IsInteractable()
		{
			return m_Interactable && GroupsAllowInteraction();
		}

		private bool GroupsAllowInteraction()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				bool stop = false;
				foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
				{
					if (group.enabled && !group.interactable)
					{
						return false;
					}
					if (group.ignoreParentGroups)
					{
						stop = true;
					}
				}
				if (stop)
				{
					break;
				}
			}
			return true;
		}

		public virtual void OnPointerDown(PointerEventData eventData)
		{
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
		}

		public virtual void OnPointerEnter(PointerEventData eventData)
		{
		}

		public virtual void OnPointerExit(PointerEventData eventData)
		{
		}

		public virtual void OnSelect(BaseEventData eventData)
		{
		}

		public virtual void OnDeselect(BaseEventData eventData)
		{
		}

		public virtual void OnMove(AxisEventData eventData)
		{
		}
	}

	public class Button : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		[SerializeField]
		private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		private void Press()
		{
			if (!IsActive() || !IsInteractable())
			{
				return;
			}
			m_OnClick.Invoke();
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
			{
				return;
			}
			Press();
		}

		public virtual void OnSubmit(BaseEventData eventData)
		{
			Press();
		}
	}
}

// Stand-in for the engine's selectable UI controls (UnityEngine.UI.Selectable, Button): they keep
// interactable, select through the event system and navigate to the nearest selectable on a move.
// A button invokes onClick when clicked or submitted while active and interactable. Nothing is
// drawn, so pointer, press and selection states are not kept.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[Serializable]
	public struct Navigation
	{
		[Flags]
		public enum Mode
		{
			None = 0,
			Horizontal = 1,
			Vertical = 2,
			Automatic = 3,
			Explicit = 4
		}

		[SerializeField]
		private Mode m_Mode;

		[SerializeField]
		private Selectable m_SelectOnUp;

		[SerializeField]
		private Selectable m_SelectOnDown;

		[SerializeField]
		private Selectable m_SelectOnLeft;

		[SerializeField]
		private Selectable m_SelectOnRight;

		public Mode mode
		{
			get { return m_Mode; }
			set { m_Mode = value; }
		}

		public Selectable selectOnUp
		{
			get { return m_SelectOnUp; }
			set { m_SelectOnUp = value; }
		}

		public Selectable selectOnDown
		{
			get { return m_SelectOnDown; }
			set { m_SelectOnDown = value; }
		}

		public Selectable selectOnLeft
		{
			get { return m_SelectOnLeft; }
			set { m_SelectOnLeft = value; }
		}

		public Selectable selectOnRight
		{
			get { return m_SelectOnRight; }
			set { m_SelectOnRight = value; }
		}

		public static Navigation defaultNavigation
		{
			get
			{
				Navigation n = new Navigation();
				n.m_Mode = Mode.Automatic;
				return n;
			}
		}
	}

	public class Selectable : UIBehaviour, IMoveHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
	{
		private static readonly List<Selectable> s_Selectables = new List<Selectable>();

		[SerializeField]
		private Navigation m_Navigation = Navigation.defaultNavigation;

		[SerializeField]
		private bool m_Interactable = true;

		[SerializeField]
		private Graphic m_TargetGraphic;

		public Navigation navigation
		{
			get { return m_Navigation; }
			set { m_Navigation = value; }
		}

		/// <summary>
		/// A control that is not interactable ignores clicks and submits; turning it off drops
		/// the event system's selection of it.
		/// </summary>
		public bool interactable
		{
			get { return m_Interactable; }
			set
			{
				if (m_Interactable == value)
				{
					return;
				}
				m_Interactable = value;
				if (!m_Interactable && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
				{
					EventSystem.current.SetSelectedGameObject(null);
				}
			}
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

		protected override void OnEnable()
		{
			base.OnEnable();
			s_Selectables.Add(this);
		}

		protected override void OnDisable()
		{
			s_Selectables.Remove(this);
			base.OnDisable();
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

		/// <summary>
		/// The left button presses the control and, when it navigates, selects it.
		/// </summary>
		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
			{
				return;
			}
			if (IsInteractable() && navigation.mode != Navigation.Mode.None && EventSystem.current != null)
			{
				EventSystem.current.SetSelectedGameObject(gameObject, eventData);
			}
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

		/// <summary>
		/// Selects the neighbour in the move's direction, if there is one.
		/// </summary>
		public virtual void OnMove(AxisEventData eventData)
		{
			switch (eventData.moveDir)
			{
				case MoveDirection.Right:
					Navigate(eventData, FindSelectableOnRight());
					break;
				case MoveDirection.Up:
					Navigate(eventData, FindSelectableOnUp());
					break;
				case MoveDirection.Left:
					Navigate(eventData, FindSelectableOnLeft());
					break;
				case MoveDirection.Down:
					Navigate(eventData, FindSelectableOnDown());
					break;
			}
		}

		private void Navigate(AxisEventData eventData, Selectable sel)
		{
			if (sel != null && sel.IsActive())
			{
				eventData.selectedObject = sel.gameObject;
			}
		}

		public virtual Selectable FindSelectableOnLeft()
		{
			return FindNeighbour(m_Navigation.selectOnLeft, Navigation.Mode.Horizontal, Vector3.left);
		}

		public virtual Selectable FindSelectableOnRight()
		{
			return FindNeighbour(m_Navigation.selectOnRight, Navigation.Mode.Horizontal, Vector3.right);
		}

		public virtual Selectable FindSelectableOnUp()
		{
			return FindNeighbour(m_Navigation.selectOnUp, Navigation.Mode.Vertical, Vector3.up);
		}

		public virtual Selectable FindSelectableOnDown()
		{
			return FindNeighbour(m_Navigation.selectOnDown, Navigation.Mode.Vertical, Vector3.down);
		}

		private Selectable FindNeighbour(Selectable explicitTarget, Navigation.Mode axis, Vector3 localDirection)
		{
			if (m_Navigation.mode == Navigation.Mode.Explicit)
			{
				return explicitTarget;
			}
			if ((m_Navigation.mode & axis) != 0)
			{
				return FindSelectable(transform.rotation * localDirection);
			}
			return null;
		}

		/// <summary>
		/// The interactable, navigable selectable that lies most directly and most closely in the
		/// direction (world space) from this one's rect edge: the largest dot / distance².
		/// </summary>
		public Selectable FindSelectable(Vector3 dir)
		{
			dir = dir.normalized;
			Vector3 localDir = Quaternion.Inverse(transform.rotation) * dir;
			Vector3 pos = transform.TransformPoint(GetPointOnRectEdge(transform as RectTransform, localDir));
			float maxScore = Mathf.NegativeInfinity;
			Selectable best = null;
			foreach (Selectable sel in s_Selectables)
			{
				if (sel == this || sel == null || !sel.IsInteractable() || sel.navigation.mode == Navigation.Mode.None)
				{
					continue;
				}
				RectTransform selRect = sel.transform as RectTransform;
				Vector3 selCenter = selRect != null ? new Vector3(selRect.rect.center.x, selRect.rect.center.y, 0f) : Vector3.zero;
				Vector3 toSel = sel.transform.TransformPoint(selCenter) - pos;
				float dot = Vector3.Dot(dir, toSel);
				if (dot <= 0f)
				{
					continue;
				}
				float score = dot / toSel.sqrMagnitude;
				if (score > maxScore)
				{
					maxScore = score;
					best = sel;
				}
			}
			return best;
		}

		private static Vector3 GetPointOnRectEdge(RectTransform rect, Vector2 dir)
		{
			if (rect == null)
			{
				return Vector3.zero;
			}
			if (dir != Vector2.zero)
			{
				dir /= Mathf.Max(Mathf.Abs(dir.x), Mathf.Abs(dir.y));
			}
			Rect r = rect.rect;
			return new Vector3(r.center.x + r.width * dir.x * 0.5f, r.center.y + r.height * dir.y * 0.5f, 0f);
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

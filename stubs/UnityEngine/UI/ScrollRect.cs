// Stand-in for the engine's scroll view (UnityEngine.UI.ScrollRect): dragging and scrolling move
// the content within the viewport, elastic or clamped at its edges; after a drag it keeps moving
// with decelerating velocity (LateUpdate, unscaled time); the normalized position reads and sets
// where the content is; onValueChanged reports each move. Screen points are taken as the canvas's
// world space (an overlay canvas).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
	{
		public enum MovementType
		{
			Unrestricted,
			Elastic,
			Clamped
		}

		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2>
		{
		}

		[SerializeField]
		private RectTransform m_Content;

		[SerializeField]
		private bool m_Horizontal = true;

		[SerializeField]
		private bool m_Vertical = true;

		[SerializeField]
		private MovementType m_MovementType = MovementType.Elastic;

		[SerializeField]
		private float m_Elasticity = 0.1f;

		[SerializeField]
		private bool m_Inertia = true;

		[SerializeField]
		private float m_DecelerationRate = 0.135f;

		[SerializeField]
		private float m_ScrollSensitivity = 1f;

		[SerializeField]
		private RectTransform m_Viewport;

		[SerializeField]
		private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

		private Vector2 m_PointerStartLocalCursor = Vector2.zero;

		private Vector2 m_ContentStartPosition = Vector2.zero;

		private Bounds m_ContentBounds;

		private Bounds m_ViewBounds;

		private Vector2 m_Velocity;

		private bool m_Dragging;

		private bool m_Scrolling;

		private Vector2 m_PrevPosition = Vector2.zero;

		private Bounds m_PrevContentBounds;

		private Bounds m_PrevViewBounds;

		public RectTransform content
		{
			get { return m_Content; }
			set { m_Content = value; }
		}

		public bool horizontal
		{
			get { return m_Horizontal; }
			set { m_Horizontal = value; }
		}

		public bool vertical
		{
			get { return m_Vertical; }
			set { m_Vertical = value; }
		}

		protected RectTransform viewRect
		{
			get { return m_Viewport != null ? m_Viewport : (RectTransform)transform; }
		}

		/// <summary>
		/// 0 when the content's left (bottom) edge is at the view's, 1 when its right (top) edge
		/// is.
		/// </summary>
		public Vector2 normalizedPosition
		{
			get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
			set
			{
				SetNormalizedPosition(value.x, 0);
				SetNormalizedPosition(value.y, 1);
			}
		}

		public float horizontalNormalizedPosition
		{
			get { return GetNormalizedPosition(0); }
			set { SetNormalizedPosition(value, 0); }
		}

		public float verticalNormalizedPosition
		{
			get { return GetNormalizedPosition(1); }
			set { SetNormalizedPosition(value, 1); }
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			UpdateBounds();
			UpdatePrevData();
		}

		protected override void OnDisable()
		{
			m_Dragging = false;
			m_Scrolling = false;
			m_Velocity = Vector2.zero;
			base.OnDisable();
		}

		public override bool IsActive()
		{
			return base.IsActive() && m_Content != null;
		}

		public virtual void OnScroll(PointerEventData data)
		{
			if (!IsActive())
			{
				return;
			}
			UpdateBounds();
			Vector2 delta = data.scrollDelta;
			delta.y *= -1f;
			if (vertical && !horizontal)
			{
				if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
				{
					delta.y = delta.x;
				}
				delta.x = 0f;
			}
			if (horizontal && !vertical)
			{
				if (Mathf.Abs(delta.y) > Mathf.Abs(delta.x))
				{
					delta.x = delta.y;
				}
				delta.y = 0f;
			}
			if (data.IsScrolling())
			{
				m_Scrolling = true;
			}
			Vector2 position = m_Content.anchoredPosition;
			position += delta * m_ScrollSensitivity;
			if (m_MovementType == MovementType.Clamped)
			{
				position += CalculateOffset(position - m_Content.anchoredPosition);
			}
			SetContentAnchoredPosition(position);
			UpdateBounds();
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left || !IsActive())
			{
				return;
			}
			UpdateBounds();
			m_PointerStartLocalCursor = ScreenToViewLocal(eventData.position);
			m_ContentStartPosition = m_Content.anchoredPosition;
			m_Dragging = true;
		}

		/// <summary>
		/// The content follows the pointer; past the view's edges an elastic view lets it go only
		/// part of the way.
		/// </summary>
		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive())
			{
				return;
			}
			Vector2 localCursor = ScreenToViewLocal(eventData.position);
			UpdateBounds();
			Vector2 pointerDelta = localCursor - m_PointerStartLocalCursor;
			Vector2 position = m_ContentStartPosition + pointerDelta;
			Vector2 offset = CalculateOffset(position - m_Content.anchoredPosition);
			position += offset;
			if (m_MovementType == MovementType.Elastic)
			{
				if (offset.x != 0f)
				{
					position.x = position.x - RubberDelta(offset.x, m_ViewBounds.size.x);
				}
				if (offset.y != 0f)
				{
					position.y = position.y - RubberDelta(offset.y, m_ViewBounds.size.y);
				}
			}
			SetContentAnchoredPosition(position);
		}

		public virtual void OnEndDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
			{
				return;
			}
			m_Dragging = false;
		}

		private Vector2 ScreenToViewLocal(Vector2 screenPoint)
		{
			Vector3 local = viewRect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));
			return new Vector2(local.x, local.y);
		}

		protected virtual void SetContentAnchoredPosition(Vector2 position)
		{
			if (!m_Horizontal)
			{
				position.x = m_Content.anchoredPosition.x;
			}
			if (!m_Vertical)
			{
				position.y = m_Content.anchoredPosition.y;
			}
			if (position != m_Content.anchoredPosition)
			{
				m_Content.anchoredPosition = position;
				UpdateBounds();
			}
		}

		/// <summary>
		/// Springs back past the edges and coasts with decelerating velocity when not dragged;
		/// measures the velocity while dragged; reports any move to onValueChanged.
		/// </summary>
		protected virtual void LateUpdate()
		{
			if (m_Content == null)
			{
				return;
			}
			UpdateBounds();
			float deltaTime = Time.unscaledDeltaTime;
			Vector2 offset = CalculateOffset(Vector2.zero);
			if (deltaTime > 0f)
			{
				if (!m_Dragging && (offset != Vector2.zero || m_Velocity != Vector2.zero))
				{
					Vector2 position = m_Content.anchoredPosition;
					position.x = Coast(0, position.x, offset.x, deltaTime);
					position.y = Coast(1, position.y, offset.y, deltaTime);
					if (m_MovementType == MovementType.Clamped)
					{
						offset = CalculateOffset(position - m_Content.anchoredPosition);
						position += offset;
					}
					SetContentAnchoredPosition(position);
				}
				if (m_Dragging && m_Inertia)
				{
					Vector2 newVelocity = (m_Content.anchoredPosition - m_PrevPosition) / deltaTime;
					m_Velocity = new Vector2(Mathf.Lerp(m_Velocity.x, newVelocity.x, deltaTime * 10f), Mathf.Lerp(m_Velocity.y, newVelocity.y, deltaTime * 10f));
				}
			}
			if (m_ViewBounds != m_PrevViewBounds || m_ContentBounds != m_PrevContentBounds || m_Content.anchoredPosition != m_PrevPosition)
			{
				m_OnValueChanged.Invoke(normalizedPosition);
				UpdatePrevData();
			}
			m_Scrolling = false;
		}

		private float Coast(int axis, float position, float offset, float deltaTime)
		{
			float speed = axis == 0 ? m_Velocity.x : m_Velocity.y;
			if (m_MovementType == MovementType.Elastic && offset != 0f)
			{
				float smoothTime = m_Elasticity;
				if (m_Scrolling)
				{
					smoothTime *= 3f;
				}
				position = SmoothDamp(position, position + offset, ref speed, smoothTime, deltaTime);
				if (Mathf.Abs(speed) < 1f)
				{
					speed = 0f;
				}
			}
			else if (m_Inertia)
			{
				speed *= Mathf.Pow(m_DecelerationRate, deltaTime);
				if (Mathf.Abs(speed) < 1f)
				{
					speed = 0f;
				}
				position += speed * deltaTime;
			}
			else
			{
				speed = 0f;
			}
			if (axis == 0)
			{
				m_Velocity.x = speed;
			}
			else
			{
				m_Velocity.y = speed;
			}
			return position;
		}

		/// <summary>
		/// A critically damped spring towards target that takes about smoothTime to get there.
		/// </summary>
		private static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime, float deltaTime)
		{
			smoothTime = Mathf.Max(0.0001f, smoothTime);
			float omega = 2f / smoothTime;
			float x = omega * deltaTime;
			float exp = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
			float change = current - target;
			float temp = (currentVelocity + omega * change) * deltaTime;
			currentVelocity = (currentVelocity - omega * temp) * exp;
			float output = target + (change + temp) * exp;
			if (target - current > 0f == output > target)
			{
				output = target;
				currentVelocity = (output - target) / deltaTime;
			}
			return output;
		}

		private void UpdatePrevData()
		{
			m_PrevPosition = m_Content == null ? Vector2.zero : m_Content.anchoredPosition;
			m_PrevViewBounds = m_ViewBounds;
			m_PrevContentBounds = m_ContentBounds;
		}

		private float GetNormalizedPosition(int axis)
		{
			UpdateBounds();
			float contentSize = Axis(m_ContentBounds.size, axis);
			float viewSize = Axis(m_ViewBounds.size, axis);
			float contentMin = Axis(m_ContentBounds.min, axis);
			float viewMin = Axis(m_ViewBounds.min, axis);
			if (contentSize <= viewSize)
			{
				return viewMin > contentMin ? 1f : 0f;
			}
			return (viewMin - contentMin) / (contentSize - viewSize);
		}

		/// <summary>
		/// Moves the content so that value 0 puts its min edge at the view's and 1 its max edge.
		/// </summary>
		protected virtual void SetNormalizedPosition(float value, int axis)
		{
			if (m_Content == null)
			{
				return;
			}
			UpdateBounds();
			float hiddenLength = Axis(m_ContentBounds.size, axis) - Axis(m_ViewBounds.size, axis);
			float contentBoundsMinPosition = Axis(m_ViewBounds.min, axis) - value * hiddenLength;
			Vector3 localPosition = m_Content.localPosition;
			float newLocalPosition = localPosition[axis] + contentBoundsMinPosition - Axis(m_ContentBounds.min, axis);
			if (Mathf.Abs(localPosition[axis] - newLocalPosition) > 0.01f)
			{
				localPosition[axis] = newLocalPosition;
				m_Content.localPosition = localPosition;
				m_Velocity = axis == 0 ? new Vector2(0f, m_Velocity.y) : new Vector2(m_Velocity.x, 0f);
				UpdateBounds();
			}
		}

		private static float Axis(Vector3 v, int axis)
		{
			return axis == 0 ? v.x : v.y;
		}

		private static float RubberDelta(float overStretching, float viewSize)
		{
			return (1f - 1f / (Mathf.Abs(overStretching) * 0.55f / viewSize + 1f)) * viewSize * Mathf.Sign(overStretching);
		}

		/// <summary>
		/// The view's rect and the content's corners, both in the view's space. Content smaller
		/// than the view is taken as the view's size around its pivot.
		/// </summary>
		protected void UpdateBounds()
		{
			Rect viewRectValue = viewRect.rect;
			m_ViewBounds = new Bounds(new Vector3(viewRectValue.center.x, viewRectValue.center.y, 0f), new Vector3(viewRectValue.size.x, viewRectValue.size.y, 0f));
			if (m_Content == null)
			{
				m_ContentBounds = new Bounds();
				return;
			}
			Vector3[] corners = new Vector3[4];
			m_Content.GetWorldCorners(corners);
			Matrix4x4 toLocal = viewRect.worldToLocalMatrix;
			Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
			Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
			for (int i = 0; i < 4; i++)
			{
				Vector3 p = toLocal.MultiplyPoint3x4(corners[i]);
				min = new Vector3(Mathf.Min(p.x, min.x), Mathf.Min(p.y, min.y), Mathf.Min(p.z, min.z));
				max = new Vector3(Mathf.Max(p.x, max.x), Mathf.Max(p.y, max.y), Mathf.Max(p.z, max.z));
			}
			Bounds bounds = new Bounds(min, Vector3.zero);
			bounds.Encapsulate(max);
			Vector3 contentSize = bounds.size;
			Vector3 contentPos = bounds.center;
			Vector2 contentPivot = m_Content.pivot;
			Vector3 excess = m_ViewBounds.size - contentSize;
			if (excess.x > 0f)
			{
				contentPos.x -= excess.x * (contentPivot.x - 0.5f);
				contentSize.x = m_ViewBounds.size.x;
			}
			if (excess.y > 0f)
			{
				contentPos.y -= excess.y * (contentPivot.y - 0.5f);
				contentSize.y = m_ViewBounds.size.y;
			}
			m_ContentBounds = new Bounds(contentPos, contentSize);
		}

		/// <summary>
		/// How far the content, moved by delta, must move back to fill the view (none when
		/// unrestricted).
		/// </summary>
		private Vector2 CalculateOffset(Vector2 delta)
		{
			Vector2 offset = Vector2.zero;
			if (m_MovementType == MovementType.Unrestricted)
			{
				return offset;
			}
			Vector2 min = new Vector2(m_ContentBounds.min.x, m_ContentBounds.min.y);
			Vector2 max = new Vector2(m_ContentBounds.max.x, m_ContentBounds.max.y);
			if (m_Horizontal)
			{
				min.x += delta.x;
				max.x += delta.x;
				if (min.x > m_ViewBounds.min.x)
				{
					offset.x = m_ViewBounds.min.x - min.x;
				}
				else if (max.x < m_ViewBounds.max.x)
				{
					offset.x = m_ViewBounds.max.x - max.x;
				}
			}
			if (m_Vertical)
			{
				min.y += delta.y;
				max.y += delta.y;
				if (max.y < m_ViewBounds.max.y)
				{
					offset.y = m_ViewBounds.max.y - max.y;
				}
				else if (min.y > m_ViewBounds.min.y)
				{
					offset.y = m_ViewBounds.min.y - min.y;
				}
			}
			return offset;
		}
	}
}

// Stand-in for the engine's scroll view (UnityEngine.UI.ScrollRect): dragging moves the content
// within the view, elastic at its edges; after a drag it springs back inside and keeps moving with
// decelerating velocity (LateUpdate, unscaled time). Screen points are taken as the canvas's world
// space (an overlay canvas).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		[SerializeField]
		private RectTransform m_Content;

		[SerializeField]
		private float m_Elasticity = 0.1f;

		[SerializeField]
		private float m_DecelerationRate = 0.135f;

		private Vector2 m_PointerStartLocalCursor = Vector2.zero;

		private Vector2 m_ContentStartPosition = Vector2.zero;

		private Bounds m_ContentBounds;

		private Bounds m_ViewBounds;

		private Vector2 m_Velocity;

		private bool m_Dragging;

		private Vector2 m_PrevPosition = Vector2.zero;

		/// <summary>
		/// Set by the scroller library, which makes the content.
		/// </summary>
		internal RectTransform content
		{
			set { m_Content = value; }
		}

		protected RectTransform viewRect
		{
			get { return (RectTransform)transform; }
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
			m_Velocity = Vector2.zero;
			base.OnDisable();
		}

		public override bool IsActive()
		{
			return base.IsActive() && m_Content != null;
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
		/// The content follows the pointer; past the view's edges it goes only part of the way.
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
			if (offset.x != 0f)
			{
				position.x = position.x - RubberDelta(offset.x, m_ViewBounds.size.x);
			}
			if (offset.y != 0f)
			{
				position.y = position.y - RubberDelta(offset.y, m_ViewBounds.size.y);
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
			if (position != m_Content.anchoredPosition)
			{
				m_Content.anchoredPosition = position;
				UpdateBounds();
			}
		}

		/// <summary>
		/// Springs back past the edges and coasts with decelerating velocity when not dragged;
		/// measures the velocity while dragged.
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
					SetContentAnchoredPosition(position);
				}
				if (m_Dragging)
				{
					Vector2 newVelocity = (m_Content.anchoredPosition - m_PrevPosition) / deltaTime;
					m_Velocity = new Vector2(Mathf.Lerp(m_Velocity.x, newVelocity.x, deltaTime * 10f), Mathf.Lerp(m_Velocity.y, newVelocity.y, deltaTime * 10f));
				}
			}
			UpdatePrevData();
		}

		private float Coast(int axis, float position, float offset, float deltaTime)
		{
			float speed = axis == 0 ? m_Velocity.x : m_Velocity.y;
			if (offset != 0f)
			{
				position = SmoothDamp(position, position + offset, ref speed, m_Elasticity, deltaTime);
				if (Mathf.Abs(speed) < 1f)
				{
					speed = 0f;
				}
			}
			else
			{
				speed *= Mathf.Pow(m_DecelerationRate, deltaTime);
				if (Mathf.Abs(speed) < 1f)
				{
					speed = 0f;
				}
				position += speed * deltaTime;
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
		/// How far the content, moved by delta, must move back to fill the view.
		/// </summary>
		private Vector2 CalculateOffset(Vector2 delta)
		{
			Vector2 offset = Vector2.zero;
			Vector2 min = new Vector2(m_ContentBounds.min.x, m_ContentBounds.min.y) + delta;
			Vector2 max = new Vector2(m_ContentBounds.max.x, m_ContentBounds.max.y) + delta;
			if (min.x > m_ViewBounds.min.x)
			{
				offset.x = m_ViewBounds.min.x - min.x;
			}
			else if (max.x < m_ViewBounds.max.x)
			{
				offset.x = m_ViewBounds.max.x - max.x;
			}
			if (max.y < m_ViewBounds.max.y)
			{
				offset.y = m_ViewBounds.max.y - max.y;
			}
			else if (min.y > m_ViewBounds.min.y)
			{
				offset.y = m_ViewBounds.min.y - min.y;
			}
			return offset;
		}
	}
}

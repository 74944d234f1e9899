// Stand-in for the engine's UI layout (UnityEngine.UI.LayoutElement, HorizontalLayoutGroup): at
// the end of a frame in which its children or their sizes changed, a layout group places its
// active children in a row from its upper left corner, sized from their layout elements and text
// as the engine does with its default settings (no padding or spacing, children's sizes controlled
// and expanded to fill).
using System.Collections.Generic;
using System.Text;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// A preferred width that overrides what a layout group computes for this object; -1 leaves it unset.
	/// </summary>
	[RequireComponent(typeof(RectTransform))]
	public class LayoutElement : UIBehaviour
	{
		[SerializeField]
		private float m_PreferredWidth = -1f;

		public virtual float preferredWidth
		{
			get { return m_PreferredWidth; }
			set
			{
				if (m_PreferredWidth == value)
				{
					return;
				}
				m_PreferredWidth = value;
				CanvasUpdateRegistry.SetLayoutDirty();
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			CanvasUpdateRegistry.SetLayoutDirty();
		}

		protected override void OnDisable()
		{
			CanvasUpdateRegistry.SetLayoutDirty();
			base.OnDisable();
		}
	}

	[RequireComponent(typeof(RectTransform))]
	public abstract class LayoutGroup : UIBehaviour
	{
		private string m_LastLayoutKey;

		private readonly List<RectTransform> m_RectChildren = new List<RectTransform>();

		protected RectTransform rectTransform
		{
			get { return (RectTransform)transform; }
		}

		/// <summary>
		/// The active children that take part in the layout.
		/// </summary>
		protected List<RectTransform> rectChildren
		{
			get { return m_RectChildren; }
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			CanvasUpdateRegistry.AddLayoutGroup(this);
			SetDirty();
		}

		protected override void OnDisable()
		{
			CanvasUpdateRegistry.RemoveLayoutGroup(this);
			base.OnDisable();
		}

		protected void SetDirty()
		{
			m_LastLayoutKey = null;
		}

		/// <summary>
		/// Lays the children out when they, their sizes or this group's size changed.
		/// </summary>
		internal void LayoutIfChanged(bool force)
		{
			CollectChildren();
			string key = LayoutKey();
			if (!force && key == m_LastLayoutKey)
			{
				return;
			}
			m_LastLayoutKey = key;
			SetLayout();
		}

		private void CollectChildren()
		{
			m_RectChildren.Clear();
			foreach (Transform child in rectTransform)
			{
				RectTransform rect = child as RectTransform;
				if (rect != null && rect.gameObject.activeInHierarchy)
				{
					m_RectChildren.Add(rect);
				}
			}
		}

		private string LayoutKey()
		{
			StringBuilder key = new StringBuilder();
			Rect r = rectTransform.rect;
			key.Append(r.width.ToString("R")).Append(',').Append(r.height.ToString("R"));
			foreach (RectTransform child in m_RectChildren)
			{
				key.Append('|').Append(child.GetInstanceID());
				for (int axis = 0; axis < 2; axis++)
				{
					float min, preferred, flexible;
					LayoutSizes.Get(child, axis, out min, out preferred, out flexible);
					key.Append(',').Append(min.ToString("R"));
					key.Append(',').Append(preferred.ToString("R"));
					key.Append(',').Append(flexible.ToString("R"));
					key.Append(',').Append(RectSize(child, axis).ToString("R"));
				}
			}
			return key.ToString();
		}

		protected abstract void SetLayout();

		/// <summary>
		/// The size this group needs along the axis for its children to have their min or
		/// preferred sizes, and its children's summed flexible size.
		/// </summary>
		internal abstract void CalculateSizes(int axis, out float min, out float preferred, out float flexible);

		internal void CollectChildrenForSizing()
		{
			CollectChildren();
		}

		protected static float RectSize(RectTransform rect, int axis)
		{
			Rect r = rect.rect;
			return axis == 0 ? r.width : r.height;
		}

		/// <summary>
		/// Puts the child pos from this rect's left (axis 0) or top (axis 1) edge, with the given
		/// size along that axis, anchored to that edge.
		/// </summary>
		protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
		{
			Rect parentRect = rectTransform.rect;
			Vector2 anchorMin = rect.anchorMin;
			Vector2 anchorMax = rect.anchorMax;
			Vector2 sizeDelta = rect.sizeDelta;
			Vector3 local = rect.localPosition;
			if (axis == 0)
			{
				anchorMin.x = 0f;
				anchorMax.x = 0f;
				sizeDelta.x = size;
				local.x = parentRect.xMin + pos + size * rect.pivot.x;
			}
			else
			{
				anchorMin.y = 1f;
				anchorMax.y = 1f;
				sizeDelta.y = size;
				local.y = parentRect.yMax - pos - size * (1f - rect.pivot.y);
			}
			rect.anchorMin = anchorMin;
			rect.anchorMax = anchorMax;
			rect.sizeDelta = sizeDelta;
			if (rect.localPosition != local)
			{
				rect.localPosition = local;
			}
		}
	}

	/// <summary>
	/// A child's min, preferred and flexible sizes: those of its own layout group; the preferred
	/// width of its enabled LayoutElement where set, else its text's preferred size.
	/// </summary>
	internal static class LayoutSizes
	{
		internal static void Get(RectTransform rect, int axis, out float min, out float preferred, out float flexible)
		{
			min = 0f;
			preferred = 0f;
			flexible = 0f;
			LayoutGroup group = rect.GetComponent<LayoutGroup>();
			bool hasGroup = group != null && group.isActiveAndEnabled;
			if (hasGroup)
			{
				group.CollectChildrenForSizing();
				group.CalculateSizes(axis, out min, out preferred, out flexible);
			}
			LayoutElement element = rect.GetComponent<LayoutElement>();
			float setPreferred = element == null || !element.isActiveAndEnabled || axis != 0 ? -1f : element.preferredWidth;
			if (setPreferred >= 0f)
			{
				preferred = setPreferred;
			}
			else if (!hasGroup)
			{
				Text text = rect.GetComponent<Text>();
				if (text != null && text.isActiveAndEnabled)
				{
					preferred = axis == 0 ? text.preferredWidth : text.preferredHeight;
				}
			}
			preferred = Mathf.Max(min, preferred);
		}
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		protected abstract bool IsVertical { get; }

		protected override void SetLayout()
		{
			SetChildrenAlongAxis(0);
			SetChildrenAlongAxis(1);
		}

		/// <summary>
		/// The child's sizes, expanded to take a share of any room left.
		/// </summary>
		private static void GetChildSizes(RectTransform child, int axis, out float min, out float preferred, out float flexible)
		{
			LayoutSizes.Get(child, axis, out min, out preferred, out flexible);
			flexible = Mathf.Max(flexible, 1f);
		}

		/// <summary>
		/// Along the group's direction the children's sizes add up; across it the largest child
		/// counts.
		/// </summary>
		internal override void CalculateSizes(int axis, out float totalMin, out float totalPreferred, out float totalFlexible)
		{
			bool alongOtherAxis = IsVertical ^ (axis == 1);
			totalMin = 0f;
			totalPreferred = 0f;
			totalFlexible = 0f;
			foreach (RectTransform child in rectChildren)
			{
				float min, preferred, flexible;
				GetChildSizes(child, axis, out min, out preferred, out flexible);
				if (alongOtherAxis)
				{
					totalMin = Mathf.Max(min, totalMin);
					totalPreferred = Mathf.Max(preferred, totalPreferred);
					totalFlexible = Mathf.Max(flexible, totalFlexible);
				}
				else
				{
					totalMin += min;
					totalPreferred += preferred;
					totalFlexible += flexible;
				}
			}
			totalPreferred = Mathf.Max(totalMin, totalPreferred);
		}

		/// <summary>
		/// Along the direction each child gets its preferred size (between min and preferred when
		/// short of room, plus a share of the surplus by flexibility); across it, it fills the
		/// room (or keeps its min size if larger).
		/// </summary>
		private void SetChildrenAlongAxis(int axis)
		{
			float size = RectSize(rectTransform, axis);
			bool alongOtherAxis = IsVertical ^ (axis == 1);
			if (alongOtherAxis)
			{
				foreach (RectTransform child in rectChildren)
				{
					float min, preferred, flexible;
					GetChildSizes(child, axis, out min, out preferred, out flexible);
					SetChildAlongAxis(child, axis, 0f, Mathf.Max(min, size));
				}
				return;
			}
			float totalMin, totalPreferred, totalFlexible;
			CalculateSizes(axis, out totalMin, out totalPreferred, out totalFlexible);
			float pos = 0f;
			float itemFlexibleMultiplier = 0f;
			float surplusSpace = size - totalPreferred;
			if (surplusSpace > 0f && totalFlexible > 0f)
			{
				itemFlexibleMultiplier = surplusSpace / totalFlexible;
			}
			float minMaxLerp = 0f;
			if (totalMin != totalPreferred)
			{
				minMaxLerp = Mathf.Clamp01((size - totalMin) / (totalPreferred - totalMin));
			}
			foreach (RectTransform child in rectChildren)
			{
				float min, preferred, flexible;
				GetChildSizes(child, axis, out min, out preferred, out flexible);
				float childSize = Mathf.Lerp(min, preferred, minMaxLerp);
				childSize += flexible * itemFlexibleMultiplier;
				SetChildAlongAxis(child, axis, pos, childSize);
				pos += childSize;
			}
		}
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
		protected override bool IsVertical
		{
			get { return false; }
		}
	}
}

// Stand-in for the engine's UI layout (UnityEngine.UI.LayoutElement, HorizontalLayoutGroup,
// UnityEngine.RectOffset): at the end of a frame in which its children or their sizes changed, a
// layout group places its active children in a row inside its padding, sized from their layout
// elements and text as the engine does.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	[Serializable]
	public class RectOffset
	{
		[SerializeField]
		private int m_Left;

		[SerializeField]
		private int m_Right;

		[SerializeField]
		private int m_Top;

		[SerializeField]
		private int m_Bottom;

		public RectOffset()
		{
		}

		public int left
		{
			get { return m_Left; }
			set { m_Left = value; }
		}

		public int right
		{
			get { return m_Right; }
			set { m_Right = value; }
		}

		public int top
		{
			get { return m_Top; }
			set { m_Top = value; }
		}

		public int bottom
		{
			get { return m_Bottom; }
			set { m_Bottom = value; }
		}

		public int horizontal
		{
			get { return m_Left + m_Right; }
		}

		public int vertical
		{
			get { return m_Top + m_Bottom; }
		}

		public override string ToString()
		{
			return "RectOffset (l:" + left + " r:" + right + " t:" + top + " b:" + bottom + ")";
		}
	}
}

namespace UnityEngine.UI
{
	/// <summary>
	/// Sizes that override what a layout group computes for this object; -1 leaves a size unset.
	/// </summary>
	[RequireComponent(typeof(RectTransform))]
	public class LayoutElement : UIBehaviour
	{
		[SerializeField]
		private bool m_IgnoreLayout;

		[SerializeField]
		private float m_MinWidth = -1f;

		[SerializeField]
		private float m_MinHeight = -1f;

		[SerializeField]
		private float m_PreferredWidth = -1f;

		[SerializeField]
		private float m_PreferredHeight = -1f;

		[SerializeField]
		private float m_FlexibleWidth = -1f;

		[SerializeField]
		private float m_FlexibleHeight = -1f;

		public virtual bool ignoreLayout
		{
			get { return m_IgnoreLayout; }
			set { Set(ref m_IgnoreLayout, value); }
		}

		public virtual float minWidth
		{
			get { return m_MinWidth; }
			set { Set(ref m_MinWidth, value); }
		}

		public virtual float minHeight
		{
			get { return m_MinHeight; }
			set { Set(ref m_MinHeight, value); }
		}

		public virtual float preferredWidth
		{
			get { return m_PreferredWidth; }
			set { Set(ref m_PreferredWidth, value); }
		}

		public virtual float preferredHeight
		{
			get { return m_PreferredHeight; }
			set { Set(ref m_PreferredHeight, value); }
		}

		public virtual float flexibleWidth
		{
			get { return m_FlexibleWidth; }
			set { Set(ref m_FlexibleWidth, value); }
		}

		public virtual float flexibleHeight
		{
			get { return m_FlexibleHeight; }
			set { Set(ref m_FlexibleHeight, value); }
		}

		private void Set<T>(ref T field, T value)
		{
			if (EqualityComparer<T>.Default.Equals(field, value))
			{
				return;
			}
			field = value;
			CanvasUpdateRegistry.SetLayoutDirty();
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
		[SerializeField]
		protected RectOffset m_Padding = new RectOffset();

		[SerializeField]
		protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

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
				if (rect == null || !rect.gameObject.activeInHierarchy)
				{
					continue;
				}
				LayoutElement element = rect.GetComponent<LayoutElement>();
				if (element != null && element.isActiveAndEnabled && element.ignoreLayout)
				{
					continue;
				}
				m_RectChildren.Add(rect);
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

		protected float GetAlignmentOnAxis(int axis)
		{
			return axis == 0 ? ((int)m_ChildAlignment % 3) * 0.5f : ((int)m_ChildAlignment / 3) * 0.5f;
		}

		/// <summary>
		/// Where content of the required size starts inside the padding, following the alignment.
		/// </summary>
		protected float GetStartOffset(int axis, float requiredSpaceWithoutPadding)
		{
			float requiredSpace = requiredSpaceWithoutPadding + (axis == 0 ? m_Padding.horizontal : m_Padding.vertical);
			float availableSpace = RectSize(rectTransform, axis);
			float surplusSpace = availableSpace - requiredSpace;
			return (axis == 0 ? m_Padding.left : m_Padding.top) + surplusSpace * GetAlignmentOnAxis(axis);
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

		protected void SetChildAlongAxis(RectTransform rect, int axis, float pos)
		{
			SetChildAlongAxis(rect, axis, pos, RectSize(rect, axis));
		}
	}

	/// <summary>
	/// A child's min, preferred and flexible sizes: its enabled LayoutElement's where set, else
	/// those of its own layout group or, for the preferred size, its text.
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
			if (element == null || !element.isActiveAndEnabled)
			{
				element = null;
			}
			float setMin = element == null ? -1f : (axis == 0 ? element.minWidth : element.minHeight);
			float setPreferred = element == null ? -1f : (axis == 0 ? element.preferredWidth : element.preferredHeight);
			float setFlexible = element == null ? -1f : (axis == 0 ? element.flexibleWidth : element.flexibleHeight);
			if (setMin >= 0f)
			{
				min = setMin;
			}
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
			if (setFlexible >= 0f)
			{
				flexible = setFlexible;
			}
		}
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		[SerializeField]
		protected float m_Spacing;

		[SerializeField]
		protected bool m_ChildForceExpandWidth = true;

		[SerializeField]
		protected bool m_ChildForceExpandHeight = true;

		[SerializeField]
		protected bool m_ChildControlWidth = true;

		[SerializeField]
		protected bool m_ChildControlHeight = true;

		protected abstract bool IsVertical { get; }

		protected override void SetLayout()
		{
			SetChildrenAlongAxis(0);
			SetChildrenAlongAxis(1);
		}

		private void GetChildSizes(RectTransform child, int axis, out float min, out float preferred, out float flexible)
		{
			bool controlSize = axis == 0 ? m_ChildControlWidth : m_ChildControlHeight;
			bool forceExpand = axis == 0 ? m_ChildForceExpandWidth : m_ChildForceExpandHeight;
			if (!controlSize)
			{
				min = RectSize(child, axis);
				preferred = min;
				flexible = 0f;
			}
			else
			{
				LayoutSizes.Get(child, axis, out min, out preferred, out flexible);
			}
			if (forceExpand)
			{
				flexible = Mathf.Max(flexible, 1f);
			}
		}

		/// <summary>
		/// Along the group's direction the children's sizes and spacing add up; across it the
		/// largest child counts.
		/// </summary>
		internal override void CalculateSizes(int axis, out float totalMin, out float totalPreferred, out float totalFlexible)
		{
			float combinedPadding = axis == 0 ? m_Padding.horizontal : m_Padding.vertical;
			bool alongOtherAxis = IsVertical ^ (axis == 1);
			totalMin = combinedPadding;
			totalPreferred = combinedPadding;
			totalFlexible = 0f;
			foreach (RectTransform child in rectChildren)
			{
				float min, preferred, flexible;
				GetChildSizes(child, axis, out min, out preferred, out flexible);
				if (alongOtherAxis)
				{
					totalMin = Mathf.Max(min + combinedPadding, totalMin);
					totalPreferred = Mathf.Max(preferred + combinedPadding, totalPreferred);
					totalFlexible = Mathf.Max(flexible, totalFlexible);
				}
				else
				{
					totalMin += min + m_Spacing;
					totalPreferred += preferred + m_Spacing;
					totalFlexible += flexible;
				}
			}
			if (!alongOtherAxis && rectChildren.Count > 0)
			{
				totalMin -= m_Spacing;
				totalPreferred -= m_Spacing;
			}
			totalPreferred = Mathf.Max(totalMin, totalPreferred);
		}

		/// <summary>
		/// Along the direction each child gets its preferred size (between min and preferred when
		/// short of room, plus a share of the surplus by flexibility); across it, it fills the
		/// room or keeps its size, placed by the alignment.
		/// </summary>
		private void SetChildrenAlongAxis(int axis)
		{
			float size = RectSize(rectTransform, axis);
			bool controlSize = axis == 0 ? m_ChildControlWidth : m_ChildControlHeight;
			float alignmentOnAxis = GetAlignmentOnAxis(axis);
			bool alongOtherAxis = IsVertical ^ (axis == 1);
			if (alongOtherAxis)
			{
				float innerSize = size - (axis == 0 ? m_Padding.horizontal : m_Padding.vertical);
				foreach (RectTransform child in rectChildren)
				{
					float min, preferred, flexible;
					GetChildSizes(child, axis, out min, out preferred, out flexible);
					float requiredSpace = Mathf.Clamp(innerSize, min, flexible > 0f ? size : preferred);
					float startOffset = GetStartOffset(axis, requiredSpace);
					if (controlSize)
					{
						SetChildAlongAxis(child, axis, startOffset, requiredSpace);
					}
					else
					{
						float offsetInCell = (requiredSpace - RectSize(child, axis)) * alignmentOnAxis;
						SetChildAlongAxis(child, axis, startOffset + offsetInCell);
					}
				}
				return;
			}
			float totalMin, totalPreferred, totalFlexible;
			CalculateSizes(axis, out totalMin, out totalPreferred, out totalFlexible);
			float pos = axis == 0 ? m_Padding.left : m_Padding.top;
			float itemFlexibleMultiplier = 0f;
			float surplusSpace = size - totalPreferred;
			if (surplusSpace > 0f)
			{
				if (totalFlexible == 0f)
				{
					pos = GetStartOffset(axis, totalPreferred - (axis == 0 ? m_Padding.horizontal : m_Padding.vertical));
				}
				else if (totalFlexible > 0f)
				{
					itemFlexibleMultiplier = surplusSpace / totalFlexible;
				}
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
				if (controlSize)
				{
					SetChildAlongAxis(child, axis, pos, childSize);
				}
				else
				{
					float offsetInCell = (childSize - RectSize(child, axis)) * alignmentOnAxis;
					SetChildAlongAxis(child, axis, pos + offsetInCell);
				}
				pos += childSize + m_Spacing;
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

// Stand-in for the engine's UI graphic (UnityEngine.UI.Graphic, MaskableGraphic): colour,
// material and raycast target of a UI element; when it is enabled or marked dirty its mesh is
// rebuilt at the end of the frame (OnPopulateMesh, then the object's enabled mesh effects).
// Nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField]
		protected Material m_Material;

		[SerializeField]
		private Color m_Color = Color.white;

		[SerializeField]
		private bool m_RaycastTarget = true;

		private static readonly VertexHelper s_VertexHelper = new VertexHelper();

		private bool m_VertsDirty;

		private bool m_MaterialDirty;

		private bool m_HasBuiltMesh;

		private Rect m_BuiltRect;

		/// <summary>
		/// The base colour; changing it rebuilds the mesh.
		/// </summary>
		public virtual Color color
		{
			get { return m_Color; }
			set
			{
				if (m_Color.r == value.r && m_Color.g == value.g && m_Color.b == value.b && m_Color.a == value.a)
				{
					return;
				}
				m_Color = value;
				SetVerticesDirty();
			}
		}

		public virtual bool raycastTarget
		{
			get { return m_RaycastTarget; }
			set { m_RaycastTarget = value; }
		}

		public virtual Material material
		{
			get { return m_Material; }
			set
			{
				if (m_Material == value)
				{
					return;
				}
				m_Material = value;
				SetMaterialDirty();
			}
		}

		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}

		public virtual void SetAllDirty()
		{
			SetLayoutDirty();
			SetVerticesDirty();
			SetMaterialDirty();
		}

		/// <summary>
		/// Layout groups lay their children out again at the end of the frame.
		/// </summary>
		public virtual void SetLayoutDirty()
		{
			if (!IsActive())
			{
				return;
			}
			CanvasUpdateRegistry.SetLayoutDirty();
		}

		public virtual void SetVerticesDirty()
		{
			if (!IsActive())
			{
				return;
			}
			m_VertsDirty = true;
		}

		public virtual void SetMaterialDirty()
		{
			if (!IsActive())
			{
				return;
			}
			m_MaterialDirty = true;
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			CanvasUpdateRegistry.AddGraphic(this);
			SetAllDirty();
		}

		protected override void OnDisable()
		{
			CanvasUpdateRegistry.RemoveGraphic(this);
			base.OnDisable();
		}

		/// <summary>
		/// Rebuilds the mesh if it is dirty or the rect's size changed since the last rebuild.
		/// </summary>
		internal void RebuildIfNeeded()
		{
			Rect r = rectTransform.rect;
			if (!m_VertsDirty && !m_MaterialDirty && m_HasBuiltMesh && r == m_BuiltRect)
			{
				return;
			}
			m_BuiltRect = r;
			m_HasBuiltMesh = true;
			m_MaterialDirty = false;
			m_VertsDirty = false;
			Rebuild();
		}

		/// <summary>
		/// OnPopulateMesh fills the vertex helper, then each enabled mesh effect on the object
		/// rewrites it.
		/// </summary>
		private void Rebuild()
		{
			VertexHelper vh = s_VertexHelper;
			vh.Clear();
			OnPopulateMesh(vh);
			foreach (BaseMeshEffect effect in GetComponents<BaseMeshEffect>())
			{
				if (effect.isActiveAndEnabled)
				{
					effect.ModifyMesh(vh);
				}
			}
			vh.Clear();
		}

		/// <summary>
		/// A quad over the rect in the graphic's colour.
		/// </summary>
		protected virtual void OnPopulateMesh(VertexHelper vh)
		{
			Rect r = GetPixelAdjustedRect();
			Color32 c = color;
			vh.Clear();
			vh.AddVert(new Vector3(r.xMin, r.yMin), c, new Vector2(0f, 0f));
			vh.AddVert(new Vector3(r.xMin, r.yMax), c, new Vector2(0f, 1f));
			vh.AddVert(new Vector3(r.xMax, r.yMax), c, new Vector2(1f, 1f));
			vh.AddVert(new Vector3(r.xMax, r.yMin), c, new Vector2(1f, 0f));
			vh.AddTriangle(0, 1, 2);
			vh.AddTriangle(2, 3, 0);
		}

		public Rect GetPixelAdjustedRect()
		{
			return rectTransform.rect;
		}

		/// <summary>
		/// True when the graphic is active and no mask above it excludes the point and no canvas
		/// group above it blocks raycasts. Screen points are taken as the canvas's world space
		/// (an overlay canvas).
		/// </summary>
		public virtual bool Raycast(Vector2 sp, Camera eventCamera)
		{
			if (!isActiveAndEnabled)
			{
				return false;
			}
			for (Transform t = transform; t != null; t = t.parent)
			{
				foreach (Component c in t.GetComponents<Component>())
				{
					Mask mask = c as Mask;
					if (mask != null && !mask.IsRaycastLocationValid(sp, eventCamera))
					{
						return false;
					}
					CanvasGroup group = c as CanvasGroup;
					if (group != null && group.enabled && !group.blocksRaycasts)
					{
						return false;
					}
				}
				Canvas canvasOnObject = t.GetComponent<Canvas>();
				if (canvasOnObject != null && canvasOnObject.isActiveAndEnabled && canvasOnObject.overrideSorting)
				{
					break;
				}
			}
			return true;
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	/// <summary>
	/// The end-of-frame canvas update: layout groups lay out their children (outer groups first),
	/// then graphics rebuild their meshes.
	/// </summary>
	internal static class CanvasUpdateRegistry
	{
		private static readonly List<Graphic> graphics = new List<Graphic>();

		private static readonly List<LayoutGroup> layoutGroups = new List<LayoutGroup>();

		private static bool hooked;

		private static bool updating;

		private static bool layoutDirty;

		private static void Hook()
		{
			if (!hooked)
			{
				hooked = true;
				EngineLoop.FrameEnd += PerformUpdate;
			}
		}

		internal static void AddGraphic(Graphic graphic)
		{
			Hook();
			if (!graphics.Contains(graphic))
			{
				graphics.Add(graphic);
			}
		}

		internal static void RemoveGraphic(Graphic graphic)
		{
			graphics.Remove(graphic);
		}

		internal static void AddLayoutGroup(LayoutGroup group)
		{
			Hook();
			if (!layoutGroups.Contains(group))
			{
				layoutGroups.Add(group);
			}
			layoutDirty = true;
		}

		internal static void RemoveLayoutGroup(LayoutGroup group)
		{
			layoutGroups.Remove(group);
			layoutDirty = true;
		}

		internal static void SetLayoutDirty()
		{
			layoutDirty = true;
		}

		internal static void PerformUpdate()
		{
			if (updating)
			{
				return;
			}
			updating = true;
			try
			{
				bool forceLayout = layoutDirty;
				layoutDirty = false;
				layoutGroups.RemoveAll(g => g == null);
				List<LayoutGroup> groups = new List<LayoutGroup>(layoutGroups);
				groups.Sort((a, b) => Depth(a.transform).CompareTo(Depth(b.transform)));
				foreach (LayoutGroup group in groups)
				{
					if (group != null && group.IsActive())
					{
						Run(() => group.LayoutIfChanged(forceLayout));
					}
				}
				graphics.RemoveAll(g => g == null);
				foreach (Graphic graphic in graphics.ToArray())
				{
					if (graphic != null && graphic.IsActive())
					{
						Run(graphic.RebuildIfNeeded);
					}
				}
			}
			finally
			{
				updating = false;
			}
		}

		private static void Run(Action action)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		private static int Depth(Transform t)
		{
			int depth = 0;
			for (Transform p = t.parent; p != null; p = p.parent)
			{
				depth++;
			}
			return depth;
		}
	}
}

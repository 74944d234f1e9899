// Stand-in for the engine's UI mesh effects (UnityEngine.UI.BaseMeshEffect, Shadow, Outline): an
// effect rewrites its graphic's mesh when the graphic is rebuilt; the shadow adds a shifted,
// tinted copy of the mesh under it and the outline four.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class BaseMeshEffect : UIBehaviour
	{
		private Graphic m_Graphic;

		/// <summary>
		/// The graphic on the same object.
		/// </summary>
		protected Graphic graphic
		{
			get
			{
				if (m_Graphic == null)
				{
					m_Graphic = GetComponent<Graphic>();
				}
				return m_Graphic;
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (graphic != null)
			{
				graphic.SetVerticesDirty();
			}
		}

		protected override void OnDisable()
		{
			if (graphic != null)
			{
				graphic.SetVerticesDirty();
			}
			base.OnDisable();
		}

		public abstract void ModifyMesh(VertexHelper vh);
	}

	public class Shadow : BaseMeshEffect
	{
		private const float MaxEffectDistance = 600f;

		[SerializeField]
		private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);

		[SerializeField]
		private Vector2 m_EffectDistance = new Vector2(1f, -1f);

		[SerializeField]
		private bool m_UseGraphicAlpha = true;

		public Color effectColor
		{
			get { return m_EffectColor; }
			set
			{
				m_EffectColor = value;
				if (graphic != null)
				{
					graphic.SetVerticesDirty();
				}
			}
		}

		/// <summary>
		/// The shadow's offset; each axis is kept within ±600.
		/// </summary>
		public Vector2 effectDistance
		{
			get { return m_EffectDistance; }
			set
			{
				value.x = Mathf.Clamp(value.x, -MaxEffectDistance, MaxEffectDistance);
				value.y = Mathf.Clamp(value.y, -MaxEffectDistance, MaxEffectDistance);
				if (m_EffectDistance == value)
				{
					return;
				}
				m_EffectDistance = value;
				if (graphic != null)
				{
					graphic.SetVerticesDirty();
				}
			}
		}

		public bool useGraphicAlpha
		{
			get { return m_UseGraphicAlpha; }
			set
			{
				m_UseGraphicAlpha = value;
				if (graphic != null)
				{
					graphic.SetVerticesDirty();
				}
			}
		}

		/// <summary>
		/// For each vertex in [start, end), appends an unchanged copy and turns the original into
		/// the shadow: moved by (x, y), in the shadow colour (times the vertex's alpha when
		/// useGraphicAlpha).
		/// </summary>
		protected void ApplyShadowZeroAlloc(List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
		{
			int neededCapacity = verts.Count + end - start;
			if (verts.Capacity < neededCapacity)
			{
				verts.Capacity = neededCapacity;
			}
			for (int i = start; i < end; ++i)
			{
				UIVertex vt = verts[i];
				verts.Add(vt);
				Vector3 v = vt.position;
				v.x += x;
				v.y += y;
				vt.position = v;
				Color32 newColor = color;
				if (m_UseGraphicAlpha)
				{
					newColor.a = (byte)((newColor.a * verts[i].color.a) / 255);
				}
				vt.color = newColor;
				verts[i] = vt;
			}
		}

		protected void ApplyShadow(List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
		{
			ApplyShadowZeroAlloc(verts, color, start, end, x, y);
		}

		public override void ModifyMesh(VertexHelper vh)
		{
			if (!IsActive())
			{
				return;
			}
			List<UIVertex> output = new List<UIVertex>();
			vh.GetUIVertexStream(output);
			ApplyShadow(output, effectColor, 0, output.Count, effectDistance.x, effectDistance.y);
			vh.Clear();
			vh.AddUIVertexTriangleStream(output);
		}
	}

	public class Outline : Shadow
	{
		/// <summary>
		/// Four shadows, one towards each diagonal, under the mesh.
		/// </summary>
		public override void ModifyMesh(VertexHelper vh)
		{
			if (!IsActive())
			{
				return;
			}
			List<UIVertex> verts = new List<UIVertex>();
			vh.GetUIVertexStream(verts);
			int start = 0;
			int end = verts.Count;
			ApplyShadowZeroAlloc(verts, effectColor, start, verts.Count, effectDistance.x, effectDistance.y);
			start = end;
			end = verts.Count;
			ApplyShadowZeroAlloc(verts, effectColor, start, verts.Count, effectDistance.x, -effectDistance.y);
			start = end;
			end = verts.Count;
			ApplyShadowZeroAlloc(verts, effectColor, start, verts.Count, -effectDistance.x, effectDistance.y);
			start = end;
			ApplyShadowZeroAlloc(verts, effectColor, start, verts.Count, -effectDistance.x, -effectDistance.y);
			vh.Clear();
			vh.AddUIVertexTriangleStream(verts);
		}
	}
}

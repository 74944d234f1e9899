// Stand-in for the engine's UI images (UnityEngine.UI.Image, RawImage): the sprite or texture and
// the fill settings are kept, and the mesh is the rect's quad (a filled image covers fillAmount
// of it). Nothing is drawn.
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		public enum Type
		{
			Simple = 0,
			Filled = 3
		}

		public enum FillMethod
		{
			Horizontal = 0,
			Vertical = 1,
			Radial180 = 3,
			Radial360 = 4
		}

		[SerializeField]
		private Sprite m_Sprite;

		[SerializeField]
		private Type m_Type = Type.Simple;

		[SerializeField]
		private FillMethod m_FillMethod = FillMethod.Radial360;

		[SerializeField]
		private float m_FillAmount = 1f;

		[SerializeField]
		private bool m_FillClockwise = true;

		[SerializeField]
		private int m_FillOrigin;

		private Sprite m_OverrideSprite;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set
			{
				if (m_Sprite == value)
				{
					return;
				}
				m_Sprite = value;
				SetAllDirty();
			}
		}

		/// <summary>
		/// Shown in place of the sprite while set; reading it gives the sprite shown.
		/// </summary>
		public Sprite overrideSprite
		{
			get { return m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; }
			set
			{
				if (m_OverrideSprite == value)
				{
					return;
				}
				m_OverrideSprite = value;
				SetAllDirty();
			}
		}

		/// <summary>
		/// The share (0..1) of a filled image that is shown.
		/// </summary>
		public float fillAmount
		{
			get { return m_FillAmount; }
			set
			{
				float clamped = Mathf.Clamp01(value);
				if (m_FillAmount == clamped)
				{
					return;
				}
				m_FillAmount = clamped;
				SetVerticesDirty();
			}
		}

		/// <summary>
		/// Pins the anchors together so that sizeDelta is the rect's size. The sprite's pixel
		/// size is not read, so the rect keeps its current size.
		/// </summary>
		public void SetNativeSize()
		{
			if (overrideSprite == null)
			{
				return;
			}
			RectTransform rt = rectTransform;
			Vector2 size = rt.rect.size;
			rt.anchorMax = rt.anchorMin;
			rt.sizeDelta = size;
			SetAllDirty();
		}

		protected override void OnPopulateMesh(VertexHelper toFill)
		{
			if (m_Type != Type.Filled)
			{
				base.OnPopulateMesh(toFill);
				return;
			}
			toFill.Clear();
			if (m_FillAmount < 0.001f)
			{
				return;
			}
			Rect r = GetPixelAdjustedRect();
			Color32 c = color;
			if (m_FillMethod == FillMethod.Horizontal || m_FillMethod == FillMethod.Vertical)
			{
				AddLinearFill(toFill, r, c);
			}
			else
			{
				AddRadialFill(toFill, r, c);
			}
		}

		/// <summary>
		/// The part of the rect from the origin edge (left or bottom for origin 0, right or top
		/// for 1) covering fillAmount of it.
		/// </summary>
		private void AddLinearFill(VertexHelper toFill, Rect r, Color32 c)
		{
			float u0 = 0f, u1 = 1f, v0 = 0f, v1 = 1f;
			if (m_FillMethod == FillMethod.Horizontal)
			{
				if (m_FillOrigin == 1)
				{
					u0 = 1f - m_FillAmount;
				}
				else
				{
					u1 = m_FillAmount;
				}
			}
			else
			{
				if (m_FillOrigin == 1)
				{
					v0 = 1f - m_FillAmount;
				}
				else
				{
					v1 = m_FillAmount;
				}
			}
			AddQuad(toFill, r, c, u0, v0, u1, v1);
		}

		private static void AddQuad(VertexHelper toFill, Rect r, Color32 c, float u0, float v0, float u1, float v1)
		{
			int start = toFill.currentVertCount;
			toFill.AddVert(PointAt(r, u0, v0), c, new Vector2(u0, v0));
			toFill.AddVert(PointAt(r, u0, v1), c, new Vector2(u0, v1));
			toFill.AddVert(PointAt(r, u1, v1), c, new Vector2(u1, v1));
			toFill.AddVert(PointAt(r, u1, v0), c, new Vector2(u1, v0));
			toFill.AddTriangle(start, start + 1, start + 2);
			toFill.AddTriangle(start + 2, start + 3, start);
		}

		private static Vector3 PointAt(Rect r, float u, float v)
		{
			return new Vector3(r.xMin + u * r.width, r.yMin + v * r.height);
		}

		/// <summary>
		/// A fan from the centre (Radial360), the middle of the origin edge (Radial180) or the
		/// origin corner (the quarter-turn method, 2) sweeping fillAmount of the full turn, half turn
		/// or quarter turn.
		/// </summary>
		private void AddRadialFill(VertexHelper toFill, Rect r, Color32 c)
		{
			int origin = Mathf.Clamp(m_FillOrigin, 0, 3);
			Vector2 centre;
			float clockwiseStart;
			float range;
			if (m_FillMethod == FillMethod.Radial360)
			{
				centre = new Vector2(0.5f, 0.5f);
				clockwiseStart = new[] { -90f, 180f, 90f, 0f }[origin];
				range = 360f;
			}
			else if (m_FillMethod == FillMethod.Radial180)
			{
				centre = new[] { new Vector2(0.5f, 0f), new Vector2(0f, 0.5f), new Vector2(0.5f, 1f), new Vector2(1f, 0.5f) }[origin];
				clockwiseStart = new[] { 180f, 90f, 0f, -90f }[origin];
				range = 180f;
			}
			else
			{
				centre = new[] { new Vector2(0f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f), new Vector2(1f, 0f) }[origin];
				clockwiseStart = new[] { 90f, 0f, -90f, 180f }[origin];
				range = 90f;
			}
			float sweep = range * m_FillAmount;
			float start = m_FillClockwise ? clockwiseStart : clockwiseStart - range;
			float direction = m_FillClockwise ? -1f : 1f;
			int steps = Mathf.Max(1, Mathf.CeilToInt(sweep / 10f));
			int first = toFill.currentVertCount;
			toFill.AddVert(PointAt(r, centre.x, centre.y), c, centre);
			for (int i = 0; i <= steps; i++)
			{
				float angle = (start + direction * sweep * i / steps) * Mathf.Deg2Rad;
				Vector2 uv = EdgePoint(centre, new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)));
				toFill.AddVert(PointAt(r, uv.x, uv.y), c, uv);
				if (i > 0)
				{
					toFill.AddTriangle(first, first + i, first + i + 1);
				}
			}
		}

		/// <summary>
		/// Where a ray from the point (in 0..1 rect coordinates) leaves the unit square.
		/// </summary>
		private static Vector2 EdgePoint(Vector2 from, Vector2 dir)
		{
			float t = float.MaxValue;
			if (dir.x > 1e-6f)
			{
				t = Mathf.Min(t, (1f - from.x) / dir.x);
			}
			else if (dir.x < -1e-6f)
			{
				t = Mathf.Min(t, -from.x / dir.x);
			}
			if (dir.y > 1e-6f)
			{
				t = Mathf.Min(t, (1f - from.y) / dir.y);
			}
			else if (dir.y < -1e-6f)
			{
				t = Mathf.Min(t, -from.y / dir.y);
			}
			if (t == float.MaxValue)
			{
				t = 0f;
			}
			return new Vector2(Mathf.Clamp01(from.x + dir.x * t), Mathf.Clamp01(from.y + dir.y * t));
		}
	}

	public class RawImage : MaskableGraphic
	{
		[SerializeField]
		private Texture m_Texture;

		[SerializeField]
		private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

		public Texture texture
		{
			get { return m_Texture; }
			set
			{
				if (m_Texture == value)
				{
					return;
				}
				m_Texture = value;
				SetVerticesDirty();
				SetMaterialDirty();
			}
		}

		/// <summary>
		/// A quad over the rect whose corners map to the uvRect's corners.
		/// </summary>
		protected override void OnPopulateMesh(VertexHelper vh)
		{
			Rect r = GetPixelAdjustedRect();
			Color32 c = color;
			vh.Clear();
			vh.AddVert(new Vector3(r.xMin, r.yMin), c, new Vector2(m_UVRect.xMin, m_UVRect.yMin));
			vh.AddVert(new Vector3(r.xMin, r.yMax), c, new Vector2(m_UVRect.xMin, m_UVRect.yMax));
			vh.AddVert(new Vector3(r.xMax, r.yMax), c, new Vector2(m_UVRect.xMax, m_UVRect.yMax));
			vh.AddVert(new Vector3(r.xMax, r.yMin), c, new Vector2(m_UVRect.xMax, m_UVRect.yMin));
			vh.AddTriangle(0, 1, 2);
			vh.AddTriangle(2, 3, 0);
		}
	}
}

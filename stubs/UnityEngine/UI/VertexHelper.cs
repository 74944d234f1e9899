// Stand-in for the engine's UI mesh builder (UnityEngine.UI.VertexHelper, UnityEngine.UIVertex): a
// list of vertices and triangle indices that a graphic fills and mesh effects rewrite.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// One vertex of a UI mesh.
	/// </summary>
	public struct UIVertex
	{
		public Vector3 position;

		public Vector3 normal;

		public Vector4 tangent;

		public Color32 color;

		public Vector4 uv0;

		public Vector4 uv1;

		public Vector4 uv2;

		public Vector4 uv3;

		private static readonly Color32 s_DefaultColor = new Color32(255, 255, 255, 255);

		private static readonly Vector4 s_DefaultTangent = new Vector4(1f, 0f, 0f, -1f);

		private static readonly Vector3 s_DefaultNormal = new Vector3(0f, 0f, -1f);

		/// <summary>
		/// A white vertex at the origin facing the viewer.
		/// </summary>
		public static UIVertex simpleVert = new UIVertex
		{
			position = Vector3.zero,
			normal = s_DefaultNormal,
			tangent = s_DefaultTangent,
			color = s_DefaultColor,
			uv0 = Vector4.zero,
			uv1 = Vector4.zero,
			uv2 = Vector4.zero,
			uv3 = Vector4.zero
		};
	}
}

namespace UnityEngine.UI
{
	public class VertexHelper : IDisposable
	{
		private readonly List<UIVertex> m_Vertices = new List<UIVertex>();

		private readonly List<int> m_Indices = new List<int>();

		public VertexHelper()
		{
		}

		public int currentVertCount
		{
			get { return m_Vertices.Count; }
		}

		public void Clear()
		{
			m_Vertices.Clear();
			m_Indices.Clear();
		}

		public void Dispose()
		{
			Clear();
		}

		public void AddVert(Vector3 position, Color32 color, Vector4 uv0, Vector4 uv1, Vector4 uv2, Vector4 uv3, Vector3 normal, Vector4 tangent)
		{
			UIVertex v = new UIVertex();
			v.position = position;
			v.color = color;
			v.uv0 = uv0;
			v.uv1 = uv1;
			v.uv2 = uv2;
			v.uv3 = uv3;
			v.normal = normal;
			v.tangent = tangent;
			m_Vertices.Add(v);
		}

		public void AddVert(Vector3 position, Color32 color, Vector4 uv0, Vector4 uv1, Vector3 normal, Vector4 tangent)
		{
			AddVert(position, color, uv0, uv1, Vector4.zero, Vector4.zero, normal, tangent);
		}

		public void AddVert(Vector3 position, Color32 color, Vector4 uv0)
		{
			AddVert(position, color, uv0, Vector4.zero, UIVertex.simpleVert.normal, UIVertex.simpleVert.tangent);
		}

		public void AddTriangle(int idx0, int idx1, int idx2)
		{
			m_Indices.Add(idx0);
			m_Indices.Add(idx1);
			m_Indices.Add(idx2);
		}

		/// <summary>
		/// Every three vertices of the stream make one triangle.
		/// </summary>
		public void AddUIVertexTriangleStream(List<UIVertex> verts)
		{
			if (verts == null)
			{
				return;
			}
			int start = currentVertCount;
			m_Vertices.AddRange(verts);
			for (int i = 0; i + 2 < verts.Count; i += 3)
			{
				AddTriangle(start + i, start + i + 1, start + i + 2);
			}
		}

		/// <summary>
		/// The triangles as a stream: one vertex per index, three per triangle.
		/// </summary>
		public void GetUIVertexStream(List<UIVertex> stream)
		{
			if (stream == null)
			{
				return;
			}
			stream.Clear();
			foreach (int index in m_Indices)
			{
				stream.Add(m_Vertices[index]);
			}
		}
	}
}

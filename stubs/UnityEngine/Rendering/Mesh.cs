// Engine stand-in: Mesh and CombineInstance. A mesh keeps its vertex channels and sub-mesh
// triangles; bounds and combining are computed for real.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct CombineInstance
	{
		public Mesh mesh { get; set; }

		public int subMeshIndex { get; set; }

		/// <summary>
		/// Applied to the mesh's vertices when combining with useMatrices.
		/// </summary>
		public Matrix4x4 transform { get; set; }
	}

	/// <summary>
	/// The stored arrays are never changed in place (setters store copies, getters hand out
	/// copies), so copies of a mesh may share them.
	/// </summary>
	public sealed class Mesh : Object
	{
		private Vector3[] vertexArray = new Vector3[0];

		private Vector3[] normalArray = new Vector3[0];

		private Vector4[] tangentArray = new Vector4[0];

		private Vector2[] uvArray = new Vector2[0];

		private Vector2[] uv2Array = new Vector2[0];

		private Color[] colorArray = new Color[0];

		private int[][] subMeshes = { new int[0] };

		private Bounds boundsValue;

		public Mesh()
		{
			name = string.Empty;
		}

		public int vertexCount
		{
			get { return vertexArray.Length; }
		}

		/// <summary>
		/// A different count resizes the other channels (cut, or padded with zeros).
		/// </summary>
		public Vector3[] vertices
		{
			get { return (Vector3[])vertexArray.Clone(); }
			set
			{
				Vector3[] v = value == null ? new Vector3[0] : (Vector3[])value.Clone();
				if (v.Length != vertexArray.Length)
				{
					normalArray = Resized(normalArray, v.Length);
					tangentArray = Resized(tangentArray, v.Length);
					uvArray = Resized(uvArray, v.Length);
					uv2Array = Resized(uv2Array, v.Length);
					colorArray = Resized(colorArray, v.Length);
				}
				vertexArray = v;
			}
		}

		private static T[] Resized<T>(T[] channel, int count)
		{
			if (channel.Length == 0)
			{
				return channel;
			}
			T[] resized = new T[count];
			Array.Copy(channel, resized, Math.Min(count, channel.Length));
			return resized;
		}

		/// <summary>
		/// An empty or null array removes the channel; another size than the vertex count is an
		/// error and changes nothing.
		/// </summary>
		private T[] Channel<T>(T[] value, T[] current, string channelName)
		{
			if (value == null || value.Length == 0)
			{
				return new T[0];
			}
			if (value.Length != vertexArray.Length)
			{
				Debug.LogError("Mesh." + channelName + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
				return current;
			}
			return (T[])value.Clone();
		}

		public Vector3[] normals
		{
			get { return (Vector3[])normalArray.Clone(); }
			set { normalArray = Channel(value, normalArray, "normals"); }
		}

		public Vector4[] tangents
		{
			get { return (Vector4[])tangentArray.Clone(); }
			set { tangentArray = Channel(value, tangentArray, "tangents"); }
		}

		public Vector2[] uv
		{
			get { return (Vector2[])uvArray.Clone(); }
			set { uvArray = Channel(value, uvArray, "uv"); }
		}

		public Vector2[] uv2
		{
			get { return (Vector2[])uv2Array.Clone(); }
			set { uv2Array = Channel(value, uv2Array, "uv2"); }
		}

		public Color[] colors
		{
			get { return (Color[])colorArray.Clone(); }
			set { colorArray = Channel(value, colorArray, "colors"); }
		}

		public Bounds bounds
		{
			get { return boundsValue; }
			set { boundsValue = value; }
		}

		public int subMeshCount
		{
			get { return subMeshes.Length; }
			set
			{
				if (value < 0)
				{
					Debug.LogError("Mesh.subMeshCount can't be negative.");
					return;
				}
				int[][] resized = new int[value][];
				for (int i = 0; i < value; i++)
				{
					resized[i] = i < subMeshes.Length ? subMeshes[i] : new int[0];
				}
				subMeshes = resized;
			}
		}

		/// <summary>
		/// All sub-meshes' triangles. Setting makes one sub-mesh of them and recalculates the
		/// bounds.
		/// </summary>
		public int[] triangles
		{
			get { return subMeshes.SelectMany(s => s).ToArray(); }
			set
			{
				int[] tris = value ?? new int[0];
				if (!CheckTriangles(tris, 0))
				{
					return;
				}
				subMeshes = new[] { (int[])tris.Clone() };
				RecalculateBounds();
			}
		}

		private bool CheckTriangles(IList<int> tris, int baseVertex)
		{
			if (tris.Count % 3 != 0)
			{
				Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3.");
				return false;
			}
			foreach (int index in tris)
			{
				int vertex = index + baseVertex;
				if (vertex < 0 || vertex >= vertexArray.Length)
				{
					Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices. IndexCount: " + tris.Count + ", VertexCount: " + vertexArray.Length);
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// The box around all vertices.
		/// </summary>
		public void RecalculateBounds()
		{
			if (vertexArray.Length == 0)
			{
				boundsValue = new Bounds(Vector3.zero, Vector3.zero);
				return;
			}
			Vector3 min = vertexArray[0];
			Vector3 max = vertexArray[0];
			foreach (Vector3 v in vertexArray)
			{
				min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
				max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
			}
			Bounds b = new Bounds();
			b.SetMinMax(min, max);
			boundsValue = b;
		}

		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
		{
			CombineMeshes(combine, mergeSubMeshes, useMatrices, false);
		}

		/// <summary>
		/// Replaces this mesh's content with the given meshes' (all their vertices, the chosen
		/// sub-mesh's triangles), each moved by its transform when useMatrices is set (normals by
		/// the inverse transpose, and mirrored transforms flip the triangles' winding). A channel
		/// that some of the meshes have is filled with zeros (colors: white) for the others. With
		/// mergeSubMeshes everything becomes one sub-mesh, else each instance its own.
		/// </summary>
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices, bool hasLightmapData)
		{
			if (combine == null)
			{
				throw new ArgumentNullException("combine");
			}
			List<CombineInstance> parts = new List<CombineInstance>();
			for (int i = 0; i < combine.Length; i++)
			{
				Mesh source = combine[i].mesh;
				if (source == null)
				{
					Debug.LogWarning("Combine mesh instance " + i + " is null.");
					continue;
				}
				if (combine[i].subMeshIndex < 0 || combine[i].subMeshIndex >= source.subMeshCount)
				{
					Debug.LogError("Combine mesh instance " + i + ": submesh index " + combine[i].subMeshIndex + " is invalid for mesh '" + source.name + "'.");
					continue;
				}
				parts.Add(combine[i]);
			}

			bool hasNormals = parts.Any(p => p.mesh.normalArray.Length > 0);
			bool hasTangents = parts.Any(p => p.mesh.tangentArray.Length > 0);
			bool hasUv = parts.Any(p => p.mesh.uvArray.Length > 0);
			bool hasUv2 = parts.Any(p => p.mesh.uv2Array.Length > 0);
			bool hasColors = parts.Any(p => p.mesh.colorArray.Length > 0);

			List<Vector3> newVertices = new List<Vector3>();
			List<Vector3> newNormals = new List<Vector3>();
			List<Vector4> newTangents = new List<Vector4>();
			List<Vector2> newUv = new List<Vector2>();
			List<Vector2> newUv2 = new List<Vector2>();
			List<Color> newColors = new List<Color>();
			List<int[]> newSubMeshes = new List<int[]>();
			List<int> merged = new List<int>();

			foreach (CombineInstance part in parts)
			{
				Mesh source = part.mesh;
				int baseVertex = newVertices.Count;
				int count = source.vertexArray.Length;
				Matrix4x4 m = part.transform;
				Matrix4x4 normalMatrix = m.inverse.transpose;
				bool mirrored = useMatrices && m.determinant < 0f;

				for (int v = 0; v < count; v++)
				{
					newVertices.Add(useMatrices ? m.MultiplyPoint3x4(source.vertexArray[v]) : source.vertexArray[v]);
					if (hasNormals)
					{
						Vector3 n = source.normalArray.Length > 0 ? source.normalArray[v] : Vector3.zero;
						newNormals.Add(useMatrices ? normalMatrix.MultiplyVector(n).normalized : n);
					}
					if (hasTangents)
					{
						Vector4 t = source.tangentArray.Length > 0 ? source.tangentArray[v] : Vector4.zero;
						if (useMatrices)
						{
							Vector3 d = m.MultiplyVector(new Vector3(t.x, t.y, t.z)).normalized;
							t = new Vector4(d.x, d.y, d.z, t.w);
						}
						newTangents.Add(t);
					}
					if (hasUv)
					{
						newUv.Add(source.uvArray.Length > 0 ? source.uvArray[v] : Vector2.zero);
					}
					if (hasUv2)
					{
						newUv2.Add(source.uv2Array.Length > 0 ? source.uv2Array[v] : Vector2.zero);
					}
					if (hasColors)
					{
						newColors.Add(source.colorArray.Length > 0 ? source.colorArray[v] : Color.white);
					}
				}

				int[] sourceTris = source.subMeshes[part.subMeshIndex];
				int[] tris = new int[sourceTris.Length];
				for (int t = 0; t + 2 < sourceTris.Length; t += 3)
				{
					tris[t] = sourceTris[t] + baseVertex;
					tris[t + 1] = (mirrored ? sourceTris[t + 2] : sourceTris[t + 1]) + baseVertex;
					tris[t + 2] = (mirrored ? sourceTris[t + 1] : sourceTris[t + 2]) + baseVertex;
				}
				if (mergeSubMeshes)
				{
					merged.AddRange(tris);
				}
				else
				{
					newSubMeshes.Add(tris);
				}
			}

			vertexArray = newVertices.ToArray();
			normalArray = newNormals.ToArray();
			tangentArray = newTangents.ToArray();
			uvArray = newUv.ToArray();
			uv2Array = newUv2.ToArray();
			colorArray = newColors.ToArray();
			if (mergeSubMeshes)
			{
				subMeshes = new[] { merged.ToArray() };
			}
			else
			{
				subMeshes = newSubMeshes.Count > 0 ? newSubMeshes.ToArray() : new[] { new int[0] };
			}
			RecalculateBounds();
		}

		/// <summary>
		/// A mesh with the same content, for a renderer or filter that needs its own.
		/// </summary>
		internal Mesh Duplicate(string copyName)
		{
			Mesh copy = new Mesh();
			copy.vertexArray = vertexArray;
			copy.normalArray = normalArray;
			copy.tangentArray = tangentArray;
			copy.uvArray = uvArray;
			copy.uv2Array = uv2Array;
			copy.colorArray = colorArray;
			copy.subMeshes = subMeshes;
			copy.boundsValue = boundsValue;
			copy.name = copyName;
			return copy;
		}
	}
}

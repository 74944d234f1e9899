// Engine stand-in: Material, MaterialPropertyBlock and Shader. Nothing is drawn: property values
// are kept by property id (Shader.PropertyToID), the global shader values in a static table.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Shader property values by property id. Colors and vectors share one slot, as in the engine.
	/// </summary>
	internal sealed class PropertySheet
	{
		internal readonly Dictionary<int, float> Floats = new Dictionary<int, float>();

		internal readonly Dictionary<int, Vector4> Vectors = new Dictionary<int, Vector4>();

		internal readonly Dictionary<int, Texture> Textures = new Dictionary<int, Texture>();

		internal readonly Dictionary<int, Vector4[]> VectorArrays = new Dictionary<int, Vector4[]>();

		internal readonly Dictionary<int, Matrix4x4> Matrices = new Dictionary<int, Matrix4x4>();

		/// <summary>
		/// The first array set for a property fixes its length: a longer one is cut to it, a
		/// shorter one leaves the elements past its end as they were, as the engine does.
		/// </summary>
		internal void SetVectorArray(int id, IList<Vector4> values)
		{
			if (values == null)
			{
				throw new ArgumentNullException("values");
			}
			if (values.Count == 0)
			{
				throw new ArgumentException("Zero-sized array is not allowed.");
			}
			Vector4[] stored;
			if (!VectorArrays.TryGetValue(id, out stored))
			{
				VectorArrays[id] = values.ToArray();
				return;
			}
			for (int i = 0; i < stored.Length && i < values.Count; i++)
			{
				stored[i] = values[i];
			}
		}

		internal void Clear()
		{
			Floats.Clear();
			Vectors.Clear();
			Textures.Clear();
			VectorArrays.Clear();
			Matrices.Clear();
		}

		internal void CopyFrom(PropertySheet other)
		{
			Clear();
			foreach (KeyValuePair<int, float> p in other.Floats)
			{
				Floats[p.Key] = p.Value;
			}
			foreach (KeyValuePair<int, Vector4> p in other.Vectors)
			{
				Vectors[p.Key] = p.Value;
			}
			foreach (KeyValuePair<int, Texture> p in other.Textures)
			{
				Textures[p.Key] = p.Value;
			}
			foreach (KeyValuePair<int, Vector4[]> p in other.VectorArrays)
			{
				VectorArrays[p.Key] = (Vector4[])p.Value.Clone();
			}
			foreach (KeyValuePair<int, Matrix4x4> p in other.Matrices)
			{
				Matrices[p.Key] = p.Value;
			}
		}

		internal PropertySheet Copy()
		{
			PropertySheet copy = new PropertySheet();
			copy.CopyFrom(this);
			return copy;
		}
	}

	public sealed class Shader : Object
	{
		private static readonly Dictionary<string, int> propertyIds = new Dictionary<string, int>();

		private static readonly Dictionary<string, Shader> shadersByName = new Dictionary<string, Shader>();

		private static readonly PropertySheet globals = new PropertySheet();

		private Shader()
		{
		}

		/// <summary>
		/// Shaders are named handles here: the same name gives the same shader.
		/// </summary>
		public static Shader StandInFind(string name)
		{
			if (name == null)
			{
				throw new ArgumentNullException("name");
			}
			Shader shader;
			if (!shadersByName.TryGetValue(name, out shader) || shader == null)
			{
				shader = new Shader();
				shader.name = name;
				shadersByName[name] = shader;
			}
			return shader;
		}

		/// <summary>
		/// A stable id per property name for the whole run.
		/// </summary>
		public static int PropertyToID(string name)
		{
			if (name == null)
			{
				throw new ArgumentNullException("name");
			}
			int id;
			if (!propertyIds.TryGetValue(name, out id))
			{
				id = propertyIds.Count + 1;
				propertyIds[name] = id;
			}
			return id;
		}

		public static void SetGlobalColor(int nameID, Color value)
		{
			globals.Vectors[nameID] = value;
		}

		public static void SetGlobalVector(int nameID, Vector4 value)
		{
			globals.Vectors[nameID] = value;
		}

		public static void SetGlobalTexture(int nameID, Texture value)
		{
			globals.Textures[nameID] = value;
		}
	}

	public class Material : Object
	{
		private Shader shaderValue;

		private PropertySheet sheet = new PropertySheet();

		private Dictionary<int, Vector4> textureScaleOffsets = new Dictionary<int, Vector4>();

		/// <summary>
		/// The material whose values the fields above hold. A copied material (Instantiate copies
		/// the fields) sees another owner and takes its own copy of the values first.
		/// </summary>
		private Material valuesOwner;

		private Material()
		{
			valuesOwner = this;
		}

		/// <summary>
		/// The stand-in's own, for tests (materials are assets a scene or prefab holds): a named
		/// material with the shader.
		/// </summary>
		public static Material StandInCreate(Shader shader, string name)
		{
			if (shader == null)
			{
				throw new ArgumentNullException("shader");
			}
			Material material = new Material();
			material.shaderValue = shader;
			material.name = name;
			return material;
		}

		/// <summary>
		/// A copy of the source's shader and values, under the source's name.
		/// </summary>
		internal Material(Material source) : this()
		{
			if (source == null)
			{
				throw new ArgumentNullException("source");
			}
			shaderValue = source.shaderValue;
			name = source.name;
			CopyPropertiesFromMaterial(source);
		}

		public override string name
		{
			get { return base.name; }
			set
			{
				OwnValues();
				base.name = value;
			}
		}

		private void OwnValues()
		{
			if (ReferenceEquals(valuesOwner, this))
			{
				return;
			}
			sheet = sheet.Copy();
			textureScaleOffsets = new Dictionary<int, Vector4>(textureScaleOffsets);
			valuesOwner = this;
		}

		private PropertySheet Sheet
		{
			get
			{
				OwnValues();
				return sheet;
			}
		}

		public Shader shader
		{
			get { return shaderValue; }
			set { shaderValue = value; }
		}

		public void SetFloat(int nameID, float value)
		{
			Sheet.Floats[nameID] = value;
		}

		private Vector4 ScaleOffset(int nameID)
		{
			OwnValues();
			Vector4 st;
			return textureScaleOffsets.TryGetValue(nameID, out st) ? st : new Vector4(1f, 1f, 0f, 0f);
		}

		public void SetTextureOffset(int nameID, Vector2 value)
		{
			Vector4 st = ScaleOffset(nameID);
			textureScaleOffsets[nameID] = new Vector4(st.x, st.y, value.x, value.y);
		}

		/// <summary>
		/// Copies the values and texture offsets and scales (not the shader).
		/// </summary>
		public void CopyPropertiesFromMaterial(Material mat)
		{
			if (mat == null)
			{
				throw new ArgumentNullException("mat");
			}
			OwnValues();
			mat.OwnValues();
			sheet.CopyFrom(mat.sheet);
			textureScaleOffsets = new Dictionary<int, Vector4>(mat.textureScaleOffsets);
		}
	}

	public sealed class MaterialPropertyBlock
	{
		private readonly PropertySheet sheet = new PropertySheet();

		internal PropertySheet Sheet
		{
			get { return sheet; }
		}

		public void SetFloat(int nameID, float value)
		{
			sheet.Floats[nameID] = value;
		}

		public void SetVectorArray(int nameID, Vector4[] values)
		{
			sheet.SetVectorArray(nameID, values);
		}
	}
}

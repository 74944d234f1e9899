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

		internal bool IsEmpty
		{
			get { return Floats.Count == 0 && Vectors.Count == 0 && Textures.Count == 0 && VectorArrays.Count == 0 && Matrices.Count == 0; }
		}

		internal bool Has(int id)
		{
			return Floats.ContainsKey(id) || Vectors.ContainsKey(id) || Textures.ContainsKey(id) || VectorArrays.ContainsKey(id) || Matrices.ContainsKey(id);
		}

		internal float GetFloat(int id)
		{
			float value;
			return Floats.TryGetValue(id, out value) ? value : 0f;
		}

		internal Vector4 GetVector(int id)
		{
			Vector4 value;
			return Vectors.TryGetValue(id, out value) ? value : Vector4.zero;
		}

		internal Texture GetTexture(int id)
		{
			Texture value;
			return Textures.TryGetValue(id, out value) ? value : null;
		}

		internal Matrix4x4 GetMatrix(int id)
		{
			Matrix4x4 value;
			return Matrices.TryGetValue(id, out value) ? value : Matrix4x4.identity;
		}

		internal Vector4[] GetVectorArray(int id)
		{
			Vector4[] value;
			return VectorArrays.TryGetValue(id, out value) ? (Vector4[])value.Clone() : null;
		}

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
			renderQueue = 2000;
		}

		/// <summary>
		/// The queue a material with this shader draws in (Geometry, 2000).
		/// </summary>
		public int renderQueue { get; private set; }

		public bool isSupported
		{
			get { return true; }
		}

		/// <summary>
		/// Shaders are named handles here: the same name gives the same shader.
		/// </summary>
		public static Shader Find(string name)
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

		public static void SetGlobalFloat(string name, float value)
		{
			SetGlobalFloat(PropertyToID(name), value);
		}

		public static void SetGlobalFloat(int nameID, float value)
		{
			globals.Floats[nameID] = value;
		}

		public static float GetGlobalFloat(string name)
		{
			return GetGlobalFloat(PropertyToID(name));
		}

		public static float GetGlobalFloat(int nameID)
		{
			return globals.GetFloat(nameID);
		}

		public static void SetGlobalInt(string name, int value)
		{
			SetGlobalFloat(name, value);
		}

		public static void SetGlobalInt(int nameID, int value)
		{
			SetGlobalFloat(nameID, value);
		}

		public static int GetGlobalInt(string name)
		{
			return (int)GetGlobalFloat(name);
		}

		public static int GetGlobalInt(int nameID)
		{
			return (int)GetGlobalFloat(nameID);
		}

		public static void SetGlobalColor(string name, Color value)
		{
			SetGlobalColor(PropertyToID(name), value);
		}

		public static void SetGlobalColor(int nameID, Color value)
		{
			globals.Vectors[nameID] = value;
		}

		public static Color GetGlobalColor(string name)
		{
			return GetGlobalColor(PropertyToID(name));
		}

		public static Color GetGlobalColor(int nameID)
		{
			return globals.GetVector(nameID);
		}

		public static void SetGlobalVector(string name, Vector4 value)
		{
			SetGlobalVector(PropertyToID(name), value);
		}

		public static void SetGlobalVector(int nameID, Vector4 value)
		{
			globals.Vectors[nameID] = value;
		}

		public static Vector4 GetGlobalVector(string name)
		{
			return GetGlobalVector(PropertyToID(name));
		}

		public static Vector4 GetGlobalVector(int nameID)
		{
			return globals.GetVector(nameID);
		}

		public static void SetGlobalTexture(string name, Texture value)
		{
			SetGlobalTexture(PropertyToID(name), value);
		}

		public static void SetGlobalTexture(int nameID, Texture value)
		{
			globals.Textures[nameID] = value;
		}

		public static Texture GetGlobalTexture(string name)
		{
			return GetGlobalTexture(PropertyToID(name));
		}

		public static Texture GetGlobalTexture(int nameID)
		{
			return globals.GetTexture(nameID);
		}

		public static void SetGlobalMatrix(string name, Matrix4x4 value)
		{
			SetGlobalMatrix(PropertyToID(name), value);
		}

		public static void SetGlobalMatrix(int nameID, Matrix4x4 value)
		{
			globals.Matrices[nameID] = value;
		}

		public static Matrix4x4 GetGlobalMatrix(string name)
		{
			return GetGlobalMatrix(PropertyToID(name));
		}

		public static Matrix4x4 GetGlobalMatrix(int nameID)
		{
			return globals.GetMatrix(nameID);
		}
	}

	public class Material : Object
	{
		private static readonly int colorId = Shader.PropertyToID("_Color");

		private static readonly int mainTexId = Shader.PropertyToID("_MainTex");

		private Shader shaderValue;

		private int renderQueueValue = -1;

		private PropertySheet sheet = new PropertySheet();

		private Dictionary<int, Vector4> textureScaleOffsets = new Dictionary<int, Vector4>();

		private List<string> keywords = new List<string>();

		/// <summary>
		/// The material whose values the fields above hold. A copied material (Instantiate copies
		/// the fields) sees another owner and takes its own copy of the values first.
		/// </summary>
		private Material valuesOwner;

		private Material()
		{
			valuesOwner = this;
		}

		public Material(Shader shader) : this()
		{
			if (shader == null)
			{
				throw new ArgumentNullException("shader");
			}
			shaderValue = shader;
			name = string.Empty;
		}

		/// <summary>
		/// A copy of the source's shader, values and keywords, under the source's name.
		/// </summary>
		public Material(Material source) : this()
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
			keywords = new List<string>(keywords);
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

		/// <summary>
		/// The shader's queue unless one was set.
		/// </summary>
		public int renderQueue
		{
			get
			{
				if (renderQueueValue >= 0)
				{
					return renderQueueValue;
				}
				return shaderValue != null ? shaderValue.renderQueue : 2000;
			}
			set { renderQueueValue = value < 0 ? -1 : value; }
		}

		public Color color
		{
			get { return GetColor(colorId); }
			set { SetColor(colorId, value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture(mainTexId); }
			set { SetTexture(mainTexId, value); }
		}

		public Vector2 mainTextureOffset
		{
			get { return GetTextureOffset(mainTexId); }
			set { SetTextureOffset(mainTexId, value); }
		}

		public Vector2 mainTextureScale
		{
			get { return GetTextureScale(mainTexId); }
			set { SetTextureScale(mainTexId, value); }
		}

		public string[] shaderKeywords
		{
			get
			{
				OwnValues();
				return keywords.ToArray();
			}
			set
			{
				OwnValues();
				keywords = value == null ? new List<string>() : value.Distinct().ToList();
			}
		}

		/// <summary>
		/// No shader source exists here, so a material has the properties it was given values for.
		/// </summary>
		public bool HasProperty(string name)
		{
			return HasProperty(Shader.PropertyToID(name));
		}

		public bool HasProperty(int nameID)
		{
			return Sheet.Has(nameID) || textureScaleOffsets.ContainsKey(nameID);
		}

		public void SetFloat(string name, float value)
		{
			SetFloat(Shader.PropertyToID(name), value);
		}

		public void SetFloat(int nameID, float value)
		{
			Sheet.Floats[nameID] = value;
		}

		public float GetFloat(string name)
		{
			return GetFloat(Shader.PropertyToID(name));
		}

		public float GetFloat(int nameID)
		{
			return Sheet.GetFloat(nameID);
		}

		public void SetInt(string name, int value)
		{
			SetFloat(name, value);
		}

		public void SetInt(int nameID, int value)
		{
			SetFloat(nameID, value);
		}

		public int GetInt(string name)
		{
			return (int)GetFloat(name);
		}

		public int GetInt(int nameID)
		{
			return (int)GetFloat(nameID);
		}

		public void SetColor(string name, Color value)
		{
			SetColor(Shader.PropertyToID(name), value);
		}

		public void SetColor(int nameID, Color value)
		{
			Sheet.Vectors[nameID] = value;
		}

		public Color GetColor(string name)
		{
			return GetColor(Shader.PropertyToID(name));
		}

		public Color GetColor(int nameID)
		{
			return Sheet.GetVector(nameID);
		}

		public void SetVector(string name, Vector4 value)
		{
			SetVector(Shader.PropertyToID(name), value);
		}

		public void SetVector(int nameID, Vector4 value)
		{
			Sheet.Vectors[nameID] = value;
		}

		public Vector4 GetVector(string name)
		{
			return GetVector(Shader.PropertyToID(name));
		}

		public Vector4 GetVector(int nameID)
		{
			return Sheet.GetVector(nameID);
		}

		public void SetMatrix(string name, Matrix4x4 value)
		{
			SetMatrix(Shader.PropertyToID(name), value);
		}

		public void SetMatrix(int nameID, Matrix4x4 value)
		{
			Sheet.Matrices[nameID] = value;
		}

		public Matrix4x4 GetMatrix(string name)
		{
			return GetMatrix(Shader.PropertyToID(name));
		}

		public Matrix4x4 GetMatrix(int nameID)
		{
			return Sheet.GetMatrix(nameID);
		}

		public void SetTexture(string name, Texture value)
		{
			SetTexture(Shader.PropertyToID(name), value);
		}

		public void SetTexture(int nameID, Texture value)
		{
			Sheet.Textures[nameID] = value;
		}

		public Texture GetTexture(string name)
		{
			return GetTexture(Shader.PropertyToID(name));
		}

		public Texture GetTexture(int nameID)
		{
			return Sheet.GetTexture(nameID);
		}

		private Vector4 ScaleOffset(int nameID)
		{
			OwnValues();
			Vector4 st;
			return textureScaleOffsets.TryGetValue(nameID, out st) ? st : new Vector4(1f, 1f, 0f, 0f);
		}

		public void SetTextureOffset(string name, Vector2 value)
		{
			SetTextureOffset(Shader.PropertyToID(name), value);
		}

		public void SetTextureOffset(int nameID, Vector2 value)
		{
			Vector4 st = ScaleOffset(nameID);
			textureScaleOffsets[nameID] = new Vector4(st.x, st.y, value.x, value.y);
		}

		public Vector2 GetTextureOffset(string name)
		{
			return GetTextureOffset(Shader.PropertyToID(name));
		}

		public Vector2 GetTextureOffset(int nameID)
		{
			Vector4 st = ScaleOffset(nameID);
			return new Vector2(st.z, st.w);
		}

		public void SetTextureScale(string name, Vector2 value)
		{
			SetTextureScale(Shader.PropertyToID(name), value);
		}

		public void SetTextureScale(int nameID, Vector2 value)
		{
			Vector4 st = ScaleOffset(nameID);
			textureScaleOffsets[nameID] = new Vector4(value.x, value.y, st.z, st.w);
		}

		public Vector2 GetTextureScale(string name)
		{
			return GetTextureScale(Shader.PropertyToID(name));
		}

		public Vector2 GetTextureScale(int nameID)
		{
			Vector4 st = ScaleOffset(nameID);
			return new Vector2(st.x, st.y);
		}

		public void EnableKeyword(string keyword)
		{
			OwnValues();
			if (!keywords.Contains(keyword))
			{
				keywords.Add(keyword);
			}
		}

		public void DisableKeyword(string keyword)
		{
			OwnValues();
			keywords.Remove(keyword);
		}

		public bool IsKeywordEnabled(string keyword)
		{
			OwnValues();
			return keywords.Contains(keyword);
		}

		/// <summary>
		/// Copies the values, texture offsets and scales, keywords and queue (not the shader).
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
			keywords = new List<string>(mat.keywords);
			renderQueueValue = mat.renderQueueValue;
		}
	}

	public sealed class MaterialPropertyBlock
	{
		private readonly PropertySheet sheet = new PropertySheet();

		internal PropertySheet Sheet
		{
			get { return sheet; }
		}

		public bool isEmpty
		{
			get { return sheet.IsEmpty; }
		}

		public void Clear()
		{
			sheet.Clear();
		}

		public void SetFloat(string name, float value)
		{
			SetFloat(Shader.PropertyToID(name), value);
		}

		public void SetFloat(int nameID, float value)
		{
			sheet.Floats[nameID] = value;
		}

		public float GetFloat(string name)
		{
			return GetFloat(Shader.PropertyToID(name));
		}

		public float GetFloat(int nameID)
		{
			return sheet.GetFloat(nameID);
		}

		public void SetInt(string name, int value)
		{
			SetFloat(name, value);
		}

		public void SetInt(int nameID, int value)
		{
			SetFloat(nameID, value);
		}

		public int GetInt(string name)
		{
			return (int)GetFloat(name);
		}

		public int GetInt(int nameID)
		{
			return (int)GetFloat(nameID);
		}

		public void SetColor(string name, Color value)
		{
			SetColor(Shader.PropertyToID(name), value);
		}

		public void SetColor(int nameID, Color value)
		{
			sheet.Vectors[nameID] = value;
		}

		public Color GetColor(string name)
		{
			return GetColor(Shader.PropertyToID(name));
		}

		public Color GetColor(int nameID)
		{
			return sheet.GetVector(nameID);
		}

		public void SetVector(string name, Vector4 value)
		{
			SetVector(Shader.PropertyToID(name), value);
		}

		public void SetVector(int nameID, Vector4 value)
		{
			sheet.Vectors[nameID] = value;
		}

		public Vector4 GetVector(string name)
		{
			return GetVector(Shader.PropertyToID(name));
		}

		public Vector4 GetVector(int nameID)
		{
			return sheet.GetVector(nameID);
		}

		public void SetMatrix(string name, Matrix4x4 value)
		{
			SetMatrix(Shader.PropertyToID(name), value);
		}

		public void SetMatrix(int nameID, Matrix4x4 value)
		{
			sheet.Matrices[nameID] = value;
		}

		public Matrix4x4 GetMatrix(string name)
		{
			return GetMatrix(Shader.PropertyToID(name));
		}

		public Matrix4x4 GetMatrix(int nameID)
		{
			return sheet.GetMatrix(nameID);
		}

		public void SetTexture(string name, Texture value)
		{
			SetTexture(Shader.PropertyToID(name), value);
		}

		public void SetTexture(int nameID, Texture value)
		{
			sheet.Textures[nameID] = value;
		}

		public Texture GetTexture(string name)
		{
			return GetTexture(Shader.PropertyToID(name));
		}

		public Texture GetTexture(int nameID)
		{
			return sheet.GetTexture(nameID);
		}

		public void SetVectorArray(string name, Vector4[] values)
		{
			SetVectorArray(Shader.PropertyToID(name), values);
		}

		public void SetVectorArray(int nameID, Vector4[] values)
		{
			sheet.SetVectorArray(nameID, values);
		}

		public void SetVectorArray(string name, List<Vector4> values)
		{
			SetVectorArray(Shader.PropertyToID(name), values);
		}

		public void SetVectorArray(int nameID, List<Vector4> values)
		{
			sheet.SetVectorArray(nameID, values);
		}

		public Vector4[] GetVectorArray(string name)
		{
			return GetVectorArray(Shader.PropertyToID(name));
		}

		public Vector4[] GetVectorArray(int nameID)
		{
			return sheet.GetVectorArray(nameID);
		}
	}
}

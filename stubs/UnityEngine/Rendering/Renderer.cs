// Engine stand-in: Renderer, MeshRenderer, SkinnedMeshRenderer and MeshFilter. Nothing is drawn:
// they keep their materials, meshes and settings; material/mesh getters make a renderer's own copy
// once, as the engine does; world bounds are computed from the mesh bounds and the transform.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		[SerializeField]
		private bool enabledValue = true;

		[SerializeField]
		private Material[] materialsValue = new Material[0];

		/// <summary>
		/// The materials this renderer made or was given as its own (not to be copied again).
		/// </summary>
		private readonly List<Material> ownMaterials = new List<Material>();

		private readonly PropertySheet propertyBlock = new PropertySheet();

		public bool enabled
		{
			get { return enabledValue; }
			set { enabledValue = value; }
		}

		private bool IsOwn(Material m)
		{
			foreach (Material own in ownMaterials)
			{
				if (ReferenceEquals(own, m))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The material in the slot, replaced first by this renderer's own copy (named
		/// "... (Instance)") unless it already is one.
		/// </summary>
		private Material OwnMaterialAt(int index)
		{
			Material m = materialsValue[index];
			if (m == null || IsOwn(m))
			{
				return m;
			}
			Material copy = new Material(m);
			copy.name = m.name + " (Instance)";
			materialsValue[index] = copy;
			ownMaterials.Add(copy);
			return copy;
		}

		public Material material
		{
			get { return materialsValue.Length == 0 ? null : OwnMaterialAt(0); }
			set
			{
				SetFirst(value);
				ownMaterials.Add(value);
			}
		}

		private void SetFirst(Material value)
		{
			if (materialsValue.Length == 0)
			{
				materialsValue = new Material[1];
			}
			materialsValue[0] = value;
		}

		public Material[] materials
		{
			get
			{
				for (int i = 0; i < materialsValue.Length; i++)
				{
					OwnMaterialAt(i);
				}
				return (Material[])materialsValue.Clone();
			}
			set
			{
				materialsValue = value == null ? new Material[0] : (Material[])value.Clone();
				ownMaterials.AddRange(materialsValue);
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])materialsValue.Clone(); }
			set { materialsValue = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		/// <summary>
		/// Fills dest with this renderer's per-renderer values (empty when none were set).
		/// </summary>
		public void GetPropertyBlock(MaterialPropertyBlock dest)
		{
			if (dest == null)
			{
				throw new ArgumentNullException("dest");
			}
			dest.Sheet.CopyFrom(propertyBlock);
		}

		/// <summary>
		/// Keeps a copy of the block's values; null removes them.
		/// </summary>
		public void SetPropertyBlock(MaterialPropertyBlock properties)
		{
			if (properties == null)
			{
				propertyBlock.Clear();
				return;
			}
			propertyBlock.CopyFrom(properties.Sheet);
		}

		/// <summary>
		/// The world-space box around what this renderer draws.
		/// </summary>
		public Bounds bounds
		{
			get
			{
				Bounds local;
				Matrix4x4 toWorld;
				if (!TryGetLocalBounds(out local, out toWorld))
				{
					return new Bounds(transform.position, Vector3.zero);
				}
				return TransformBounds(local, toWorld);
			}
		}

		internal virtual bool TryGetLocalBounds(out Bounds local, out Matrix4x4 toWorld)
		{
			local = new Bounds();
			toWorld = Matrix4x4.identity;
			return false;
		}

		/// <summary>
		/// The axis-aligned box around the transformed box.
		/// </summary>
		internal static Bounds TransformBounds(Bounds local, Matrix4x4 m)
		{
			Vector3 c = m.MultiplyPoint3x4(local.center);
			Vector3 e = local.extents;
			Vector3 extents = new Vector3(
				Math.Abs(m.m00) * e.x + Math.Abs(m.m01) * e.y + Math.Abs(m.m02) * e.z,
				Math.Abs(m.m10) * e.x + Math.Abs(m.m11) * e.y + Math.Abs(m.m12) * e.z,
				Math.Abs(m.m20) * e.x + Math.Abs(m.m21) * e.y + Math.Abs(m.m22) * e.z);
			return new Bounds(c, extents * 2f);
		}
	}

	/// <summary>
	/// Draws the mesh of the MeshFilter beside it.
	/// </summary>
	public class MeshRenderer : Renderer
	{
		internal override bool TryGetLocalBounds(out Bounds local, out Matrix4x4 toWorld)
		{
			MeshFilter filter = GetComponent<MeshFilter>();
			Mesh mesh = filter != null ? filter.sharedMesh : null;
			if (mesh == null)
			{
				return base.TryGetLocalBounds(out local, out toWorld);
			}
			local = mesh.bounds;
			toWorld = transform.localToWorldMatrix;
			return true;
		}
	}

	public class SkinnedMeshRenderer : Renderer
	{
		[SerializeField]
		private Mesh sharedMeshValue;

		[SerializeField]
		private Transform rootBoneValue;

		[SerializeField]
		private bool hasLocalBounds;

		[SerializeField]
		private Bounds localBoundsValue;

		[SerializeField]
		private List<float> blendShapeWeights = new List<float>();

		/// <summary>
		/// A new mesh also brings its bounds as the local bounds.
		/// </summary>
		public Mesh sharedMesh
		{
			get { return sharedMeshValue; }
			set
			{
				sharedMeshValue = value;
				hasLocalBounds = false;
			}
		}

		/// <summary>
		/// The box, relative to the root bone (or this transform), that the skinned mesh stays
		/// in: the mesh's bounds unless set.
		/// </summary>
		public Bounds localBounds
		{
			get
			{
				if (hasLocalBounds)
				{
					return localBoundsValue;
				}
				return sharedMeshValue != null ? sharedMeshValue.bounds : new Bounds();
			}
			set
			{
				localBoundsValue = value;
				hasLocalBounds = true;
			}
		}

		/// <summary>
		/// Blend shapes are not part of the meshes here, so a weight is kept for any index.
		/// </summary>
		public void SetBlendShapeWeight(int index, float value)
		{
			if (index < 0)
			{
				Debug.LogError("SetBlendShapeWeight: index out of bounds (" + index + ")");
				return;
			}
			while (blendShapeWeights.Count <= index)
			{
				blendShapeWeights.Add(0f);
			}
			blendShapeWeights[index] = value;
		}

		internal override bool TryGetLocalBounds(out Bounds local, out Matrix4x4 toWorld)
		{
			if (sharedMeshValue == null && !hasLocalBounds)
			{
				return base.TryGetLocalBounds(out local, out toWorld);
			}
			local = localBounds;
			toWorld = (rootBoneValue != null ? rootBoneValue : transform).localToWorldMatrix;
			return true;
		}
	}

	public sealed class MeshFilter : Component
	{
		[SerializeField]
		private Mesh meshValue;

		/// <summary>
		/// The mesh this filter made or was given as its own (not to be copied again).
		/// </summary>
		private Mesh ownMesh;

		public Mesh sharedMesh
		{
			get { return meshValue; }
			set { meshValue = value; }
		}

		/// <summary>
		/// This filter's own mesh: the shared one is copied (named "... Instance") the first time,
		/// and an empty one is made when there is none.
		/// </summary>
		public Mesh mesh
		{
			get
			{
				if (meshValue == null)
				{
					meshValue = new Mesh();
					ownMesh = meshValue;
				}
				else if (!ReferenceEquals(meshValue, ownMesh))
				{
					meshValue = meshValue.Duplicate(meshValue.name + " Instance");
					ownMesh = meshValue;
				}
				return meshValue;
			}
			set
			{
				meshValue = value;
				ownMesh = value;
			}
		}
	}
}

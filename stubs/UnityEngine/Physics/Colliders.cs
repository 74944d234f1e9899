// Engine stand-in: Collider and its shapes (SphereCollider, BoxCollider, MeshCollider by its mesh's
// bounds), with world bounds and raycasts against the shape.
namespace UnityEngine
{
	public class Collider : Component
	{
		[SerializeField]
		private bool m_Enabled = true;

		[SerializeField]
		private bool m_IsTrigger;

		public Collider()
		{
			PhysicsWorld.Register(this);
		}

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		public bool isTrigger
		{
			get { return m_IsTrigger; }
			set { m_IsTrigger = value; }
		}

		/// <summary>
		/// The rigidbody on this object or the nearest parent that has one.
		/// </summary>
		public Rigidbody attachedRigidbody
		{
			get
			{
				if (isDestroyed || gameObject == null)
				{
					return null;
				}
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody body = t.gameObject.GetComponent<Rigidbody>();
					if (body != null)
					{
						return body;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// The world-space box around the shape; empty when the collider is disabled or its object
		/// inactive.
		/// </summary>
		public Bounds bounds
		{
			get { return isActive ? GetShape().bounds : new Bounds(); }
		}

		internal bool isActive
		{
			get { return !isDestroyed && m_Enabled && gameObject != null && gameObject.activeInHierarchy && hasShape; }
		}

		/// <summary>
		/// A plain Collider (added for a required component) has no shape and touches nothing.
		/// </summary>
		internal virtual bool hasShape
		{
			get { return false; }
		}

		/// <summary>
		/// Whether collisions against this shape push bodies out (spheres and boxes; shapes known
		/// only by their bounds only report contacts).
		/// </summary>
		internal virtual bool isSolid
		{
			get { return false; }
		}

		internal virtual ColliderShape GetShape()
		{
			return ColliderShape.Box(Matrix4x4.identity, transform.position, Vector3.zero);
		}

		/// <summary>
		/// The ray's first entry into the shape within maxDistance.
		/// </summary>
		internal bool RaycastShape(Ray ray, float maxDistance, out RaycastHit hit)
		{
			Vector3 point;
			Vector3 normal;
			float distance;
			hit = new RaycastHit();
			if (!GetShape().Raycast(ray, out point, out normal, out distance) || distance > maxDistance)
			{
				return false;
			}
			hit = new RaycastHit(point, distance);
			return true;
		}
	}

	public class SphereCollider : Collider
	{
		[SerializeField]
		private Vector3 m_Center;

		[SerializeField]
		private float m_Radius = 0.5f;

		public Vector3 center
		{
			get { return m_Center; }
			set { m_Center = value; }
		}

		internal override bool hasShape
		{
			get { return true; }
		}

		internal override bool isSolid
		{
			get { return true; }
		}

		/// <summary>
		/// The radius scales by the largest axis of the object's scale, as the engine does.
		/// </summary>
		internal override ColliderShape GetShape()
		{
			Vector3 scale = transform.lossyScale;
			float factor = Mathf.Max(Mathf.Abs(scale.x), Mathf.Max(Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
			return ColliderShape.Sphere(transform.TransformPoint(m_Center), Mathf.Abs(m_Radius) * factor);
		}
	}

	public class BoxCollider : Collider
	{
		[SerializeField]
		private Vector3 m_Center;

		[SerializeField]
		private Vector3 m_Size = Vector3.one;

		public Vector3 center
		{
			get { return m_Center; }
			set { m_Center = value; }
		}

		internal override bool hasShape
		{
			get { return true; }
		}

		internal override bool isSolid
		{
			get { return true; }
		}

		/// <summary>
		/// A box in the object's local space, turned and scaled with it.
		/// </summary>
		internal override ColliderShape GetShape()
		{
			Vector3 half = new Vector3(Mathf.Abs(m_Size.x), Mathf.Abs(m_Size.y), Mathf.Abs(m_Size.z)) * 0.5f;
			return ColliderShape.Box(transform.localToWorldMatrix, m_Center, half);
		}
	}

	public class MeshCollider : Collider
	{
		[SerializeField]
		private Mesh m_Mesh;

		public Mesh sharedMesh
		{
			get { return m_Mesh; }
			set { m_Mesh = value; }
		}

		internal override bool hasShape
		{
			get { return m_Mesh != null; }
		}

		/// <summary>
		/// The mesh stands in as the world box around its bounds.
		/// </summary>
		internal override ColliderShape GetShape()
		{
			Bounds world = Renderer.TransformBounds(m_Mesh.bounds, transform.localToWorldMatrix);
			return ColliderShape.Box(Matrix4x4.identity, world.center, world.extents);
		}
	}
}

// Engine stand-in: Collision and ContactPoint, what OnCollisionEnter/Stay/Exit receive about the
// other collider and the contact.
namespace UnityEngine
{
	public struct ContactPoint
	{
		private Vector3 m_Point;

		private Vector3 m_Normal;

		private Collider m_ThisCollider;

		private Collider m_OtherCollider;

		private float m_Separation;

		internal ContactPoint(Vector3 point, Vector3 normal, Collider thisCollider, Collider otherCollider, float separation)
		{
			m_Point = point;
			m_Normal = normal;
			m_ThisCollider = thisCollider;
			m_OtherCollider = otherCollider;
			m_Separation = separation;
		}

		public Vector3 point
		{
			get { return m_Point; }
		}

		/// <summary>
		/// Points out of the other collider, towards this one.
		/// </summary>
		public Vector3 normal
		{
			get { return m_Normal; }
		}

		public Collider thisCollider
		{
			get { return m_ThisCollider; }
		}

		public Collider otherCollider
		{
			get { return m_OtherCollider; }
		}

		/// <summary>
		/// Negative while the colliders overlap.
		/// </summary>
		public float separation
		{
			get { return m_Separation; }
		}
	}

	public class Collision
	{
		private readonly Collider otherCollider;

		private readonly Rigidbody otherBody;

		private readonly ContactPoint[] contactPoints;

		private readonly Vector3 relative;

		internal Collision(Collider other, Rigidbody otherBody, ContactPoint[] contacts, Vector3 relativeVelocity)
		{
			otherCollider = other;
			this.otherBody = otherBody;
			contactPoints = contacts;
			relative = relativeVelocity;
		}

		/// <summary>
		/// The collider that was hit.
		/// </summary>
		public Collider collider
		{
			get { return otherCollider; }
		}

		public Rigidbody rigidbody
		{
			get { return otherBody; }
		}

		/// <summary>
		/// The other rigidbody's object, or the other collider's when it has no rigidbody.
		/// </summary>
		public GameObject gameObject
		{
			get { return otherBody != null ? otherBody.gameObject : (otherCollider != null ? otherCollider.gameObject : null); }
		}

		public Transform transform
		{
			get
			{
				GameObject go = gameObject;
				return go != null ? go.transform : null;
			}
		}

		/// <summary>
		/// The other body's velocity relative to this one.
		/// </summary>
		public Vector3 relativeVelocity
		{
			get { return relative; }
		}

		public ContactPoint[] contacts
		{
			get { return (ContactPoint[])contactPoints.Clone(); }
		}

		public int contactCount
		{
			get { return contactPoints.Length; }
		}

		public ContactPoint GetContact(int index)
		{
			return contactPoints[index];
		}
	}
}

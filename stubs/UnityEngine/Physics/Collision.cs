// Engine stand-in: Collision and ContactPoint, what OnCollisionEnter/Stay/Exit receive about the
// other collider and the contact.
namespace UnityEngine
{
	public struct ContactPoint
	{
		private Vector3 m_Point;

		private Vector3 m_Normal;

		private Collider m_ThisCollider;

		internal ContactPoint(Vector3 point, Vector3 normal, Collider thisCollider)
		{
			m_Point = point;
			m_Normal = normal;
			m_ThisCollider = thisCollider;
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
	}

	public class Collision
	{
		private readonly Collider otherCollider;

		private readonly Rigidbody otherBody;

		private readonly ContactPoint[] contactPoints;

		internal Collision(Collider other, Rigidbody otherBody, ContactPoint[] contacts)
		{
			otherCollider = other;
			this.otherBody = otherBody;
			contactPoints = contacts;
		}

		/// <summary>
		/// The collider that was hit.
		/// </summary>
		public Collider collider
		{
			get { return otherCollider; }
		}

		/// <summary>
		/// The other rigidbody's object, or the other collider's when it has no rigidbody.
		/// </summary>
		public GameObject gameObject
		{
			get { return otherBody != null ? otherBody.gameObject : (otherCollider != null ? otherCollider.gameObject : null); }
		}

		public ContactPoint[] contacts
		{
			get { return (ContactPoint[])contactPoints.Clone(); }
		}
	}
}

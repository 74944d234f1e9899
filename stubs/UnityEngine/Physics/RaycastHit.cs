// Engine stand-in: RaycastHit, what a raycast reports: where it hit and how far away.
namespace UnityEngine
{
	public struct RaycastHit
	{
		private Vector3 m_Point;

		private float m_Distance;

		internal RaycastHit(Vector3 point, float distance)
		{
			m_Point = point;
			m_Distance = distance;
		}

		public Vector3 point
		{
			get { return m_Point; }
			set { m_Point = value; }
		}

		public float distance
		{
			get { return m_Distance; }
			set { m_Distance = value; }
		}
	}
}

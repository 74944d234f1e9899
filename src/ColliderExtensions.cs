using UnityEngine;

public static class ColliderExtensions
{
	/// <summary>
	/// The collider's centre in its own transform's space: the configured centre of a sphere or box,
	/// otherwise the centre of its world bounds taken back into local space.
	/// </summary>
	public static Vector3 Center(this Collider collider)
	{
		SphereCollider sphere = collider as SphereCollider;
		if (sphere != null)
		{
			return sphere.center;
		}

		BoxCollider box = collider as BoxCollider;
		if (box != null)
		{
			return box.center;
		}

		return collider.transform.worldToLocalMatrix.MultiplyPoint3x4(collider.bounds.center);
	}
}

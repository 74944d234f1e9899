using UnityEngine;

public static class Vector3Extensions
{
	/// <summary>
	/// Component-wise product: (1, 2, 3) times (2, 0, -1) gives (2, 0, -3).
	/// </summary>
	public static Vector3 Mul(this Vector3 a, Vector3 b)
	{
		return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
	}
}

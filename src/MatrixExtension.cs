using UnityEngine;

/// <summary>
/// Reads a frame matrix as Curve3D builds it: column 0 is the tangent, column 1 the normal (up),
/// column 2 the binormal (side) and column 3 the point.
/// </summary>
public static class MatrixExtension
{
	public static Vector3 Tangent(this Matrix4x4 matrix)
	{
		return matrix.GetColumn(0);
	}

	public static Vector3 Normal(this Matrix4x4 matrix)
	{
		return matrix.GetColumn(1);
	}

	public static Vector3 Binormal(this Matrix4x4 matrix)
	{
		return matrix.GetColumn(2);
	}

	public static Vector3 Point(this Matrix4x4 matrix)
	{
		return matrix.GetColumn(3);
	}

	/// <summary>
	/// Element by element, without clamping t.
	/// </summary>
	public static Matrix4x4 Lerp(Matrix4x4 from, Matrix4x4 to, float t)
	{
		Matrix4x4 result = new Matrix4x4();
		for (int i = 0; i < 16; i++)
		{
			result[i] = from[i] + (to[i] - from[i]) * t;
		}
		return result;
	}
}

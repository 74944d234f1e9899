using UnityEngine;

/// <summary>
/// An axis-aligned box kept as its two corners, used to size the camera to the models it shows.
/// </summary>
public struct MinMaxVector3
{
	public Vector3 Min;
	public Vector3 Max;

	public MinMaxVector3(Vector3 min, Vector3 max)
	{
		Min = min;
		Max = max;
	}

	public MinMaxVector3(Bounds bounds)
	{
		Min = bounds.min;
		Max = bounds.max;
	}

	public Vector3 Size
	{
		get { return Max - Min; }
	}

	/// <summary>
	/// The largest of the three extents, e.g. 3 for a box of 1 by 3 by 2.
	/// </summary>
	public float MaximumSize()
	{
		Vector3 size = Size;
		return Mathf.Max(size.x, Mathf.Max(size.y, size.z));
	}

	/// <summary>
	/// The box that holds both: the lowest minimum and the highest maximum on every axis.
	/// </summary>
	public static MinMaxVector3 AssignHighestOffsets(MinMaxVector3 a, MinMaxVector3 b)
	{
		Vector3 min = new Vector3(Mathf.Min(a.Min.x, b.Min.x), Mathf.Min(a.Min.y, b.Min.y), Mathf.Min(a.Min.z, b.Min.z));
		Vector3 max = new Vector3(Mathf.Max(a.Max.x, b.Max.x), Mathf.Max(a.Max.y, b.Max.y), Mathf.Max(a.Max.z, b.Max.z));
		return new MinMaxVector3(min, max);
	}
}

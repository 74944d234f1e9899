using System;
using System.Collections.Generic;
using UnityEngine;

namespace ExtensionMethods
{
	public static class Extensions
	{
		/// <summary>
		/// False for a null list or an index outside it.
		/// </summary>
		public static bool IsInRange<T>(this IList<T> list, int index)
		{
			return list != null && index >= 0 && index < list.Count;
		}

		/// <summary>
		/// Splits the list into consecutive chunks of at most size items, in order.
		/// </summary>
		public static List<List<T>> ChunkBy<T>(this List<T> list, int size)
		{
			List<List<T>> chunks = new List<List<T>>();
			for (int i = 0; i < list.Count; i += size)
			{
				chunks.Add(list.GetRange(i, Math.Min(size, list.Count - i)));
			}
			return chunks;
		}

		/// <summary>
		/// Replaces every element in place with the result of the function.
		/// </summary>
		public static void Manipulate<T>(this T[] array, Func<T, T> function)
		{
			for (int i = 0; i < array.Length; i++)
			{
				array[i] = function(array[i]);
			}
		}

		/// <summary>
		/// The rotation as a vector along its axis, as long as its angle in radians.
		/// </summary>
		public static Vector3 AngularMomentum(this Quaternion rotation)
		{
			float angle;
			Vector3 axis;
			Quaternion q = rotation.w < 0f ? new Quaternion(-rotation.x, -rotation.y, -rotation.z, -rotation.w) : rotation;
			float sin = Mathf.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z);
			if (sin < 1e-6f)
			{
				return Vector3.zero;
			}
			angle = 2f * Mathf.Atan2(sin, q.w);
			axis = new Vector3(q.x / sin, q.y / sin, q.z / sin);
			return axis * angle;
		}

		/// <summary>
		/// The inverse of AngularMomentum: the rotation about this vector by its length in radians.
		/// </summary>
		public static Quaternion Quaternion(this Vector3 angularMomentum)
		{
			float angle = angularMomentum.magnitude;
			if (angle < 1e-6f)
			{
				return UnityEngine.Quaternion.identity;
			}
			return UnityEngine.Quaternion.AngleAxis(angle * Mathf.Rad2Deg, angularMomentum / angle);
		}
	}
}

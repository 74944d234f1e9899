using UnityEngine;
using Xunit;

namespace Tests.Support
{
	/// <summary>
	/// Assertions on engine vectors.
	/// </summary>
	public static class VectorAssert
	{
		/// <summary>
		/// The two points lie closer than tolerance to each other.
		/// </summary>
		public static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f)
		{
			Assert.True((expected - actual).magnitude < tolerance, "expected " + expected + " got " + actual);
		}
	}
}

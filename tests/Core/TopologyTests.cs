using System;
using Topology;
using UnityEngine;
using Xunit;
using static Tests.Support.VectorAssert;

namespace Tests.Core
{
	/// <summary>
	/// Track geometry: points, frames and lengths of the curves the track pieces are built on.
	/// </summary>
	[Collection("Game")]
	public class TopologyTests
	{
		[Fact]
		public void Arc_QuarterTurnEndsOneRadiusUpAndAcross_WithArcLength()
		{
			Arc3D arc = ScriptableObject.CreateInstance<Arc3D>();
			arc.Radius = 2f;
			arc.Arc = 90f;
			arc.PrepareED();

			Near(Vector3.zero, arc.Evaluate(0));
			Near(new Vector3(2f, 2f, 0f), arc.Evaluate(1));
			// The chord table undershoots the true length π only slightly.
			Assert.InRange(arc.Length, Math.PI - 1e-3, Math.PI);
			Assert.Equal(Math.PI, arc.EvaluateLength(), 6);

			// The frame at the start looks along +X with up +Y; at the end along +Y with up -X.
			Matrix4x4 start = arc.EvaluateUpFrame(0);
			Near(Vector3.right, start.Tangent());
			Near(Vector3.up, start.Normal());
			Near(Vector3.zero, start.Point());
			Matrix4x4 end = arc.EvaluateUpFrameED(1);
			Near(Vector3.up, end.Tangent(), 1e-2f);
			Near(Vector3.left, end.Normal(), 1e-2f);
			// The length table places half the length at the middle of the turn.
			Near(new Vector3(Mathf.Sqrt(2f), 2f - Mathf.Sqrt(2f), 0f), arc.EvaluateED(0.5), 1e-2f);
		}

		[Fact]
		public void Circle_RunsOnceAroundAndIsClosed()
		{
			Circle3D circle = ScriptableObject.CreateInstance<Circle3D>();
			circle.Radius = 3f;
			circle.PrepareED();
			Assert.True(circle.Closed);
			Near(new Vector3(0f, 0f, 3f), circle.Evaluate(0));
			Near(new Vector3(3f, 0f, 0f), circle.Evaluate(0.25));
			Near(circle.Evaluate(0), circle.Evaluate(1));
			Assert.InRange(circle.Length, 2 * Math.PI * 3 - 0.01, 2 * Math.PI * 3);
		}

		[Fact]
		public void Knot_StaysBetweenOneAndThreeRadii()
		{
			Knot3D knot = ScriptableObject.CreateInstance<Knot3D>();
			for (int i = 0; i <= 100; i++)
			{
				Vector3 point = knot.Evaluate(i / 100.0);
				float horizontal = new Vector2(point.x, point.z).magnitude;
				Assert.InRange(horizontal, 1f - 1e-4f, 3f + 1e-4f);
			}
			Near(knot.Evaluate(0), knot.Evaluate(1));
		}

		[Fact]
		public void BSpline_StartsAndEndsOnItsInnerKnots_WithTheirTangents()
		{
			CubicBSpline3D spline = ScriptableObject.CreateInstance<CubicBSpline3D>();
			spline.Positions.Clear();
			spline.UpVectors.Clear();
			foreach (Vector3 knot in new[] { Vector3.zero, new Vector3(0f, 0f, 0f), new Vector3(4f, 0f, 0f), new Vector3(8f, 4f, 0f), new Vector3(12f, 4f, 0f), Vector3.zero })
			{
				spline.Positions.Add(knot);
				spline.UpVectors.Add(Vector3.up);
			}
			spline.OnValidate();

			// Mirrored end knots make the curve start at knot 1 and end at the last inner knot.
			Near(new Vector3(0f, 0f, 0f), spline.Evaluate(0));
			Near(new Vector3(12f, 4f, 0f), spline.Evaluate(1));
			Near(Vector3.right, spline.Tangent(1));
			Near(new Vector3(8f, 4f, 0f).normalized, spline.Tangent(2));
			// Too few knots gives the origin.
			CubicBSpline3D empty = ScriptableObject.CreateInstance<CubicBSpline3D>();
			empty.Positions.Clear();
			Assert.Equal(Vector3.zero, empty.Evaluate(0.5));
		}
	}
}

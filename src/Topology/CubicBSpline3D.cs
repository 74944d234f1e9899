/*
 * Describes a uniform cubic B-spline whose control points and per-node up hints are kept in two
 * parallel lists that must stay the same length. Evaluate and EvaluateUp blend four consecutive
 * entries using the Cubic6 weights. OnValidate, also run from OnEnable, pads the lists to at least
 * four nodes and mirrors the outer controls so the curve passes through the second and
 * second-to-last points. It then rebuilds the base class's sampled frames. Fix flattens the end
 * segments into the XY plane, snaps their directions to angle steps and removes twist from the up
 * hints.
 */
using ExtensionMethods;

using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Rendering;

namespace Topology
{
    /// <summary>
    /// A 3D piecewise cubic BSpline
    /// </summary>
    [CreateAssetMenu(menuName = "Uphill Rush/3D Curves/Cubic BSpline", fileName = "CubicBSpline3D")]
    public class CubicBSpline3D : Curve3D
    {
        /// <summary>
        /// Fix rounds the direction of each end segment to a multiple of this many degrees.
        /// </summary>
        public const float AngleSnap = 15f;
        public const float PositionSnap = 0.1f;

        public List<Vector3> Positions = new List<Vector3>();
        public List<Vector3> UpVectors = new List<Vector3>();

        public CubicBSpline3D()
        {
        }

        public override void OnEnable()
        {
            OnValidate();
        }

        /// <summary>
        /// The first node goes at (-4,0,0) and the second 4 units to the right of the first. Later
        /// nodes continue the last segment straight on, so (0,0,0),(1,2,0) adds (2,4,0). Each new
        /// node copies the previous up hint so both lists grow together.
        /// </summary>
        public void AddNode()
        {
            Vector3 position = default(Vector3), up = default(Vector3);
            switch (Positions.Count)
            {
                case 0:
                    position = Vector3.left * 4f;
                    up = Vector3.up;
                    break;

                case 1:
                    position = Positions[0] + Vector3.right * 4f;
                    up = UpVectors[0];
                    break;

                default:
                    {
                        int last = Positions.Count - 1;
                        position = 2f * Positions[last] - Positions[last - 1];
                        up = UpVectors[last];
                    }
                    break;
            }
            Positions.Add(position);
            UpVectors.Add(up);
        }
        /// <summary>
        /// Needs at least one node; both lists lose their last entry together.
        /// </summary>
        public void RemoveNode()
        {
            int last = Positions.Count - 1;
            Positions.RemoveAt(last);
            UpVectors.RemoveAt(last);
        }
        /// <summary>
        /// Uses the central difference of the neighbours, which becomes one-sided at the ends. For
        /// i = 0 it uses Positions[1] - Positions[0].
        /// </summary>
        public Vector3 Tangent(int i)
        {
            int prev = Math.Max(0, i - 1);
            int next = Math.Min(Positions.Count - 1, i + 1);

            return (Positions[next] - Positions[prev]).normalized;
        }
        /// <summary>
        /// Removes from the stored hint its component along the tangent. When the hint is parallel
        /// to the tangent, the cross product is zero and the method falls back to +Y.
        /// </summary>
        public Vector3 UpVector(int i)
        {
            Vector3 tangent = Tangent(i);
            Vector3 binormal = Vector3.Cross(tangent, UpVectors[i]).normalized;
            Vector3 result = Vector3.Cross(binormal, tangent);
            if (result == Vector3.zero)
            {
                return Vector3.up;
            }
            else
            {
                return result.normalized;
            }
        }

        public override Vector3 Evaluate(double x)
        {
            if (Positions.Count < 4)
            {
                return Vector3.zero;
            }

            // With n nodes there are n-3 segments. Example: 6 nodes and x = 0.5 give scaled 1.5, i
            // = 1 and t = 0.5. The clamp keeps x = 1 in the last segment with t = 1.
            int last = Positions.Count - 3;
            double scaled = x * last;
            int i = Mathf.Clamp((int)scaled, 0, last - 1);

            double t = scaled - i;
            // The four weights always add up to 6, which is why the sum is divided by 6. At t = 0
            // they are 1, 4, 1, 0.
            double[] coefficients = Cubic6(t);
            return (Positions[i] * (float)coefficients[0] +
                Positions[i + 1] * (float)coefficients[1] +
                Positions[i + 2] * (float)coefficients[2] +
                Positions[i + 3] * (float)coefficients[3]) / 6f;
        }
        /// <summary>
        /// Blends the orthogonalized up vectors with the same weights as the positions; the result
        /// is not normalized.
        /// </summary>
        public override Vector3 EvaluateUp(double x)
        {
            if (Positions.Count < 4)
            {
                return Vector3.up;
            }

            int last = Positions.Count - 3;
            double scaled = x * last;
            int i = Mathf.Clamp((int)scaled, 0, last - 1);

            double t = scaled - i;
            double[] coefficients = Cubic6(t);
            return (UpVector(i) * (float)coefficients[0] +
                UpVector(i + 1) * (float)coefficients[1] +
                UpVector(i + 2) * (float)coefficients[2] +
                UpVector(i + 3) * (float)coefficients[3]) / 6f;
        }

        private double[] Cubic6(double x)
        {
            double x2 = x * x;
            double capX = 1.0 - x;
            double capX2 = capX * capX;
            return new double[]
            {
            capX2 * capX,
            (3.0 * x - 6.0) * x2 + 4.0,
            (3.0 * capX - 6.0) * capX2 + 4.0,
            x2 * x
            };
        }
        /// <summary>
        /// Row 0 holds the basis weights and rows 1 and 2 hold their first and second derivatives
        /// in t, all scaled by 6 like Cubic6.
        /// </summary>
        private double[,] Cubic6Diff(double x)
        {
            double x2 = x * x;
            double capX = 1.0 - x;
            double capX2 = capX * capX;
            double[,] result = new double[3,4];
            result[0, 0] = capX2 * capX;
            result[0, 1] = (3.0 * x - 6.0) * x2 + 4.0;
            result[0, 2] = (3.0 * capX - 6.0) * capX2 + 4.0;
            result[0, 3] = x2 * x;
            result[1, 0] = 3.0 * capX2;
            result[1, 1] = (9.0 * x - 12.0) * x;
            result[1, 2] = (9.0 * capX - 12.0) * capX;
            result[1, 3] = 3.0 * x2;
            result[2, 0] = 6.0 * capX;
            result[2, 1] = 18.0 * x - 12.0;
            result[2, 2] = 18.0 * capX - 12.0;
            result[2, 3] = 6.0 * x;
            return result;
        }
        /// <summary>
        /// Needs at least four nodes. It sets z to 0 on the two inner controls at each end, then
        /// snaps each end segment's direction and keeps its length. Example: offset (1, 0.2) at
        /// about 11.3° becomes 15°, giving about (0.985, 0.264).
        /// </summary>
        public void Fix()
        {
            int last = Positions.Count - 1;

            // position enforce 0 curvature
            Positions[1] = new Vector3(Positions[1].x, Positions[1].y);
            Positions[2] = new Vector3(Positions[2].x, Positions[2].y);
            Positions[last - 1] = new Vector3(Positions[last - 1].x, Positions[last - 1].y);
            Positions[last - 2] = new Vector3(Positions[last - 2].x, Positions[last - 2].y);
            Vector3 offset = Positions[2] - Positions[1];
            float angle = Mathf.Atan2(offset.y, offset.x) * Mathf.Rad2Deg;
            angle = Mathf.Round(angle / AngleSnap) * AngleSnap * Mathf.Deg2Rad;
            float length = offset.magnitude;
            offset.x = Mathf.Cos(angle) * length;
            offset.y = Mathf.Sin(angle) * length;
            Positions[2] = Positions[1] + offset;
            // Measures the far end from last-1 toward last-2, so the snapped point is last-2 and
            // last-1 stays fixed.
            offset = Positions[last - 2] - Positions[last - 1];
            angle = Mathf.Atan2(offset.y, offset.x) * Mathf.Rad2Deg;
            angle = Mathf.Round(angle / AngleSnap) * AngleSnap * Mathf.Deg2Rad;
            length = offset.magnitude;
            offset.x = Mathf.Cos(angle) * length;
            offset.y = Mathf.Sin(angle) * length;
            Positions[last - 2] = Positions[last - 1] + offset;

            // upvector enforce 0 twist
            UpVectors[1] = new Vector3 (UpVectors[1].x, UpVectors[1].y);
            UpVectors[last - 1] = new Vector3(UpVectors[last - 1].x, UpVectors[last - 1].y);

            // Copying the flattened hint to both neighbours gives the end segments matching up
            // vectors. The loop then re-orthogonalizes every inner hint against its tangent, while
            // nodes 0 and last keep the copied value.
            UpVectors[0] = UpVectors[2] = UpVectors[1];
            UpVectors[last] = UpVectors[last - 2] = UpVectors[last - 1];
            for (int i = 1; i < Positions.Count - 1; i++)
            {
                UpVectors[i] = UpVector(i);
            }
        }

        /// <summary>
        /// Padding comes first so indices 0 to 2 exist. Setting P0 = 2·P1 − P2 makes the spline
        /// start exactly at P1, because (P0 + 4·P1 + P2)/6 = P1. PrepareED runs last so the sampled
        /// frames reflect the mirrored ends.
        /// </summary>
        public void OnValidate()
        {
            while (Positions.Count < 4)
            {
                AddNode();
            }

            int last = Positions.Count - 1;
            Positions[0] = 2f * Positions[1] - Positions[2];
            Positions[last] = 2f * Positions[last - 1] - Positions[last - 2];
            PrepareED();
        }
    }
}

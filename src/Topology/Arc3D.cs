/*
 * Describes a circular arc in the XY plane that starts at the origin heading along +X and sweeps
 * Arc degrees as x goes from 0 to 1. A positive Radius bends toward +Y around the center (0,
 * Radius); a negative Radius bends toward -Y while still heading along +X.
 */
using ExtensionMethods;

using UnityEngine;
using UnityEngine.Rendering;

namespace Topology
{
    /// <summary>
    /// A 3D piecewise linear arc
    /// </summary>
    [CreateAssetMenu(menuName = "Uphill Rush/3D Curves/Arc", fileName = "Arc3D")]
    public class Arc3D : Curve3D
    {
        public float Radius;
        public float Arc;

        public Arc3D()
        {
            Radius = 1.0f;
            Arc = 90.0f;
            Closed = false;
        }

        public override double EvaluateLength()
        {
            // Example: Radius 1 and Arc 90 give π/2 ≈ 1.571. The Abs means a mirrored arc has the
            // same length.
            return System.Math.Abs(Radius) * Arc / 180.0 * System.Math.PI;
        }

        public override Vector3 Evaluate(double x)
        {
            float r = (float)x * Arc / 180f * Mathf.PI;
            if (Radius > 0.0f)
            {
                return new Vector3(Mathf.Sin(r) * Radius, (1.0f - Mathf.Cos(r)) * Radius, 0.0f);
            }
            else
            {
                return new Vector3(-Mathf.Sin(r) * Radius, (1.0f - Mathf.Cos(r)) * Radius, 0.0f);
            }
        }

        /// <summary>
        /// Returns the unit normal of the path, which is +Y at x = 0. For a positive Radius it
        /// points toward the center; for a negative Radius it points away from it.
        /// </summary>
        public override Vector3 EvaluateUp(double x)
        {
            float r = (float)x * Arc / 180f * Mathf.PI;
            if (Radius>0.0f)
            {
                return new Vector3(-Mathf.Sin(r), Mathf.Cos(r), 0.0f);
            }
            else
            {
                return new Vector3(Mathf.Sin(r), Mathf.Cos(r), 0.0f);
            }
        }
    }
}

/*
 * Describes a circle of Radius around the origin in the XZ plane, making one full turn as x goes
 * from 0 to 1 and starting at (0, 0, Radius). The derivative overrides supply exact values in
 * place of the base class's finite differences.
 */
using ExtensionMethods;

using UnityEngine;
using UnityEngine.Rendering;

namespace Topology
{
    /// <summary>
    /// A 3D piecewise linear circle
    /// </summary>
    [CreateAssetMenu(menuName = "Uphill Rush/3D Curves/Circle", fileName = "Circle3D")]
    public class Circle3D : Curve3D
    {

        public float Radius;

        public Circle3D()
        {
            Radius = 1.0f;
            Closed = true;
        }

        public override double EvaluateLength()
        {
            // Example: Radius 2 gives 4π ≈ 12.566.
            return System.Math.Abs(Radius) * 2.0 * System.Math.PI;
        }

        public override Vector3 Evaluate(double x)
        {
            float r = (float)x * 2.0f * Mathf.PI;
            return new Vector3(Mathf.Sin(r) * Radius, 0.0f, Mathf.Cos(r) * Radius);
        }

        /// <summary>
        /// The second entry is the derivative with respect to the angle, not x, so it lacks a 2π
        /// factor. EvaluateUpFrame normalizes it, so only its direction matters there.
        /// </summary>
        protected override Vector3[] Derivative1(double x)
        {
            float r = (float)x * 2.0f * Mathf.PI;
            return new Vector3[]
            {
            new Vector3(Mathf.Sin(r) * Radius, 0.0f, Mathf.Cos(r) * Radius),
            new Vector3(Mathf.Cos(r) * Radius, 0.0f, -Mathf.Sin(r) * Radius)
            };
        }

        /// <summary>
        /// The third entry is the second derivative with respect to the angle; it points from the
        /// point toward the center.
        /// </summary>
        protected override Vector3[] Derivative2(double x)
        {
            float r = (float)x * 2.0f * Mathf.PI;
            return new Vector3[]
            {
            new Vector3(Mathf.Sin(r) * Radius, 0.0f, Mathf.Cos(r) * Radius),
            new Vector3(Mathf.Cos(r) * Radius, 0.0f, -Mathf.Sin(r) * Radius),
            new Vector3(-Mathf.Sin(r) * Radius, 0.0f, -Mathf.Cos(r) * Radius)
            };
        }
    }
}

/*
 * Describes a (p, q) torus knot. As x goes from 0 to 1 the point turns p times around the vertical
 * axis, while its distance k from that axis swings between 1 and 3 and its height follows
 * −sin(q·r), q times. Everything is scaled by Radius, and length and derivatives come from the
 * base class's sampling.
 */
using ExtensionMethods;

using UnityEngine;
using UnityEngine.Rendering;

namespace Topology
{
    /// <summary>
    /// A 3D piecewise linear Knot
    /// </summary>
    [CreateAssetMenu(menuName = "Uphill Rush/3D Curves/Knot", fileName = "Knot3D")]
    public class Knot3D : Curve3D
    {

        public float Radius;
        public int p;
        public int q;

        public Knot3D()
        {
            Radius = 1.0f;
            p = 3;
            q = 5;
            Closed = true;
        }

        public override Vector3 Evaluate(double x)
        {
            float r = (float)x * 2.0f * Mathf.PI;
            float k = Mathf.Cos(q * r) + 2.0f;
            return new Vector3(k * Mathf.Cos(p * r), -Mathf.Sin(q * r), k * Mathf.Sin(p * r)) * Radius;
        }

    }
}

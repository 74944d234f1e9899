using ExtensionMethods;

using UnityEngine;

namespace Topology
{
    /// <summary>
    /// A 3D parametric frame curve superclass
    /// </summary>
    public abstract class Curve3D : ScriptableObject
    {
        /// <summary>
        /// A collection of preset colors
        /// </summary>
        static class Palette
        {
            public static Color Curve = new Color(0.5f, 0.5f, 0.5f, 0.8f);
            public static Color Tangent = new Color(1.0f, 0.0f, 0.0f, 0.8f);
            public static Color Normal = new Color(0.0f, 0.6f, 0.0f, 0.8f);
            public static Color Binormal = new Color(0.0f, 0.4f, 1.0f, 1.0f);
        }
        /// <summary>
        /// The lenght of the Curve
        /// </summary>
        public double Length { get; private set; }

        /// <summary>
        /// Whether the curve is closed
        /// </summary>
        public bool Closed { get; protected set; }

        /// <summary>
        /// The number of subdivision used when calculating the Torsion-less Frame
        /// </summary>
        const int resolutionED = 256;

        /// <summary>
        /// Finite-difference step in parameter units. Sampling x ± 0.001 reaches past 0 and 1 at
        /// the ends.
        /// </summary>
        const float frameDelta = 0.001f;
        /// <summary>
        /// The number of samples for arc length estimation
        /// </summary>
        const int lengthSamples = 256;
        /// <summary>
        /// Calculate and average upward vector for frenet frame
        /// </summary>
        /// <param name="x">The evaluation position</param>
        /// <returns></returns>
        public virtual Vector3 EvaluateUp(double x)
        {
            return Vector3.up;
        }

        /// <summary>
        /// Columns are tangent, up, side (named normal) and position. Up is rebuilt from the side
        /// vector so the three are orthonormal. Where the tangent is parallel to EvaluateUp, the
        /// side and up columns come out zero.
        /// </summary>
        public Matrix4x4 EvaluateUpFrame(double x)
        {
            Vector3[] p = Derivative1(x);
            Matrix4x4 result = new Matrix4x4();
            
            Vector3 position = p[0];

            Vector3 tangent = p[1].normalized;
            Vector3 up = EvaluateUp(x);
            Vector3 normal = Vector3.Cross(tangent, up).normalized;
            up = Vector3.Cross(normal, tangent);

            result.SetColumn(0, tangent);
            result.SetColumn(1, up);
            result.SetColumn(2, normal);
            result.SetColumn(3, position);
            // new Matrix4x4() is all zeros, so m33 must be set for an affine transform.
            result.m33 = 1f;

            return result;
        }

        /// <summary>
        /// Chord sum over 257 points, which is never longer than the true arc length.
        /// </summary>
        public virtual double EvaluateLength()
        {
            double result = 0.0;
            Vector3 prev = Evaluate(0.0);
            for (int i = 1; i <= lengthSamples; i++)
            {
                Vector3 curr = Evaluate(i / (double)lengthSamples);
                result += Vector3.Distance(prev, curr);
                prev = curr;
            }
            return result;
        }

        /// <summary>
        /// Evaluates the position according to the manifold's range (0 to 1)
        /// </summary>
        /// <param name="x">The evaluation position</param>
        /// <returns></returns>
        public abstract Vector3 Evaluate(double x);

        /// <summary>
        /// Evaluates the position and tangent of the evaluated frenet frame
        /// </summary>
        /// <param name="x">The evaluation position</param>
        /// <returns></returns>
        public Vector3 EvaluateED(double x)
        {
            // Clamping the index to 0..255 keeps i + 1 inside the 257-entry table, so x = 1 lands
            // on the last sample. The table is spaced by arc length, so x is a fraction of Length,
            // not the Evaluate parameter. LerpUnclamped extrapolates for x outside 0..1.
            double scaled = x * resolutionED;
            int i = (int)scaled;
            if (i < 0)
            {
                i = 0;
            }
            if (i >= resolutionED)
            {
                i = resolutionED - 1;
            }

            return Vector3.LerpUnclamped(samplesED[i].Point(), samplesED[i + 1].Point(), (float) (scaled - i));
        }

        /// <summary>
        /// Evaluates the forward of the evaluated frenet frame
        /// </summary>
        /// <param name="x">The evaluation position</param>
        /// <returns></returns>
        public Vector3 EvaluateUpED(double x)
        {
            double scaled = x * resolutionED;
            int i = (int)scaled;
            if (i < 0)
            {
                i = 0;
            }
            if (i >= resolutionED)
            {
                i = resolutionED - 1;
            }

            // Interpolating between two unit vectors shortens the result, so it is renormalized.
            return Vector3.LerpUnclamped(samplesED[i].Normal(), samplesED[i + 1].Normal(), (float)(scaled - i)).normalized;
        }

        /// <summary>
        /// Evaluates the transformation matrix of the frenet frame
        /// </summary>
        /// <param name="x">The evaluation position</param>
        /// <returns></returns>
        public Matrix4x4 EvaluateUpFrameED(double x)
        {
            double scaled = x * resolutionED;
            int i = (int)scaled;
            if (i < 0)
            {
                i = 0;
            }
            if (i >= resolutionED)
            {
                i = resolutionED - 1;
            }

            return MatrixExtension.Lerp(samplesED[i], samplesED[i + 1], (float)(scaled - i));
        }

        /// <summary>
        /// Sets Gizmos.matrix and Gizmos.color without restoring them. Frames are drawn at every
        /// 16th sample, 17 in all (0, 16, ..., 256).
        /// </summary>
        public void Draw(Matrix4x4 matrix, int curveRes, int frameRes, float frenetSize)
        {
            Gizmos.matrix = matrix;

            // Draw the actual curve
            Gizmos.color = Palette.Curve;

            for (int ci = 0; ci < resolutionED; ++ci)
                Gizmos.DrawLine(samplesED[ci].Point(), samplesED[ci + 1].Point());

            // Draw the frames along the curve;
            for (int fi = 0; fi <= resolutionED; fi += 16)
            {
                Matrix4x4 m = samplesED[fi];

                // Rotation column
                Gizmos.color = Palette.Tangent;
                Gizmos.DrawLine(m.Point(), m.Point() + m.Tangent() * frenetSize);

                Gizmos.color = Palette.Normal;
                Gizmos.DrawLine(m.Point(), m.Point() + m.Normal() * frenetSize);

                Gizmos.color = Palette.Binormal;
                Gizmos.DrawLine(m.Point(), m.Point() + m.Binormal() * frenetSize);
            }
        }

        /// <summary>
        /// Subclasses overriding this must still reach PrepareED.
        /// </summary>
        public virtual void OnEnable()
        {
            PrepareED();
        }

        /// <summary>
        /// the Array that contains the frames along the curve
        /// </summary>
        Matrix4x4[] samplesED = new Matrix4x4[resolutionED];
        /// <summary>
        /// Calculates the Torsion-less Frame
        /// </summary>
        public void PrepareED()
        {
            // Table for arclength paramterization
            float[] arcTableED = new float[resolutionED + 1];

            // samplesED starts with 256 entries, but the ED readers and Draw index up to 256, so
            // they need PrepareED to have run first. This first pass builds the cumulative chord
            // length at 257 evenly spaced parameter values.
            Vector3 prevPoint = Evaluate(0.0);
            arcTableED[0] = 0.0f;
            for (int ci = 1; ci <= resolutionED; ci++)
            {
                Vector3 p = prevPoint;
                prevPoint = Evaluate(ci / (double)resolutionED);

                arcTableED[ci] = arcTableED[ci - 1] + Vector3.Distance(p, prevPoint);
            }

            // Length comes from this chord table, so subclass overrides of EvaluateLength do not
            // change it.
            Length = arcTableED[resolutionED];

            // Setup into table representation
            samplesED = new Matrix4x4[resolutionED + 1];

            // Sample fi sits at arc distance fi/256 · Length. Since fi only moves forward, each
            // target is placed once, in the span holding it. Example: span 0 covering arc 0..0.5
            // with Length/256 = 0.2 takes samples 0, 1 and 2 at hw 0, 0.4 and 0.8.
            int fi = 0;
            for (int sti = 0; sti < resolutionED; ++sti)
            {
                float from = arcTableED[sti];
                float to = arcTableED[sti + 1];

                for (double arc = fi / (double)resolutionED * Length; arc <= to; arc = ++fi / (double)resolutionED * Length)
                {
                    double hw = (arc - from) / (to - from);
                    // Linearly interpolates the parameter across the span from sti/256 to
                    // (sti+1)/256.
                    double t = (sti * (1.0 - hw) + (sti + 1) * hw) / resolutionED;

                    samplesED[fi] = EvaluateUpFrame(t);
                }
            }
        }

        /// <summary>
        /// The average of the backward and forward differences equals (p(x+h) - p(x-h)) / 2h.
        /// Returns position and first derivative.
        /// </summary>
        protected virtual Vector3[] Derivative1(double x)
        {
            Vector3[] p = new Vector3[3]
            {
            Evaluate(x - frameDelta), Evaluate(x), Evaluate(x + frameDelta)
            };

            Vector3[] d = new Vector3[2]
            {
            ((p[1] - p[0]) / frameDelta),
            ((p[2] - p[1]) / frameDelta)
            };

            return new Vector3[]
            {
            p[1],
                (d[1] + d[0]) * 0.5f
            };
        }

        /// <summary>
        /// Also returns the second difference (p(x+h) - 2p(x) + p(x-h)) / h².
        /// </summary>
        protected virtual Vector3[] Derivative2(double x)
        {
            Vector3[] p = new Vector3[3]
            {
            Evaluate(x - frameDelta), Evaluate(x), Evaluate(x + frameDelta)
            };

            Vector3[] d = new Vector3[2]
            {
            ((p[1] - p[0]) / frameDelta),
            ((p[2] - p[1]) / frameDelta)
            };

            return new Vector3[]
            {
            p[1],
                (d[1] + d[0]) * 0.5f,
                (d[1] - d[0]) / frameDelta
            };
        }

        /// <summary>
        /// Evaluates the Frenet frame
        /// </summary>
        /// <param name="x">The evaluation position</param>
        /// <returns></returns>
        protected Matrix4x4 EvaluateFrenetFrame(double x)
        {
            // Column 2 holds the unit binormal d1 × d2 and column 1 the principal normal. Where
            // the curve is locally straight, sigma is zero and the division gives no finite
            // normal.
            Vector3[] p = Derivative2(x);
            Vector3 binormal = Vector3.Cross(p[1], p[2]);
            float sigma = binormal.magnitude;

            Matrix4x4 result = new Matrix4x4();

            Vector3 position = p[0];

            Vector3 tangent = p[1].normalized;
            Vector3 normal = binormal / sigma;
            Vector3 up = Vector3.Cross(normal, tangent);

            result.SetColumn(0, tangent);
            result.SetColumn(1, up);
            result.SetColumn(2, normal);
            result.SetColumn(3, position);
            result.m33 = 1f;

            return result;
        }
    }
}

using System;

namespace Topology
{
    /// <summary>
    /// A simple polynomial data structure
    /// </summary>
    public class Polynomial
    {
        /// <summary>
        /// Holds no coefficients, so it evaluates to 0 and has order -1.
        /// </summary>
        public static Polynomial Identity = new Polynomial(new double[] { });

        /// <summary>
        /// coefficients[i] multiplies x^i. Trailing exact zeros are trimmed, so order is the
        /// highest nonzero power.
        /// </summary>
        readonly int order;
        readonly double[] coefficients;
        Polynomial derivative;

        public Polynomial(params double[] coefficients)
        {
            if (coefficients == null)
                throw new ArgumentNullException();

            this.coefficients = trim(coefficients);
            order = this.coefficients.Length - 1;
        }

        /// <summary>
        /// Computed on first access and cached, which holds because the coefficients never change
        /// after construction.
        /// </summary>
        public Polynomial Derivative
        {
            get
            {
                if (derivative == null)
                    derivative = Differentiate();
                return derivative;
            }
        }

        /// <summary>
        /// Horner's rule: {1, 2, 3} (1 + 2x + 3x²) at x = 2 gives 3, then 3·2 + 2 = 8, then 8·2 + 1
        /// = 17.
        /// </summary>
        public double Evaluate(double x)
        {
            if (coefficients.Length == 0)
                return 0;
            double result = coefficients[order];
            for (int i = 1; i <= order; i++)
                result = result * x + coefficients[order - i];
            return result;
        }

        public static Polynomial operator +(Polynomial p0, Polynomial p1)
        {
            // Missing terms read as 0 through the indexer. The result is trimmed again, so
            // cancelling top terms lowers the order.
            int order = Math.Max(p0.order, p1.order);
            double[] coefficients = new double[order + 1];
            for (int o = 0; o <= order; o++)
                coefficients[o] = p0[o] + p1[o];
            return new Polynomial(coefficients);
        }

        /// <param name="i">Index of the coefficient.</param>
        /// <returns>the coefficient</returns>
        double this[int i]
        {
            get
            {
                return (i < coefficients.Length) ? coefficients[i] : 0;
            }
        }

        /// <summary>
        /// right trim a double [] -- yes I know this isn't very OO but I don't want
        /// to have to construct a polynomial (which might trim badly).
        /// </summary>
        /// <returns>the trimmed </returns>
        /// <param name="coefficients">The trimmed coefficients.</param>
        static double[] trim(double[] coefficients)
        {
            int length = coefficients.Length;

            while (length > 0 && coefficients[length - 1] == 0.0)
                length--;
            var trimmed = new double[length];
            for (int i = 0; i < length; i++)
                trimmed[i] = coefficients[i];

            return trimmed;
        }

        /// <summary>
        /// Differentiate this instance.
        /// </summary>
        Polynomial Differentiate()
        {
            // {1, 2, 3} differentiates to {2, 6}. Constants and the empty polynomial give
            // Identity.
            if (order <= 0) return Identity;
            var derivativeCoefficients = new double[order];
            for (int i = 1; i <= order; i++)
                derivativeCoefficients[i - 1] = i * coefficients[i];
            return new Polynomial(derivativeCoefficients);
        }
    }
}

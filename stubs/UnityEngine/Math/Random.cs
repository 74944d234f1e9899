// Engine stand-in: Random, the engine's global random numbers (a seeded System.Random behind it; only the members the game calls, plus InitState).
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static System.Random s_Rng = new System.Random();
        private static readonly object s_Lock = new object();

        /// <summary>Restarts the sequence from seed, so runs repeat.</summary>
        public static void InitState(int seed)
        {
            lock (s_Lock) { s_Rng = new System.Random(seed); }
        }

        /// <summary>A float in [0, 1], both ends inclusive.</summary>
        public static float value
        {
            get
            {
                int n;
                lock (s_Lock) { n = s_Rng.Next(); }
                // Next() is in [0, int.MaxValue - 1].
                return (float)(n / (double)(int.MaxValue - 1));
            }
        }

        /// <summary>A float in [minInclusive, maxInclusive].</summary>
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }

        /// <summary>An int in [minInclusive, maxExclusive); min itself when the range is empty. Reversed bounds give (max, min].</summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            lock (s_Lock)
            {
                if (minInclusive < maxExclusive) return (int)(minInclusive + (long)(s_Rng.NextDouble() * ((long)maxExclusive - minInclusive)));
                return (int)(minInclusive - (long)(s_Rng.NextDouble() * ((long)minInclusive - maxExclusive)));
            }
        }

        /// <summary>A uniformly distributed point inside the unit sphere.</summary>
        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 p = new Vector3(value * 2f - 1f, value * 2f - 1f, value * 2f - 1f);
                    if (p.sqrMagnitude <= 1f) return p;
                }
            }
        }
    }
}

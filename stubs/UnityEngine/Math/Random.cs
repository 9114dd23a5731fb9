// Part of the plain stand-in for the Unity engine (UnityEngine).
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static System.Random s_Rng = new System.Random(0);

        public static void InitState(int seed) { s_Rng = new System.Random(seed); }

        // Inclusive of both 0 and 1, as in Unity.
        public static float value { get { return (float)(s_Rng.Next() / (double)(int.MaxValue - 1)); } }

        public static float Range(float min, float max) { return min + (max - min) * value; }

        // max is exclusive unless min == max; min > max yields a value in (max, min], as in Unity.
        public static int Range(int min, int max)
        {
            if (min < max) return s_Rng.Next(min, max);
            if (min > max) return (int)(min - s_Rng.NextInt64(0, (long)min - max));
            return min;
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f);
                double t = s_Rng.NextDouble() * 2.0 * Math.PI;
                float r = (float)Math.Sqrt(Math.Max(0f, 1f - z * z));
                return new Vector3(r * (float)Math.Cos(t), r * (float)Math.Sin(t), z);
            }
        }
    }
}

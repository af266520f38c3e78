// Stand-in for UnityEngine.Mathf: float maths as Unity defines it (RoundToInt rounds halves to even).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unity declares Mathf as a struct; this static class can't be used as the type of a value.
    /// </summary>
    public static class Mathf
    {
        public const float Infinity = float.PositiveInfinity;

        public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
        public static int Clamp(int value, int min, int max) { return value < min ? min : value > max ? max : value; }
        public static float Abs(float f) { return Math.Abs(f); }
        public static float Min(float a, float b) { return a < b ? a : b; }
        public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
        public static int RoundToInt(float f) { return (int)Math.Round(f); }
        public static float Log(float f, float p) { return (float)Math.Log(f, p); }
        public static float Tan(float f) { return (float)Math.Tan(f); }
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp(t, 0f, 1f); }
    }
}

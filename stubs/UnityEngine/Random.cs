// Stand-in for UnityEngine.Random: deterministic, a seeded generator started again on Host.Reset().
namespace UnityEngine
{
    public static class Random
    {
        const int Seed = 12345;
        static System.Random rng = new System.Random(Seed);

        static Random() { Host.Resetting += () => rng = new System.Random(Seed); }

        // min inclusive, max exclusive; max <= min gives min.
        public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }

        // Both ends inclusive.
        public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
    }
}

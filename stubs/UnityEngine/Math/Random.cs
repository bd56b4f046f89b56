// Stand-in for UnityEngine.Random: Range (int max exclusive, float max inclusive) and value, from one seeded
// generator, so that runs on the simulated clock repeat exactly.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random _rng = new System.Random(0);

        public static void InitState(int seed) => _rng = new System.Random(seed);
        public static float value => (float)(_rng.Next(0, 1 << 24) / (double)((1 << 24) - 1));
        public static int Range(int min, int max) => min < max ? _rng.Next(min, max) : max < min ? max + 1 + _rng.Next(min - max) : min;
        public static float Range(float min, float max) => min + (max - min) * value;
    }
}

// Stand-in for the engine's Random: one shared generator, made repeatable by InitState.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random _random = new System.Random();

        public static void InitState(int seed) { _random = new System.Random(seed); }

        // 0 to 1, both included (the cast to float can round up to 1).
        public static float value { get { return (float)_random.NextDouble(); } }

        public static float Range(float min, float max) { return min + (max - min) * value; }

        // max is excluded; min when the range is empty.
        public static int Range(int min, int max) { return max > min ? _random.Next(min, max) : min; }
    }
}

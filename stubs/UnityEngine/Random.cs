// Stand-in for Unity's UnityEngine.Random (the engine is not here): Range over a seedable generator.
namespace UnityEngine
{
    public class Random
    {
        Random() { }
        static System.Random _rng = new System.Random();

        public static void InitState(int seed) { _rng = new System.Random(seed); }

        // max exclusive; equal ends give min; reversed ends give a value in (max, min].
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive == minInclusive) return minInclusive;
            if (maxExclusive < minInclusive) return _rng.Next(maxExclusive + 1, minInclusive + 1);
            return _rng.Next(minInclusive, maxExclusive);
        }
        // both ends inclusive
        public static float Range(float minInclusive, float maxInclusive)
        {
            double u = _rng.Next(0, int.MaxValue) / (double)(int.MaxValue - 1);
            return (float)(minInclusive + u * (maxInclusive - minInclusive));
        }
        public static float value { get { return Range(0f, 1f); } }
    }
}

// Stand-in for Unity's UnityEngine.Random: one shared generator; int Range excludes max, float Range includes it.
namespace UnityEngine
{
    public static class Random
    {
        private static readonly System.Random generator = new System.Random();

        // A float in [0, 1], both ends included.
        public static float value => (float)(generator.Next(0, 0x1000001) / (double)0x1000000);

        public static float Range(float min, float max) => min + (max - min) * value;

        public static int Range(int min, int max)
        {
            if (min < max) return (int)(min + generator.NextInt64((long)max - min));
            if (min > max) return (int)(max + 1 + generator.NextInt64((long)min - max));
            return min;
        }
    }
}

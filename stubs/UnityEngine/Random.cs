// Stand-in for UnityEngine (engine not available here): global random number source.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();

        public static void InitState(int seed)
        {
            rng = new System.Random(seed);
        }

        // In [0, 1], both ends included.
        public static float value { get { return (float)(rng.Next(0x1000001) / (double)0x1000000); } }

        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        // Max is excluded; returns min when max <= min.
        public static int Range(int min, int max)
        {
            return max > min ? min + rng.Next(max - min) : min;
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = (float)(rng.NextDouble() * 2.0 * System.Math.PI);
                float r = Mathf.Sqrt(value);
                return new Vector2(r * Mathf.Cos(angle), r * Mathf.Sin(angle));
            }
        }
    }
}

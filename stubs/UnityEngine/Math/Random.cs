// Stand-in for UnityEngine.Random: seeded, so runs repeat; InitState reseeds.
namespace UnityEngine
{
    public static class Random
    {
        private const int c_DefaultSeed = 12345;
        private static System.Random m_Rng = new System.Random(c_DefaultSeed);

        public static void InitState(int seed)
        {
            m_Rng = new System.Random(seed);
        }

        // In [0, 1].
        public static float value => (float)m_Rng.NextDouble();

        // min inclusive, max exclusive; min when the range is empty.
        public static int Range(int min, int max) => max <= min ? min : m_Rng.Next(min, max);

        // A point inside the sphere of radius 1.
        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 p = new Vector3(value * 2f - 1f, value * 2f - 1f, value * 2f - 1f);
                    if (p.sqrMagnitude <= 1f)
                    {
                        return p;
                    }
                }
            }
        }
    }
}

// Stand-in for UnityEngine.Random (Unity engine): System.Random underneath; Range(int) excludes max, Range(float) includes it.
namespace UnityEngine
{
	public static class Random
	{
		private static int m_seed = System.Environment.TickCount;
		private static System.Random m_random = new System.Random(m_seed);

		public static int seed
		{
			get { return m_seed; }
			set { m_seed = value; m_random = new System.Random(value); }
		}

		public static void InitState(int seed)
		{
			Random.seed = seed;
		}

		// 0 to 1, both included
		public static float value
		{
			get { return (float)(m_random.Next(0, 16777217) / 16777216.0); }
		}

		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		public static int Range(int min, int max)
		{
			if (max > min)
			{
				return min + m_random.Next(max - min);
			}
			if (max < min)
			{
				// Unity returns a number in (max, min] then
				return min - m_random.Next(min - max);
			}
			return min;
		}
	}
}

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

		public static Vector2 insideUnitCircle
		{
			get
			{
				double angle = m_random.NextDouble() * System.Math.PI * 2.0;
				double r = System.Math.Sqrt(m_random.NextDouble());
				return new Vector2((float)(System.Math.Cos(angle) * r), (float)(System.Math.Sin(angle) * r));
			}
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				return onUnitSphere * (float)System.Math.Pow(m_random.NextDouble(), 1.0 / 3.0);
			}
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				double z = m_random.NextDouble() * 2.0 - 1.0;
				double angle = m_random.NextDouble() * System.Math.PI * 2.0;
				double r = System.Math.Sqrt(1.0 - z * z);
				return new Vector3((float)(r * System.Math.Cos(angle)), (float)(r * System.Math.Sin(angle)), (float)z);
			}
		}

		public static Quaternion rotation
		{
			get
			{
				return Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f));
			}
		}
	}
}

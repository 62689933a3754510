// Stand-in for UnityEngine.Time (Unity engine): frame time kept by EngineHost.Step; deltaTime and time are scaled by
// timeScale, realtimeSinceStartup is not.
namespace UnityEngine
{
	public static class Time
	{
		private static float s_deltaTime;
		private static float s_time;
		private static float s_timeScale = 1f;
		private static float s_realtime;
		private static int s_frameCount;

		public static float deltaTime
		{
			// Always the last frame's scaled step, unlike Unity, which returns the fixed timestep
			// inside FixedUpdate.
			get { return s_deltaTime; }
		}

		public static float time
		{
			get { return s_time; }
		}

		public static float timeScale
		{
			get { return s_timeScale; }
			set { s_timeScale = value < 0f ? 0f : value; }
		}

		public static float realtimeSinceStartup
		{
			get { return s_realtime; }
		}

		public static int frameCount
		{
			get { return s_frameCount; }
		}

		internal static void Advance(float realDelta)
		{
			s_frameCount++;
			s_realtime += realDelta;
			s_deltaTime = realDelta * s_timeScale;
			s_time += s_deltaTime;
		}

		internal static void Reset()
		{
			s_deltaTime = 0f;
			s_time = 0f;
			s_timeScale = 1f;
			s_realtime = 0f;
			s_frameCount = 0;
		}
	}
}

// Stand-in for the engine's Time (UnityEngine), written for this project's callers.
namespace UnityEngine
{
	// Simulated time: each frame is EngineHost.FrameTime of game time times timeScale; no wall clock.
	public static class Time
	{
		internal static float s_deltaTime;
		internal static double s_time;
		internal static double s_fixedTime;
		internal static float s_fixedDeltaTime = 0.02f;
		internal static float s_timeScale = 1.0f;
		internal static double s_realtime;
		internal static double s_levelLoadTime;
		internal static int s_frameCount;
		internal static bool s_inFixedStep;

		internal static void HostReset()
		{
			s_deltaTime = 0.0f;
			s_time = 0.0f;
			s_fixedTime = 0.0f;
			s_fixedDeltaTime = 0.02f;
			s_timeScale = 1.0f;
			s_realtime = 0.0f;
			s_levelLoadTime = 0.0f;
			s_frameCount = 0;
			s_inFixedStep = false;
		}

		internal static void HostBeginFrame(float frameTime)
		{
			s_deltaTime = frameTime * s_timeScale;
			s_time += EngineHost.FrameTimeExact * s_timeScale;
			s_realtime += EngineHost.FrameTimeExact;
			s_frameCount++;
		}

		internal static void HostLevelLoaded()
		{
			s_levelLoadTime = s_time;
		}

		public static float deltaTime
		{
			get { return s_inFixedStep ? s_fixedDeltaTime : s_deltaTime; }
		}

		public static float fixedDeltaTime
		{
			get { return s_fixedDeltaTime; }
			set { s_fixedDeltaTime = value > 0.0001f ? value : 0.0001f; }
		}

		public static float time
		{
			get { return (float)s_time; }
		}

		public static float timeScale
		{
			get { return s_timeScale; }
			set { s_timeScale = value < 0.0f ? 0.0f : value; }
		}

		public static float realtimeSinceStartup
		{
			get { return (float)s_realtime; }
		}

		public static float timeSinceLevelLoad
		{
			get { return (float)(s_time - s_levelLoadTime); }
		}

		public static int frameCount
		{
			get { return s_frameCount; }
		}
	}
}

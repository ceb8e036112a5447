// Stand-in for the engine's Time (UnityEngine), written for this project's callers.
namespace UnityEngine
{
	// Simulated time: each frame is EngineHost.FrameTime of game time times timeScale; no wall clock.
	public static class Time
	{
		internal static float s_deltaTime;
		internal static double s_time;
		internal static float s_fixedDeltaTime = 0.02f;
		internal static float s_timeScale = 1.0f;
		internal static double s_realtime;
		internal static int s_frameCount;
		internal static bool s_inFixedStep;

		internal static void HostReset()
		{
			s_deltaTime = 0.0f;
			s_time = 0.0f;
			s_fixedDeltaTime = 0.02f;
			s_timeScale = 1.0f;
			s_realtime = 0.0f;
			s_frameCount = 0;
			s_inFixedStep = false;
		}

		internal static void HostBeginFrame()
		{
			s_deltaTime = EngineHost.FrameTime * s_timeScale;
			s_time += EngineHost.FrameTimeExact * s_timeScale;
			s_realtime += EngineHost.FrameTimeExact;
			s_frameCount++;
		}

		public static float deltaTime
		{
			get { return s_inFixedStep ? s_fixedDeltaTime : s_deltaTime; }
		}

		public static float fixedDeltaTime
		{
			get { return s_fixedDeltaTime; }
			set { s_fixedDeltaTime = value; }
		}

		public static float time
		{
			get { return (float)s_time; }
		}

		public static float timeScale
		{
			get { return s_timeScale; }
			set { s_timeScale = value; }
		}

		/// <summary>
		/// This advances only by simulated frames, while Unity reads the real clock.
		/// </summary>
		public static float realtimeSinceStartup
		{
			get { return (float)s_realtime; }
		}

		public static int frameCount
		{
			get { return s_frameCount; }
		}
	}
}

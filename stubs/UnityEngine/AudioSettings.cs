// Stand-in for the engine's AudioSettings (UnityEngine), written for this project's callers.
namespace UnityEngine
{
	public sealed class AudioSettings
	{
		static double s_DspTime;

		public static int outputSampleRate
		{
			get { return 44100; }
		}

		// Seconds of audio run so far: the simulated time the host has advanced audio by.
		public static double dspTime
		{
			get { return s_DspTime; }
		}

		internal static void HostAdvance(float dt)
		{
			s_DspTime += dt;
		}

		internal static void HostReset()
		{
			s_DspTime = 0.0;
		}
	}
}

// Stand-in for the engine's AudioClip (UnityEngine), written for this project's callers.
namespace UnityEngine
{
	// A clip is its length and format; there are no samples to hear.
	public sealed class AudioClip : Object
	{
		int m_Samples;
		int m_Channels = 1;
		int m_Frequency = 44100;

		// A blank clip of no length (the resource loader's placeholder).
		public AudioClip()
		{
		}

		// Used by the resource loader for .wav files: lengthSamples per channel at frequency Hz.
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.m_Samples = System.Math.Max(0, lengthSamples);
			clip.m_Channels = System.Math.Max(1, channels);
			clip.m_Frequency = System.Math.Max(1, frequency);
			return clip;
		}

		// Seconds.
		public float length
		{
			get { return (float)m_Samples / m_Frequency; }
		}

		public int samples
		{
			get { return m_Samples; }
		}

		public int channels
		{
			get { return m_Channels; }
		}

		public int frequency
		{
			get { return m_Frequency; }
		}
	}
}

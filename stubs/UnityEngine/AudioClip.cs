// Stand-in for the engine's AudioClip (UnityEngine), written for this project's callers.
namespace UnityEngine
{
	// A clip is its length and format; there are no samples to hear.
	public sealed class AudioClip : Object
	{
		int m_Samples;
		int m_Frequency = 44100;

		// A blank clip of no length (the resource loader's placeholder).
		public AudioClip()
		{
		}

		// Used by the resource loader for .wav files: lengthSamples per channel at frequency Hz.
		internal static AudioClip HostCreate(string name, int lengthSamples, int frequency)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.m_Samples = lengthSamples;
			clip.m_Frequency = frequency;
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

		public int frequency
		{
			get { return m_Frequency; }
		}
	}
}

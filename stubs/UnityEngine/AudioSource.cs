// Stand-in for the engine's AudioSource (UnityEngine), written for this project's callers.
namespace UnityEngine
{
	// Plays silently: a playing source advances its time with the frames (AudioSource.HostAdvanceAll),
	// times its pitch, loops or stops at the end of its clip. Nothing is heard.
	public sealed class AudioSource : Behaviour
	{
		AudioClip m_Clip;
		bool m_Loop;
		bool m_Playing;
		float m_Volume = 1f;
		float m_Pitch = 1f;
		float m_Pan;
		float m_MinDistance = 1f;
		float m_MaxDistance = 500f;
		float m_Time;

		public AudioClip clip
		{
			get { return m_Clip; }
			set { m_Clip = value; }
		}

		public bool loop
		{
			get { return m_Loop; }
			set { m_Loop = value; }
		}

		public float volume
		{
			get { return m_Volume; }
			set { m_Volume = Mathf.Clamp01(value); }
		}

		public float pitch
		{
			get { return m_Pitch; }
			set { m_Pitch = value; }
		}

		public float pan
		{
			get { return m_Pan; }
			set { m_Pan = Mathf.Clamp(value, -1f, 1f); }
		}

		public float minDistance
		{
			get { return m_MinDistance; }
			set { m_MinDistance = value; }
		}

		public float maxDistance
		{
			get { return m_MaxDistance; }
			set { m_MaxDistance = value; }
		}

		public bool isPlaying
		{
			get { return m_Playing; }
		}

		// Seconds into the clip.
		public float time
		{
			get { return m_Time; }
			set { m_Time = m_Clip != null ? Mathf.Clamp(value, 0f, m_Clip.length) : 0f; }
		}

		public int timeSamples
		{
			get { return m_Clip != null ? (int)(m_Time * m_Clip.frequency) : 0; }
			set { time = m_Clip != null ? (float)value / m_Clip.frequency : 0f; }
		}

		// From the current time (where a Pause or a set time left it); nothing without a clip.
		public void Play()
		{
			if (m_Clip == null)
			{
				return;
			}
			m_Playing = true;
		}

		public void Stop()
		{
			m_Playing = false;
			m_Time = 0f;
		}

		public void Pause()
		{
			m_Playing = false;
		}

		void Advance(float dt)
		{
			if (!m_Playing)
			{
				return;
			}
			float length = m_Clip.length;
			m_Time += dt * m_Pitch;
			if (m_Time >= length || m_Time < 0f)
			{
				if (m_Loop && length > 0f)
				{
					m_Time = Mathf.Repeat(m_Time, length);
				}
				else
				{
					Stop();
				}
			}
		}

		// Called by the host once per frame with the frame's unscaled time (audio does not follow
		// Time.timeScale). Sources on inactive objects do not advance.
		internal static void HostAdvanceAll(float dt)
		{
			AudioSettings.HostAdvance(dt);
			foreach (Object o in FindObjectsOfType(typeof(AudioSource)))
			{
				AudioSource source = o as AudioSource;
				if (source != null)
				{
					source.Advance(dt);
				}
			}
		}

		// Clears the DSP clock (the host's reset).
		internal static void HostReset()
		{
			AudioSettings.HostReset();
		}
	}
}

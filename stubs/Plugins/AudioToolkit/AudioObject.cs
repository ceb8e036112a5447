// Stand-in for the audio toolkit's AudioObject (one playing instance of an audio item, on a pooled GameObject with an AudioSource), written for this project's callers.
using UnityEngine;

public class AudioObject : MonoBehaviour
{
	private AudioItem m_item;
	private AudioSource m_source;
	private PoolableObject m_poolable;

	// The object's own volume: the volume it was played with times the item's volume.
	private float m_volume = 1.0f;

	// Waiting for a delayed start, until the audio clock reaches m_startAt.
	private bool m_waiting = false;
	private double m_startAt = 0.0;
	private double m_startedPlayingAt = 0.0;
	private int m_playSerial = 0;
	private bool m_paused = false;

	// A fade-out before stopping: m_fade goes from 1 to 0 at m_fadeSpeed a second of the audio clock.
	private float m_fade = 1.0f;
	private float m_fadeSpeed = 0.0f;
	private double m_lastClock = 0.0;

	/// <summary>
	/// The name of the audio item this object plays.
	/// </summary>
	public string audioID
	{
		get { return m_item.Name; }
	}

	public AudioCategory category
	{
		get { return m_item.m_category; }
	}

	/// <summary>
	/// The object's volume, before its category's and the global volume scale it.
	/// </summary>
	public float volume
	{
		get { return m_volume; }
		set
		{
			m_volume = value;
			ApplyVolume();
		}
	}

	/// <summary>
	/// The audio clock (AudioSettings.dspTime) when the clip started.
	/// </summary>
	public double startedPlayingAtTime
	{
		get { return m_startedPlayingAt; }
	}

	/// <summary>
	/// Volumes in this toolkit are linear amplitudes, so a volume is used as it is.
	/// </summary>
	public static float TransformVolume(float volume)
	{
		return volume;
	}

	/// <summary>
	/// Plays the item again from the start; an object that had gone back to its pool (FeSystem
	/// keeps its music object) is taken out of it again.
	/// </summary>
	public void Play()
	{
		if (!m_poolable.InUse)
		{
			m_poolable.TakeFromPool();
		}
		m_paused = false;
		m_waiting = false;
		m_fade = 1.0f;
		m_fadeSpeed = 0.0f;
		ApplyVolume();
		StartSource();
	}

	public void Stop()
	{
		m_poolable.ReturnToPool();
	}

	/// <summary>
	/// Fades out over fadeOut seconds, then stops; the object goes back to its pool.
	/// </summary>
	public void Stop(float fadeOut)
	{
		if (!IsPlaying())
		{
			Stop();
			return;
		}
		m_fadeSpeed = 1.0f / fadeOut;
		m_lastClock = AudioSettings.dspTime;
	}

	/// <summary>
	/// True while the clip plays or waits for its delayed start; false when paused or stopped.
	/// </summary>
	public bool IsPlaying()
	{
		return m_poolable.InUse && !m_paused && (m_waiting || m_source.isPlaying);
	}

	internal bool IsPaused()
	{
		return m_poolable.InUse && m_paused;
	}

	internal bool InUse
	{
		get { return m_poolable.InUse; }
	}

	internal AudioItem Item
	{
		get { return m_item; }
	}

	internal int PlaySerial
	{
		get { return m_playSerial; }
	}

	/// <summary>
	/// Sets the object up for an item and starts it, after delay seconds.
	/// </summary>
	internal void Begin(AudioItem item, float volume, float delay, int serial)
	{
		m_source = GetComponent<AudioSource>();
		m_poolable = GetComponent<PoolableObject>();
		m_item = item;
		m_volume = volume;
		m_playSerial = serial;
		m_paused = false;
		m_fade = 1.0f;
		m_fadeSpeed = 0.0f;
		m_source.clip = item.Clip;
		m_source.loop = item.Loop;
		m_source.pitch = 1.0f;
		ApplyVolume();

		m_waiting = delay > 0.0f;
		if (m_waiting)
		{
			m_startAt = AudioSettings.dspTime + delay;
		}
		else
		{
			StartSource();
		}
	}

	internal void Pause()
	{
		if (IsPlaying())
		{
			m_paused = true;
			m_source.Pause();
		}
	}

	internal void Unpause()
	{
		if (IsPaused())
		{
			m_paused = false;
			if (!m_waiting)
			{
				m_source.Play();
			}
		}
	}

	/// <summary>
	/// The source's volume: the object's volume times its category's and the global volume.
	/// </summary>
	internal void ApplyVolume()
	{
		m_source.volume = Mathf.Clamp01(m_volume * m_item.m_category.Volume * AudioController.GetGlobalVolume() * m_fade);
	}

	/// <summary>
	/// Called by the pool when the object goes back to it: the sound stops and the object moves
	/// under the controller, so that destroying what it was attached to leaves it alive.
	/// </summary>
	internal void OnReturnedToPool()
	{
		m_waiting = false;
		m_paused = false;
		m_source.Stop();
		transform.parent = AudioController.Instance.transform;
		transform.localPosition = Vector3.zero;
	}

	private void Update()
	{
		if (m_waiting && !m_paused && AudioSettings.dspTime >= m_startAt)
		{
			m_waiting = false;
			StartSource();
		}
		if (m_fadeSpeed > 0.0f)
		{
			double clock = AudioSettings.dspTime;
			m_fade -= (float)(clock - m_lastClock) * m_fadeSpeed;
			m_lastClock = clock;
			if (m_fade <= 0.0f)
			{
				Stop();
				return;
			}
			ApplyVolume();
		}
	}

	/// <summary>
	/// A clip that came to its end frees the object. This waits for LateUpdate, so every Update
	/// of the frame sees the same ended object, whatever their order.
	/// </summary>
	private void LateUpdate()
	{
		if (m_poolable.InUse && !m_waiting && !m_paused && !m_source.isPlaying)
		{
			Stop();
		}
	}

	private void StartSource()
	{
		m_startedPlayingAt = AudioSettings.dspTime;
		m_source.Stop();
		m_source.Play();
	}
}

// Stand-in for the audio toolkit's AudioObject (one playing instance of an audio item, on a pooled GameObject with an AudioSource), written for this project's callers.
using UnityEngine;

public class AudioObject : MonoBehaviour
{
	private enum FadeEnd
	{
		None,
		Stop,
		Pause
	}

	private AudioItem m_item;
	private AudioSource m_source;
	private PoolableObject m_poolable;

	// The object's own volume: the volume it was played with times the item's volume.
	private float m_volume = 1.0f;
	private float m_startOffset = 0.0f;

	// Waiting for a delayed start, until the audio clock reaches m_startAt.
	private bool m_waiting = false;
	private double m_startAt = 0.0;
	private double m_startedPlayingAt = 0.0;
	private int m_playSerial = 0;

	private bool m_paused = false;

	// Fades run on the audio clock: m_fade goes from 1 to 0 over a fade-out (then stops or
	// pauses) and from 0 to 1 over a fade-in.
	private float m_fade = 1.0f;
	private float m_fadeSpeed = 0.0f;
	private FadeEnd m_fadeEnd = FadeEnd.None;
	private double m_lastClock = 0.0;

	/// <summary>
	/// The name of the audio item this object plays.
	/// </summary>
	public string audioID
	{
		get { return m_item != null ? m_item.Name : null; }
	}

	public AudioCategory category
	{
		get { return m_item != null ? m_item.m_category : null; }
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
	/// Volumes in this toolkit are linear amplitudes, so a volume is used as it is; callers that
	/// mix their own sources with the toolkit's volumes pass them through here.
	/// </summary>
	public static float TransformVolume(float volume)
	{
		return volume;
	}

	/// <summary>
	/// Plays the item again from the start; an object that had gone back to its pool is taken
	/// out of it again.
	/// </summary>
	public void Play()
	{
		if (m_item == null)
		{
			return;
		}
		if (m_poolable != null && !m_poolable.InUse)
		{
			m_poolable.TakeFromPool();
			if (m_item.m_category != null && m_item.m_category.m_controller != null)
			{
				transform.parent = m_item.m_category.m_controller.transform;
				transform.localPosition = Vector3.zero;
			}
		}
		m_paused = false;
		m_waiting = false;
		m_fade = 1.0f;
		m_fadeSpeed = 0.0f;
		m_fadeEnd = FadeEnd.None;
		StartSource(0.0f);
	}

	public void Stop()
	{
		Stop(0.0f);
	}

	/// <summary>
	/// Stops at once, or fades out over fadeOut seconds and then stops. A stopped object goes
	/// back to its pool.
	/// </summary>
	public void Stop(float fadeOut)
	{
		if (fadeOut > 0.0f && IsPlaying())
		{
			StartFade(fadeOut, FadeEnd.Stop);
			return;
		}
		Finish();
	}

	/// <summary>
	/// True while the clip plays or waits for its delayed start; false when paused or stopped.
	/// </summary>
	public bool IsPlaying()
	{
		if (m_poolable != null && !m_poolable.InUse)
		{
			return false;
		}
		if (m_waiting)
		{
			return true;
		}
		return !m_paused && m_source != null && m_source.isPlaying;
	}

	internal bool IsPaused()
	{
		return m_paused && m_poolable != null && m_poolable.InUse;
	}

	internal bool IsActiveInstance()
	{
		return m_poolable != null && m_poolable.InUse;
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
	/// Sets the object up for an item and starts it (after delay seconds, from startTime into
	/// the clip).
	/// </summary>
	internal void Begin(AudioItem item, float volume, float delay, float startTime, int serial)
	{
		m_source = GetComponent<AudioSource>();
		m_poolable = GetComponent<PoolableObject>();
		m_item = item;
		m_volume = volume;
		m_playSerial = serial;
		m_paused = false;
		m_fade = 1.0f;
		m_fadeSpeed = 0.0f;
		m_fadeEnd = FadeEnd.None;
		m_lastClock = Clock();

		if (item.Clip == null)
		{
			Debug.LogWarning("AudioController: audio item \"" + item.Name + "\" has no clip.");
		}
		m_source.clip = item.Clip;
		m_source.loop = item.Loop;
		m_source.pitch = 1.0f;
		ApplyVolume();

		if (delay > 0.0f)
		{
			m_waiting = true;
			m_startAt = Clock() + delay;
			m_startOffset = startTime;
		}
		else
		{
			m_waiting = false;
			StartSource(startTime);
		}
	}

	internal void Pause(float fadeOut)
	{
		if (!IsPlaying())
		{
			return;
		}
		if (fadeOut > 0.0f)
		{
			StartFade(fadeOut, FadeEnd.Pause);
			return;
		}
		PauseNow();
	}

	internal void Unpause(float fadeIn)
	{
		if (!IsPaused())
		{
			return;
		}
		m_paused = false;
		if (m_waiting)
		{
			return;
		}
		m_source.Play();
		if (fadeIn > 0.0f)
		{
			m_fade = 0.0f;
			m_fadeSpeed = 1.0f / fadeIn;
			m_fadeEnd = FadeEnd.None;
		}
		else
		{
			m_fade = 1.0f;
			m_fadeSpeed = 0.0f;
		}
		ApplyVolume();
	}

	/// <summary>
	/// The source's volume: the object's volume times its category's and the global volume.
	/// </summary>
	internal void ApplyVolume()
	{
		if (m_source == null || m_item == null)
		{
			return;
		}
		float categoryVolume = 1.0f;
		float globalVolume = 1.0f;
		AudioCategory audioCategory = m_item.m_category;
		if (audioCategory != null)
		{
			categoryVolume = audioCategory.Volume;
			if (audioCategory.m_controller != null)
			{
				globalVolume = audioCategory.m_controller.Volume;
			}
		}
		m_source.volume = Mathf.Clamp01(TransformVolume(m_volume) * TransformVolume(categoryVolume)
			* TransformVolume(globalVolume) * m_fade);
	}

	/// <summary>
	/// Called by the pool when the object goes back to it: the sound stops and the object moves
	/// under the controller, so that destroying what it was attached to leaves it alive.
	/// </summary>
	internal void OnReturnedToPool()
	{
		m_waiting = false;
		m_paused = false;
		if (m_source != null)
		{
			m_source.Stop();
		}
		AudioController controller = null;
		if (m_item != null && m_item.m_category != null)
		{
			controller = m_item.m_category.m_controller;
		}
		if (controller != null)
		{
			transform.parent = controller.transform;
			transform.localPosition = Vector3.zero;
		}
		else
		{
			Object.Destroy(gameObject);
		}
	}

	private void Update()
	{
		if (m_item == null || m_source == null || !IsActiveInstance())
		{
			return;
		}

		double clock = Clock();
		float elapsed = (float)(clock - m_lastClock);
		m_lastClock = clock;

		if (m_waiting && !m_paused && clock >= m_startAt)
		{
			m_waiting = false;
			StartSource(m_startOffset);
		}

		if (m_fadeSpeed > 0.0f && !m_paused)
		{
			if (m_fadeEnd == FadeEnd.None)
			{
				m_fade = Mathf.Min(1.0f, m_fade + elapsed * m_fadeSpeed);
				if (m_fade >= 1.0f)
				{
					m_fadeSpeed = 0.0f;
				}
			}
			else
			{
				m_fade = Mathf.Max(0.0f, m_fade - elapsed * m_fadeSpeed);
				if (m_fade <= 0.0f)
				{
					FadeEnd end = m_fadeEnd;
					m_fadeSpeed = 0.0f;
					m_fadeEnd = FadeEnd.None;
					if (end == FadeEnd.Stop)
					{
						Finish();
						return;
					}
					PauseNow();
				}
			}
		}

		ApplyVolume();
	}

	/// <summary>
	/// A clip that came to its end (or a source someone stopped) frees the object. This waits for
	/// LateUpdate, so every Update of the frame sees the same ended object, whatever their order.
	/// </summary>
	private void LateUpdate()
	{
		if (m_item == null || m_source == null || !IsActiveInstance())
		{
			return;
		}
		if (!m_waiting && !m_paused && !m_source.isPlaying)
		{
			Finish();
		}
	}

	private void StartSource(float startTime)
	{
		m_startedPlayingAt = Clock();
		m_lastClock = m_startedPlayingAt;
		ApplyVolume();
		m_source.Stop();
		m_source.Play();
		if (startTime > 0.0f && m_source.clip != null)
		{
			m_source.time = Mathf.Min(startTime, m_source.clip.length);
		}
	}

	private void StartFade(float seconds, FadeEnd end)
	{
		m_fadeSpeed = 1.0f / seconds;
		m_fadeEnd = end;
	}

	private void PauseNow()
	{
		m_paused = true;
		if (!m_waiting)
		{
			m_source.Pause();
		}
		m_fade = 1.0f;
		ApplyVolume();
	}

	private void Finish()
	{
		if (m_poolable != null)
		{
			m_poolable.ReturnToPool();
		}
		else if (m_source != null)
		{
			m_source.Stop();
		}
	}

	private static double Clock()
	{
		return AudioSettings.dspTime;
	}
}

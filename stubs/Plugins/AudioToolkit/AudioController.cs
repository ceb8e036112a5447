// Stand-in for the audio toolkit's AudioController (plays named audio items in categories through pooled AudioObjects), written for this project's callers.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Configured by its prefab (Prefabs/Audio/AudioController): the categories with their volume, each
/// holding its items (clip, volume, loop). Every play makes (or reuses from the pool) an AudioObject
/// with an AudioSource; it plays at once, unless delayed, and goes back to the pool when its clip
/// ends (a looping item plays until stopped).
/// </summary>
public class AudioController : SingletonMonoBehaviour<AudioController>
{
	// When set, nothing plays and the engine and surface players stay silent.
	public bool DisableAudio = false;

	// The global volume, scaling every category.
	public float Volume = 1.0f;

	public AudioCategory[] AudioCategories;

	private Dictionary<string, AudioItem> m_items = new Dictionary<string, AudioItem>();
	private Dictionary<string, AudioCategory> m_categories = new Dictionary<string, AudioCategory>();
	private readonly List<AudioObject> m_audioObjects = new List<AudioObject>();
	private int m_playSerial = 0;

	protected override void Awake()
	{
		base.Awake();
		foreach (AudioCategory audioCategory in AudioCategories)
		{
			m_categories[audioCategory.Name] = audioCategory;
			foreach (AudioItem item in audioCategory.AudioItems)
			{
				item.m_category = audioCategory;
				m_items[item.Name] = item;
			}
		}
	}

	public static AudioObject Play(string audioID)
	{
		return PlayAt(audioID, null, false, Vector3.zero, 1.0f, 0.0f);
	}

	public static AudioObject Play(string audioID, float volume)
	{
		return PlayAt(audioID, null, false, Vector3.zero, volume, 0.0f);
	}

	// The project always starts at the beginning of the clip (startTime 0).
	public static AudioObject Play(string audioID, float volume, float delay, float startTime)
	{
		return PlayAt(audioID, null, false, Vector3.zero, volume, delay);
	}

	/// <summary>
	/// Plays attached to parentObj, so the sound follows it.
	/// </summary>
	public static AudioObject Play(string audioID, Transform parentObj)
	{
		return PlayAt(audioID, parentObj, false, Vector3.zero, 1.0f, 0.0f);
	}

	public static AudioObject Play(string audioID, Transform parentObj, float volume, float delay, float startTime)
	{
		return PlayAt(audioID, parentObj, false, Vector3.zero, volume, delay);
	}

	/// <summary>
	/// Plays at the world position worldPosition, attached to parentObj (if any).
	/// </summary>
	public static AudioObject Play(string audioID, Vector3 worldPosition, Transform parentObj, float volume, float delay, float startTime)
	{
		return PlayAt(audioID, parentObj, true, worldPosition, volume, delay);
	}

	/// <summary>
	/// True while any object of the item plays (or waits for its delayed start).
	/// </summary>
	public static bool IsPlaying(string audioID)
	{
		foreach (AudioObject audioObject in ActiveObjects())
		{
			if (audioObject.audioID == audioID && audioObject.IsPlaying())
			{
				return true;
			}
		}
		return false;
	}

	public static void Stop(string audioID)
	{
		foreach (AudioObject audioObject in ActiveObjects())
		{
			if (audioObject.audioID == audioID)
			{
				audioObject.Stop();
			}
		}
	}

	public static AudioCategory GetCategory(string name)
	{
		AudioCategory audioCategory;
		Instance.m_categories.TryGetValue(name, out audioCategory);
		return audioCategory;
	}

	public static float GetCategoryVolume(string name)
	{
		return GetCategory(name).Volume;
	}

	/// <summary>
	/// Sets the category's volume; the objects of the category playing now follow at once.
	/// </summary>
	public static void SetCategoryVolume(string name, float volume)
	{
		AudioCategory audioCategory = GetCategory(name);
		audioCategory.Volume = volume;
		foreach (AudioObject audioObject in ActiveObjects())
		{
			if (audioObject.category == audioCategory)
			{
				audioObject.ApplyVolume();
			}
		}
	}

	/// <summary>
	/// Pauses the objects of the category that are playing now. The project pauses at once
	/// (fadeOut 0).
	/// </summary>
	public static void PauseCategory(string name, float fadeOut)
	{
		AudioCategory audioCategory = GetCategory(name);
		foreach (AudioObject audioObject in ActiveObjects())
		{
			if (audioObject.category == audioCategory)
			{
				audioObject.Pause();
			}
		}
	}

	/// <summary>
	/// Resumes the paused objects of the category. The project resumes at once (fadeIn 0).
	/// </summary>
	public static void UnpauseCategory(string name, float fadeIn)
	{
		AudioCategory audioCategory = GetCategory(name);
		foreach (AudioObject audioObject in ActiveObjects())
		{
			if (audioObject.category == audioCategory)
			{
				audioObject.Unpause();
			}
		}
	}

	/// <summary>
	/// The objects of the category that are playing, and the paused ones too if includePausedAudio.
	/// </summary>
	public static AudioObject[] GetPlayingAudioObjectsInCategory(string name, bool includePausedAudio)
	{
		AudioCategory audioCategory = GetCategory(name);
		return ActiveObjects().FindAll(o => o.category == audioCategory
			&& (o.IsPlaying() || (includePausedAudio && o.IsPaused()))).ToArray();
	}

	/// <summary>
	/// Every object that is playing, and the paused ones too if includePausedAudio.
	/// </summary>
	public static AudioObject[] GetPlayingAudioObjects(bool includePausedAudio)
	{
		return ActiveObjects().FindAll(o => o.IsPlaying() || (includePausedAudio && o.IsPaused())).ToArray();
	}

	public static float GetGlobalVolume()
	{
		return Instance.Volume;
	}

	/// <summary>
	/// The item, or null with a warning for an unknown name.
	/// </summary>
	public static AudioItem GetAudioItem(string audioID)
	{
		AudioItem item;
		if (!Instance.m_items.TryGetValue(audioID, out item))
		{
			Debug.LogWarning("AudioController: no audio item named \"" + audioID + "\"");
		}
		return item;
	}

	private static AudioObject PlayAt(string audioID, Transform parentObj, bool atPosition, Vector3 worldPosition,
		float volume, float delay)
	{
		AudioController controller = Instance;
		AudioItem item = GetAudioItem(audioID);
		if (item == null || controller.DisableAudio)
		{
			return null;
		}

		// A call too soon after the last play of the item is ignored.
		if (Time.realtimeSinceStartup - item.m_lastPlayTime < item.MinTimeBetweenPlayCalls)
		{
			return null;
		}
		item.m_lastPlayTime = Time.realtimeSinceStartup;

		// Past the item's limit the oldest instance makes way.
		if (item.MaxInstanceCount > 0)
		{
			List<AudioObject> instances = ActiveObjects().FindAll(o => o.Item == item);
			instances.Sort((a, b) => a.PlaySerial.CompareTo(b.PlaySerial));
			for (int i = 0; i <= instances.Count - item.MaxInstanceCount; i++)
			{
				instances[i].Stop();
			}
		}

		AudioObject created = controller.TakeAudioObject(item);
		created.transform.parent = parentObj != null ? parentObj : controller.transform;
		if (atPosition)
		{
			created.transform.position = worldPosition;
		}
		else
		{
			created.transform.localPosition = Vector3.zero;
		}
		created.Begin(item, volume * item.Volume, delay, ++controller.m_playSerial);
		return created;
	}

	/// <summary>
	/// An object of the item from the pool, or a new one: a GameObject with an AudioSource, a
	/// PoolableObject (its kind named after the item) and the AudioObject.
	/// </summary>
	private AudioObject TakeAudioObject(AudioItem item)
	{
		string kind = "AudioObject " + item.Name;
		PoolableObject pooled = ObjectPoolController.TakeFromPool(kind);
		if (pooled != null)
		{
			return pooled.GetComponent<AudioObject>();
		}
		GameObject go = new GameObject(kind);
		go.transform.parent = transform;
		go.AddComponent<AudioSource>();
		go.AddComponent<PoolableObject>();
		AudioObject audioObject = go.AddComponent<AudioObject>();
		m_audioObjects.Add(audioObject);
		return audioObject;
	}

	/// <summary>
	/// The objects in use now (not in the pool), none without a controller.
	/// </summary>
	private static List<AudioObject> ActiveObjects()
	{
		AudioController controller = Instance;
		if (controller == null)
		{
			return new List<AudioObject>();
		}
		controller.m_audioObjects.RemoveAll(o => o == null);
		return controller.m_audioObjects.FindAll(o => o.InUse);
	}
}

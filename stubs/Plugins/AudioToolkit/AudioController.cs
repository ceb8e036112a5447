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
	/// <summary>
	/// When set, nothing plays and the engine and surface players stay silent.
	/// </summary>
	public bool DisableAudio = false;

	/// <summary>
	/// The global volume, scaling every category.
	/// </summary>
	public float Volume = 1.0f;

	public AudioCategory[] AudioCategories;

	private Dictionary<string, AudioItem> m_items;
	private Dictionary<string, AudioCategory> m_categories;
	private readonly List<AudioObject> m_audioObjects = new List<AudioObject>();
	private int m_playSerial = 0;

	protected override void Awake()
	{
		base.Awake();
		BuildTables();
	}

	public static AudioObject Play(string audioID)
	{
		return PlayAt(audioID, null, false, Vector3.zero, 1.0f, 0.0f, 0.0f);
	}

	public static AudioObject Play(string audioID, float volume)
	{
		return PlayAt(audioID, null, false, Vector3.zero, volume, 0.0f, 0.0f);
	}

	public static AudioObject Play(string audioID, float volume, float delay, float startTime)
	{
		return PlayAt(audioID, null, false, Vector3.zero, volume, delay, startTime);
	}

	/// <summary>
	/// Plays attached to parentObj, so the sound follows it.
	/// </summary>
	public static AudioObject Play(string audioID, Transform parentObj)
	{
		return PlayAt(audioID, parentObj, false, Vector3.zero, 1.0f, 0.0f, 0.0f);
	}

	public static AudioObject Play(string audioID, Transform parentObj, float volume, float delay, float startTime)
	{
		return PlayAt(audioID, parentObj, false, Vector3.zero, volume, delay, startTime);
	}

	/// <summary>
	/// Plays at the world position worldPosition, attached to parentObj (if any).
	/// </summary>
	public static AudioObject Play(string audioID, Vector3 worldPosition, Transform parentObj, float volume, float delay, float startTime)
	{
		return PlayAt(audioID, parentObj, true, worldPosition, volume, delay, startTime);
	}

	/// <summary>
	/// True while any object of the item plays (or waits for its delayed start).
	/// </summary>
	public static bool IsPlaying(string audioID)
	{
		AudioController controller = Instance;
		if (controller == null)
		{
			return false;
		}
		foreach (AudioObject audioObject in controller.ActiveObjects())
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
		Stop(audioID, 0.0f);
	}

	/// <summary>
	/// Stops every object of the item, fading out over fadeOut seconds.
	/// </summary>
	public static void Stop(string audioID, float fadeOut)
	{
		AudioController controller = Instance;
		if (controller == null)
		{
			return;
		}
		foreach (AudioObject audioObject in controller.ActiveObjects())
		{
			if (audioObject.audioID == audioID)
			{
				audioObject.Stop(fadeOut);
			}
		}
	}

	public static AudioCategory GetCategory(string name)
	{
		AudioController controller = Instance;
		if (controller == null)
		{
			return null;
		}
		AudioCategory audioCategory;
		controller.BuildTables();
		controller.m_categories.TryGetValue(name, out audioCategory);
		return audioCategory;
	}

	public static float GetCategoryVolume(string name)
	{
		AudioCategory audioCategory = GetCategory(name);
		if (audioCategory == null)
		{
			Debug.LogWarning("AudioController: no audio category named \"" + name + "\"");
			return 0.0f;
		}
		return audioCategory.Volume;
	}

	/// <summary>
	/// Sets the category's volume; the objects of the category playing now follow at once.
	/// </summary>
	public static void SetCategoryVolume(string name, float volume)
	{
		AudioCategory audioCategory = GetCategory(name);
		if (audioCategory == null)
		{
			Debug.LogWarning("AudioController: no audio category named \"" + name + "\"");
			return;
		}
		audioCategory.Volume = volume;
		foreach (AudioObject audioObject in Instance.ActiveObjects())
		{
			if (audioObject.category == audioCategory)
			{
				audioObject.ApplyVolume();
			}
		}
	}

	/// <summary>
	/// Pauses the objects of the category that are playing now, fading them out over fadeOut
	/// seconds first.
	/// </summary>
	public static void PauseCategory(string name, float fadeOut)
	{
		AudioCategory audioCategory = GetCategory(name);
		if (audioCategory == null)
		{
			Debug.LogWarning("AudioController: no audio category named \"" + name + "\"");
			return;
		}
		foreach (AudioObject audioObject in Instance.ActiveObjects())
		{
			if (audioObject.category == audioCategory)
			{
				audioObject.Pause(fadeOut);
			}
		}
	}

	/// <summary>
	/// Resumes the paused objects of the category, fading them in over fadeIn seconds.
	/// </summary>
	public static void UnpauseCategory(string name, float fadeIn)
	{
		AudioCategory audioCategory = GetCategory(name);
		if (audioCategory == null)
		{
			Debug.LogWarning("AudioController: no audio category named \"" + name + "\"");
			return;
		}
		foreach (AudioObject audioObject in Instance.ActiveObjects())
		{
			if (audioObject.category == audioCategory)
			{
				audioObject.Unpause(fadeIn);
			}
		}
	}

	/// <summary>
	/// The objects of the category that are playing, and the paused ones too if includePausedAudio.
	/// </summary>
	public static AudioObject[] GetPlayingAudioObjectsInCategory(string name, bool includePausedAudio)
	{
		List<AudioObject> playing = new List<AudioObject>();
		AudioCategory audioCategory = GetCategory(name);
		if (audioCategory != null)
		{
			foreach (AudioObject audioObject in Instance.ActiveObjects())
			{
				if (audioObject.category == audioCategory
					&& (audioObject.IsPlaying() || (includePausedAudio && audioObject.IsPaused())))
				{
					playing.Add(audioObject);
				}
			}
		}
		return playing.ToArray();
	}

	/// <summary>
	/// Every object that is playing, and the paused ones too if includePausedAudio.
	/// </summary>
	public static AudioObject[] GetPlayingAudioObjects(bool includePausedAudio)
	{
		List<AudioObject> playing = new List<AudioObject>();
		AudioController controller = Instance;
		if (controller != null)
		{
			foreach (AudioObject audioObject in controller.ActiveObjects())
			{
				if (audioObject.IsPlaying() || (includePausedAudio && audioObject.IsPaused()))
				{
					playing.Add(audioObject);
				}
			}
		}
		return playing.ToArray();
	}

	public static float GetGlobalVolume()
	{
		AudioController controller = Instance;
		if (controller == null)
		{
			return 1.0f;
		}
		return controller.Volume;
	}

	public static AudioItem GetAudioItem(string audioID)
	{
		AudioController controller = Instance;
		if (controller == null)
		{
			return null;
		}
		AudioItem item = controller.FindItem(audioID);
		if (item == null)
		{
			Debug.LogWarning("AudioController: no audio item named \"" + audioID + "\"");
		}
		return item;
	}

	private static AudioObject PlayAt(string audioID, Transform parentObj, bool atPosition, Vector3 worldPosition,
		float volume, float delay, float startTime)
	{
		AudioController controller = Instance;
		if (controller == null)
		{
			Debug.LogWarning("AudioController: no AudioController to play \"" + audioID + "\"");
			return null;
		}
		return controller.PlayItem(audioID, parentObj, atPosition, worldPosition, volume, delay, startTime);
	}

	private AudioObject PlayItem(string audioID, Transform parentObj, bool atPosition, Vector3 worldPosition,
		float volume, float delay, float startTime)
	{
		AudioItem item = FindItem(audioID);
		if (item == null)
		{
			Debug.LogWarning("AudioController: no audio item named \"" + audioID + "\"");
			return null;
		}
		if (DisableAudio)
		{
			return null;
		}

		// A call too soon after the last play of the item is ignored.
		if (item.MinTimeBetweenPlayCalls > 0.0f && Time.realtimeSinceStartup - item.m_lastPlayTime < item.MinTimeBetweenPlayCalls)
		{
			return null;
		}
		item.m_lastPlayTime = Time.realtimeSinceStartup;

		// Past the item's limit the oldest instance makes way.
		if (item.MaxInstanceCount > 0)
		{
			List<AudioObject> instances = new List<AudioObject>();
			foreach (AudioObject audioObject in ActiveObjects())
			{
				if (audioObject.Item == item)
				{
					instances.Add(audioObject);
				}
			}
			instances.Sort((a, b) => a.PlaySerial.CompareTo(b.PlaySerial));
			for (int i = 0; i <= instances.Count - item.MaxInstanceCount; i++)
			{
				instances[i].Stop();
			}
		}

		AudioObject created = TakeAudioObject(item);
		Transform parent = parentObj != null ? parentObj : transform;
		created.transform.parent = parent;
		if (atPosition)
		{
			created.transform.position = worldPosition;
		}
		else
		{
			created.transform.localPosition = Vector3.zero;
		}
		created.Begin(item, volume * item.Volume, delay, startTime, ++m_playSerial);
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
			AudioObject reused = pooled.GetComponent<AudioObject>();
			if (reused != null)
			{
				return reused;
			}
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
	/// The objects in use now (not in the pool), dropping any destroyed with what they were
	/// attached to.
	/// </summary>
	private List<AudioObject> ActiveObjects()
	{
		m_audioObjects.RemoveAll(o => o == null);
		List<AudioObject> active = new List<AudioObject>();
		foreach (AudioObject audioObject in m_audioObjects)
		{
			if (audioObject.IsActiveInstance())
			{
				active.Add(audioObject);
			}
		}
		return active;
	}

	private AudioItem FindItem(string audioID)
	{
		BuildTables();
		AudioItem item = null;
		if (audioID != null)
		{
			m_items.TryGetValue(audioID, out item);
		}
		return item;
	}

	private void BuildTables()
	{
		if (m_items != null)
		{
			return;
		}
		m_items = new Dictionary<string, AudioItem>();
		m_categories = new Dictionary<string, AudioCategory>();
		if (AudioCategories == null)
		{
			return;
		}
		// Each controller works on its own copies, so volumes it changes never reach the prefab
		// or another controller.
		AudioCategories = System.Array.ConvertAll(AudioCategories, CopyCategory);
		foreach (AudioCategory audioCategory in AudioCategories)
		{
			if (audioCategory == null || audioCategory.Name == null)
			{
				continue;
			}
			audioCategory.m_controller = this;
			m_categories[audioCategory.Name] = audioCategory;
			if (audioCategory.AudioItems == null)
			{
				continue;
			}
			foreach (AudioItem item in audioCategory.AudioItems)
			{
				if (item == null || item.Name == null)
				{
					continue;
				}
				item.m_category = audioCategory;
				if (m_items.ContainsKey(item.Name))
				{
					Debug.LogWarning("AudioController: audio item \"" + item.Name + "\" is listed twice; the first one is used.");
					continue;
				}
				m_items.Add(item.Name, item);
			}
		}
	}

	private static AudioCategory CopyCategory(AudioCategory source)
	{
		if (source == null)
		{
			return null;
		}
		AudioCategory copy = new AudioCategory();
		copy.Name = source.Name;
		copy.Volume = source.Volume;
		if (source.AudioItems != null)
		{
			copy.AudioItems = System.Array.ConvertAll(source.AudioItems, CopyItem);
		}
		return copy;
	}

	private static AudioItem CopyItem(AudioItem source)
	{
		if (source == null)
		{
			return null;
		}
		AudioItem copy = new AudioItem();
		copy.Name = source.Name;
		copy.Clip = source.Clip;
		copy.Volume = source.Volume;
		copy.Loop = source.Loop;
		copy.MaxInstanceCount = source.MaxInstanceCount;
		copy.MinTimeBetweenPlayCalls = source.MinTimeBetweenPlayCalls;
		return copy;
	}
}

// Stand-in for the audio toolkit's AudioItem (a playable sound: clip, volume, loop, instance limit and least time between plays), written for this project's callers.
using System;
using UnityEngine;

[Serializable]
public class AudioItem
{
	public string Name;

	public AudioClip Clip;

	public float Volume = 1.0f;

	public bool Loop = false;

	// How many objects of this item may play at once; 0 means no limit. Playing one more stops
	// the oldest.
	public int MaxInstanceCount = 0;

	// Seconds after a play of this item during which further play calls are ignored.
	public float MinTimeBetweenPlayCalls = 0.0f;

	[NonSerialized]
	internal float m_lastPlayTime = float.NegativeInfinity;

	[NonSerialized]
	internal AudioCategory m_category;
}

// Stand-in for the audio toolkit's AudioItem (a playable sound: clip, volume, loop and instance limit), written for this project's callers.
using System;
using UnityEngine;

[Serializable]
public class AudioItem
{
	public string Name;

	public AudioClip Clip;

	public float Volume = 1.0f;

	public bool Loop = false;

	/// <summary>
	/// How many objects of this item may play at once; 0 means no limit. Playing one more stops
	/// the oldest.
	/// </summary>
	public int MaxInstanceCount = 0;

	[NonSerialized]
	internal AudioCategory m_category;
}

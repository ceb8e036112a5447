// Stand-in for the audio toolkit's AudioCategory (a named group of audio items sharing a volume), written for this project's callers.
using System;

[Serializable]
public class AudioCategory
{
	public string Name;

	/// <summary>
	/// Scales the volume of every item in the category.
	/// </summary>
	public float Volume = 1.0f;

	public AudioItem[] AudioItems;

	[NonSerialized]
	internal AudioController m_controller;
}

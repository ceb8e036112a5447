// Stand-in for the audio toolkit's AudioCategory (a named group of audio items sharing a volume), written for this project's callers.
using System;

[Serializable]
public class AudioCategory
{
	public string Name;

	// Scales the volume of every item in the category.
	public float Volume = 1.0f;

	public AudioItem[] AudioItems;
}

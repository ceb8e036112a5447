// Stand-in for the engine's AudioListener (UnityEngine), written for this project's callers.
namespace UnityEngine
{
	public sealed class AudioListener : Behaviour
	{
		static float s_Volume = 1f;

		public static float volume
		{
			get { return s_Volume; }
			set { s_Volume = Mathf.Clamp01(value); }
		}

		// While set, no AudioSource advances.
		public static bool pause { get; set; }
	}
}

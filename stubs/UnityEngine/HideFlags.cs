// Stand-in for the engine's HideFlags enum (UnityEngine), written for this project's callers.
namespace UnityEngine
{
	[System.Flags]
	public enum HideFlags
	{
		None = 0
	}
}

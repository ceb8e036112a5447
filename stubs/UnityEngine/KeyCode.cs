// Stand-in for the engine's KeyCode enum (UnityEngine), written for this project's callers.
namespace UnityEngine
{
	// Escape (the back key) is the one the game reads; any key down counts for Input.anyKeyDown.
	public enum KeyCode
	{
		Return = 13,
		Escape = 27,
		Space = 32
	}
}

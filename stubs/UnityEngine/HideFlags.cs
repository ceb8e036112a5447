// Stand-in for the engine's HideFlags and SendMessageOptions enums (UnityEngine), written for this project's callers.
namespace UnityEngine
{
	[System.Flags]
	public enum HideFlags
	{
		None = 0,
		HideInHierarchy = 1,
		HideInInspector = 2,
		DontSave = 4,
		NotEditable = 8,
		HideAndDontSave = 13
	}

	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}
}

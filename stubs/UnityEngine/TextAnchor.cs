// Stand-in for the engine's TextAnchor (UnityEngine), written for this project's callers.
namespace UnityEngine
{
	public enum TextAnchor
	{
		UpperLeft = 0,
		UpperCenter = 1
	}
}

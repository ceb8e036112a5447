// Stand-in for the engine's TextureFormat (UnityEngine), written for this project's callers.
namespace UnityEngine
{
	public enum TextureFormat
	{
		RGB24 = 3,
		ARGB32 = 5
	}
}

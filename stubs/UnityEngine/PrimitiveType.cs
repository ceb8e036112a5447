// Stand-in for the engine's PrimitiveType (UnityEngine), written for this project's callers.
namespace UnityEngine
{
	public enum PrimitiveType
	{
		Cube = 3
	}
}

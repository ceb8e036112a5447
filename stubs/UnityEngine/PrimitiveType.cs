// Stand-in for the engine's PrimitiveType (UnityEngine), written for this project's callers.
namespace UnityEngine
{
	public enum PrimitiveType
	{
		Sphere = 0,
		Capsule = 1,
		Cylinder = 2,
		Cube = 3,
		Plane = 4,
		Quad = 5
	}
}

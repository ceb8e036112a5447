// Stand-in for the engine's ContactPoint (UnityEngine), written for this project's callers.
namespace UnityEngine
{
	// What the collision handlers read; nothing generates contacts here.
	public struct ContactPoint
	{
		public Vector3 point { get; }
		public Vector3 normal { get; }
		public Collider otherCollider { get; }
	}
}

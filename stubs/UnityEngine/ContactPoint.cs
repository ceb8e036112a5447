// Stand-in for the engine's ContactPoint (UnityEngine), written for this project's callers.
namespace UnityEngine
{
	// The normal points away from the other collider, towards the receiver.
	public struct ContactPoint
	{
		internal ContactPoint(Vector3 point, Vector3 normal, Collider otherCollider)
		{
			this.point = point;
			this.normal = normal;
			this.otherCollider = otherCollider;
		}

		public Vector3 point { get; }
		public Vector3 normal { get; }
		public Collider otherCollider { get; }
	}
}

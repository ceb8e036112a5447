// Stand-in for the engine's ContactPoint (UnityEngine), written for this project's callers.
namespace UnityEngine
{
	// Holds what it is given; nothing generates contacts here.
	public struct ContactPoint
	{
		Vector3 m_Point;
		Vector3 m_Normal;
		Collider m_ThisCollider;
		Collider m_OtherCollider;

		public ContactPoint(Vector3 point, Vector3 normal, Collider thisCollider, Collider otherCollider)
		{
			m_Point = point;
			m_Normal = normal;
			m_ThisCollider = thisCollider;
			m_OtherCollider = otherCollider;
		}

		public Vector3 point { get { return m_Point; } }
		public Vector3 normal { get { return m_Normal; } }
		public Collider thisCollider { get { return m_ThisCollider; } }
		public Collider otherCollider { get { return m_OtherCollider; } }
	}
}

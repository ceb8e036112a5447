// Stand-in for the engine's RaycastHit (UnityEngine), written for this project's callers.
namespace UnityEngine
{
	public struct RaycastHit
	{
		Vector3 m_Point;
		Vector3 m_Normal;
		float m_Distance;
		int m_TriangleIndex;
		Collider m_Collider;

		public Vector3 point { get { return m_Point; } internal set { m_Point = value; } }
		public Vector3 normal { get { return m_Normal; } internal set { m_Normal = value; } }
		public float distance { get { return m_Distance; } set { m_Distance = value; } }

		// Index of the hit triangle in a MeshCollider's mesh, -1 for other colliders.
		public int triangleIndex { get { return m_TriangleIndex; } internal set { m_TriangleIndex = value; } }

		public Collider collider { get { return m_Collider; } internal set { m_Collider = value; } }
	}
}

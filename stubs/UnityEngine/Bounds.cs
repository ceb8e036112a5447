// Stand-in for the engine's Bounds (UnityEngine), written for this project's callers.
namespace UnityEngine
{
	// An axis-aligned box.
	public struct Bounds
	{
		Vector3 m_Center;
		Vector3 m_Extents;

		public Bounds(Vector3 center, Vector3 size)
		{
			m_Center = center;
			m_Extents = size * 0.5f;
		}

		/// <summary>
		/// Read-only here, unlike Unity, where center, size, extents, min and max also have
		/// setters.
		/// </summary>
		public Vector3 center { get { return m_Center; } }
		public Vector3 size { get { return m_Extents * 2f; } }
		public Vector3 extents { get { return m_Extents; } }
		public Vector3 min { get { return m_Center - m_Extents; } }
		public Vector3 max { get { return m_Center + m_Extents; } }

		void SetMinMax(Vector3 min, Vector3 max)
		{
			m_Extents = (max - min) * 0.5f;
			m_Center = min + m_Extents;
		}

		public void Encapsulate(Vector3 point)
		{
			SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point));
		}

		public bool Intersects(Bounds bounds)
		{
			Vector3 a0 = min, a1 = max, b0 = bounds.min, b1 = bounds.max;
			return a0.x <= b1.x && a1.x >= b0.x && a0.y <= b1.y && a1.y >= b0.y && a0.z <= b1.z && a1.z >= b0.z;
		}
	}
}

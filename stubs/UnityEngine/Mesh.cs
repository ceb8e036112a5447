// Stand-in for the engine's Mesh (UnityEngine), written for this project's callers.
using System.Collections.Generic;

namespace UnityEngine
{
	// Geometry held in arrays; getters hand out copies as the engine does.
	public sealed class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		Color[] m_Colors = new Color[0];
		List<int[]> m_SubMeshes = new List<int[]>() { new int[0] };
		Bounds m_Bounds;

		public Vector3[] vertices
		{
			get { return (Vector3[])m_Vertices.Clone(); }
			set
			{
				m_Vertices = (Vector3[])value.Clone();
				RecalculateBounds();
			}
		}

		public Color[] colors
		{
			get { return (Color[])m_Colors.Clone(); }
			set { m_Colors = (Color[])value.Clone(); }
		}

		// All submeshes' triangles, in submesh order.
		public int[] triangles
		{
			get { return (int[])HostTriangles.Clone(); }
			set
			{
				// No check here that the length is a multiple of three or that each index is below
				// vertexCount; Unity rejects such an array with an error.
				m_SubMeshes = new List<int[]>() { (int[])value.Clone() };
				RecalculateBounds();
			}
		}

		public int vertexCount
		{
			get { return m_Vertices.Length; }
		}

		public int subMeshCount
		{
			get { return m_SubMeshes.Count; }
			set
			{
				while (m_SubMeshes.Count < value)
				{
					m_SubMeshes.Add(new int[0]);
				}
				while (m_SubMeshes.Count > value && m_SubMeshes.Count > 1)
				{
					m_SubMeshes.RemoveAt(m_SubMeshes.Count - 1);
				}
			}
		}

		public void SetTriangles(int[] triangles, int submesh)
		{
			m_SubMeshes[submesh] = (int[])triangles.Clone();
			RecalculateBounds();
		}

		public int[] GetTriangles(int submesh)
		{
			return (int[])m_SubMeshes[submesh].Clone();
		}

		public Bounds bounds
		{
			get { return m_Bounds; }
		}

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0)
			{
				m_Bounds = new Bounds(Vector3.zero, Vector3.zero);
				return;
			}
			Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
			for (int i = 1; i < m_Vertices.Length; i++)
			{
				b.Encapsulate(m_Vertices[i]);
			}
			m_Bounds = b;
		}

		// Without copying, for the engine's own readers (raycasts).
		internal Vector3[] HostVertices
		{
			get { return m_Vertices; }
		}

		internal int[] HostTriangles
		{
			get
			{
				if (m_SubMeshes.Count == 1)
				{
					return m_SubMeshes[0];
				}
				List<int> all = new List<int>();
				foreach (int[] sub in m_SubMeshes)
				{
					all.AddRange(sub);
				}
				return all.ToArray();
			}
		}
	}
}

// Stand-in for the engine's Mesh (UnityEngine), written for this project's callers.
using System.Collections.Generic;

namespace UnityEngine
{
	// Geometry held in arrays; getters hand out copies as the engine does.
	public sealed class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		Vector3[] m_Normals = new Vector3[0];
		Vector2[] m_Uv = new Vector2[0];
		Color[] m_Colors = new Color[0];
		List<int[]> m_SubMeshes = new List<int[]>() { new int[0] };
		Bounds m_Bounds;

		public Mesh()
		{
		}

		public Vector3[] vertices
		{
			get { return (Vector3[])m_Vertices.Clone(); }
			set
			{
				m_Vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0];
				RecalculateBounds();
			}
		}

		public Vector3[] normals
		{
			get { return (Vector3[])m_Normals.Clone(); }
			set { m_Normals = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
		}

		public Vector2[] uv
		{
			get { return (Vector2[])m_Uv.Clone(); }
			set { m_Uv = value != null ? (Vector2[])value.Clone() : new Vector2[0]; }
		}

		public Color[] colors
		{
			get { return (Color[])m_Colors.Clone(); }
			set { m_Colors = value != null ? (Color[])value.Clone() : new Color[0]; }
		}

		// All submeshes' triangles, in submesh order.
		public int[] triangles
		{
			get { return (int[])HostTriangles.Clone(); }
			set
			{
				m_SubMeshes = new List<int[]>() { value != null ? (int[])value.Clone() : new int[0] };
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
			set { m_Bounds = value; }
		}

		public void Clear()
		{
			m_Vertices = new Vector3[0];
			m_Normals = new Vector3[0];
			m_Uv = new Vector2[0];
			m_Colors = new Color[0];
			m_SubMeshes = new List<int[]>() { new int[0] };
			m_Bounds = new Bounds(Vector3.zero, Vector3.zero);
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

		// Area-weighted face normals summed at each vertex (the engine's winding: Cross(b - a, c - a)).
		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[m_Vertices.Length];
			int[] tris = HostTriangles;
			for (int i = 0; i + 2 < tris.Length; i += 3)
			{
				Vector3 a = m_Vertices[tris[i]];
				Vector3 face = Vector3.Cross(m_Vertices[tris[i + 1]] - a, m_Vertices[tris[i + 2]] - a);
				n[tris[i]] += face;
				n[tris[i + 1]] += face;
				n[tris[i + 2]] += face;
			}
			for (int i = 0; i < n.Length; i++)
			{
				n[i] = n[i].normalized;
			}
			m_Normals = n;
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

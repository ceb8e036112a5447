// Stand-in for the engine's Renderer (UnityEngine), written for this project's callers.
namespace UnityEngine
{
	// Holds its materials and flags; draws nothing.
	public class Renderer : Component
	{
		bool m_Enabled = true;
		bool m_CastShadows = true;
		bool m_ReceiveShadows = true;
		Material[] m_Materials = new Material[0];

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		public bool castShadows
		{
			get { return m_CastShadows; }
			set { m_CastShadows = value; }
		}

		public bool receiveShadows
		{
			get { return m_ReceiveShadows; }
			set { m_ReceiveShadows = value; }
		}

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set
			{
				if (m_Materials.Length == 0)
				{
					m_Materials = new Material[1];
				}
				m_Materials[0] = value;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set
			{
				m_Materials = (Material[])value.Clone();
			}
		}

		// The renderer's own copy of its first material, made on first use as the engine does.
		public Material material
		{
			get
			{
				if (m_Materials.Length == 0)
				{
					m_Materials = new Material[1];
				}
				return Instance(0);
			}
			set
			{
				sharedMaterial = value;
			}
		}

		public Material[] materials
		{
			get
			{
				Material[] result = new Material[m_Materials.Length];
				for (int i = 0; i < m_Materials.Length; i++)
				{
					result[i] = Instance(i);
				}
				return result;
			}
			set
			{
				sharedMaterials = value;
			}
		}

		// A copy this renderer made is its own; any other material (shared, or another renderer's
		// copy after Instantiate) is copied first.
		Material Instance(int i)
		{
			Material source = m_Materials[i];
			if (source == null || !ReferenceEquals(source.HostOwner, this))
			{
				Material copy = source != null ? new Material(source) : new Material();
				copy.name = (source != null ? source.name : "Default") + " (Instance)";
				copy.HostOwner = this;
				m_Materials[i] = copy;
			}
			return m_Materials[i];
		}

		// World-space box around what the renderer draws.
		public Bounds bounds
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				if (filter != null && filter.sharedMesh != null && filter.sharedMesh.vertexCount > 0)
				{
					Bounds local = filter.sharedMesh.bounds;
					return Collider.HostBoundsOfLocalBox(transform, local.center, local.size);
				}
				return new Bounds(transform.position, Vector3.zero);
			}
		}
	}
}

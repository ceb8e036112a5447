// Stand-in for the engine's Collider (UnityEngine), written for this project's callers.
namespace UnityEngine
{
	public class Collider : Component
	{
		bool m_Enabled = true;
		bool m_IsTrigger;
		PhysicMaterial m_Material;

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		public bool isTrigger
		{
			get { return m_IsTrigger; }
			set { m_IsTrigger = value; }
		}

		// The collider's own copy of its material, made on first use as the engine does, so that
		// changing it leaves the shared material alone.
		public PhysicMaterial material
		{
			get
			{
				if (m_Material == null || !ReferenceEquals(m_Material.HostOwner, this))
				{
					PhysicMaterial copy = m_Material != null ? m_Material.HostCopy() : new PhysicMaterial();
					copy.name = (m_Material != null ? m_Material.name : "Default") + " (Instance)";
					copy.HostOwner = this;
					m_Material = copy;
				}
				return m_Material;
			}
			set { m_Material = value; }
		}

		// The rigidbody on this object or the nearest parent that has one.
		public Rigidbody attachedRigidbody
		{
			get
			{
				Transform t = transform;
				while (t != null)
				{
					Rigidbody body = t.GetComponent<Rigidbody>();
					if (body != null)
					{
						return body;
					}
					t = t.parent;
				}
				return null;
			}
		}

		// World-space axis-aligned bounds; empty for an inactive object or a disabled collider.
		public Bounds bounds
		{
			get
			{
				if (!HostLive)
				{
					return new Bounds(Vector3.zero, Vector3.zero);
				}
				return HostWorldBounds();
			}
		}

		internal bool HostLive
		{
			get { return this && m_Enabled && gameObject.activeInHierarchy; }
		}

		internal virtual Bounds HostWorldBounds()
		{
			return new Bounds(transform.position, Vector3.zero);
		}

		// Bounds in the local space of the given transform (for mass properties).
		internal virtual Bounds HostLocalBounds()
		{
			return new Bounds(Vector3.zero, Vector3.zero);
		}

		// Nearest hit of the ray within maxDistance, or false. Rays that start inside a solid are not hits.
		internal virtual bool HostRaycast(Vector3 origin, Vector3 direction, float maxDistance, ref RaycastHit hit)
		{
			return false;
		}

		internal static Bounds HostBoundsOfLocalBox(Transform t, Vector3 center, Vector3 size)
		{
			Matrix4x4 m = t.localToWorldMatrix;
			Vector3 e = size * 0.5f;
			Bounds b = new Bounds(m.MultiplyPoint3x4(center), Vector3.zero);
			for (int i = 0; i < 8; i++)
			{
				Vector3 corner = new Vector3(
					center.x + ((i & 1) != 0 ? e.x : -e.x),
					center.y + ((i & 2) != 0 ? e.y : -e.y),
					center.z + ((i & 4) != 0 ? e.z : -e.z));
				b.Encapsulate(m.MultiplyPoint3x4(corner));
			}
			return b;
		}

		// A normal given in the local space of the matrix's inverse, carried to world space.
		internal static Vector3 HostNormalToWorld(Matrix4x4 worldToLocal, Vector3 n)
		{
			Vector3 w = new Vector3(
				worldToLocal.m00 * n.x + worldToLocal.m10 * n.y + worldToLocal.m20 * n.z,
				worldToLocal.m01 * n.x + worldToLocal.m11 * n.y + worldToLocal.m21 * n.z,
				worldToLocal.m02 * n.x + worldToLocal.m12 * n.y + worldToLocal.m22 * n.z);
			return w.normalized;
		}
	}
}

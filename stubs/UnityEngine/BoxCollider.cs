// Stand-in for the engine's BoxCollider (UnityEngine), written for this project's callers.
using System;

namespace UnityEngine
{
	// An oriented box: center and size in the object's local space.
	public class BoxCollider : Collider
	{
		bool m_Sized;
		Vector3 m_Center;
		Vector3 m_Size;

		public Vector3 center
		{
			get { FitToMesh(); return m_Center; }
			set { FitToMesh(); m_Center = value; }
		}

		public Vector3 size
		{
			get { FitToMesh(); return m_Size; }
			set { FitToMesh(); m_Size = value; }
		}

		// Half the size (the older name the project still uses).
		public Vector3 extents
		{
			get { return size * 0.5f; }
		}

		// As the engine does when the collider is added: fit the object's mesh, or a unit cube.
		void FitToMesh()
		{
			if (m_Sized)
			{
				return;
			}
			m_Sized = true;
			m_Center = Vector3.zero;
			m_Size = Vector3.one;
			MeshFilter filter = GetComponent<MeshFilter>();
			if (filter != null && filter.sharedMesh != null && filter.sharedMesh.vertexCount > 0)
			{
				Bounds b = filter.sharedMesh.bounds;
				m_Center = b.center;
				m_Size = b.size;
			}
		}

		internal override Bounds HostWorldBounds()
		{
			return HostBoundsOfLocalBox(transform, center, size);
		}

		internal override Bounds HostLocalBounds()
		{
			return new Bounds(center, size);
		}

		internal override bool HostRaycast(Vector3 origin, Vector3 direction, float maxDistance, ref RaycastHit hit)
		{
			Matrix4x4 toLocal = transform.worldToLocalMatrix;
			Vector3 o = toLocal.MultiplyPoint3x4(origin);
			Vector3 d = toLocal.MultiplyVector(direction);
			Vector3 lo = center - size * 0.5f;
			Vector3 hi = center + size * 0.5f;
			float tNear = float.NegativeInfinity;
			float tFar = float.PositiveInfinity;
			int axisNear = -1;
			float signNear = 0f;
			for (int axis = 0; axis < 3; axis++)
			{
				float oa = axis == 0 ? o.x : (axis == 1 ? o.y : o.z);
				float da = axis == 0 ? d.x : (axis == 1 ? d.y : d.z);
				float la = axis == 0 ? lo.x : (axis == 1 ? lo.y : lo.z);
				float ha = axis == 0 ? hi.x : (axis == 1 ? hi.y : hi.z);
				if (Math.Abs(da) < 1E-12f)
				{
					if (oa < la || oa > ha)
					{
						return false;
					}
					continue;
				}
				float t1 = (la - oa) / da;
				float t2 = (ha - oa) / da;
				float s = -1f;
				if (t1 > t2)
				{
					float tmp = t1;
					t1 = t2;
					t2 = tmp;
					s = 1f;
				}
				if (t1 > tNear)
				{
					tNear = t1;
					axisNear = axis;
					signNear = s;
				}
				if (t2 < tFar)
				{
					tFar = t2;
				}
				if (tNear > tFar)
				{
					return false;
				}
			}
			// The local direction keeps the world length, so t is the world distance.
			if (axisNear < 0 || tNear < 0f || tNear > maxDistance)
			{
				return false;
			}
			Vector3 n = new Vector3(axisNear == 0 ? signNear : 0f, axisNear == 1 ? signNear : 0f, axisNear == 2 ? signNear : 0f);
			hit.point = origin + direction * tNear;
			hit.normal = HostNormalToWorld(toLocal, n);
			hit.distance = tNear;
			hit.triangleIndex = -1;
			hit.collider = this;
			return true;
		}
	}
}

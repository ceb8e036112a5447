// Stand-in for the engine's SphereCollider (UnityEngine), written for this project's callers.
using System;

namespace UnityEngine
{
	public class SphereCollider : Collider
	{
		Vector3 m_Center = Vector3.zero;
		float m_Radius = 0.5f;

		public Vector3 center
		{
			get { return m_Center; }
			set { m_Center = value; }
		}

		public float radius
		{
			get { return m_Radius; }
			set { m_Radius = value; }
		}

		float WorldRadius()
		{
			Vector3 s = transform.lossyScale;
			return m_Radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
		}

		internal override Bounds HostWorldBounds()
		{
			float r = WorldRadius();
			return new Bounds(transform.TransformPoint(m_Center), new Vector3(r, r, r) * 2f);
		}

		internal override Bounds HostLocalBounds()
		{
			return new Bounds(m_Center, Vector3.one * (m_Radius * 2f));
		}

		internal override bool HostRaycast(Vector3 origin, Vector3 direction, float maxDistance, ref RaycastHit hit)
		{
			Vector3 c = transform.TransformPoint(m_Center);
			float r = WorldRadius();
			Vector3 oc = origin - c;
			float b = Vector3.Dot(oc, direction);
			float cc = Vector3.Dot(oc, oc) - r * r;
			if (cc <= 0f)
			{
				return false;
			}
			float disc = b * b - cc;
			if (disc < 0f)
			{
				return false;
			}
			float t = -b - (float)Math.Sqrt(disc);
			if (t < 0f || t > maxDistance)
			{
				return false;
			}
			hit.point = origin + direction * t;
			hit.normal = (hit.point - c).normalized;
			hit.distance = t;
			hit.triangleIndex = -1;
			hit.collider = this;
			return true;
		}
	}
}

// Stand-in for the engine's CapsuleCollider (UnityEngine), written for this project's callers.
using System;

namespace UnityEngine
{
	// A capsule about a local axis (direction 0 = x, 1 = y, 2 = z): height end to end, radius round.
	public class CapsuleCollider : Collider
	{
		Vector3 m_Center = Vector3.zero;
		float m_Radius = 0.5f;
		float m_Height = 2f;
		int m_Direction = 1;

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

		public float height
		{
			get { return m_Height; }
			set { m_Height = value; }
		}

		public int direction
		{
			get { return m_Direction; }
			set { m_Direction = value; }
		}

		Vector3 LocalSize()
		{
			float d = m_Radius * 2f;
			float h = Math.Max(m_Height, d);
			return new Vector3(m_Direction == 0 ? h : d, m_Direction == 1 ? h : d, m_Direction == 2 ? h : d);
		}

		internal override Bounds HostWorldBounds()
		{
			return HostBoundsOfLocalBox(transform, m_Center, LocalSize());
		}

		internal override Bounds HostLocalBounds()
		{
			return new Bounds(m_Center, LocalSize());
		}

		// World-space end points of the core segment and the world radius.
		void WorldShape(out Vector3 a, out Vector3 b, out float r)
		{
			Vector3 s = transform.lossyScale;
			float ax = Math.Abs(m_Direction == 0 ? s.x : (m_Direction == 1 ? s.y : s.z));
			float r0 = m_Direction == 0 ? Math.Max(Math.Abs(s.y), Math.Abs(s.z)) : (m_Direction == 1 ? Math.Max(Math.Abs(s.x), Math.Abs(s.z)) : Math.Max(Math.Abs(s.x), Math.Abs(s.y)));
			r = m_Radius * r0;
			Vector3 axis = new Vector3(m_Direction == 0 ? 1f : 0f, m_Direction == 1 ? 1f : 0f, m_Direction == 2 ? 1f : 0f);
			Vector3 c = transform.TransformPoint(m_Center);
			Vector3 worldAxis = (transform.rotation * axis).normalized;
			float half = Math.Max(0f, m_Height * ax * 0.5f - r);
			a = c - worldAxis * half;
			b = c + worldAxis * half;
		}

		internal override bool HostRaycast(Vector3 origin, Vector3 direction, float maxDistance, ref RaycastHit hit)
		{
			Vector3 a, b;
			float r;
			WorldShape(out a, out b, out r);
			Vector3 ab = b - a;
			float abLen2 = ab.sqrMagnitude;
			// Starting inside is not a hit.
			if (DistanceToSegment(origin, a, ab, abLen2) <= r)
			{
				return false;
			}
			float best = float.PositiveInfinity;
			Vector3 bestNormal = Vector3.zero;
			// The side of the cylinder.
			if (abLen2 > 1E-12f)
			{
				Vector3 ao = origin - a;
				float dAb = Vector3.Dot(direction, ab) / abLen2;
				float oAb = Vector3.Dot(ao, ab) / abLen2;
				Vector3 dp = direction - ab * dAb;
				Vector3 op = ao - ab * oAb;
				float qa = Vector3.Dot(dp, dp);
				float qb = 2f * Vector3.Dot(dp, op);
				float qc = Vector3.Dot(op, op) - r * r;
				float disc = qb * qb - 4f * qa * qc;
				if (qa > 1E-12f && disc >= 0f)
				{
					float t = (-qb - (float)Math.Sqrt(disc)) / (2f * qa);
					float along = oAb + t * dAb;
					if (t >= 0f && along >= 0f && along <= 1f)
					{
						best = t;
						Vector3 p = origin + direction * t;
						bestNormal = (p - (a + ab * along)).normalized;
					}
				}
			}
			// The two end caps.
			foreach (Vector3 end in new Vector3[] { a, b })
			{
				Vector3 oc = origin - end;
				float sb = Vector3.Dot(oc, direction);
				float sc = Vector3.Dot(oc, oc) - r * r;
				float sd = sb * sb - sc;
				if (sd < 0f)
				{
					continue;
				}
				float t = -sb - (float)Math.Sqrt(sd);
				if (t >= 0f && t < best)
				{
					best = t;
					bestNormal = (origin + direction * t - end).normalized;
				}
			}
			if (best > maxDistance)
			{
				return false;
			}
			hit.point = origin + direction * best;
			hit.normal = bestNormal;
			hit.distance = best;
			hit.triangleIndex = -1;
			hit.collider = this;
			return true;
		}

		static float DistanceToSegment(Vector3 p, Vector3 a, Vector3 ab, float abLen2)
		{
			float t = abLen2 > 1E-12f ? Mathf.Clamp01(Vector3.Dot(p - a, ab) / abLen2) : 0f;
			return (p - (a + ab * t)).magnitude;
		}
	}
}

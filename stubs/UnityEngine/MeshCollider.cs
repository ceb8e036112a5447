// Stand-in for the engine's MeshCollider (UnityEngine), written for this project's callers.
using System;

namespace UnityEngine
{
	// Raycasts test the mesh's triangles in world space; both sides of a triangle are hit.
	public class MeshCollider : Collider
	{
		bool m_MeshSet;
		Mesh m_SharedMesh;
		bool m_Convex;
		bool m_SmoothSphereCollisions;

		// As the engine does when the collider is added: the object's own mesh unless one is given.
		public Mesh sharedMesh
		{
			get
			{
				// Until a mesh is assigned, this follows the filter's current mesh on each call;
				// Unity takes the filter's mesh once, when the collider is added.
				if (!m_MeshSet)
				{
					MeshFilter filter = GetComponent<MeshFilter>();
					return filter != null ? filter.sharedMesh : null;
				}
				return m_SharedMesh;
			}
			set
			{
				m_MeshSet = true;
				m_SharedMesh = value;
			}
		}

		public bool convex
		{
			get { return m_Convex; }
			set { m_Convex = value; }
		}

		public bool smoothSphereCollisions
		{
			get { return m_SmoothSphereCollisions; }
			set { m_SmoothSphereCollisions = value; }
		}

		internal override Bounds HostWorldBounds()
		{
			Mesh mesh = sharedMesh;
			if (mesh == null || mesh.vertexCount == 0)
			{
				return new Bounds(transform.position, Vector3.zero);
			}
			Bounds local = mesh.bounds;
			return HostBoundsOfLocalBox(transform, local.center, local.size);
		}

		internal override Bounds HostLocalBounds()
		{
			Mesh mesh = sharedMesh;
			return mesh != null ? mesh.bounds : new Bounds(Vector3.zero, Vector3.zero);
		}

		internal override bool HostRaycast(Vector3 origin, Vector3 direction, float maxDistance, ref RaycastHit hit)
		{
			Mesh mesh = sharedMesh;
			if (mesh == null)
			{
				return false;
			}
			// Edits to the mesh show on the next ray here; Unity needs sharedMesh set again before
			// the collider sees them.
			Vector3[] vertices = mesh.HostVertices;
			int[] triangles = mesh.HostTriangles;
			if (vertices.Length == 0 || triangles.Length < 3)
			{
				return false;
			}
			Matrix4x4 toWorld = transform.localToWorldMatrix;
			Vector3[] world = new Vector3[vertices.Length];
			for (int i = 0; i < vertices.Length; i++)
			{
				world[i] = toWorld.MultiplyPoint3x4(vertices[i]);
			}
			float best = maxDistance;
			int bestTriangle = -1;
			for (int tri = 0; tri + 2 < triangles.Length; tri += 3)
			{
				Vector3 a = world[triangles[tri]];
				Vector3 e1 = world[triangles[tri + 1]] - a;
				Vector3 e2 = world[triangles[tri + 2]] - a;
				Vector3 p = Vector3.Cross(direction, e2);
				float det = Vector3.Dot(e1, p);
				if (Math.Abs(det) < 1E-12f)
				{
					continue;
				}
				float inv = 1f / det;
				Vector3 s = origin - a;
				float u = Vector3.Dot(s, p) * inv;
				if (u < 0f || u > 1f)
				{
					continue;
				}
				Vector3 q = Vector3.Cross(s, e1);
				float v = Vector3.Dot(direction, q) * inv;
				if (v < 0f || u + v > 1f)
				{
					continue;
				}
				float t = Vector3.Dot(e2, q) * inv;
				if (t < 0f || t > best)
				{
					continue;
				}
				best = t;
				bestTriangle = tri / 3;
			}
			if (bestTriangle < 0)
			{
				return false;
			}
			Vector3 a0 = world[triangles[bestTriangle * 3]];
			Vector3 n = Vector3.Cross(world[triangles[bestTriangle * 3 + 1]] - a0, world[triangles[bestTriangle * 3 + 2]] - a0).normalized;
			if (Vector3.Dot(n, direction) > 0f)
			{
				n = -n;
			}
			hit.point = origin + direction * best;
			hit.normal = n;
			hit.distance = best;
			hit.triangleIndex = bestTriangle;
			hit.collider = this;
			return true;
		}
	}
}

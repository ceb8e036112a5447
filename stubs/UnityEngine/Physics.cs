// Stand-in for the engine's Physics (UnityEngine), written for this project's callers.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Physics
	{
		const int DefaultRaycastLayers = -5;
		static readonly Vector3 s_DefaultGravity = new Vector3(0f, -9.81f, 0f);
		static Vector3 s_Gravity = s_DefaultGravity;

		// Trigger pairs overlapping after the last step (older collider first), in the order they began.
		static List<KeyValuePair<Collider, Collider>> s_TriggerPairs = new List<KeyValuePair<Collider, Collider>>();
		// Solid pairs touching after the last step, kept the same way.
		static List<KeyValuePair<Collider, Collider>> s_ContactPairs = new List<KeyValuePair<Collider, Collider>>();
		// Boxes this close count as still touching, so a body resting against another stays in contact.
		const float ContactSkin = 0.02f;

		public static Vector3 gravity
		{
			get { return s_Gravity; }
			set { s_Gravity = value; }
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
		{
			return Raycast(origin, direction, out hitInfo, Mathf.Infinity, DefaultRaycastLayers);
		}

		// Nearest collider on an active object whose layer is in the mask. Triggers are hit too, as in
		// the engine of this era; a ray that starts inside a box or sphere does not hit it.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			Vector3 dir = direction.normalized;
			bool found = false;
			float best = distance;
			foreach (Collider c in LiveColliders())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0)
				{
					continue;
				}
				RaycastHit hit = new RaycastHit();
				if (c.HostRaycast(origin, dir, best, ref hit))
				{
					found = true;
					best = hit.distance;
					hitInfo = hit;
				}
			}
			return found;
		}

		static List<Collider> LiveColliders()
		{
			List<Collider> live = new List<Collider>();
			foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
			{
				Collider c = o as Collider;
				if (c != null && c.HostLive)
				{
					live.Add(c);
				}
			}
			return live;
		}

		// Called by the host once per fixed step, after FixedUpdate: integrates every rigidbody, sends
		// OnTriggerEnter / OnTriggerExit for trigger overlaps that began or ended, then resolves solid
		// contacts (OnCollisionEnter / OnCollisionStay).
		internal static void HostSimulate(float dt)
		{
			foreach (Object o in Object.FindObjectsOfType(typeof(Rigidbody)))
			{
				Rigidbody body = o as Rigidbody;
				if (body != null)
				{
					body.HostStep(dt);
				}
			}
			UpdateTriggers();
			UpdateContacts();
		}

		// Clears the physics settings and trigger state (the host's reset).
		internal static void HostReset()
		{
			s_Gravity = s_DefaultGravity;
			s_TriggerPairs.Clear();
			s_ContactPairs.Clear();
		}

		// Solid colliders as oriented boxes: a box collider, or a convex mesh collider by its mesh's
		// bounds. A concave mesh (the track) takes no part in contacts.
		static bool SolidBox(Collider c, out Vector3 centre, out Vector3[] axes, out Vector3 half)
		{
			centre = Vector3.zero;
			axes = null;
			half = Vector3.zero;
			MeshCollider mesh = c as MeshCollider;
			if (c.isTrigger || (!(c is BoxCollider) && (mesh == null || !mesh.convex || mesh.sharedMesh == null)))
			{
				return false;
			}
			Bounds local = c.HostLocalBounds();
			Matrix4x4 m = c.transform.localToWorldMatrix;
			centre = m.MultiplyPoint3x4(local.center);
			Vector3 e = local.extents;
			Vector3 ax = m.MultiplyVector(Vector3.right);
			Vector3 ay = m.MultiplyVector(Vector3.up);
			Vector3 az = m.MultiplyVector(Vector3.forward);
			half = new Vector3(e.x * ax.magnitude, e.y * ay.magnitude, e.z * az.magnitude);
			axes = new Vector3[] { ax.normalized, ay.normalized, az.normalized };
			return true;
		}

		static bool Moves(Rigidbody body)
		{
			return body != null && !body.isKinematic;
		}

		// Every pair of solid boxes with at least one moving body: touching pairs are pushed apart along
		// the normal of least overlap and lose their approach velocity, and both get the collision.
		static void UpdateContacts()
		{
			List<Collider> colliders = new List<Collider>();
			List<Vector3> centres = new List<Vector3>();
			List<Vector3[]> axes = new List<Vector3[]>();
			List<Vector3> halves = new List<Vector3>();
			foreach (Collider c in LiveColliders())
			{
				Vector3 centre, half;
				Vector3[] a;
				Rigidbody body = c.attachedRigidbody;
				if ((body == null || body.detectCollisions) && SolidBox(c, out centre, out a, out half))
				{
					colliders.Add(c);
					centres.Add(centre);
					axes.Add(a);
					halves.Add(half);
				}
			}
			List<KeyValuePair<Collider, Collider>> now = new List<KeyValuePair<Collider, Collider>>();
			for (int i = 0; i < colliders.Count; i++)
			{
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider a = colliders[i];
					Collider b = colliders[j];
					Rigidbody bodyA = a.attachedRigidbody;
					Rigidbody bodyB = b.attachedRigidbody;
					if ((!Moves(bodyA) && !Moves(bodyB)) || bodyA == bodyB || !a.HostLive || !b.HostLive)
					{
						continue;
					}
					Vector3 normal;
					float depth;
					if (!Overlap(centres[i], axes[i], halves[i], centres[j], axes[j], halves[j], out normal, out depth))
					{
						continue;
					}
					if (a.GetInstanceID() > b.GetInstanceID())
					{
						Collider c = a; a = b; b = c;
						Rigidbody r = bodyA; bodyA = bodyB; bodyB = r;
						normal = -normal;
					}
					KeyValuePair<Collider, Collider> pair = new KeyValuePair<Collider, Collider>(a, b);
					now.Add(pair);
					Vector3 point = ContactPoint(a, b);
					float impulse = Respond(bodyA, bodyB, point, normal, depth);
					string message = IndexOfPair(s_ContactPairs, pair) < 0 ? "OnCollisionEnter" : "OnCollisionStay";
					Send(a, message, new Collision(b, point, normal, normal * impulse));
					if (a.HostLive && b.HostLive)
					{
						Send(b, message, new Collision(a, point, -normal, -normal * impulse));
					}
				}
			}
			s_ContactPairs = now;
		}

		// Separating-axis test of two oriented boxes, with the skin. The normal points from the second
		// box to the first; depth is the overlap along it (below zero when only within the skin).
		static bool Overlap(Vector3 ca, Vector3[] aa, Vector3 ha, Vector3 cb, Vector3[] ab, Vector3 hb, out Vector3 normal, out float depth)
		{
			normal = Vector3.up;
			depth = float.PositiveInfinity;
			Vector3 d = cb - ca;
			for (int k = 0; k < 15; k++)
			{
				Vector3 axis = k < 3 ? aa[k] : k < 6 ? ab[k - 3] : Vector3.Cross(aa[(k - 6) / 3], ab[(k - 6) % 3]);
				if (axis.sqrMagnitude < 1E-6f)
				{
					continue;
				}
				axis.Normalize();
				float ra = ha.x * Mathf.Abs(Vector3.Dot(aa[0], axis)) + ha.y * Mathf.Abs(Vector3.Dot(aa[1], axis)) + ha.z * Mathf.Abs(Vector3.Dot(aa[2], axis));
				float rb = hb.x * Mathf.Abs(Vector3.Dot(ab[0], axis)) + hb.y * Mathf.Abs(Vector3.Dot(ab[1], axis)) + hb.z * Mathf.Abs(Vector3.Dot(ab[2], axis));
				float dist = Vector3.Dot(d, axis);
				float overlap = ra + rb - Mathf.Abs(dist);
				if (overlap < -ContactSkin)
				{
					return false;
				}
				if (overlap < depth)
				{
					depth = overlap;
					normal = dist > 0f ? -axis : axis;
				}
			}
			return true;
		}

		// The middle of the region where the two boxes' world bounds overlap.
		static Vector3 ContactPoint(Collider a, Collider b)
		{
			Bounds ba = a.bounds;
			Bounds bb = b.bounds;
			return (Vector3.Max(ba.min, bb.min) + Vector3.Min(ba.max, bb.max)) * 0.5f;
		}

		// Pushes the bodies apart along the normal (by their inverse masses) and removes their approach
		// velocity at the point; returns the impulse given to the first body along the normal.
		static float Respond(Rigidbody a, Rigidbody b, Vector3 point, Vector3 normal, float depth)
		{
			float invA = Moves(a) && a.mass > 0f ? 1f / a.mass : 0f;
			float invB = Moves(b) && b.mass > 0f ? 1f / b.mass : 0f;
			float sum = invA + invB;
			if (sum <= 0f)
			{
				return 0f;
			}
			if (depth > 0f)
			{
				if (invA > 0f)
				{
					a.position += normal * (depth * invA / sum);
				}
				if (invB > 0f)
				{
					b.position -= normal * (depth * invB / sum);
				}
			}
			Vector3 va = invA > 0f ? a.GetPointVelocity(point) : Vector3.zero;
			Vector3 vb = invB > 0f ? b.GetPointVelocity(point) : Vector3.zero;
			float approach = Vector3.Dot(va - vb, normal);
			if (approach >= 0f)
			{
				return 0f;
			}
			float impulse = -approach / sum;
			if (invA > 0f)
			{
				a.velocity += normal * (impulse * invA);
			}
			if (invB > 0f)
			{
				b.velocity -= normal * (impulse * invB);
			}
			return impulse;
		}

		static void UpdateTriggers()
		{
			List<Collider> colliders = LiveColliders();
			int count = colliders.Count;
			Rigidbody[] bodies = new Rigidbody[count];
			Bounds[] bounds = new Bounds[count];
			for (int i = 0; i < count; i++)
			{
				bodies[i] = colliders[i].attachedRigidbody;
				bounds[i] = colliders[i].bounds;
			}
			List<KeyValuePair<Collider, Collider>> now = new List<KeyValuePair<Collider, Collider>>();
			for (int i = 0; i < count; i++)
			{
				// A pair needs a rigidbody: start from the colliders that have one.
				if (bodies[i] == null)
				{
					continue;
				}
				for (int j = 0; j < count; j++)
				{
					if (j == i || (bodies[j] != null && j < i))
					{
						continue;
					}
					Collider a = colliders[i];
					Collider b = colliders[j];
					if (!a.isTrigger && !b.isTrigger)
					{
						continue;
					}
					// Two colliders of one body never touch each other.
					if (bodies[i] == bodies[j])
					{
						continue;
					}
					if (!bounds[i].Intersects(bounds[j]))
					{
						continue;
					}
					// Kept in one order (older object first) so a pair is the same pair every step.
					if (a.GetInstanceID() < b.GetInstanceID())
					{
						now.Add(new KeyValuePair<Collider, Collider>(a, b));
					}
					else
					{
						now.Add(new KeyValuePair<Collider, Collider>(b, a));
					}
				}
			}
			List<KeyValuePair<Collider, Collider>> ended = new List<KeyValuePair<Collider, Collider>>();
			List<KeyValuePair<Collider, Collider>> kept = new List<KeyValuePair<Collider, Collider>>();
			foreach (KeyValuePair<Collider, Collider> pair in s_TriggerPairs)
			{
				if (IndexOfPair(now, pair) < 0)
				{
					ended.Add(pair);
				}
				else
				{
					kept.Add(pair);
				}
			}
			List<KeyValuePair<Collider, Collider>> began = new List<KeyValuePair<Collider, Collider>>();
			foreach (KeyValuePair<Collider, Collider> pair in now)
			{
				if (IndexOfPair(s_TriggerPairs, pair) < 0)
				{
					began.Add(pair);
				}
			}
			kept.AddRange(began);
			s_TriggerPairs = kept;

			foreach (KeyValuePair<Collider, Collider> pair in ended)
			{
				// Exit is sent only while both are still there (not for destroyed or deactivated ones).
				if (pair.Key.HostLive && pair.Value.HostLive)
				{
					Send(pair.Key, "OnTriggerExit", pair.Value);
				}
				if (pair.Key.HostLive && pair.Value.HostLive)
				{
					Send(pair.Value, "OnTriggerExit", pair.Key);
				}
			}
			foreach (KeyValuePair<Collider, Collider> pair in began)
			{
				if (pair.Key.HostLive && pair.Value.HostLive)
				{
					Send(pair.Key, "OnTriggerEnter", pair.Value);
				}
				if (pair.Key.HostLive && pair.Value.HostLive)
				{
					Send(pair.Value, "OnTriggerEnter", pair.Key);
				}
			}
		}

		static int IndexOfPair(List<KeyValuePair<Collider, Collider>> list, KeyValuePair<Collider, Collider> pair)
		{
			for (int i = 0; i < list.Count; i++)
			{
				if (ReferenceEquals(list[i].Key, pair.Key) && ReferenceEquals(list[i].Value, pair.Value))
				{
					return i;
				}
			}
			return -1;
		}

		// To the collider's object, and to its rigidbody's object when that is another one.
		static void Send(Collider receiver, string message, object other)
		{
			GameObject go = receiver.gameObject;
			go.HostSendMessage(message, other);
			Rigidbody body = receiver.attachedRigidbody;
			if (body != null && receiver && body.gameObject != go)
			{
				body.gameObject.HostSendMessage(message, other);
			}
		}
	}
}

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

		// Called by the host once per fixed step, after FixedUpdate: integrates every rigidbody, then
		// sends OnTriggerEnter / OnTriggerExit for trigger overlaps that began or ended.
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
		}

		// Clears the physics settings and trigger state (the host's reset).
		internal static void HostReset()
		{
			s_Gravity = s_DefaultGravity;
			s_TriggerPairs.Clear();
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
		static void Send(Collider receiver, string message, Collider other)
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

// Stand-in for the engine's Object (UnityEngine), written for this project's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		private static int s_nextInstanceID = 1;

		internal int m_instanceID;
		internal string m_name = string.Empty;
		internal bool m_destroyed;
		internal bool m_pendingDestroy;
		private HideFlags m_hideFlags;

		public Object()
		{
			m_instanceID = s_nextInstanceID++;
		}

		// A field-by-field copy with its own instance id (Instantiate of an asset that is not a GameObject).
		internal Object HostShallowCopy()
		{
			// MemberwiseClone copies references, so the copy shares any array or list field with
			// the original; Unity's Instantiate gives the copy its own data.
			Object copy = (Object)MemberwiseClone();
			copy.m_instanceID = s_nextInstanceID++;
			copy.m_destroyed = false;
			copy.m_pendingDestroy = false;
			return copy;
		}

		public virtual string name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		public HideFlags hideFlags
		{
			get { return m_hideFlags; }
			set { m_hideFlags = value; }
		}

		public int GetInstanceID()
		{
			return m_instanceID;
		}

		// Alive: not destroyed. An object whose Destroy is pending stays alive until the end of the frame.
		internal bool HostAlive
		{
			get { return !m_destroyed; }
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (other != null && ReferenceEquals(o, null))
			{
				return false;
			}
			return Compare(this, o);
		}

		public override int GetHashCode()
		{
			return m_instanceID;
		}

		private static bool Compare(Object a, Object b)
		{
			bool aNull = ReferenceEquals(a, null) || a.m_destroyed;
			bool bNull = ReferenceEquals(b, null) || b.m_destroyed;
			if (aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator ==(Object a, Object b)
		{
			return Compare(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !Compare(a, b);
		}

		public static implicit operator bool(Object exists)
		{
			return !ReferenceEquals(exists, null) && !exists.m_destroyed;
		}

		// Instantiation.

		public static Object Instantiate(Object original)
		{
			return ObjectCloner.Instantiate(original);
		}

		// Destruction.

		public static void Destroy(Object obj)
		{
			if (obj)
			{
				EngineHost.QueueDestroy(obj);
			}
		}

		public static void DestroyImmediate(Object obj)
		{
			EngineHost.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			// A Component passed here is ignored, unlike Unity, which then keeps that component's
			// object and its hierarchy across loads.
			GameObject go = target as GameObject;
			if (go != null)
			{
				go.transform.root.gameObject.m_dontDestroyOnLoad = true;
			}
		}

		// Queries over the live scene (active objects only, as the engine).

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in EngineHost.LiveObjects())
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				if (type.IsInstanceOfType(go))
				{
					found.Add(go);
					continue;
				}
				foreach (Component c in go.m_components)
				{
					if (c.m_destroyed || !type.IsInstanceOfType(c))
					{
						continue;
					}
					found.Add(c);
				}
			}
			return found.ToArray();
		}

	}
}

// Stand-in for the engine's Component (UnityEngine), written for this project's callers.
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_gameObject;

		public Component()
		{
			m_gameObject = EngineHost.s_constructingOwner;
		}

		// Hooks for engine components: called once the component sits on its GameObject, and when it is destroyed.
		internal virtual void HostOnAttached()
		{
		}

		internal virtual void HostOnDestroyed()
		{
		}

		public override string name
		{
			get { return m_gameObject != null ? m_gameObject.name : m_name; }
			set
			{
				if (m_gameObject != null)
				{
					m_gameObject.name = value;
				}
				else
				{
					m_name = value;
				}
			}
		}

		public GameObject gameObject
		{
			get { return m_gameObject; }
		}

		public Transform transform
		{
			get { return m_gameObject != null ? m_gameObject.m_transform : null; }
		}

		// The engine's shortcut properties.

		public Renderer renderer { get { return GetComponent(typeof(Renderer)) as Renderer; } }
		public Collider collider { get { return GetComponent(typeof(Collider)) as Collider; } }
		public Rigidbody rigidbody { get { return GetComponent(typeof(Rigidbody)) as Rigidbody; } }
		public AudioSource audio { get { return GetComponent(typeof(AudioSource)) as AudioSource; } }
		public Component GetComponent(Type type)
		{
			return m_gameObject != null ? m_gameObject.GetComponent(type) : null;
		}

		public T GetComponent<T>()
		{
			return m_gameObject != null ? m_gameObject.GetComponent<T>() : default(T);
		}

		public Component GetComponent(string type)
		{
			return m_gameObject != null ? m_gameObject.GetComponent(type) : null;
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			return m_gameObject.GetComponentsInChildren(type, includeInactive);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return m_gameObject.GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return m_gameObject.GetComponentsInChildren<T>(includeInactive);
		}

	}
}

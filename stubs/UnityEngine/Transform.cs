// Stand-in for the engine's Transform (UnityEngine), written for this project's callers.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Vector3 m_localPosition = Vector3.zero;
		internal Quaternion m_localRotation = Quaternion.identity;
		internal Vector3 m_localScale = Vector3.one;
		internal Transform m_parent;
		internal List<Transform> m_children = new List<Transform>();

		// Hierarchy.

		public Transform parent
		{
			get { return m_parent; }
			set { HostSetParent(value, true); }
		}

		internal void HostSetParent(Transform newParent, bool worldPositionStays)
		{
			if (ReferenceEquals(newParent, m_parent))
			{
				return;
			}
			Vector3 worldPos = position;
			Quaternion worldRot = rotation;
			Vector3 worldScale = lossyScale;
			List<KeyValuePair<GameObject, bool>> before = EngineHost.ActiveStates(m_gameObject);
			if (m_parent != null)
			{
				m_parent.m_children.Remove(this);
			}
			m_parent = newParent;
			if (newParent != null)
			{
				newParent.m_children.Add(this);
			}
			if (worldPositionStays)
			{
				position = worldPos;
				rotation = worldRot;
				Vector3 ps = newParent != null ? newParent.lossyScale : Vector3.one;
				m_localScale = new Vector3(SafeDiv(worldScale.x, ps.x), SafeDiv(worldScale.y, ps.y), SafeDiv(worldScale.z, ps.z));
			}
			EngineHost.ApplyActivationChanges(before);
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.m_parent != null)
				{
					t = t.m_parent;
				}
				return t;
			}
		}

		public int childCount
		{
			get { return m_children.Count; }
		}

		public int GetChildCount()
		{
			return m_children.Count;
		}

		/// <summary>
		/// An index out of range throws ArgumentOutOfRangeException here, while Unity throws its
		/// own "Transform child out of bounds" error.
		/// </summary>
		public Transform GetChild(int index)
		{
			return m_children[index];
		}

		// Finds a child by name, or a descendant by a path such as "Child/Grandchild".
		public Transform Find(string name)
		{
			Transform current = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in current.m_children)
				{
					if (!child.m_destroyed && child.m_gameObject.m_name == part)
					{
						next = child;
						break;
					}
				}
				if (next == null)
				{
					return null;
				}
				current = next;
			}
			return current;
		}

		public Transform FindChild(string name)
		{
			return Find(name);
		}

		public IEnumerator GetEnumerator()
		{
			return m_children.ToArray().GetEnumerator();
		}

		// Local values.

		public Vector3 localPosition
		{
			get { return m_localPosition; }
			set { m_localPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_localRotation; }
			set { m_localRotation = value; }
		}

		public Vector3 localScale
		{
			get { return m_localScale; }
			set { m_localScale = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return m_localRotation.eulerAngles; }
			set { m_localRotation = Quaternion.Euler(value); }
		}

		// World values.

		public Vector3 position
		{
			get { return m_parent != null ? m_parent.TransformPoint(m_localPosition) : m_localPosition; }
			set { m_localPosition = m_parent != null ? m_parent.InverseTransformPoint(value) : value; }
		}

		public Quaternion rotation
		{
			get { return m_parent != null ? m_parent.rotation * m_localRotation : m_localRotation; }
			set { m_localRotation = m_parent != null ? Quaternion.Inverse(m_parent.rotation) * value : value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			get
			{
				Vector3 s = m_localScale;
				for (Transform t = m_parent; t != null; t = t.m_parent)
				{
					s = Vector3.Scale(s, t.m_localScale);
				}
				return s;
			}
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
		}

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 m = Matrix4x4.TRS(m_localPosition, m_localRotation, m_localScale);
				return m_parent != null ? m_parent.localToWorldMatrix * m : m;
			}
		}

		public Matrix4x4 worldToLocalMatrix
		{
			get
			{
				Vector3 s = m_localScale;
				Matrix4x4 inv = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(SafeDiv(1.0f, s.x), SafeDiv(1.0f, s.y), SafeDiv(1.0f, s.z)))
					* Matrix4x4.TRS(Vector3.zero, Quaternion.Inverse(m_localRotation), Vector3.one)
					* Matrix4x4.TRS(-m_localPosition, Quaternion.identity, Vector3.one);
				return m_parent != null ? inv * m_parent.worldToLocalMatrix : inv;
			}
		}

		// Conversions between local and world space.

		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 p = position;
			for (Transform t = this; t != null; t = t.m_parent)
			{
				p = t.m_localPosition + t.m_localRotation * Vector3.Scale(t.m_localScale, p);
			}
			return p;
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 p = m_parent != null ? m_parent.InverseTransformPoint(position) : position;
			p = Quaternion.Inverse(m_localRotation) * (p - m_localPosition);
			return new Vector3(SafeDiv(p.x, m_localScale.x), SafeDiv(p.y, m_localScale.y), SafeDiv(p.z, m_localScale.z));
		}

		public Vector3 TransformDirection(Vector3 direction)
		{
			return rotation * direction;
		}

		public Vector3 InverseTransformDirection(Vector3 direction)
		{
			return Quaternion.Inverse(rotation) * direction;
		}

		// Orientation.

		public void LookAt(Vector3 worldPosition)
		{
			Vector3 dir = worldPosition - position;
			if (dir.sqrMagnitude < 1e-12f)
			{
				return;
			}
			rotation = Quaternion.LookRotation(dir, Vector3.up);
		}

		// Component searches over the hierarchy.

		internal void Collect(Type type, bool includeInactive, List<Component> into, bool firstOnly)
		{
			if (m_destroyed || (!includeInactive && !m_gameObject.activeInHierarchy))
			{
				return;
			}
			foreach (Component c in m_gameObject.m_components)
			{
				if (!c.m_destroyed && type.IsInstanceOfType(c))
				{
					into.Add(c);
					if (firstOnly)
					{
						return;
					}
				}
			}
			foreach (Transform child in m_children.ToArray())
			{
				child.Collect(type, includeInactive, into, firstOnly);
				if (firstOnly && into.Count > 0)
				{
					return;
				}
			}
		}

		public new Component GetComponentInChildren(Type type)
		{
			List<Component> found = new List<Component>();
			Collect(type, false, found, true);
			return found.Count > 0 ? found[0] : null;
		}

		public new Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> found = new List<Component>();
			Collect(type, includeInactive, found, false);
			return found.ToArray();
		}

		public new T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return EngineHost.CastArray<T>(GetComponentsInChildren(typeof(T), includeInactive));
		}

		private static float SafeDiv(float a, float b)
		{
			return b == 0.0f ? 0.0f : a / b;
		}
	}
}

// Stand-in for the engine's GameObject (UnityEngine), written for this project's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> m_components = new List<Component>();
		internal Transform m_transform;
		internal bool m_activeSelf = true;
		internal bool m_isAsset;
		internal bool m_dontDestroyOnLoad;
		private int m_layer;
		private string m_tag = "Untagged";
		private bool m_isStatic;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			m_name = name;
			m_isAsset = EngineHost.s_buildingAsset > 0;
			m_transform = (Transform)EngineHost.CreateComponent(typeof(Transform), this);
			m_components.Add(m_transform);
			EngineHost.RegisterObject(this);
		}

		public Transform transform
		{
			get { return m_transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public int layer
		{
			get { return m_layer; }
			// Any int is kept here, unlike the engine, which rejects a layer outside 0 to 31 with
			// an error.
			set { m_layer = value; }
		}

		public string tag
		{
			get { return m_tag; }
			// Any string is kept here, unlike the engine, which throws for a tag that is not
			// defined in the project's tag list.
			set { m_tag = value; }
		}

		public bool isStatic
		{
			get { return m_isStatic; }
			set { m_isStatic = value; }
		}

		// Activation.

		public bool activeInHierarchy
		{
			get
			{
				Transform t = m_transform;
				while (t != null)
				{
					if (!t.m_gameObject.m_activeSelf)
					{
						return false;
					}
					t = t.m_parent;
				}
				return true;
			}
		}

		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf == value || m_destroyed)
			{
				return;
			}
			List<KeyValuePair<GameObject, bool>> before = EngineHost.ActiveStates(this);
			m_activeSelf = value;
			EngineHost.ApplyActivationChanges(before);
		}

		// Components.

		public Component AddComponent(Type componentType)
		{
			return EngineHost.AddComponent(this, componentType);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)EngineHost.AddComponent(this, typeof(T));
		}

		public Component AddComponent(string className)
		{
			return EngineHost.AddComponent(this, EngineHost.FindType(className));
		}

		public Component GetComponent(Type type)
		{
			for (int i = 0; i < m_components.Count; i++)
			{
				Component c = m_components[i];
				if (!c.m_destroyed && type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(string type)
		{
			for (int i = 0; i < m_components.Count; i++)
			{
				Component c = m_components[i];
				if (!c.m_destroyed && c.GetType().Name == type)
				{
					return c;
				}
			}
			return null;
		}

		public Component GetComponentInChildren(Type type)
		{
			return m_transform.GetComponentInChildren(type);
		}

		public T GetComponentInChildren<T>()
		{
			return (T)(object)m_transform.GetComponentInChildren(typeof(T));
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			return m_transform.GetComponentsInChildren(type, includeInactive);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return m_transform.GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return m_transform.GetComponentsInChildren<T>(includeInactive);
		}

		// The engine's shortcut properties.

		public Renderer renderer { get { return GetComponent(typeof(Renderer)) as Renderer; } }
		public Collider collider { get { return GetComponent(typeof(Collider)) as Collider; } }
		public Rigidbody rigidbody { get { return GetComponent(typeof(Rigidbody)) as Rigidbody; } }
		public AudioSource audio { get { return GetComponent(typeof(AudioSource)) as AudioSource; } }
		// Calls the named method on each script of this object (the physics step's trigger messages).
		internal void HostSendMessage(string methodName, object value)
		{
			foreach (Component c in m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !mb.m_destroyed)
				{
					EngineHost.SendTo(mb, methodName, value);
				}
			}
		}

		// Lookups over the live scene.

		public static GameObject Find(string name)
		{
			foreach (GameObject go in EngineHost.LiveObjects())
			{
				// The name is only matched against each object's own name here, while the engine
				// treats a name containing '/' as a path down the hierarchy.
				if (go.m_name == name && go.activeInHierarchy)
				{
					return go;
				}
			}
			return null;
		}

		// A unit cube (the only primitive the project makes) with its mesh, renderer and box collider.
		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			// Every PrimitiveType gets this same cube mesh and a BoxCollider here, unlike the
			// engine, which builds a sphere, capsule, cylinder, plane or quad for those types,
			// each with its own collider.
			GameObject go = new GameObject(type.ToString());
			MeshFilter filter = (MeshFilter)go.AddComponent(typeof(MeshFilter));
			Mesh mesh = new Mesh();
			mesh.name = type.ToString();
			mesh.vertices = CubeVertices();
			mesh.triangles = CubeTriangles();
			filter.sharedMesh = mesh;
			go.AddComponent(typeof(MeshRenderer));
			go.AddComponent(typeof(BoxCollider));
			return go;
		}

		// A cube of side 1 about the origin, 4 vertices a face (24), two triangles a face.
		private static Vector3[] CubeVertices()
		{
			Vector3[] normals = { Vector3.forward, Vector3.back, Vector3.up, Vector3.down, Vector3.right, Vector3.left };
			List<Vector3> verts = new List<Vector3>();
			foreach (Vector3 n in normals)
			{
				Vector3 a = new Vector3(n.y, n.z, n.x);
				Vector3 b = Vector3.Cross(n, a);
				Vector3 c = n * 0.5f;
				verts.Add(c + (a + b) * 0.5f);
				verts.Add(c + (a - b) * 0.5f);
				verts.Add(c + (-a - b) * 0.5f);
				verts.Add(c + (-a + b) * 0.5f);
			}
			return verts.ToArray();
		}

		private static int[] CubeTriangles()
		{
			int[] tris = new int[36];
			for (int f = 0; f < 6; f++)
			{
				int v = f * 4;
				int i = f * 6;
				tris[i] = v; tris[i + 1] = v + 1; tris[i + 2] = v + 2;
				tris[i + 3] = v; tris[i + 4] = v + 2; tris[i + 5] = v + 3;
			}
			return tris;
		}
	}
}

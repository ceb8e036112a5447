// Stand-in for the engine's player loop (UnityEngine): the host API that the Player and the tests use to drive the engine stand-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		internal const float FrameTime = 1.0f / 60.0f;
		internal const double FrameTimeExact = 1.0 / 60.0;

		// Settings (kept by Reset; ResetSettings restores the defaults).

		private static int s_screenWidth = 1024;
		private static int s_screenHeight = 768;
		private static RuntimePlatform s_platform = RuntimePlatform.LinuxPlayer;
		private static SystemLanguage s_language = SystemLanguage.English;
		private static int s_memoryMB = 2048;
		private static string s_dataFolder;
		private static string s_resourcesFolder;
		private static int s_seed;
		private static NetworkReachability s_reachability = NetworkReachability.NotReachable;

		public static int ScreenWidth { get { return s_screenWidth; } set { s_screenWidth = value; } }
		public static int ScreenHeight { get { return s_screenHeight; } set { s_screenHeight = value; } }
		public static RuntimePlatform Platform { get { return s_platform; } set { s_platform = value; } }
		public static SystemLanguage Language { get { return s_language; } set { s_language = value; } }
		public static int MemoryMB { get { return s_memoryMB; } set { s_memoryMB = value; } }
		public static NetworkReachability InternetReachability { get { return s_reachability; } set { s_reachability = value; } }

		public static string DataFolder
		{
			get
			{
				if (s_dataFolder == null)
				{
					s_dataFolder = Path.Combine(Path.GetTempPath(), "UnityEngineHostData");
				}
				return s_dataFolder;
			}
			set { s_dataFolder = value; }
		}

		public static string ResourcesFolder
		{
			get
			{
				if (s_resourcesFolder == null)
				{
					s_resourcesFolder = FindRepositoryResources();
				}
				return s_resourcesFolder;
			}
			set
			{
				s_resourcesFolder = value;
				Resources.HostReset();
			}
		}

		public static int Seed
		{
			get { return s_seed; }
			set
			{
				s_seed = value;
				Random.HostSeed(value);
			}
		}

		public static void ResetSettings()
		{
			s_screenWidth = 1024;
			s_screenHeight = 768;
			s_platform = RuntimePlatform.LinuxPlayer;
			s_language = SystemLanguage.English;
			s_memoryMB = 2048;
			s_dataFolder = null;
			s_resourcesFolder = null;
			s_reachability = NetworkReachability.NotReachable;
			Seed = 0;
		}

		private static string FindRepositoryResources()
		{
			foreach (string start in new string[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
			{
				DirectoryInfo dir = new DirectoryInfo(start);
				while (dir != null)
				{
					if (File.Exists(Path.Combine(dir.FullName, "Game.sln")))
					{
						return Path.Combine(dir.FullName, "Resources");
					}
					dir = dir.Parent;
				}
			}
			return Path.Combine(Directory.GetCurrentDirectory(), "Resources");
		}

		// Host calls.

		public static Action<string> SceneBuilder;
		public static bool QuitRequested;

		// Runs one frame of 1/60 s game time (times Time.timeScale).
		public static void Frame()
		{
			s_inFrame = true;
			s_frameIndex++;
			Input.HostBeginFrame();
			Time.HostBeginFrame();

			RunStarts();

			if (Time.timeScale > 0.0f)
			{
				// Unlike Unity, which feeds the accumulator the measured frame time, each call
				// adds a constant 1/60 s times timeScale; the 1e-6 slack lets a step run when
				// float rounding leaves the sum just short of fixedDeltaTime.
				s_fixedAccumulator += FrameTimeExact * Time.timeScale;
				float step = Time.fixedDeltaTime;
				while (s_fixedAccumulator >= step - 1e-6f)
				{
					s_fixedAccumulator -= step;
					Time.s_inFixedStep = true;
					Broadcast("FixedUpdate");
					Physics.HostSimulate(step);
					Time.s_inFixedStep = false;
				}
			}

			RunStarts();
			Broadcast("Update");
			CoroutineRunner.ResumeAfterUpdate();
			Broadcast("LateUpdate");

			// OnGUI goes out once per frame here, whereas Unity calls it once per GUI event, at
			// least a layout and a repaint pass each frame, so anything counted per OnGUI call
			// grows more slowly than in Unity.
			GUI.HostBeginOnGUI();
			Broadcast("OnGUI");

			CoroutineRunner.ResumeEndOfFrame();
			AudioSource.HostAdvanceAll(FrameTime);

			// Queued destroys are carried out only at this point, after LateUpdate, OnGUI and
			// end-of-frame coroutines; Unity performs them before rendering, so ahead of OnGUI and
			// WaitForEndOfFrame resumptions.
			ProcessDestroys();
			if (s_pendingLevel != null)
			{
				string level = s_pendingLevel;
				s_pendingLevel = null;
				LoadLevelNow(level);
			}
			Compact();
			s_inFrame = false;
		}

		// Destroys everything (no messages) and clears time, input, PlayerPrefs cache, resources and GUI records.
		public static void Reset()
		{
			foreach (GameObject go in s_objects.ToArray())
			{
				if (!go.m_destroyed && go.m_transform.m_parent == null)
				{
					DestroyNow(go, false);
				}
			}
			s_objects.Clear();
			s_behaviours.Clear();
			s_destroyQueue.Clear();
			s_pendingLevel = null;
			s_frameIndex = 0;
			s_fixedAccumulator = 0.0;
			s_inFrame = false;
			s_buildingAsset = 0;
			s_suppressAwake = 0;
			s_constructingOwner = null;
			QuitRequested = false;
			CoroutineRunner.Reset();
			Camera.HostReset();
			Time.HostReset();
			Input.HostReset();
			PlayerPrefs.HostReset();
			Resources.HostReset();
			GUI.HostReset();
			Physics.HostReset();
			AudioSource.HostReset();
			Random.HostSeed(s_seed);
		}

		// Sends OnApplicationQuit, saves PlayerPrefs and destroys all objects (OnDisable/OnDestroy).
		public static void Quit()
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
			{
				if (!mb.m_destroyed && mb.m_awoken)
				{
					Invoke(mb, "OnApplicationQuit");
				}
			}
			PlayerPrefs.Save();
			foreach (GameObject go in s_objects.ToArray())
			{
				if (!go.m_destroyed && go.m_transform.m_parent == null)
				{
					DestroyNow(go, true);
				}
			}
			Compact();
		}

		// Sends OnApplicationPause(paused) to every live MonoBehaviour.
		public static void SetPaused(bool paused)
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
			{
				if (!mb.m_destroyed && mb.m_awoken && mb.m_gameObject.activeInHierarchy)
				{
					SendTo(mb, "OnApplicationPause", paused);
				}
			}
		}

		// Internals shared by the engine types.

		internal static int s_frameIndex;
		internal static bool s_inFrame;
		internal static int s_buildingAsset;
		internal static int s_suppressAwake;
		[ThreadStatic] internal static GameObject s_constructingOwner;
		private static double s_fixedAccumulator;
		private static string s_pendingLevel;

		private static List<GameObject> s_objects = new List<GameObject>();
		private static List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		private static List<Object> s_destroyQueue = new List<Object>();

		internal static void RegisterObject(GameObject go)
		{
			if (!go.m_isAsset)
			{
				s_objects.Add(go);
			}
		}

		internal static IEnumerable<GameObject> LiveObjects()
		{
			GameObject[] snapshot = s_objects.ToArray();
			foreach (GameObject go in snapshot)
			{
				if (!go.m_destroyed)
				{
					yield return go;
				}
			}
		}

		private static void Compact()
		{
			s_objects.RemoveAll(g => g.m_destroyed);
			s_behaviours.RemoveAll(b => b.m_destroyed);
		}

		// Components.

		internal static Component CreateComponent(Type type, GameObject owner)
		{
			GameObject previous = s_constructingOwner;
			s_constructingOwner = owner;
			try
			{
				Component c = (Component)Activator.CreateInstance(type, true);
				c.m_gameObject = owner;
				return c;
			}
			finally
			{
				s_constructingOwner = previous;
			}
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			foreach (object attribute in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				RequireComponent req = (RequireComponent)attribute;
				Type needed = req.m_type;
				if (go.GetComponent(needed) == null)
				{
					AddComponent(go, needed);
				}
			}
			Component c = CreateComponent(type, go);
			go.m_components.Add(c);
			c.HostOnAttached();
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				mb.m_birthFrame = s_frameIndex;
				if (!go.m_isAsset)
				{
					s_behaviours.Add(mb);
					if (s_suppressAwake == 0 && go.activeInHierarchy)
					{
						Awake(mb);
						if (mb.m_enabled && !mb.m_destroyed)
						{
							Invoke(mb, "OnEnable");
						}
					}
				}
			}
			return c;
		}

		internal static void RegisterClonedBehaviour(MonoBehaviour mb)
		{
			if (mb != null && !mb.m_gameObject.m_isAsset)
			{
				mb.m_birthFrame = s_frameIndex;
				s_behaviours.Add(mb);
			}
		}

		internal static void Awake(MonoBehaviour mb)
		{
			if (mb.m_awoken)
			{
				return;
			}
			mb.m_awoken = true;
			Invoke(mb, "Awake");
		}

		// Activation: records the subtree's activeInHierarchy, then after a change sends Awake/OnEnable/OnDisable.

		internal static List<KeyValuePair<GameObject, bool>> ActiveStates(GameObject root)
		{
			List<KeyValuePair<GameObject, bool>> states = new List<KeyValuePair<GameObject, bool>>();
			CollectStates(root.m_transform, states);
			return states;
		}

		private static void CollectStates(Transform t, List<KeyValuePair<GameObject, bool>> states)
		{
			states.Add(new KeyValuePair<GameObject, bool>(t.m_gameObject, t.m_gameObject.activeInHierarchy));
			foreach (Transform child in t.m_children)
			{
				CollectStates(child, states);
			}
		}

		internal static void ApplyActivationChanges(List<KeyValuePair<GameObject, bool>> before)
		{
			if (s_suppressAwake > 0)
			{
				return;
			}
			foreach (KeyValuePair<GameObject, bool> entry in before)
			{
				GameObject go = entry.Key;
				if (go.m_destroyed || go.m_isAsset)
				{
					continue;
				}
				bool now = go.activeInHierarchy;
				if (now == entry.Value)
				{
					continue;
				}
				foreach (Component c in go.m_components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null || mb.m_destroyed)
					{
						continue;
					}
					if (now)
					{
						Awake(mb);
						if (mb.m_enabled && !mb.m_destroyed && go.activeInHierarchy)
						{
							Invoke(mb, "OnEnable");
						}
					}
					else
					{
						if (mb.m_enabled && mb.m_awoken)
						{
							Invoke(mb, "OnDisable");
						}
						CoroutineRunner.StopAll(mb);
					}
				}
			}
		}

		// Destruction.

		internal static void QueueDestroy(Object obj)
		{
			if (obj.m_pendingDestroy || obj.m_destroyed)
			{
				return;
			}
			obj.m_pendingDestroy = true;
			s_destroyQueue.Add(obj);
		}

		private static void ProcessDestroys()
		{
			while (s_destroyQueue.Count > 0)
			{
				Object[] batch = s_destroyQueue.ToArray();
				s_destroyQueue.Clear();
				foreach (Object obj in batch)
				{
					DestroyNow(obj, true);
				}
			}
		}

		internal static void DestroyNow(Object obj)
		{
			DestroyNow(obj, true);
		}

		private static void DestroyNow(Object obj, bool sendMessages)
		{
			if (ReferenceEquals(obj, null) || obj.m_destroyed)
			{
				return;
			}
			GameObject go = obj as GameObject;
			Component component = obj as Component;
			if (go != null)
			{
				List<KeyValuePair<GameObject, bool>> subtree = ActiveStates(go);
				if (sendMessages)
				{
					foreach (KeyValuePair<GameObject, bool> entry in subtree)
					{
						foreach (Component c in entry.Key.m_components.ToArray())
						{
							MonoBehaviour mb = c as MonoBehaviour;
							if (mb != null && !mb.m_destroyed && mb.m_awoken && mb.m_enabled && entry.Value)
							{
								Invoke(mb, "OnDisable");
							}
						}
					}
					foreach (KeyValuePair<GameObject, bool> entry in subtree)
					{
						foreach (Component c in entry.Key.m_components.ToArray())
						{
							MonoBehaviour mb = c as MonoBehaviour;
							if (mb != null && !mb.m_destroyed && mb.m_awoken)
							{
								Invoke(mb, "OnDestroy");
							}
						}
					}
				}
				Transform parent = go.m_transform.m_parent;
				if (parent != null)
				{
					parent.m_children.Remove(go.m_transform);
					go.m_transform.m_parent = null;
				}
				foreach (KeyValuePair<GameObject, bool> entry in subtree)
				{
					GameObject g = entry.Key;
					foreach (Component c in g.m_components.ToArray())
					{
						MarkComponentDestroyed(c);
					}
					g.m_destroyed = true;
				}
				return;
			}
			if (component != null)
			{
				MonoBehaviour mb = component as MonoBehaviour;
				if (sendMessages && mb != null && mb.m_awoken)
				{
					if (mb.m_enabled && mb.m_gameObject != null && mb.m_gameObject.activeInHierarchy)
					{
						Invoke(mb, "OnDisable");
					}
					Invoke(mb, "OnDestroy");
				}
				if (component.m_gameObject != null)
				{
					component.m_gameObject.m_components.Remove(component);
				}
				MarkComponentDestroyed(component);
				return;
			}
			obj.m_destroyed = true;
		}

		private static void MarkComponentDestroyed(Component c)
		{
			if (c.m_destroyed)
			{
				return;
			}
			c.m_destroyed = true;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				CoroutineRunner.StopAll(mb);
			}
			c.HostOnDestroyed();
		}

		// Scenes.

		internal static void RequestLoadLevel(string name)
		{
			if (s_inFrame)
			{
				s_pendingLevel = name;
			}
			else
			{
				LoadLevelNow(name);
			}
		}

		private static void LoadLevelNow(string name)
		{
			foreach (GameObject go in s_objects.ToArray())
			{
				if (!go.m_destroyed && go.m_transform.m_parent == null && !go.m_dontDestroyOnLoad)
				{
					DestroyNow(go, true);
				}
			}
			ProcessDestroys();
			Compact();
			// The new scene comes only from this callback; with SceneBuilder unset, loading a
			// level just destroys the non-persistent root objects and builds nothing, where Unity
			// would load the named scene.
			if (SceneBuilder != null)
			{
				SceneBuilder(name);
			}
		}

		// Messages.

		private static bool Ready(MonoBehaviour mb)
		{
			return !mb.m_destroyed && !mb.m_pendingDestroy && mb.m_started && mb.m_enabled
				&& !mb.m_gameObject.m_pendingDestroy && mb.m_gameObject.activeInHierarchy;
		}

		private static void RunStarts()
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
			{
				if (mb.m_started || !mb.m_awoken || mb.m_destroyed || mb.m_pendingDestroy || !mb.m_enabled
					|| mb.m_birthFrame >= s_frameIndex || !mb.m_gameObject.activeInHierarchy)
				{
					continue;
				}
				mb.m_started = true;
				Invoke(mb, "Start");
			}
		}

		private static void Broadcast(string message)
		{
			// Behaviours get each message in the order they were registered, so scripts added
			// earlier run first; Unity promises no order between scripts unless an execution order
			// is set.
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
			{
				if (Ready(mb) && HasMessage(mb.GetType(), message))
				{
					Invoke(mb, message);
				}
			}
		}

		private static Dictionary<Type, Dictionary<string, MethodInfo[]>> s_methods = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

		// The methods of that name taking no or one parameter, on the type or the nearest base declaring
		// one (public or not), parameterless first.
		private static MethodInfo[] FindCandidates(Type type, string name)
		{
			Dictionary<string, MethodInfo[]> table;
			if (!s_methods.TryGetValue(type, out table))
			{
				table = new Dictionary<string, MethodInfo[]>();
				s_methods[type] = table;
			}
			MethodInfo[] found;
			if (table.TryGetValue(name, out found))
			{
				return found;
			}
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
					{
						list.Add(m);
					}
				}
			}
			// The most derived method of each signature, parameterless first.
			List<MethodInfo> chosen = new List<MethodInfo>();
			foreach (MethodInfo m in list)
			{
				bool shadowed = false;
				foreach (MethodInfo c in chosen)
				{
					if (SameParameters(c, m))
					{
						shadowed = true;
						break;
					}
				}
				if (!shadowed)
				{
					chosen.Add(m);
				}
			}
			List<MethodInfo> ordered = new List<MethodInfo>();
			ordered.AddRange(chosen.FindAll(m => m.GetParameters().Length == 0));
			ordered.AddRange(chosen.FindAll(m => m.GetParameters().Length == 1));
			found = ordered.ToArray();
			table[name] = found;
			return found;
		}

		private static bool SameParameters(MethodInfo a, MethodInfo b)
		{
			ParameterInfo[] pa = a.GetParameters();
			ParameterInfo[] pb = b.GetParameters();
			if (pa.Length != pb.Length)
			{
				return false;
			}
			for (int i = 0; i < pa.Length; i++)
			{
				if (pa[i].ParameterType != pb[i].ParameterType)
				{
					return false;
				}
			}
			return true;
		}

		private static bool HasMessage(Type type, string name)
		{
			MethodInfo[] candidates = FindCandidates(type, name);
			return candidates.Length > 0 && candidates[0].GetParameters().Length == 0;
		}

		// An engine message with no argument: only a parameterless method receives it.
		internal static void Invoke(MonoBehaviour mb, string message)
		{
			if (HasMessage(mb.GetType(), message))
			{
				Call(mb, FindCandidates(mb.GetType(), message)[0], null);
			}
		}

		// Calls the named method with the value if it takes one (else without).
		internal static void SendTo(MonoBehaviour mb, string message, object value)
		{
			MethodInfo chosen = null;
			foreach (MethodInfo m in FindCandidates(mb.GetType(), message))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 1 && ps[0].ParameterType.IsInstanceOfType(value))
				{
					chosen = m;
					break;
				}
				if (ps.Length == 0 && chosen == null)
				{
					chosen = m;
				}
			}
			if (chosen != null)
			{
				Call(mb, chosen, chosen.GetParameters().Length == 0 ? null : new object[] { value });
			}
		}

		// A returned IEnumerator (e.g. IEnumerator Start) runs as a coroutine.
		private static void Call(MonoBehaviour mb, MethodInfo m, object[] args)
		{
			try
			{
				object result = m.Invoke(mb, args);
				IEnumerator routine = result as IEnumerator;
				if (routine != null && !mb.m_destroyed)
				{
					CoroutineRunner.Start(mb, routine);
				}
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
		}

		// Types by name (UnityEngine types by their short name, others by their full name) over the loaded assemblies.

		private static Dictionary<string, Type> s_types = new Dictionary<string, Type>();

		internal static Type FindType(string name)
		{
			Type found;
			if (s_types.TryGetValue(name, out found))
			{
				return found;
			}
			found = typeof(EngineHost).Assembly.GetType("UnityEngine." + name);
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (found != null)
				{
					break;
				}
				found = a.GetType(name);
			}
			if (found != null)
			{
				s_types[name] = found;
			}
			return found;
		}

		internal static T[] CastArray<T>(Component[] components)
		{
			T[] result = new T[components.Length];
			for (int i = 0; i < components.Length; i++)
			{
				result[i] = (T)(object)components[i];
			}
			return result;
		}
	}
}

// Stand-in for the engine's Input, Touch, TouchPhase and Gyroscope (UnityEngine), written for this project's callers.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public struct Touch
	{
		private int m_fingerId;
		private Vector2 m_position;
		private Vector2 m_deltaPosition;
		private float m_deltaTime;
		private int m_tapCount;
		private TouchPhase m_phase;
		private bool m_phaseGiven;

		// For the host: a finger at a screen position (pixels, origin bottom-left); the engine works out the phase.
		public Touch(int fingerId, Vector2 position)
		{
			m_fingerId = fingerId;
			m_position = position;
			m_deltaPosition = Vector2.zero;
			m_deltaTime = 0.0f;
			m_tapCount = 1;
			m_phase = TouchPhase.Began;
			m_phaseGiven = false;
		}

		public int fingerId { get { return m_fingerId; } set { m_fingerId = value; } }
		public Vector2 position { get { return m_position; } set { m_position = value; } }
		public Vector2 deltaPosition { get { return m_deltaPosition; } set { m_deltaPosition = value; } }
		public float deltaTime { get { return m_deltaTime; } set { m_deltaTime = value; } }
		public int tapCount { get { return m_tapCount; } set { m_tapCount = value; } }

		// Setting the phase (Ended or Canceled) from the host overrides the worked-out one.
		public TouchPhase phase
		{
			get { return m_phase; }
			set
			{
				m_phase = value;
				m_phaseGiven = true;
			}
		}

		internal bool PhaseGiven
		{
			get { return m_phaseGiven; }
		}
	}

	public sealed class Gyroscope
	{
		internal Vector3 m_rotationRate = Vector3.zero;
		internal Quaternion m_attitude = Quaternion.identity;
		private bool m_enabled;

		public Vector3 rotationRate
		{
			get { return m_rotationRate; }
		}

		public Quaternion attitude
		{
			get { return m_attitude; }
		}

		public bool enabled
		{
			get { return m_enabled; }
			set { m_enabled = value; }
		}
	}

	// The host sets the raw state (Host* calls); at the start of each frame the engine works out the
	// edges (key and button downs/ups, touch phases) against the previous frame.
	public static class Input
	{
		private static float s_hostMouseX;
		private static float s_hostMouseY;
		private static bool s_hostMouseDown;
		private static HashSet<KeyCode> s_hostKeys = new HashSet<KeyCode>();
		private static List<Touch> s_hostTouches = new List<Touch>();
		private static Dictionary<string, float> s_axes = new Dictionary<string, float>();
		private static Vector3 s_acceleration = new Vector3(0.0f, 0.0f, -1.0f);
		private static Gyroscope s_gyro = new Gyroscope();

		private static Vector3 s_mousePosition;
		private static bool s_mouseDown;
		private static bool s_mouseWasDown;
		private static HashSet<KeyCode> s_keys = new HashSet<KeyCode>();
		private static HashSet<KeyCode> s_keysBefore = new HashSet<KeyCode>();
		private static Touch[] s_touches = new Touch[0];
		private static Dictionary<int, Vector2> s_lastTouchPositions = new Dictionary<int, Vector2>();
		private static bool s_anyKeyDown;

		// Host API.

		public static void HostSetMouse(float x, float y, bool leftDown)
		{
			s_hostMouseX = x;
			s_hostMouseY = y;
			s_hostMouseDown = leftDown;
		}

		public static void HostSetTouches(Touch[] touches)
		{
			s_hostTouches = touches != null ? new List<Touch>(touches) : new List<Touch>();
		}

		public static void HostSetKey(KeyCode key, bool down)
		{
			if (down)
			{
				s_hostKeys.Add(key);
			}
			else
			{
				s_hostKeys.Remove(key);
			}
		}

		public static void HostSetAxis(string name, float value)
		{
			s_axes[name] = value;
		}

		public static void HostSetAcceleration(Vector3 a)
		{
			s_acceleration = a;
		}

		public static void HostSetGyroRotationRate(Vector3 r)
		{
			s_gyro.m_rotationRate = r;
		}

		internal static void HostReset()
		{
			s_hostMouseX = 0.0f;
			s_hostMouseY = 0.0f;
			s_hostMouseDown = false;
			s_hostKeys.Clear();
			s_hostTouches.Clear();
			s_axes.Clear();
			s_acceleration = new Vector3(0.0f, 0.0f, -1.0f);
			s_gyro = new Gyroscope();
			s_mousePosition = Vector3.zero;
			s_mouseDown = false;
			s_mouseWasDown = false;
			s_keys.Clear();
			s_keysBefore.Clear();
			s_touches = new Touch[0];
			s_lastTouchPositions.Clear();
			s_anyKeyDown = false;
		}

		internal static void HostBeginFrame()
		{
			s_mousePosition = new Vector3(s_hostMouseX, s_hostMouseY, 0.0f);
			s_mouseWasDown = s_mouseDown;
			s_mouseDown = s_hostMouseDown;

			HashSet<KeyCode> swap = s_keysBefore;
			s_keysBefore = s_keys;
			s_keys = swap;
			s_keys.Clear();
			s_keys.UnionWith(s_hostKeys);

			List<Touch> frame = new List<Touch>();
			Dictionary<int, Vector2> seen = new Dictionary<int, Vector2>();
			List<Touch> keep = new List<Touch>();
			foreach (Touch hostTouch in s_hostTouches)
			{
				Touch t = hostTouch;
				Vector2 before;
				bool had = s_lastTouchPositions.TryGetValue(t.fingerId, out before);
				t.deltaPosition = had ? t.position - before : Vector2.zero;
				t.deltaTime = EngineHost.FrameTime;
				if (t.tapCount == 0)
				{
					t.tapCount = 1;
				}
				bool ending = t.PhaseGiven && (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
				if (!ending)
				{
					TouchPhase phase = !had ? TouchPhase.Began : (t.deltaPosition != Vector2.zero ? TouchPhase.Moved : TouchPhase.Stationary);
					t = WithPhase(t, phase);
					seen[t.fingerId] = t.position;
					keep.Add(hostTouch);
				}
				frame.Add(t);
			}
			foreach (KeyValuePair<int, Vector2> last in s_lastTouchPositions)
			{
				bool present = false;
				foreach (Touch t in frame)
				{
					if (t.fingerId == last.Key)
					{
						present = true;
						break;
					}
				}
				if (!present)
				{
					Touch ended = new Touch(last.Key, last.Value);
					ended.deltaTime = EngineHost.FrameTime;
					frame.Add(WithPhase(ended, TouchPhase.Ended));
				}
			}
			s_hostTouches = keep;
			s_lastTouchPositions = seen;
			s_touches = frame.ToArray();

			bool touchBegan = false;
			foreach (Touch t in s_touches)
			{
				if (t.phase == TouchPhase.Began)
				{
					touchBegan = true;
				}
			}
			bool keyWentDown = false;
			foreach (KeyCode k in s_keys)
			{
				if (!s_keysBefore.Contains(k))
				{
					keyWentDown = true;
				}
			}
			s_anyKeyDown = keyWentDown || touchBegan || (s_mouseDown && !s_mouseWasDown);
		}

		private static Touch WithPhase(Touch t, TouchPhase phase)
		{
			Touch copy = new Touch(t.fingerId, t.position);
			copy.deltaPosition = t.deltaPosition;
			copy.deltaTime = t.deltaTime;
			copy.tapCount = t.tapCount == 0 ? 1 : t.tapCount;
			copy.phase = phase;
			return copy;
		}

		// Engine API.

		public static Vector3 mousePosition
		{
			get { return s_mousePosition; }
		}

		public static bool GetMouseButton(int button)
		{
			return button == 0 && s_mouseDown;
		}

		public static bool GetMouseButtonDown(int button)
		{
			return button == 0 && s_mouseDown && !s_mouseWasDown;
		}

		public static bool GetMouseButtonUp(int button)
		{
			return button == 0 && !s_mouseDown && s_mouseWasDown;
		}

		public static int touchCount
		{
			get { return s_touches.Length; }
		}

		public static Touch[] touches
		{
			get { return (Touch[])s_touches.Clone(); }
		}

		public static Touch GetTouch(int index)
		{
			return s_touches[index];
		}

		public static bool GetKey(KeyCode key)
		{
			return s_keys.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return s_keys.Contains(key) && !s_keysBefore.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return !s_keys.Contains(key) && s_keysBefore.Contains(key);
		}

		public static bool anyKey
		{
			get { return s_keys.Count > 0 || s_mouseDown || s_touches.Length > 0; }
		}

		public static bool anyKeyDown
		{
			get { return s_anyKeyDown; }
		}

		public static float GetAxis(string axisName)
		{
			float v;
			return s_axes.TryGetValue(axisName, out v) ? v : 0.0f;
		}

		public static Vector3 acceleration
		{
			get { return s_acceleration; }
		}

		public static Gyroscope gyro
		{
			get { return s_gyro; }
		}
	}
}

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
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; internal set; }
	}

	public sealed class Gyroscope
	{
		public Vector3 rotationRate
		{
			get { return Input.s_rotationRate; }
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
		internal static Vector3 s_rotationRate;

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
			s_hostTouches = new List<Touch>(touches);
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

		public static void HostSetRotationRate(Vector3 rate)
		{
			s_rotationRate = rate;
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
			s_rotationRate = Vector3.zero;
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

			// A finger not down last frame has Began; one that went away has Ended where it was last.
			List<Touch> frame = new List<Touch>();
			Dictionary<int, Vector2> seen = new Dictionary<int, Vector2>();
			foreach (Touch hostTouch in s_hostTouches)
			{
				Touch t = hostTouch;
				Vector2 before;
				if (!s_lastTouchPositions.TryGetValue(t.fingerId, out before))
				{
					t.phase = TouchPhase.Began;
				}
				else
				{
					// Phases come only from a finger's presence and position, so touches here are
					// Began, Moved, Stationary or Ended but never Canceled, which the engine
					// reports when the system cancels a touch.
					t.phase = t.position != before ? TouchPhase.Moved : TouchPhase.Stationary;
				}
				seen[t.fingerId] = t.position;
				frame.Add(t);
			}
			foreach (KeyValuePair<int, Vector2> last in s_lastTouchPositions)
			{
				if (!seen.ContainsKey(last.Key))
				{
					frame.Add(new Touch { fingerId = last.Key, position = last.Value, phase = TouchPhase.Ended });
				}
			}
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

		// Engine API.

		public static Vector3 mousePosition
		{
			get { return s_mousePosition; }
		}

		public static bool GetMouseButton(int button)
		{
			// Only button 0 is tracked, so any other button always reads false here, unlike the
			// engine, which reports the right and middle buttons too.
			return button == 0 && s_mouseDown;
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
			get { return s_touches; }
		}

		public static Touch GetTouch(int index)
		{
			return s_touches[index];
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return s_keys.Contains(key) && !s_keysBefore.Contains(key);
		}

		public static bool anyKeyDown
		{
			get { return s_anyKeyDown; }
		}

		public static float GetAxis(string axisName)
		{
			float v;
			// An axis the host never set reads 0 here, where the engine throws an
			// ArgumentException for an axis that is not set up in the input settings.
			return s_axes.TryGetValue(axisName, out v) ? v : 0.0f;
		}

		public static Vector3 acceleration
		{
			get { return s_acceleration; }
		}

		public static Gyroscope gyro
		{
			get { return new Gyroscope(); }
		}
	}
}

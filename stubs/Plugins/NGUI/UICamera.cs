// Stand-in for NGUI's UICamera (the component on the UI camera that turns touches and clicks into UI events), written for this project's callers.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Each frame reads the mouse (desktop platforms) or the first touch (devices). When it goes down,
/// the topmost object under the point that has a UIEventListener gets onPress(go, true); when it
/// comes up, that object gets onPress(go, false), then onClick(go) if the point is still over it.
/// An object is under the point when its BoxCollider's box or its widget's rectangle holds it
/// (world units are screen pixels); topmost is the highest widget depth, then the nearest z. Only
/// active objects with an enabled, visible widget (or, without a widget, an enabled collider)
/// take part. With several UICameras, the first enabled one (whose camera, if any, is enabled)
/// dispatches, so an event is sent once. Nothing depends on Time, so it works while paused.
/// </summary>
public class UICamera : MonoBehaviour
{
	private static List<UICamera> s_cameras = new List<UICamera>();

	// Press state, shared so that it survives a change of dispatching camera.
	private static bool s_wasDown = false;
	private static Vector2 s_lastPosition = Vector2.zero;
	private static GameObject s_pressed = null;
	// Frame of the last dispatch: a press is only followed from one frame to the next, so one
	// left over from a run that was reset, or from before a time with no UI camera, is dropped.
	private static int s_lastFrame = -1;

	// The UI is laid out in screen pixels, so the camera shows the screen one world unit a pixel.
	protected virtual void Awake()
	{
		Camera view = GetComponent<Camera>();
		if (view != null)
		{
			view.orthographicSize = Screen.height * 0.5f;
			transform.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, transform.position.z);
		}
	}

	protected virtual void OnEnable()
	{
		if (!s_cameras.Contains(this))
		{
			s_cameras.Add(this);
		}
	}

	protected virtual void OnDisable()
	{
		s_cameras.Remove(this);
	}

	protected virtual void OnDestroy()
	{
		s_cameras.Remove(this);
	}

	protected virtual void Update()
	{
		if (Dispatcher() != this)
		{
			return;
		}

		int frame = Time.frameCount;
		if (s_lastFrame != frame - 1 && s_lastFrame != frame)
		{
			s_wasDown = false;
			s_pressed = null;
		}
		if (s_lastFrame == frame)
		{
			return;
		}
		s_lastFrame = frame;

		bool down;
		Vector2 position;
		ReadInput(out down, out position);

		if (down && !s_wasDown)
		{
			s_lastPosition = position;
			UIEventListener target = FindListenerAt(position);
			s_pressed = target != null ? target.gameObject : null;
			s_wasDown = true;
			if (target != null)
			{
				target.SendPress(true);
			}
		}
		else if (down)
		{
			s_lastPosition = position;
		}
		else if (s_wasDown)
		{
			s_wasDown = false;
			s_lastPosition = position;
			GameObject pressed = s_pressed;
			s_pressed = null;
			if (pressed != null)
			{
				UIEventListener listener = pressed.GetComponent<UIEventListener>();
				if (listener != null)
				{
					listener.SendPress(false);
				}
				UIEventListener over = FindListenerAt(s_lastPosition);
				if (listener != null && over == listener && pressed != null)
				{
					listener.SendClick();
				}
			}
		}
	}

	private UICamera Dispatcher()
	{
		s_cameras.RemoveAll(c => c == null);
		for (int i = 0; i < s_cameras.Count; i++)
		{
			UICamera c = s_cameras[i];
			if (!c.enabled || !c.gameObject.activeInHierarchy)
			{
				continue;
			}
			Camera cam = c.GetComponent<Camera>();
			if (cam != null && !cam.enabled)
			{
				continue;
			}
			return c;
		}
		return null;
	}

	private static bool IsDesktop()
	{
		RuntimePlatform p = Application.platform;
		return p == RuntimePlatform.WindowsEditor || p == RuntimePlatform.WindowsPlayer ||
			p == RuntimePlatform.LinuxPlayer || p == RuntimePlatform.OSXEditor || p == RuntimePlatform.OSXPlayer;
	}

	private static void ReadInput(out bool down, out Vector2 position)
	{
		if (IsDesktop())
		{
			Vector3 mouse = Input.mousePosition;
			position = new Vector2(mouse.x, mouse.y);
			down = Input.GetMouseButton(0);
			return;
		}
		if (Input.touchCount > 0)
		{
			Touch touch = Input.GetTouch(0);
			position = touch.position;
			down = touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled;
			return;
		}
		// No touch left: released where the last touch was.
		position = s_lastPosition;
		down = false;
	}

	/// <summary>
	/// The topmost listener whose object is under the point, or null.
	/// </summary>
	public static UIEventListener FindListenerAt(Vector2 point)
	{
		UIEventListener best = null;
		int bestDepth = 0;
		float bestZ = 0.0f;
		List<UIEventListener> listeners = UIEventListener.HostListeners;
		for (int i = 0; i < listeners.Count; i++)
		{
			UIEventListener listener = listeners[i];
			if (!listener.enabled || !listener.gameObject.activeInHierarchy)
			{
				continue;
			}
			UIWidget widget = listener.GetComponent<UIWidget>();
			BoxCollider box = listener.GetComponent<BoxCollider>();
			if (box != null && !box.enabled)
			{
				box = null;
			}
			bool hit = false;
			if (widget != null)
			{
				if (!widget.HostIsVisible())
				{
					continue;
				}
				hit = widget.HostScreenRect().Contains(point);
			}
			if (!hit && box != null)
			{
				hit = ColliderRect(box).Contains(point);
			}
			if (!hit)
			{
				continue;
			}
			int depth = widget != null ? widget.depth : 0;
			float z = listener.transform.position.z;
			if (best == null || depth > bestDepth || (depth == bestDepth && z < bestZ))
			{
				best = listener;
				bestDepth = depth;
				bestZ = z;
			}
		}
		return best;
	}

	private static Rect ColliderRect(BoxCollider box)
	{
		Transform t = box.transform;
		Vector3 half = box.size * 0.5f;
		Vector3 a = t.TransformPoint(box.center - half);
		Vector3 b = t.TransformPoint(box.center + half);
		float xMin = Mathf.Min(a.x, b.x);
		float yMin = Mathf.Min(a.y, b.y);
		return new Rect(xMin, yMin, Mathf.Max(a.x, b.x) - xMin, Mathf.Max(a.y, b.y) - yMin);
	}
}

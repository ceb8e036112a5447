// Stand-in for NGUI's UICamera (the component on the UI camera that turns touches and clicks into UI events), written for this project's callers.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Each frame reads the mouse (desktop platforms) or the first touch (devices). When it goes down,
/// the topmost object under the point that has a UIEventListener gets onPress(go, true); when it
/// comes up, that object gets onPress(go, false), then onClick(go) if the point is still over it.
/// An object is under the point when its visible widget's rectangle or its enabled BoxCollider's
/// box holds it (world units are screen pixels); topmost is the highest widget depth, then the
/// nearest z. With several UICameras, the first enabled one dispatches, so an event is sent once.
/// Nothing depends on Time, so it works while paused.
/// </summary>
public class UICamera : MonoBehaviour
{
	private static List<UICamera> s_cameras = new List<UICamera>();

	// Press state, shared so that it survives a change of dispatching camera.
	private static bool s_wasDown = false;
	private static Vector2 s_lastPosition = Vector2.zero;
	private static GameObject s_pressed = null;

	// The UI is laid out in screen pixels, so the camera shows the screen one world unit a pixel.
	protected virtual void Awake()
	{
		GetComponent<Camera>().orthographicSize = Screen.height * 0.5f;
		transform.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, transform.position.z);
	}

	protected virtual void OnEnable()
	{
		s_cameras.Add(this);
	}

	protected virtual void OnDisable()
	{
		s_cameras.Remove(this);
	}

	protected virtual void Update()
	{
		if (Dispatcher() != this)
		{
			return;
		}

		bool down;
		Vector2 position;
		ReadInput(out down, out position);

		if (down && !s_wasDown)
		{
			UIEventListener target = FindListenerAt(position);
			s_pressed = target != null ? target.gameObject : null;
			if (target != null && target.onPress != null)
			{
				target.onPress(s_pressed, true);
			}
		}
		else if (!down && s_wasDown && s_pressed != null)
		{
			UIEventListener listener = s_pressed.GetComponent<UIEventListener>();
			if (listener.onPress != null)
			{
				listener.onPress(s_pressed, false);
			}
			if (s_pressed != null && FindListenerAt(position) == listener && listener.onClick != null)
			{
				listener.onClick(s_pressed);
			}
			s_pressed = null;
		}
		s_wasDown = down;
		s_lastPosition = position;
	}

	private static UICamera Dispatcher()
	{
		// EngineHost.Reset destroys without OnDisable.
		s_cameras.RemoveAll(c => c == null);
		for (int i = 0; i < s_cameras.Count; i++)
		{
			UICamera c = s_cameras[i];
			Camera camera = c.GetComponent<Camera>();
			if (c.gameObject.activeInHierarchy && camera != null && camera.enabled)
			{
				return c;
			}
		}
		return null;
	}

	private static void ReadInput(out bool down, out Vector2 position)
	{
		RuntimePlatform p = Application.platform;
		if (p == RuntimePlatform.WindowsEditor || p == RuntimePlatform.WindowsPlayer || p == RuntimePlatform.LinuxPlayer
			|| p == RuntimePlatform.OSXEditor || p == RuntimePlatform.OSXPlayer)
		{
			Vector3 mouse = Input.mousePosition;
			position = new Vector2(mouse.x, mouse.y);
			down = Input.GetMouseButton(0);
		}
		else if (Input.touchCount > 0)
		{
			Touch touch = Input.GetTouch(0);
			position = touch.position;
			down = touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled;
		}
		else
		{
			// No touch left: released where the last touch was.
			position = s_lastPosition;
			down = false;
		}
	}

	/// <summary>
	/// The topmost listener whose object is under the point, or null.
	/// </summary>
	private static UIEventListener FindListenerAt(Vector2 point)
	{
		UIEventListener best = null;
		int bestDepth = 0;
		float bestZ = 0.0f;
		foreach (UIEventListener listener in Object.FindObjectsOfType(typeof(UIEventListener)))
		{
			if (!listener.enabled)
			{
				continue;
			}
			UIWidget widget = listener.GetComponent<UIWidget>();
			BoxCollider box = listener.GetComponent<BoxCollider>();
			bool hit;
			if (widget != null)
			{
				if (!widget.enabled || widget.alpha <= 0.0f)
				{
					continue;
				}
				hit = WidgetRect(widget).Contains(point) || (box != null && box.enabled && BoxRect(box).Contains(point));
			}
			else
			{
				hit = box != null && box.enabled && BoxRect(box).Contains(point);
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

	// The widget's rectangle in world units, from its pivot and size.
	private static Rect WidgetRect(UIWidget widget)
	{
		Vector2 rel = widget.relativeSize;
		Vector2 offset = widget.pivotOffset;
		return WorldRect(widget.transform, new Vector3(offset.x * rel.x, (offset.y - 1.0f) * rel.y, 0.0f),
			new Vector3((offset.x + 1.0f) * rel.x, offset.y * rel.y, 0.0f));
	}

	private static Rect BoxRect(BoxCollider box)
	{
		Vector3 half = box.size * 0.5f;
		return WorldRect(box.transform, box.center - half, box.center + half);
	}

	private static Rect WorldRect(Transform t, Vector3 localA, Vector3 localB)
	{
		Vector3 a = t.TransformPoint(localA);
		Vector3 b = t.TransformPoint(localB);
		float xMin = Mathf.Min(a.x, b.x);
		float yMin = Mathf.Min(a.y, b.y);
		return new Rect(xMin, yMin, Mathf.Max(a.x, b.x) - xMin, Mathf.Max(a.y, b.y) - yMin);
	}
}

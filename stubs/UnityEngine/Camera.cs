// Stand-in for the engine's Camera and CameraClearFlags (UnityEngine), written for this project's callers.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		SolidColor = 2,
		Depth = 3
	}

	// Keeps its settings and does the engine's screen/viewport/world conversions. The camera covers the
	// screen: viewport (0,0) is its bottom-left, (1,1) its top-right; z is the distance in front of the camera.
	public class Camera : Behaviour
	{
		private static List<Camera> s_cameras = new List<Camera>();

		private bool m_orthographic;
		private float m_orthographicSize = 5.0f;
		private float m_fieldOfView = 60.0f;
		private float m_nearClipPlane = 0.3f;
		private float m_farClipPlane = 1000.0f;
		private float m_depth;
		private CameraClearFlags m_clearFlags = CameraClearFlags.Skybox;
		private Color m_backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0.0f);

		internal override void HostOnAttached()
		{
			s_cameras.Add(this);
		}

		internal override void HostOnDestroyed()
		{
			s_cameras.Remove(this);
		}

		internal static void HostReset()
		{
			s_cameras.Clear();
		}

		// Enabled cameras on active, live GameObjects; one whose Destroy is pending has already left.
		private bool Listed
		{
			get
			{
				if (m_destroyed || m_pendingDestroy || !m_enabled || m_gameObject.m_isAsset)
				{
					return false;
				}
				for (Transform t = m_gameObject.m_transform; t != null; t = t.m_parent)
				{
					if (t.m_gameObject.m_pendingDestroy || t.m_gameObject.m_destroyed)
					{
						return false;
					}
				}
				return m_gameObject.activeInHierarchy;
			}
		}

		public static Camera[] allCameras
		{
			get
			{
				List<Camera> list = new List<Camera>();
				foreach (Camera c in s_cameras)
				{
					if (c.Listed)
					{
						list.Add(c);
					}
				}
				return list.ToArray();
			}
		}

		public static int allCamerasCount
		{
			get
			{
				int count = 0;
				foreach (Camera c in s_cameras)
				{
					if (c.Listed)
					{
						count++;
					}
				}
				return count;
			}
		}

		// The first listed camera (the project tags none MainCamera).
		public static Camera main
		{
			get
			{
				// No tag is checked: the pick is the earliest-registered listed camera, while
				// Unity returns the first enabled camera tagged MainCamera, or null when none is
				// tagged.
				Camera[] cameras = allCameras;
				return cameras.Length > 0 ? cameras[0] : null;
			}
		}

		// Settings.

		public bool orthographic { get { return m_orthographic; } set { m_orthographic = value; } }
		public float orthographicSize { get { return m_orthographicSize; } set { m_orthographicSize = value; } }
		public float fieldOfView { get { return m_fieldOfView; } set { m_fieldOfView = value; } }
		public float fov { get { return m_fieldOfView; } set { m_fieldOfView = value; } }
		public float nearClipPlane { get { return m_nearClipPlane; } set { m_nearClipPlane = value; } }
		public float farClipPlane { get { return m_farClipPlane; } set { m_farClipPlane = value; } }
		public float depth { get { return m_depth; } set { m_depth = value; } }
		public CameraClearFlags clearFlags { get { return m_clearFlags; } set { m_clearFlags = value; } }
		public Color backgroundColor { get { return m_backgroundColor; } set { m_backgroundColor = value; } }
		public float aspect
		{
			// Read-only and always the screen's width over its height (a 1024 by 768 screen gives
			// 1.333), unlike Unity, where aspect can be set and otherwise follows the camera's
			// pixel rectangle.
			get { return (float)Screen.width / Screen.height; }
		}

		public int GetScreenHeight()
		{
			return Screen.height;
		}

		// Conversions.

		// Half the view's height at distance z in front of the camera.
		private float HalfHeight(float z)
		{
			if (m_orthographic)
			{
				return m_orthographicSize;
			}
			return z * Mathf.Tan(m_fieldOfView * 0.5f * Mathf.Deg2Rad);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float halfH = HalfHeight(local.z);
			float halfW = halfH * aspect;
			if (halfH == 0.0f)
			{
				return new Vector3(0.5f, 0.5f, local.z);
			}
			return new Vector3(0.5f + local.x / (2.0f * halfW), 0.5f + local.y / (2.0f * halfH), local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float halfH = HalfHeight(position.z);
			float halfW = halfH * aspect;
			Vector3 local = new Vector3((position.x - 0.5f) * 2.0f * halfW, (position.y - 0.5f) * 2.0f * halfH, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			return new Vector3(position.x * Screen.width, position.y * Screen.height, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return ViewportToScreenPoint(WorldToViewportPoint(position));
		}
	}
}

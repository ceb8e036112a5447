// Stand-in for the engine's Camera and CameraClearFlags (UnityEngine), written for this project's callers.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		Color = 2,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4
	}

	// Keeps its settings and does the engine's screen/viewport/world conversions. Viewport (0,0) is the
	// bottom-left of the camera's rect, (1,1) the top-right; z is the distance in front of the camera.
	public class Camera : Behaviour
	{
		private static List<Camera> s_cameras = new List<Camera>();

		private bool m_orthographic;
		private float m_orthographicSize = 5.0f;
		private float m_fieldOfView = 60.0f;
		private float m_nearClipPlane = 0.3f;
		private float m_farClipPlane = 1000.0f;
		private Rect m_rect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
		private float m_depth;
		private int m_cullingMask = -1;
		private CameraClearFlags m_clearFlags = CameraClearFlags.Skybox;
		private Color m_backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0.0f);
		private float m_aspect = -1.0f;

		internal override void HostOnAttached()
		{
			if (!s_cameras.Contains(this))
			{
				s_cameras.Add(this);
			}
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
				if (m_destroyed || m_pendingDestroy || !m_enabled || m_gameObject == null || m_gameObject.m_isAsset)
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

		// The first listed camera tagged MainCamera, else the first listed camera.
		public static Camera main
		{
			get
			{
				Camera[] cameras = allCameras;
				foreach (Camera c in cameras)
				{
					if (c.m_gameObject.tag == "MainCamera")
					{
						return c;
					}
				}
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
		public int cullingMask { get { return m_cullingMask; } set { m_cullingMask = value; } }
		public CameraClearFlags clearFlags { get { return m_clearFlags; } set { m_clearFlags = value; } }
		public Color backgroundColor { get { return m_backgroundColor; } set { m_backgroundColor = value; } }
		public Rect rect { get { return m_rect; } set { m_rect = value; } }

		public Rect pixelRect
		{
			get { return new Rect(m_rect.x * Screen.width, m_rect.y * Screen.height, m_rect.width * Screen.width, m_rect.height * Screen.height); }
			set { m_rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
		}

		private float pixelWidth
		{
			get { return m_rect.width * Screen.width; }
		}

		private float pixelHeight
		{
			get { return m_rect.height * Screen.height; }
		}

		public float aspect
		{
			get
			{
				if (m_aspect > 0.0f)
				{
					return m_aspect;
				}
				float h = pixelHeight;
				return h > 0.0f ? pixelWidth / h : 1.0f;
			}
			set { m_aspect = value; }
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
			Rect r = pixelRect;
			return new Vector3(r.width != 0.0f ? (position.x - r.x) / r.width : 0.0f, r.height != 0.0f ? (position.y - r.y) / r.height : 0.0f, position.z);
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return ViewportToScreenPoint(WorldToViewportPoint(position));
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(ScreenToViewportPoint(position));
		}

		private Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, m_nearClipPlane));
			Vector3 direction = m_orthographic ? transform.forward : (origin - transform.position).normalized;
			return new Ray(origin, direction);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return ViewportPointToRay(ScreenToViewportPoint(position));
		}
	}
}

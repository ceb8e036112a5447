// Stand-in for the engine's immediate-mode GUI (GUI, GUISkin, GUIStyle) (UnityEngine), written for this project's callers.
using System.Collections.Generic;

namespace UnityEngine
{
	// Nothing is drawn: each call is recorded in HostDrawn (cleared when a frame's OnGUI pass starts).
	// Rects are in GUI space: pixels with the origin at the top-left of the screen.
	public static class GUI
	{
		public class HostItem
		{
			public string Kind;
			public string Text;
			public Rect Rect;

			public override string ToString()
			{
				return Kind + " \"" + Text + "\" (" + Rect.x + ", " + Rect.y + ", " + Rect.width + ", " + Rect.height + ")";
			}
		}

		public static List<HostItem> HostDrawn = new List<HostItem>();

		private static GUISkin s_skin = new GUISkin();
		private static Color s_backgroundColor = Color.white;

		internal static void HostBeginOnGUI()
		{
			HostDrawn.Clear();
		}

		internal static void HostReset()
		{
			HostDrawn.Clear();
			s_skin = new GUISkin();
			s_backgroundColor = Color.white;
		}

		private static void Record(string kind, string text, Rect position)
		{
			HostItem item = new HostItem();
			item.Kind = kind;
			item.Text = text;
			item.Rect = position;
			HostDrawn.Add(item);
		}

		public static GUISkin skin
		{
			get { return s_skin; }
		}

		public static Color backgroundColor
		{
			get { return s_backgroundColor; }
			set { s_backgroundColor = value; }
		}

		public static void Label(Rect position, string text)
		{
			Record("Label", text, position);
		}

		public static void Box(Rect position, string text)
		{
			Record("Box", text, position);
		}

		public static void DrawTexture(Rect position, Texture image)
		{
			Record("Texture", image.name, position);
		}

		// True in the frame a mouse button or a touch is released inside the rect.
		public static bool Button(Rect position, string text)
		{
			Record("Button", text, position);
			if (Input.GetMouseButtonUp(0) && Inside(position, Input.mousePosition))
			{
				return true;
			}
			for (int i = 0; i < Input.touchCount; i++)
			{
				Touch t = Input.GetTouch(i);
				if (t.phase == TouchPhase.Ended && Inside(position, t.position))
				{
					return true;
				}
			}
			return false;
		}

		private static bool Inside(Rect r, Vector2 screenPoint)
		{
			float x = screenPoint.x;
			float y = Screen.height - screenPoint.y;
			return x >= r.x && x < r.x + r.width && y >= r.y && y < r.y + r.height;
		}
	}

	public class GUISkin
	{
		private Dictionary<string, GUIStyle> m_styles = new Dictionary<string, GUIStyle>();

		public GUIStyle GetStyle(string styleName)
		{
			GUIStyle style;
			if (!m_styles.TryGetValue(styleName, out style))
			{
				style = new GUIStyle();
				style.name = styleName;
				m_styles[styleName] = style;
			}
			return style;
		}
	}

	public class GUIStyle
	{
		public string name = string.Empty;

		public TextAnchor alignment
		{
			get;
			set;
		}
	}
}

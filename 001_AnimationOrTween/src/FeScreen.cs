using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A front-end screen: a virtual coordinate space (typically 1920 units wide, y down from the
/// top-left corner) mapped onto the whole device screen, the atlas its sprites come from, the
/// elements built on it and the listeners its buttons send events to.
///
/// Its widgets live under one root object below FeSystem's panel. That panel sits on the UI
/// camera's top-left anchor, so the root's local space is in screen pixels with its origin at the
/// top-left corner of the screen and y up; FeElement converts virtual units into it.
/// </summary>
public class FeScreen
{
	private const string c_defaultFont = "Helvetica";

	private UIAtlas m_atlas;
	private GameObject m_root;

	private float m_width;
	private float m_height;

	private List<FeElement> m_elements = new List<FeElement>();
	private List<UIWidget> m_widgets = new List<UIWidget>();
	private List<IFeEventListener> m_listeners = new List<IFeEventListener>();

	private bool m_deleted = false;

	public FeScreen(string atlasPath)
	{
		m_atlas = Resources.Load(atlasPath, typeof(UIAtlas)) as UIAtlas;
		if (m_atlas == null)
		{
			DebugLite.LogWarning("FeScreen: no atlas at " + atlasPath);
		}

		// Until SetSize the virtual units are the device's pixels.
		m_width = Screen.width;
		m_height = Screen.height;

		m_root = new GameObject("FeScreen_" + atlasPath.Substring(atlasPath.LastIndexOf('/') + 1));

		UIPanel panel = FeSystem.GetPanel();
		if (panel != null)
		{
			m_root.layer = panel.gameObject.layer;
			m_root.transform.parent = panel.transform;
		}
		else
		{
			DebugLite.LogWarning("FeScreen: the front end has no panel, screen for " + atlasPath + " is not shown.");
		}

		m_root.transform.localPosition = Vector3.zero;
		m_root.transform.localRotation = Quaternion.identity;
		m_root.transform.localScale = Vector3.one;

		FeSystem.AddScreen(this);
	}

	public void SetSize(float width, float height)
	{
		m_width = width;
		m_height = height;
	}

	public float GetWidth()
	{
		return m_width;
	}

	public float GetHeight()
	{
		return m_height;
	}

	/// <summary>
	/// Screen pixels per virtual unit across.
	/// </summary>
	public float GetScaleX()
	{
		return m_width > 0.0f ? Screen.width / m_width : 1.0f;
	}

	/// <summary>
	/// Screen pixels per virtual unit down.
	/// </summary>
	public float GetScaleY()
	{
		return m_height > 0.0f ? Screen.height / m_height : 1.0f;
	}

	/// <summary>
	/// A point in screen pixels measured from the top-left corner, in this screen's virtual units.
	/// </summary>
	public Vector2 AdjustFromScreenSize(Vector2 point)
	{
		return new Vector2(point.x / GetScaleX(), point.y / GetScaleY());
	}

	public void RegisterEventListener(IFeEventListener listener)
	{
		if (listener != null && !m_listeners.Contains(listener))
		{
			m_listeners.Add(listener);
		}
	}

	public void UnregisterEventListener(IFeEventListener listener)
	{
		m_listeners.Remove(listener);
	}

	/// <summary>
	/// Every listener hears every event. Listeners may unregister or delete screens while the
	/// event goes round, so a copy of the list is walked.
	/// </summary>
	public void SendEvent(uint id)
	{
		if (m_deleted)
		{
			return;
		}

		IFeEventListener[] listeners = m_listeners.ToArray();
		for (int i = 0; i < listeners.Length; ++i)
		{
			listeners[i].OnFeEvent(id);
		}
	}

	public void Update(float deltaTime)
	{
		if (m_deleted)
		{
			return;
		}

		// An element's update can delete elements or this screen.
		FeElement[] elements = m_elements.ToArray();
		for (int i = 0; i < elements.Length; ++i)
		{
			if (m_deleted)
			{
				return;
			}

			if (!elements[i].IsDeleted())
			{
				elements[i].Update(deltaTime);
			}
		}
	}

	/// <summary>
	/// Removes the screen and every widget made on it, including those of elements that are never
	/// deleted themselves. Deleting those elements afterwards does no harm.
	/// </summary>
	public void Delete()
	{
		if (m_deleted)
		{
			return;
		}

		m_deleted = true;
		FeSystem.RemoveScreen(this);

		for (int i = 0; i < m_widgets.Count; ++i)
		{
			DestroyWidgetObject(m_widgets[i]);
		}
		m_widgets.Clear();

		if (m_root != null)
		{
			Object.Destroy(m_root);
		}
		m_root = null;

		m_elements.Clear();
		m_listeners.Clear();
	}

	public bool IsDeleted()
	{
		return m_deleted;
	}

	public UILabel CreateLabel()
	{
		return CreateLabel(c_defaultFont);
	}

	public UILabel CreateLabel(string fontName)
	{
		UILabel label = AddWidget<UILabel>("Label", GetRoot());
		label.font = FeSystem.GetFont(fontName);
		return label;
	}

	public UILabel CreateLabel(UIPanel parent, string fontName)
	{
		UILabel label = AddWidget<UILabel>("Label", parent != null ? parent.transform : GetRoot());
		label.font = FeSystem.GetFont(fontName);
		return label;
	}

	/// <summary>
	/// A sprite from this screen's atlas; FeElement's default widget.
	/// </summary>
	public UISprite CreateSprite()
	{
		UISprite sprite = AddWidget<UISprite>("Sprite", GetRoot());
		sprite.atlas = m_atlas;
		return sprite;
	}

	/// <summary>
	/// A widget showing a whole texture loaded from Resources.
	/// </summary>
	public UITexture CreateTexture(string texturePath)
	{
		UITexture texture = AddWidget<UITexture>("Texture", GetRoot());
		texture.SetResourceTexture(texturePath);
		return texture;
	}

	public void DestroyWidget(UIWidget widget)
	{
		if (widget == null)
		{
			return;
		}

		m_widgets.Remove(widget);
		DestroyWidgetObject(widget);
	}

	public void AddElement(FeElement element)
	{
		if (!m_deleted && !m_elements.Contains(element))
		{
			m_elements.Add(element);
		}
	}

	public void RemoveElement(FeElement element)
	{
		m_elements.Remove(element);
	}

	private Transform GetRoot()
	{
		return m_root != null ? m_root.transform : null;
	}

	private T AddWidget<T>(string name, Transform parent) where T : UIWidget
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.layer = parent.gameObject.layer;
			go.transform.parent = parent;
		}
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;

		T widget = go.AddComponent<T>();
		// Elements place a widget by its top-left corner.
		widget.pivot = UIWidget.Pivot.TopLeft;
		m_widgets.Add(widget);
		return widget;
	}

	private static void DestroyWidgetObject(UIWidget widget)
	{
		if (widget != null)
		{
			// Hidden at once; the object itself goes at the end of the frame.
			widget.enabled = false;
			Object.Destroy(widget.gameObject);
		}
	}
}

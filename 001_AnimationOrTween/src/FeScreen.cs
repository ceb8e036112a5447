using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A front-end screen: a virtual coordinate space (y down from the top-left corner) mapped onto
/// the device screen, the atlas of its sprites, its elements and the listeners of its buttons.
/// Its widgets live under one root below FeSystem's panel, whose space is screen pixels from the
/// top-left corner, y up.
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

		// Until SetSize the virtual units are the device's pixels.
		m_width = Screen.width;
		m_height = Screen.height;

		m_root = new GameObject("FeScreen_" + atlasPath.Substring(atlasPath.LastIndexOf('/') + 1));

		UIPanel panel = FeSystem.GetPanel();
		m_root.layer = panel.gameObject.layer;
		m_root.transform.parent = panel.transform;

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

	// Screen pixels per virtual unit.
	public float GetScaleX()
	{
		return Screen.width / m_width;
	}

	public float GetScaleY()
	{
		return Screen.height / m_height;
	}

	// A point in screen pixels from the top-left corner, in virtual units.
	public Vector2 AdjustFromScreenSize(Vector2 point)
	{
		return new Vector2(point.x / GetScaleX(), point.y / GetScaleY());
	}

	public void RegisterEventListener(IFeEventListener listener)
	{
		if (!m_listeners.Contains(listener))
		{
			m_listeners.Add(listener);
		}
	}

	public void UnregisterEventListener(IFeEventListener listener)
	{
		m_listeners.Remove(listener);
	}

	public void SendEvent(uint id)
	{
		// A copy: listeners may unregister or delete screens meanwhile.
		IFeEventListener[] listeners = m_listeners.ToArray();
		for (int i = 0; i < listeners.Length; ++i)
		{
			listeners[i].OnFeEvent(id);
		}
	}

	public void Update(float deltaTime)
	{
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

	// Removes every widget made on the screen, also those of elements never deleted themselves.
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

		Object.Destroy(m_root);

		m_elements.Clear();
		m_listeners.Clear();
	}

	public UILabel CreateLabel()
	{
		return CreateLabel(c_defaultFont);
	}

	public UILabel CreateLabel(string fontName)
	{
		UILabel label = AddWidget<UILabel>("Label", m_root.transform);
		label.font = FeSystem.GetFont(fontName);
		return label;
	}

	public UILabel CreateLabel(UIPanel parent, string fontName)
	{
		UILabel label = AddWidget<UILabel>("Label", parent.transform);
		label.font = FeSystem.GetFont(fontName);
		return label;
	}

	public UISprite CreateSprite()
	{
		UISprite sprite = AddWidget<UISprite>("Sprite", m_root.transform);
		sprite.atlas = m_atlas;
		return sprite;
	}

	public UITexture CreateTexture(string texturePath)
	{
		UITexture texture = AddWidget<UITexture>("Texture", m_root.transform);
		texture.SetResourceTexture(texturePath);
		return texture;
	}

	public void DestroyWidget(UIWidget widget)
	{
		m_widgets.Remove(widget);
		DestroyWidgetObject(widget);
	}

	public void AddElement(FeElement element)
	{
		m_elements.Add(element);
	}

	public void RemoveElement(FeElement element)
	{
		m_elements.Remove(element);
	}

	private T AddWidget<T>(string name, Transform parent) where T : UIWidget
	{
		GameObject go = new GameObject(name);
		go.layer = parent.gameObject.layer;
		go.transform.parent = parent;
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

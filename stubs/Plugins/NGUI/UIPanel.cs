// Stand-in for NGUI's UIPanel (groups widgets and clips them), written for this project's callers.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds its widgets and records its clipping. clipRange is the clip rectangle in the panel's
/// local space: centre x, centre y, width, height; clipSoftness the fade width at the x and y edges.
/// </summary>
public class UIPanel : MonoBehaviour
{
	public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;
	public Vector4 clipRange = Vector4.zero;
	public Vector2 clipSoftness = Vector2.zero;

	private List<UIWidget> m_widgets = new List<UIWidget>();

	public List<UIWidget> widgets
	{
		get
		{
			m_widgets.RemoveAll(w => w == null);
			return m_widgets;
		}
	}

	/// <summary>
	/// Adds a widget, taking it from any other panel it was in.
	/// </summary>
	public void AddWidget(UIWidget widget)
	{
		if (widget == null)
		{
			return;
		}
		UIPanel previous = widget.HostPanelField;
		if (previous != null && previous != this)
		{
			previous.RemoveWidget(widget);
		}
		if (!m_widgets.Contains(widget))
		{
			m_widgets.Add(widget);
		}
		widget.HostPanelField = this;
	}

	public void RemoveWidget(UIWidget widget)
	{
		m_widgets.Remove(widget);
		if (widget != null && widget.HostPanelField == this)
		{
			widget.HostPanelField = null;
		}
	}

	/// <summary>
	/// The clip rectangle in world units (screen pixels), or false when the panel does not clip.
	/// </summary>
	public bool HostWorldClipRect(out Rect rect)
	{
		rect = new Rect(0.0f, 0.0f, 0.0f, 0.0f);
		if (clipping == UIDrawCall.Clipping.None)
		{
			return false;
		}
		Vector3 a = transform.TransformPoint(new Vector3(clipRange.x - clipRange.z * 0.5f, clipRange.y - clipRange.w * 0.5f, 0.0f));
		Vector3 b = transform.TransformPoint(new Vector3(clipRange.x + clipRange.z * 0.5f, clipRange.y + clipRange.w * 0.5f, 0.0f));
		float xMin = Mathf.Min(a.x, b.x);
		float yMin = Mathf.Min(a.y, b.y);
		rect = new Rect(xMin, yMin, Mathf.Max(a.x, b.x) - xMin, Mathf.Max(a.y, b.y) - yMin);
		return true;
	}

	protected virtual void OnDestroy()
	{
		for (int i = 0; i < m_widgets.Count; i++)
		{
			if (m_widgets[i] != null && m_widgets[i].HostPanelField == this)
			{
				m_widgets[i].HostPanelField = null;
			}
		}
		m_widgets.Clear();
	}
}

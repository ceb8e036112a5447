// Stand-in for NGUI's UIPanel (groups widgets and clips them), written for this project's callers.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the widgets added to it and records its clipping. clipRange is the clip rectangle in the
/// panel's local space: centre x, centre y, width, height; clipSoftness the fade width at the edges.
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

	public void AddWidget(UIWidget widget)
	{
		if (!m_widgets.Contains(widget))
		{
			m_widgets.Add(widget);
		}
	}
}

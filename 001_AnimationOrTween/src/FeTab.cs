/*
 * Groups front-end elements under one tab, with an optional button drawn as the tab header. An
 * FeTabManager switches tabs by calling Activate on one and Deactivate on the rest, which shows or
 * hides each tab's elements. The header's selected colours are set by Update on every frame while
 * the tab is active, so a tab turns highlighted one frame after Activate. Deactivate puts the
 * normal colours back.
 */
using System.Collections.Generic;
using UnityEngine;

public class FeTab : FeElement
{	
	/// <summary>
	/// Set only by Activate and Deactivate. Update reads it to keep the header coloured as
	/// selected.
	/// </summary>
	private bool m_activated = false;

	public FeTabManager m_tab_manager;

	private FeButton m_tab_button = null;

	List<FeElement> m_elements = new List<FeElement>();

	public FeTab(FeScreen screen)
		: base(screen)
	{ }
	
	public void AddElement(FeElement new_element)
	{
		m_elements.Add(new_element);
	}
	
	/// <summary>
	/// The button is created on the first call only. Later calls restyle and move that same button
	/// rather than creating another.
	/// </summary>
	public void SetButton(float pos_x, float pos_y, float width, float height, string name, int text_size, bool long_tab, uint feEvent)
	{
		if(m_tab_button == null)
		{
			m_tab_button = new FeButton(GetScreen());
		}
	
		m_tab_button.SetButtonBitmaps("white_pixel", "white_pixel");
		m_tab_button.SetPosition(pos_x, pos_y);
		m_tab_button.SetSize(width, height);
		m_tab_button.SetButtonColorNormal(FeHelpers.g_radio_button_not_selected);
		m_tab_button.SetButtonColorHighlighted(FeHelpers.g_radio_button_touched);
		// Uses the tab's own priority as it is when this runs. A later change to the tab's
		// priority does not reach the button.
		m_tab_button.SetPriority(this.GetPriority());
		m_tab_button.SetText(name);
		m_tab_button.SetTextSize(text_size);
		m_tab_button.SetEventId(feEvent);
		m_tab_button.SetAnchor(FeAnchor.TopLeft);
		m_tab_button.SetTextColorNormal(FeHelpers.g_text_color_inactive);
		m_tab_button.SetTextColorHighlighted(FeHelpers.g_text_white);
	}
	
	public override void SetVisible(bool visible)
	{
		for (int i = 0; i < m_elements.Count; ++i)
        {
        	m_elements[i].SetVisible(visible);
		}

		if(m_tab_button != null)
		{
			m_tab_button.SetVisible(visible);
		}
		
		base.SetVisible(visible);
	}
	
	/// <summary>
	/// Shows this tab's elements but leaves the header button alone. The header gets its selected
	/// colours from Update.
	/// </summary>
	public void Activate()
	{
		m_activated = true;
		for (int i = 0; i < m_elements.Count; ++i)
        {
        	m_elements[i].SetVisible(true);
		}
	}
	
	/// <summary>
	/// Restores the header's unselected colours right away. Otherwise it would keep the colours
	/// Update last set while the tab was active.
	/// </summary>
	public void Deactivate()
	{
		m_activated = false;
	
		if(m_tab_button != null)
		{
			m_tab_button.SetButtonColorNormal(FeHelpers.g_radio_button_not_selected);
			m_tab_button.SetTextColorNormal(FeHelpers.g_text_color_inactive);
		}
		
		for (int i = 0; i < m_elements.Count; ++i)
        {
        	m_elements[i].SetVisible(false);
		}
	}
	
	public override void Update(float deltaTime)
	{
		if(m_tab_button != null && m_activated)
		{
			m_tab_button.SetButtonColorNormal(FeHelpers.g_radio_button_touched);
			m_tab_button.SetTextColorNormal(FeHelpers.g_text_color_touched);
		}

		base.Update(deltaTime);
	}

	public bool IsActivated()
	{
		return m_activated;
	}
	
	/// <summary>
	/// Deletes the header button but not the grouped elements. The list is only cleared and nulled,
	/// so AddElement or SetVisible must not be called after this.
	/// </summary>
	public override void Delete()
	{
		m_elements.Clear();
		m_elements = null;
		if(m_tab_button != null)
		{
			m_tab_button.Delete();
		}
		base.Delete();
	}
}

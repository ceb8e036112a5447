/*
 * Holds a set of tabs and keeps at most one active, so only that tab's elements are visible. Tab
 * ids are indices in the order AddTab was called.
 */
using System.Collections.Generic;
using UnityEngine;

public class FeTabManager:FeElement
{	
	List<FeTab> m_tabs = new List<FeTab>();

	private uint m_activated_tab;
	
	public FeTabManager(FeScreen screen)
		: base(screen)
	{ }
	
	public void AddTab(FeTab new_tab)
	{
		new_tab.m_tab_manager = this;
		m_tabs.Add(new_tab);
		// Each new tab starts hidden and unselected until ActivateTab picks it.
		new_tab.Deactivate();
	}

	/// <summary>
	/// With three tabs, ActivateTab(1) activates tab 1 and deactivates tabs 0 and 2. ActivateTab(3)
	/// returns false and changes nothing.
	/// </summary>
	public bool ActivateTab( uint tab_id)
	{
		if( tab_id < m_tabs.Count)
		{
			m_activated_tab = tab_id;

			for (int i = 0; i < m_tabs.Count; ++i)
			{
				if( i == tab_id)
				{
					m_tabs[i].Activate();
				}
				else
				{
					m_tabs[i].Deactivate();
				}
			}
			
			return true;
		}
		return false;
	}

	public uint GetActivatedTab()
	{
		return m_activated_tab;
	}

	public void SetTabVisible(uint id, bool visible)
	{
		if(id < m_tabs.Count)
		{
			m_tabs[(int)id].SetVisible(visible);
		}
	}

	public override void Delete()
	{
		for(int i = 0; i < m_tabs.Count; ++i)
		{
			m_tabs[i].Delete();
		}

		base.Delete();
	}
}// end of FeTabManager class

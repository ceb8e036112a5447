/*
 * Wraps NGUI widget creation around a list of UIPanels and a current panel index. The constructor
 * stores the given panel or creates one and remembers that panel's parent transform, and any later
 * panels are parented to it. Every Create method adds its new widget to whichever panel is
 * current, so SwitchPanel must be called before creating widgets meant for another panel. Sizes of
 * zero fall back to pixel-perfect scaling, and positions go through SetPositionPercent.
 */
using System.Collections.Generic;
using UnityEngine;

	//************************************************************
	//**	This is a wrapper class for creating and 
	//**	manipulating UI controls in NGUI.
	//************************************************************
public class OSD
{
	public UIAtlas m_CurrentAtlas;
	public UIFont m_CurrentFont;
	
	/// <summary>
	/// Index into m_Panels. It starts at 0 and is changed only by SwitchPanel.
	/// </summary>
	int m_CurrentPanel;
	
	List<UIPanel> m_Panels = new List<UIPanel>();
	
	Transform	m_Parent;

	//************************************************************
	//**	Takes an atlas and font to use and a panel to store as primary reference for the OSD manager.
	//**	If no panel is given, one is created.
	//************************************************************
	public OSD(UIAtlas atlas, UIFont font, UIPanel panel, bool rescalePixelSize = true)
	{
		m_CurrentAtlas = atlas;
		m_CurrentFont  =font;
		if(panel != null)
			m_Panels.Add(panel);
		else
		{
			int PanelNo = CreatePanel(0.0f);
			panel = GetPanel(PanelNo);
		}	
		// New panels from CreatePanel become siblings of this panel under this parent.
		m_Parent = panel.transform.parent;
		
		//Magic numbers alert: This prevents texels from bleeding into each other at certain screen resolutions. NGUI will need to be able to handle it.
		if(rescalePixelSize)
			font.atlas.pixelSize = 0.5f;
	}
	
	public void AddPanel(UIPanel panel)
	{
		m_Panels.Add(panel);
	}
	
	/// <summary>
	/// zOrder becomes the local z of the new panel. The return value is the index to pass to
	/// SwitchPanel or GetPanel.
	/// </summary>
	public int CreatePanel(float zOrder)
	{
		GameObject go = new GameObject("panel" + m_Panels.Count);
		m_Panels.Add((UIPanel) go.AddComponent(typeof(UIPanel)));
		
		go.transform.parent = m_Parent;
		go.transform.position = new Vector3(0.0f, 0.0f, 0.0f);
		Vector3 localTrans = new Vector3(0.0f, 0.0f, 0.0f);
		localTrans.z = zOrder;
		go.transform.localPosition = localTrans;
		go.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		
		return (m_Panels.Count - 1);
	}
	
	/// <summary>
	/// The rectangle is given by its corner and size and is shifted to its centre. For (100, 200,
	/// 400, 300): x 100 + 200 = 300 and y 200 - 150 = 50, so clipRange ends as (300, 50, 400, 300).
	/// </summary>
	public void SetPanelClipping(Vector4 clippingRange, UIDrawCall.Clipping clippingType)
	{
		m_Panels[m_CurrentPanel].clipping = clippingType;
		m_Panels[m_CurrentPanel].clipRange = clippingRange;
		
		//Offset because NGUI expects the centre of the clipping range to be set.
		clippingRange.x += clippingRange.z / 2.0f;
		clippingRange.y -= clippingRange.w / 2.0f;
		
		m_Panels[m_CurrentPanel].clipRange = clippingRange;
	}
	
	/// <summary>
	/// Only the upper bound is checked. An index that is too large leaves the current panel
	/// unchanged.
	/// </summary>
	public void SwitchPanel(int PanelNumber)
	{
		if(PanelNumber < m_Panels.Count)
			m_CurrentPanel = PanelNumber;
	}
	
	public UIPanel GetCurrentPanel()
	{
		return m_Panels[m_CurrentPanel];
	}

	public int GetCurrentPanelID()
	{
		return m_CurrentPanel;
	}
	
	public UIPanel GetPanel(int panelID)
	{
		return m_Panels[panelID];
	}
	
	/// <summary>
	/// Toggles each widget's enabled flag on that panel. Widgets added afterwards are not affected.
	/// </summary>
	public void EnablePanel(int panel, bool enable)
	{
		for(int i=0; i<m_Panels[panel].widgets.Count; i++)
			m_Panels[panel].widgets[i].enabled = enable;
	}
	
	//*************************************************
	//	INTERNAL CODE, PROBABLY DON'T NEED TO LOOK AT
	//*************************************************
	void InitUIObject(UIWidget widget, Vector3 position, Vector2 size, UIWidget.Pivot pivot)
	{		
		// A non-zero size is applied directly as the transform scale. Vector2.zero asks NGUI for
		// the widget's native pixel size instead.
		if(size != Vector2.zero)
			widget.transform.localScale = new Vector3(size.x, size.y, 1.0f);
		else
			widget.MakePixelPerfect();
		
		widget.pivot = pivot;
		widget.SetPositionPercent(position);
		m_Panels[m_CurrentPanel].AddWidget(widget);
	}
	
	void InitUIObject(UIWidget widget, Vector3 position, Vector2 size, UIWidget.Pivot pivot, bool flipX)
	{		
		if(size != Vector2.zero)
			widget.transform.localScale = new Vector3(size.x, size.y, 1.0f);
		else
			widget.MakePixelPerfect();
		
		// Flip the object in the x-axis if desired.
		// Also change the pivot to adjust the position to the flipped position.
		if (flipX)
		{
			Vector3 flipped_scale = widget.transform.localScale;
			flipped_scale.x *= -1.0f;
			widget.transform.localScale = flipped_scale;
			
			// Only left and right pivots are swapped, keeping the anchor on the same side after
			// the negative x scale. Top, Center and Bottom pivots are left as they are.
			if (pivot == UIWidget.Pivot.TopLeft)
			{
				pivot = UIWidget.Pivot.TopRight;
			}
			else if (pivot == UIWidget.Pivot.Left)
			{
				pivot = UIWidget.Pivot.Right;
			}
			else if (pivot == UIWidget.Pivot.BottomLeft)
			{
				pivot = UIWidget.Pivot.BottomRight;
			}
			else if (pivot == UIWidget.Pivot.TopRight)
			{
				pivot = UIWidget.Pivot.TopLeft;
			}
			else if (pivot == UIWidget.Pivot.Right)
			{
				pivot = UIWidget.Pivot.Left;
			}
			else if (pivot == UIWidget.Pivot.BottomRight)
			{
				pivot = UIWidget.Pivot.BottomLeft;
			}
		}
		
		widget.pivot = pivot;
		widget.SetPositionPercent(position);
		m_Panels[m_CurrentPanel].AddWidget(widget);
	}
	
	

	//*************************************************
	//	TEXT CREATION
	//*************************************************
	public UILabel CreateLabel(Vector3 position, UIWidget.Pivot pivot, UIFont font)
	{
		GameObject label = new GameObject("Label");
		label.transform.parent = m_Panels[m_CurrentPanel].transform;
		
		UILabel newLabel = (UILabel)label.AddComponent(typeof(UILabel));
		newLabel.font = font;
		InitUIObject(newLabel, position, Vector2.zero, pivot);
		// The z of the position becomes the draw depth, truncated to an integer, so 3.7 gives
		// depth 3.
		newLabel.depth = (int)position.z;
		
		return newLabel;
	}
	
	public UILabel CreateLabel(Vector3 position, UIWidget.Pivot pivot)
	{
		// Uses the font given to the constructor, unless m_CurrentFont has been replaced since.
		return CreateLabel(position, pivot, m_CurrentFont);
	}
	
	
	//*************************************************
	//	UI CREATION
	//*************************************************
	
	public UISprite CreateSprite(string texture, Vector3 position, Vector2 size, UIWidget.Pivot pivot)
	{
		GameObject sprite = new GameObject("Sprite");
		sprite.transform.parent = m_Panels[m_CurrentPanel].transform;
		
		UISprite newSprite = (UISprite)sprite.AddComponent(typeof(UISprite));
		newSprite.atlas = m_CurrentAtlas;
		newSprite.spriteName = texture;
		
		InitUIObject(newSprite, position, size, pivot);
		
		return newSprite;
	}
	
	public UISprite CreateSprite(string texture, Vector3 position, Vector2 size, UIWidget.Pivot pivot, bool flipXAxis)
	{
		GameObject sprite = new GameObject("Sprite");
		sprite.transform.parent = m_Panels[m_CurrentPanel].transform;
		
		UISprite newSprite = (UISprite)sprite.AddComponent(typeof(UISprite));
		newSprite.atlas = m_CurrentAtlas;
		newSprite.spriteName = texture;
		
		InitUIObject(newSprite, position, size, pivot, flipXAxis);
		
		return newSprite;
	}
	public UITexture CreateTexture(string texturePath, Vector3 position, Vector2 size, UIWidget.Pivot pivot, float scale = 1.0f)
	{
		
		GameObject sprite = new GameObject("Texture");
		sprite.transform.parent = m_Panels[m_CurrentPanel].transform;
	
		UITexture newSprite = sprite.AddComponent<UITexture>();
		newSprite.SetResourceTexture(texturePath);

		InitUIObject(newSprite, position, size, pivot);
		// The extra scale multiplies whatever InitUIObject set, either the given size or the
		// pixel-perfect size. With size (100, 50) and scale 2, the final scale is (200, 100, 2).
		newSprite.transform.localScale *= scale;
		
		return newSprite;
	}
	
}

/*
 * Runs a horizontal touch slider built from a faint background sprite and a thumb sprite, both
 * made by the given osd. The constructor sizes both sprites as screen percentages and stores the
 * background's bounding box in touch coordinates. Update(float) places the thumb from an outside
 * value in -1..1. Update() moves the thumb to the last touch position only when
 * updateSliderContactPoint reports that a contact has ended. For in-range input, both write
 * m_value as a 0..1 fraction.
 */
using UnityEngine;


public class OSDSlider {

    public GameObject gameobject;
    UISprite m_BgSprite;
    UISprite m_SliderSprite;
    UILabel m_Label;
    Vector2 m_touch_pos;
    float m_value;
    Rect m_bound_box;
    
    /// <summary>
    /// Set while a touch is inside the bounding box, and cleared when the contact is reported as
    /// ended.
    /// </summary>
    private bool m_touched_once;
    
    public OSDSlider(OSD osd, string name, string texture_bg, string texture_slider, Vector3 position, Vector2 area_size, string text, UIWidget.Pivot pivot)
    {
        m_touched_once = false;
        
        m_BgSprite = osd.CreateSprite(texture_bg, position, Vector2.zero, pivot);
        // area_size is in percent of the screen; for example, 40 x 10 on a 1000 x 500 screen gives
        // a 400 x 50 scale.
        Vector3 area_scale = new Vector3((Screen.width * area_size.x) / 100.0f, (Screen.height * area_size.y) / 100.0f, 1);
        m_BgSprite.transform.localScale = area_scale;
        m_BgSprite.alpha = 0.3f;
        gameobject = m_BgSprite.gameObject;
        gameobject.name = name;
        gameobject.AddComponent(typeof(BoxCollider));
        BoxCollider collider = (BoxCollider)gameobject.collider;
        collider.center = new Vector3(m_BgSprite.pivotOffset.x + 0.5f, m_BgSprite.pivotOffset.y - 0.5f, 0.0f);

        m_SliderSprite = osd.CreateSprite(texture_slider, position, Vector2.zero, pivot);
        m_SliderSprite.gameObject.name = "Slider";
        // The thumb is 2% of the screen width, and the integer division truncates: a width of 1030
        // gives 20. Its height is two percentage points less than the area.
        Vector3 slider_size = new Vector3((Screen.width * 2) / 100, (Screen.height * (area_size.y - 2.0f)) / 100.0f, 5);
        m_SliderSprite.transform.localScale = slider_size;
     
        // Treats localPosition.x as the horizontal center, so the left edge is the center minus
        // half the width. For y, a screen height of 500, a local y of -400 and a height of 50 give
        // 50.
        m_bound_box = new Rect(m_BgSprite.transform.localPosition.x - m_BgSprite.transform.localScale.x / 2.0f, 
                            Screen.height + m_BgSprite.transform.localPosition.y - m_BgSprite.transform.localScale.y,
                            m_BgSprite.transform.localScale.x, m_BgSprite.transform.localScale.y);
        
    }
    
    public void hideSprites()
    {
        m_BgSprite.alpha = 0.0f;
        m_SliderSprite.alpha = 0.0f;
    }

    public float getValue()
    {
        return m_value;
    }
    
    public void Update(float value_to_set)
    {
        // Maps -1..1 to 0..1: -1 gives 0, 0 gives 0.5, and 1 gives 1.
        m_value = (value_to_set + 1.0f) * 0.5f;
        
        // The thumb moves half the background width per unit of value; 0.5 on a 400-wide
        // background puts it 100 right of center.
        float slider_center_x = m_BgSprite.transform.localPosition.x + value_to_set * m_BgSprite.transform.localScale.x * 0.5f;
        m_SliderSprite.SetPosition(new Vector3(slider_center_x, m_BgSprite.transform.localPosition.y, 5.0f));
    }
    
    public void Update()
    {
        float fTemp = 0.0f;
        // Returns true only when a contact ends, so the thumb jumps to the last position inside
        // the box instead of following the drag.
        if (updateSliderContactPoint(ref fTemp))
        {
            // With a left edge of 100, a width of 400 and a touch at x 300, this gives 0.5.
            m_value = (m_touch_pos.x - (m_BgSprite.transform.localPosition.x - m_BgSprite.transform.localScale.x / 2.0f)) / m_BgSprite.transform.localScale.x;
            m_SliderSprite.SetPosition(new Vector3(m_touch_pos.x, m_BgSprite.transform.localPosition.y, 5.0f));
        }
    }
    
    public UISprite GetBgSprite()
    {
        return m_BgSprite;
    }
 
	// This function is called when a finger is rising/lifted on slider
	public bool updateSliderContactPoint (ref float normalised_value) 
	{
		// Returns true once per contact. A touch inside stores its position, and the next pass
		// that finds a touch outside reports that stored position. When no touches remain, a set
		// flag is cleared and that stored position is reported.
		for(int touches = 0; touches < Input.touchCount; touches++)
		{
			Vector2 local_touch_pos = Input.touches[touches].position;
        	// With several touches, one inside followed by one outside ends the contact in the
        	// same pass.
        	if (m_bound_box.Contains(local_touch_pos))
			{
				m_touch_pos = local_touch_pos;
				
				//returns normalised value
        		normalised_value = (m_touch_pos.x - m_bound_box.xMin) / m_bound_box.width;
        		
				//this makes sure that the slider moves when the finger starts on it
				m_touched_once = true;
        		
			}
			
			else if(m_touched_once)
			{
				// Clearing the flag first means a new touch inside is needed before another
				// report.
				m_touched_once = false;
				
				//returns normalised value
	        	normalised_value = (m_touch_pos.x - m_bound_box.xMin) / m_bound_box.width;
	        	
				return true;
				 
			}
		}
		
		// Without this check, a finger lifted inside the box would never end the contact, because
		// the loop only reports when it finds a touch outside.
		if (Input.touchCount == 0 && m_touched_once)
		{
			m_touched_once = false;
			normalised_value = (m_touch_pos.x - m_bound_box.xMin) / m_bound_box.width;
			return true;
		}
		
		return false;
	}

}

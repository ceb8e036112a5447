/*
 * A swipe-menu button made of a foreground sprite and a separate background element whose position
 * and visibility follow the button each frame. The swipe menu drives it from outside: it sets a
 * blend value so colours move from highlighted towards normal as the button leaves the centre,
 * pulses the background colour while the button sits centred, and toggles whether the button is
 * active. Each frame the button's own Update shows the highlighted bitmap while a touch rests
 * inside its bounds without swiping. Releasing that touch while active plays the audio sample and
 * sends the event id to the screen.
 */
using UnityEngine;

public class FeSwipeMenuButton : FeElement 
{
	uint							m_eventId				= uint.MaxValue;
	
	string							m_bitmapNormal			= null;
	string							m_bitmapHighlighted		= null;
	string							m_help_text				= string.Empty;
	string							m_audio_sample			= "select";
	
	bool							m_active				= false;

	Color							m_colorNormal			= Color.white;
	Color							m_colorHighlighted		= Color.black;
	
	//for some uber mega FX
	FeElement						m_background;
	
	Color							m_backgroundColorNormal					= Color.white;
	Color							m_backgroundColorHighlightedMax			= FeHelpers.g_swipe_button_unlocked_background_pulse_max;
	Color							m_backgroundColorHighlightedMin			= FeHelpers.g_swipe_button_unlocked_background_pulse_min;
	
	float							m_lerping_bg_time				= -1f;

	/// <summary>
	/// Makes a hidden background element so the Show, Hide and Update calls always have one to
	/// drive.
	/// </summary>
	public FeSwipeMenuButton( FeScreen screen) : base(screen)
	{
		m_eventId = uint.MaxValue;
		
		if(m_background == null)
		{
			m_background = new FeElement(screen);
			m_background.SetVisible(false);
		}
	}
	
	public FeSwipeMenuButton(FeScreen screen, string TexturePath) : base( screen, TexturePath)
	{
		m_eventId = uint.MaxValue;
		
		m_colorHighlighted = FeHelpers.g_swipe_button_locked_foreground_on;
		m_colorNormal = FeHelpers.g_swipe_button_locked_foreground_off;
		
		// Color.Lerp with t = 1 returns its second argument, so this sets the normal colour.
		SetColor(Color.Lerp (m_colorHighlighted, m_colorNormal, 1f));
		
		if(m_background == null)
		{
			m_background = new FeElement(screen);
			m_background.SetVisible(false);
		}
	}
	
	public void SetName(string name)
	{
		
		if(m_sprite != null)
		{
			m_sprite.name = name + "Front";
			
		}
		if(m_background != null)
		{
			// The two sprites get the same base name, with "Front" and "BG" suffixes.
			m_background.GetSprite().name = name + "BG";
		}
	}
	
	public override void Delete()
	{
		// The background is its own element, so it has to be deleted separately from the button.
		m_background.Delete();
		base.Delete();
	}
	
	/// <summary>
	/// Switches off rendering of both sprites directly, apart from the element's visible flag.
	/// </summary>
	public void Hide()
	{
		m_sprite.enabled = false;
		m_background.GetSprite().enabled = false;
	}
	
	public void Show()
	{
		m_sprite.enabled = true;
		m_background.GetSprite().enabled = true;
	}
	
	public uint GetEventId()
	{
		return m_eventId;
	}
	
	public void SetEventId(uint eventId)
	{
		m_eventId = eventId;
	}
	
	public string GetButtonBitmapNormal()
	{
		return m_bitmapNormal;
	}
	
	public string GetButtonBitmapHighlighted()
	{
		return m_bitmapHighlighted;
	}
	
	public void SetButtonBitmaps(string normal, string highlighted, Color highlighted_color, Color normal_color)
	{
		m_bitmapNormal = normal;
		m_bitmapHighlighted = highlighted;
		
		SetBitmap(m_bitmapNormal);
		
		m_colorHighlighted = highlighted_color;
		m_colorNormal = normal_color;
		
		SetColor(Color.Lerp(m_colorHighlighted, m_colorNormal, 1));	
	}
	
	public void SetBackgroundBitmap(string name, Color highlighted_color_max, Color highlighted_color_min, Color normal_color)
	{
		m_backgroundColorHighlightedMax = highlighted_color_max;
		m_backgroundColorHighlightedMin = highlighted_color_min;
		m_backgroundColorNormal = normal_color;
		
		m_background.SetVisible(true); //always visible 
		
		// A 560 by 560 background with origin 280, 280 is centred on the button's position; its
		// priority is set one below the button's.
		m_background.SetSize(560, 560);
		m_background.SetColor(normal_color);
		
		
		m_background.SetBitmap(name);
		
		m_background.SetPosition(GetPosition());
		m_background.SetAnchor(GetAnchor());
		m_background.SetPriority(GetPriority() - 1);
		m_background.SetOrigin(280, 280);
		
		m_background.SetColor(Color.Lerp(highlighted_color_max, normal_color, 1));	
	}
	
	public void SetBackgroundSize(float sizeX, float sizeY)
	{
		m_background.SetSize(sizeX, sizeY);
		m_background.SetOrigin(sizeX/2, sizeY/2);
	}
	
	public void SetButtonColours(Color highlighted_color, Color normal_color)
	{
		m_colorHighlighted = highlighted_color;
		m_colorNormal = normal_color;
		
		SetColor(Color.Lerp(m_colorHighlighted, m_colorNormal, 1));	
	}
	
	public void Deactivate()
	{
		m_active = false;
	}
	
	public void Activate()
	{
		m_active = true;
	}
	
	public void SetHelpText(string help_text)
	{
		m_help_text = help_text;
	}
	
	public string getHelpText()
	{
		return m_help_text;
	}
	
	public void UpdateColorLerping()
	{
		SetColor(m_colorHighlighted);
		
		if(m_background != null && !FeSystem.IsSwipping())
		{
			// The time runs from -1 to 1 at 2 per second, and its absolute value goes 1 → 0 → 1.
			// So the colour moves from the min colour to the max colour and back once a second,
			// then the time resets.
			m_background.SetColor(Color.Lerp(m_backgroundColorHighlightedMax, m_backgroundColorHighlightedMin, Mathf.Abs(m_lerping_bg_time)));
			m_lerping_bg_time += Time.deltaTime * 2f;
			
			if(m_lerping_bg_time >= 1f)
				m_lerping_bg_time = -1f;

		}
		
	}
	
	public void SetColorLerp(float lerp_value)
	{
		// Color.Lerp clamps the value: 0 gives the highlighted colours, and 1 or more gives the
		// normal colours.
		SetColor(Color.Lerp(m_colorHighlighted, m_colorNormal, lerp_value));
		
		if(m_background != null)
		{
			m_background.SetColor(Color.Lerp(m_backgroundColorHighlightedMax, m_backgroundColorNormal, lerp_value));
		}
		
	}

	public void SetAudioSample(string audio_sample)
	{
		m_audio_sample =  audio_sample;
	}

	public override void Update(float deltaTime) 
	{
		Vector2 position1;
		
		position1.x = FeSystem.GetTouchX();
		position1.y = FeSystem.GetTouchY();
		
		// Converts the raw touch into the screen's coordinate space before testing it against the
		// bounds.
		position1 = GetScreen().AdjustFromScreenSize(position1);
		
		if(WithinBoundingRect(position1) && !FeSystem.IsSwipping())
		{
			// The first time through, with no bitmap set, the current bitmap is kept as the
			// highlighted one; the normal one is kept the same way below.
			if(m_bitmapHighlighted == null)
			{
				m_bitmapHighlighted = GetBitmap();
			}
			
			SetBitmap(m_bitmapHighlighted);
			
			// Only an active button fires, so a release over a button that is off-centre or still
			// moving plays no sound and sends no event.
			if(FeSystem.WasTouchReleased() && m_active)
			{		
				AudioController.Play(m_audio_sample);
				
				GetScreen().SendEvent(m_eventId);
			}
		}
		else
		{
			if(m_bitmapNormal == null)
			{
				m_bitmapNormal = GetBitmap();
			}
			
			SetBitmap(m_bitmapNormal);
		}
		
		if(m_background != null)
		{
			// Copies the button's visibility and position to the background, so moves made by the
			// swipe menu carry it along each frame.
			m_background.SetVisible(IsVisible());
			m_background.SetPosition(GetPosition());
		}
		
	}
	
}

using System.Collections.Generic;
using UnityEngine;

public static class FeSystem
{
	private const string FONT_PATH = "Prefabs/Font/";
	private const float IPAD3_WIDTH = 2048.0f;

	private static Camera m_Camera;
	private static AudioListener m_listener;
	private static AudioObject m_music;
	private static bool m_FE_activation = false;
	private static List<UIFont> m_font = new List<UIFont>();

	private static GameObject m_panelObject = null;
	private static UIPanel m_panel = null;
	private static List<FeScreen> m_screens = new List<FeScreen>();

	private static bool m_madeListener = false;

	/// <summary>
	/// Repeat calls do nothing while the front end is active unless forceReInit is set, which tears
	/// everything down first.
	/// </summary>
	public static void Initialise(bool forceReInit = false, bool useOSDCamera = false)
	{
		if(forceReInit && m_FE_activation)
		{
			Terminate();
		}

		if(!m_FE_activation)
		{
			foreach (Camera existingCamera in Camera.allCameras)
			{
				GameObject.Destroy(existingCamera);
			}

			m_FE_activation = true;
	
			// Load the single UI camera prefab.
			if (m_panelObject == null)
			{
				// The OSD and UICamera prefabs are alternatives: only one is loaded, and only when
				// no panel object is held. Terminate clears it so the next call loads again.
				if (useOSDCamera)
				{
					m_panelObject = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/UI/OSD"));
				}
				else
				{
					m_panelObject = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/UI/UICamera"));
				}
			}
	
			// Get the prefab's camera and get/add an audio listener.
			if (m_Camera == null)
			{
				m_Camera = m_panelObject.GetComponentInChildren<Camera>();
			}
	
			if (m_Camera != null)
			{
				// Replace any background image or clear flags with a colour wipe.
				m_Camera.clearFlags = CameraClearFlags.SolidColor;
				m_Camera.backgroundColor = Color.black;
				
				m_listener = m_Camera.GetComponent(typeof(AudioListener)) as AudioListener;
				
				if (m_listener == null)
				{
					m_listener = m_Camera.gameObject.AddComponent<AudioListener>();
				}
			}
			
			if (m_listener == null)
			{
				DebugLite.LogError("No listener for front end music.");
			}
			else
			{
				// This is set whenever a listener exists, whether it was found on the camera or
				// added here, so Terminate destroys either kind.
				m_madeListener = true;
				
				// And its audio for the FE music.
				// Check if it's already playing when we load up.
				if (!AnalyticsReporter.MusicPlaying())
				{
					m_music = AudioController.Play("FrontEndTune");
					if (m_music == null)
					{
						DebugLite.LogError("Failed to play front end music.");
					}
				}
			}
			
			// Get the panel.
			m_panel = (UIPanel)m_panelObject.GetComponentInChildren(typeof(UIPanel));

			// Reset the touch and swipe state.
			m_current_state = input_state_type.INPUT_NO_TOUCH;
			m_last_state = input_state_type.INPUT_NO_TOUCH;
			m_touch_point = c_invalid_touch_point;
			m_displacement_x = 0.0f;
			// The dead zone is reset to the normalised default on every activation, so a client
			// value set beforehand is overwritten. A value set afterwards must be in pixels.
			m_swipe_dead_zone_activation_x = 0.015f;
			m_touched_start_pos_x = 0.0f;

			// Convert the normalised dead zone into screen pixels.
			m_swipe_dead_zone_activation_x = normTOPosOnScreen(new Vector3(m_swipe_dead_zone_activation_x, 0.0f, 0.0f), false).x;
		}
	}

	/// <summary>
	/// Some system (like flurry events) will interrupt the music. 
	/// We need to retrigger it.
	/// </summary>
	public static void ConsiderRestartingMusic()
	{
        // This is called every frame from Update. It replays the existing music object if it
        // stopped, and creates a new one only when none is held.
        if (m_FE_activation)
        {
		    // If the FE is active, and we're not playing the game's music.
		    if (!AnalyticsReporter.MusicPlaying())
		    {
			    // Then play the FE music. If we don't have one, then create a new one.
			    if (m_music && !m_music.IsPlaying())
			    {
				    m_music.Play();
				
				    // If we fail to retrigger it, assume the music has been destroyed.
				    if(!m_music.IsPlaying())
				    {
					    DebugLite.LogError("Failed to retrigger front end music after interruption.");
				    }
				    else
				    {
					    DebugLite.Log("Retriggered music after interruption");
				    }
			    }
			    
			    // If we fail to retrigger it, we need to recreate it itself.
			    if(m_music == null)
			    {
				    m_music = AudioController.Play("FrontEndTune");
				    if (m_music == null)
				    {
					    DebugLite.LogError("Failed to replay front end music after interruption.");
				    }
				    else
				    {
					    if(!m_music.IsPlaying())
					    {
						    DebugLite.LogError("Music did not play after replay attempt after interruption.");
					    }
					    else
					    {
						    DebugLite.Log("Replaying music after interruption");
					    }
				    }
			    }
		    }
		}
	}
	
	public static void Terminate()
	{
		if(m_FE_activation)
		{
			// The top bar goes first, while the panel it may sit under still exists.
			FeHelpers.DestroyTopBar();

			m_FE_activation = false;
			GameObject.Destroy(m_panelObject);
			m_panelObject = null;
			m_panel = null;
			m_Camera = null;

			// Don't play the music during state transitions.
			if(m_music)
			{
				m_music.Stop(2.0f);
				m_music = null;
			}
			
			// Only a listener recorded by Initialise is destroyed. The flag and reference are
			// cleared so a second Terminate will not destroy it again.
			if(m_madeListener)
			{
				GameObject.Destroy(m_listener);
				m_madeListener = false;
				m_listener = null;
			}
		}
	}
	
	public static UIPanel GetPanel()
	{
		return m_panel;
	}
	
	public static void AddScreen(FeScreen screen)
	{
		m_screens.Add(screen);
	}
	
	public static void RemoveScreen(FeScreen screen)
	{
		m_screens.Remove(screen);
	}
	
	/// <summary>
	/// Returns a UIFont. We don't know what the true size is of the current screen.
	/// </summary>
	public static UIFont GetFont(string name)
	{
		// Find the font in the list.
		UIFont font = m_font.Find((UIFont fnt) => fnt.name == name);
		
		// If we haven't found it, we need to load it.
		if (font == null)
		{
			font = (UIFont)Resources.Load(FONT_PATH + name, typeof(UIFont));
			m_font.Add(font);
		}
		
		// The pixel size of the font's atlas is the screen width scaled against the iPad3 width of 2048.
		font.atlas.pixelSize = Screen.width / IPAD3_WIDTH;
		return font;
	}
	
	public static void Update(float deltaTime)
	{
		if (m_FE_activation)
		{
			// We only need to figure out fades during the transition that uses them during loading.
			if(GameState.m_fadeIn)
			{
				for(int i = 0; i < m_screens.Count; ++i)
				{
					m_screens[i].Update(deltaTime);
				}
			}

			// Input is only sampled when the fade timer is exactly zero. During a fade the touch
			// state is frozen, so the Was... queries keep returning the same result every frame.
			if(GameState.m_fadeTimer == 0.0f)
			{
				updateTouchSwipeState();
			}
			
			ConsiderRestartingMusic();
		}
	}// end of update
	
	public static Camera GetCamera()
	{
		return m_Camera;
	}
	
	// +---------------------------------------------------------------+
	// The following is for when we want to check if mobile taps and swipe. They can smooth it if required.
	// You can do other things like updating Visuals for sliding screens, or doing something in code if just tap.
	
	enum input_state_type
	{
		INPUT_NO_TOUCH,	// Nothing is allocating focus to the screen... no touch.
		INPUT_TOUCHING,	// We have something touching us... no swipe activated.
		INPUT_SWIPPING,	// We are swiping. m_displacement_x != 0;
		INPUT_INVALID,	// Invalid state.
	}

	/// <summary>
	/// Each Was... query compares current with last. Every frame rewrites last, so each edge is
	/// reported for one sampled frame only.
	/// </summary>
	private static input_state_type m_current_state = input_state_type.INPUT_NO_TOUCH;	//Apply state on frame calls.
	private static input_state_type m_last_state = input_state_type.INPUT_NO_TOUCH;	//Check last state on frame calls. no touch and swiping are self explanitory.

	// Always store a valid point, use previous one on loss of touch to allow swipe and release of touch to work during a press.
	private static readonly Vector2 c_invalid_touch_point = new Vector2(-1000.0f, -1000.0f);
	private static Vector2 m_touch_point = c_invalid_touch_point;

	// The current x-axis displacement in pixels.
	// The displacement is from the user input, it is not a scrolling position like for menu's or scrollbars.
	private static float m_displacement_x = 0.0f;

	// The dead zone can be set from client if needed.
	public static float m_swipe_dead_zone_activation_x = 0.015f; // Normalised, converted to pixels on initialise.
	private static float m_touched_start_pos_x = 0.0f;	//Cache of or last touch/mouse point, requires normalisation so don't kill precision

	// This protects the Front End when there is touch input when the Swipe is not valid, i.e. exit options.
	private static bool m_swipe_activated = false;

	// This makes sure the touch gets in the way of multitouch during multitouch and after, until released. only works in Touch bit of the code, not mouse though.
	private static bool m_once_was_multitouched = false;

	// Might be going off,so hence we have it back to back
	private static bool m_touch_global_lock = false;
	
	/// <summary>
	/// Runs once per frame. NO_TOUCH goes to TOUCHING on press. TOUCHING goes to SWIPPING once
	/// horizontal travel reaches the dead zone, and only while swipe is activated. Any state
	/// returns to NO_TOUCH on release.
	/// </summary>
	private static void updateTouchSwipeState()
	{
		Vector2 touch_pos = c_invalid_touch_point;
		bool allow_input;
		
		// Written this way as it makes more sense.
		bool is_computer = (Application.platform == RuntimePlatform.WindowsEditor ||
         	Application.platform == RuntimePlatform.WindowsPlayer ||
         	Application.platform == RuntimePlatform.LinuxPlayer ||
         	Application.platform == RuntimePlatform.OSXEditor ||
         	Application.platform == RuntimePlatform.OSXPlayer);

		// Get mouse or touch input.
		if (is_computer)
		{
			// Check the mouse inputs.
			allow_input = (Input.GetMouseButton(0) && 
				Input.mousePosition.x >= 0.0f && 
				Input.mousePosition.x < Screen.width &&
				Input.mousePosition.y >= 0.0f &&
				Input.mousePosition.y < Screen.height);

			if (allow_input)
			{
				touch_pos = Input.mousePosition;
			}
		}
		else
		{
			// While locked, touches are ignored and the machine falls back to NO_TOUCH as if
			// released. The mouse path ignores the lock.
			allow_input = Input.touchCount > 0 && !m_touch_global_lock;

			if (allow_input)
			{
				touch_pos = Input.touches[0].position;
			}
		}

		// FSM
		if (allow_input)
		{
			switch (m_current_state)
			{
			case input_state_type.INPUT_NO_TOUCH:
				// The start x is captured on the first frame of contact. Displacement stays 0
				// until swiping begins.
				m_touched_start_pos_x = touch_pos.x;
				m_displacement_x = 0.0f;
				m_last_state = input_state_type.INPUT_NO_TOUCH;
				m_current_state = input_state_type.INPUT_TOUCHING;
				break;
			case input_state_type.INPUT_TOUCHING:
				// Check for the dead_zone.
				m_last_state = input_state_type.INPUT_TOUCHING;

				if (m_swipe_activated)
				{
					// Distance is the Off screen touch point from the pressed point... Full screen negative Screen space.
					float distance = m_touched_start_pos_x - touch_pos.x;

					// Both sides use Abs, so the sign of the dead zone has no effect. Without
					// activation a held touch stays in TOUCHING however far it moves.
					if (Mathf.Abs(distance) >= Mathf.Abs(m_swipe_dead_zone_activation_x))
					{
						m_current_state = input_state_type.INPUT_SWIPPING;
					}
				}
				break;
			case input_state_type.INPUT_SWIPPING:
				// Distance is distance Off screen touch point from the Pressed point.
				m_displacement_x = m_touched_start_pos_x - touch_pos.x;
				m_last_state = input_state_type.INPUT_SWIPPING;
				if (!m_swipe_activated)
				{
					DebugLite.LogError("FeSystem - Invalid State when we Swipe not activated. We should never get here.");
				}
				break;
			default:
				DebugLite.LogError("FeSystem - Invalid State. We should never get here.");
				break;
			}

			// Update the touch point.
			m_touch_point = touch_pos;
		}
		else // we no longer have a touch
		{
			switch (m_current_state)
			{
			case input_state_type.INPUT_NO_TOUCH:
				m_last_state = input_state_type.INPUT_NO_TOUCH;
				m_displacement_x = 0.0f;
				// Once idle the stored point becomes the invalid marker (-1000, -1000).
				m_touch_point = touch_pos;
				break;
			case input_state_type.INPUT_SWIPPING:
				m_last_state = input_state_type.INPUT_SWIPPING;
				m_current_state = input_state_type.INPUT_NO_TOUCH;
				// m_displacement_x = Off screen point from the Pressed point.
				m_displacement_x = m_touched_start_pos_x - m_touch_point.x;
				if (!m_swipe_activated)
				{
					DebugLite.LogError("FeSystem - Invalid State when we Swipe not activated. We should never get here when we release.");
				}
				break;
			case input_state_type.INPUT_TOUCHING:
				m_last_state = input_state_type.INPUT_TOUCHING;
				// m_touch_point is left at the press position, so GetTouchX/Y still report where a
				// tap was released.
				m_current_state = input_state_type.INPUT_NO_TOUCH;
				break;
			default:
				m_touch_point = touch_pos;
				DebugLite.LogError("FeSystem - Invalid State. We should never get here when we release touch.");
				break;
			}
		}

		// Update the multi-touch check.
		if (!is_computer)
		{
			if (Input.touchCount > 0)
			{
				// If two or more fingers were ever down, lifting the primary finger locks input
				// until every finger is off.
				if (Input.GetTouch(0).phase == TouchPhase.Ended && m_once_was_multitouched)
				{
					// Then the touch has finished (single touch) but at somepoint it was mulittouch down.
					// lock all controls. wait until no more fingers.
					m_touch_global_lock = true;
				}
			}

			if (Input.touchCount > 1)
			{
				m_once_was_multitouched = true;
			}
			else
			{
				if (Input.touchCount == 0) // Reset the locks.
				{
					m_once_was_multitouched = false;
					m_touch_global_lock = false;
				}
			}
		}
	}

	///
	/// Position returned is in the centre of the pixel, no return for rounding.
	///
	private static Vector2 normPositionOnScreen(Vector3 screenVector, bool y_axis_down)
	{
		// This uses the first camera in the list, which is the front end camera once Initialise
		// has removed the others. The result is clamped to 0..1, and it is zero when there are no
		// cameras.
		if (Camera.allCamerasCount > 0)
		{
			Vector3 normVector = Camera.allCameras[0].ScreenToViewportPoint(screenVector);

			if (y_axis_down)
			{
				return new Vector2(Mathf.Clamp(normVector.x, 0.0f, 1.0f), 1.0f - Mathf.Clamp(normVector.y, 0.0f, 1.0f));
			}
			else
			{
				return new Vector2(Mathf.Clamp(normVector.x, 0.0f, 1.0f), Mathf.Clamp(normVector.y, 0.0f, 1.0f));
			}
		}

		return Vector2.zero;
	}

	private static Vector2 normTOPosOnScreen(Vector3 screenVector, bool y_axis_down)
	{
		if (Camera.allCamerasCount > 0)
		{
			Vector3 normVector = Camera.allCameras[0].ViewportToScreenPoint(screenVector);
			
			if (y_axis_down)
			{
				return new Vector2(normVector.x,  Camera.allCameras[0].GetScreenHeight() - normVector.y);
			}
			else
			{
				return new Vector2(normVector.x,  normVector.y);
			}
		}
		
		return Vector2.zero;
	}

	// External Interfaces.
	public static bool IsTouching()
	{
		return m_current_state == input_state_type.INPUT_TOUCHING;
	}
	
	public static bool IsSwipping()
	{
		return m_current_state == input_state_type.INPUT_SWIPPING;
	}

	public static bool WasTouchJustPressed()
	{
		return m_current_state == input_state_type.INPUT_TOUCHING && m_last_state == input_state_type.INPUT_NO_TOUCH;
	}

	public static bool WasJustSwipped()
	{
		return m_current_state == input_state_type.INPUT_SWIPPING && m_last_state == input_state_type.INPUT_TOUCHING;
	}

	public static bool WasTouchReleased()
	{
		return m_current_state == input_state_type.INPUT_NO_TOUCH && m_last_state == input_state_type.INPUT_TOUCHING;
	}

	public static bool WasSwipeReleased()
	{
		return m_current_state == input_state_type.INPUT_NO_TOUCH && m_last_state == input_state_type.INPUT_SWIPPING;
	}

	// This is a positive amount that goes with the direction of the touchscreen.
	// So if you drag left this will get positive, if you drag right it will go negative.
	// Therefore if you need positive displacement to go the other way you must negate (-) this value.
	public static float GetDisplacementXAxis()
	{
		return m_displacement_x;
	}

	public static float GetTouchX()
	{
		return m_touch_point.x;
	}

	public static float GetTouchY()
	{
		// This flips to a top-down y. For example, with a height of 1536 and a touch at y = 100
		// the result is 1436.
		return Screen.height - m_touch_point.y;
	}

	public static float GetNormTouchX()
	{
		// The y axis is flipped here too, so 0 is the top edge.
		Vector2 new_vec = normPositionOnScreen(m_touch_point, true);
		return new_vec.x;
	}

	public static float GetNormTouchY()
	{
		Vector2 new_vec = normPositionOnScreen(m_touch_point, true);
		return new_vec.y;
	}
	
	// +=======================================================+
	// This should be called on deactivate to make sure it is turned off or back off.
	public static void ActivateSwipe()
	{
		// This must be set for SWIPPING to ever be entered. While it is off, touches only ever
		// produce taps.
		m_swipe_activated = true;
	}

	public static void DeactivateSwipe()
	{
		m_swipe_activated = false;
	}

	public static bool IsSwipeActivated()
	{
		return m_swipe_activated;
	}
}// end of FeSystem class

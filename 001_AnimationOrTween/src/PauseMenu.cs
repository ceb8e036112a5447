// PauseMenu.cs

using System.Linq;
using UnityEngine;

/// <summary>
/// Builds an in-race pause overlay on its own OSD panel and switches the game between running and
/// frozen. SetBinding must run first: it creates the two backing panels, four borders, nine
/// buttons, three icons and twelve labels, wires every button to OnOSDPress, and hides it all.
/// Pause shows the overlay, repaints the buttons from the input profile, the horizon-tilt flag and
/// the camera mode, then sets Time.timeScale to 0 and mutes game sounds. A press only highlights a
/// button and records it in m_lastGameObject, and the following release applies that choice in
/// OnOSDRelease. Resume hides the overlay but leaves time frozen until ActivateGame runs.
/// </summary>
public class PauseMenu : MonoBehaviour
{
	/// <summary>
	/// Top-row Y. With FIRST_BT_OFFSET the six option buttons sit at 28 + (-2) = 26, and the three
	/// group headings sit at 28 - 4 = 24.
	/// </summary>
	private const int ROW_START_Y = 28;
	/// <summary>
	/// Second-row Y. With SECOND_BT_OFFSET the retire, restart and resume buttons sit at 63 + (-6)
	/// = 57.
	/// </summary>
	private const int ROW2ND_START_Y = 63;
	private const int FIRST_BT_OFFSET = -2;
	private const int SECOND_BT_OFFSET = -6;
	private const int FIRST_TEXT_OFFSET = -2;

	/// <summary>
	/// Indexes m_PauseSprite. MAX_SPRITE (3) is the array length and the loop bound.
	/// </summary>
	private enum OsdSprite
	{
		RETIRE,
		RESTART,
		RESUME,
		MAX_SPRITE
	}

	/// <summary>
	/// Indexes m_PauseButton. MAX_BUTTON (9) is the array length and the loop bound, and OnOSDPress
	/// compares m_lastGameObject against it before calling OnOSDRelease.
	/// </summary>
	private enum PauseMenuButton
	{
		TILT,
		TOUCH,
		H_TILT_ON,
		H_TILT_OFF,
		CHASE_CAM,
		BONNET_CAM,
		RETIRE,
		RESTART,
		RESUME,
		MAX_BUTTON
	}

	private UISprite m_panel = null;
	private UISprite m_BottomPanel = null;
	private UISprite[] m_Border = new UISprite[4];
	private OSDButton[] m_PauseButton = new OSDButton[(int)PauseMenuButton.MAX_BUTTON];
	private UISprite[] m_PauseSprite = new UISprite[(int)OsdSprite.MAX_SPRITE];
	/// <summary>
	/// Twelve labels: indexes 0 to 2 are the group headings, and index i + 3 labels button i (for
	/// example TILT = 0 maps to 3 and RESUME = 8 maps to 11).
	/// </summary>
	private UILabel[] m_Title = new UILabel[(int)PauseMenuButton.MAX_BUTTON + 3];
	/// <summary>
	/// UnPause sets this and ActivateGame clears it. While it is set, the overlay is hidden but
	/// m_paused is still true and time is still stopped.
	/// </summary>
	private bool m_waitForUserInput = false;
	private bool m_paused = false;
	/// <summary>
	/// ShowPauseElements looks this up again on each pause. Only the camera buttons' release
	/// branches use it.
	/// </summary>
	private CarFollow m_Camera = null;
	/// <summary>
	/// Set only when a press matches a known button name. The next release acts on this value, not
	/// on the object being released.
	/// </summary>
	private PauseMenuButton m_lastGameObject;
	private HUDSoundManager m_soundManager = null;

	public bool IsGamePaused()
	{
		return m_paused;
	}

	/// <summary>
	/// Returns the new m_paused. After UnPause the flag stays true, so calling this again while
	/// waiting for input calls UnPause again and returns true.
	/// </summary>
	public bool SwitchPause()
	{
		if ( m_paused )
		{
			UnPause();
		}
		else
		{
			Pause();
		}

		return m_paused;
	}

	public bool IsPauseWaitingForUserInput()
	{
		return m_waitForUserInput;
	}

	/// <summary>
	/// Leaves Time.timeScale at 0 and m_paused true. Only ActivateGame restores them.
	/// </summary>
	public void UnPause()
	{
		HidePauseElements();
		m_waitForUserInput = true;
	}
	
	/// <summary>
	/// Every array must already be filled by SetBinding. The two backing panels are disabled as
	/// components, while the other elements have their GameObjects deactivated.
	/// </summary>
	public void HidePauseElements()
	{
		for ( int index = 0; index < (int)PauseMenuButton.MAX_BUTTON; ++index )
		{
			m_PauseButton[index].gameobject.SetActive(false);
		}
		
		for ( int index = 0; index < (int)OsdSprite.MAX_SPRITE; ++index )
		{
			m_PauseSprite[index].gameObject.SetActive( false );
		}
		
		for ( int index = 0; index < 4; ++index )
		{
			m_Border[index].gameObject.SetActive(false);
		}
		
		for ( int index = 0; index < (int)PauseMenuButton.MAX_BUTTON + 3; ++index )
		{
			m_Title[index].gameObject.SetActive(false);
		}
		
		m_panel.enabled = false;
		m_BottomPanel.enabled = false;
	}

	/// <summary>
	/// The m_paused guard stops ResumeGameSounds from running twice when this is called repeatedly.
	/// </summary>
	public void ActivateGame()
	{
		if ( m_paused == true )
		{
			Time.timeScale = 1.0f;
			m_soundManager.ResumeGameSounds();
			m_paused = false;
			m_waitForUserInput = false;
		}
	}

	/// <summary>
	/// Makes every element visible, then repaints the buttons so they reflect the current settings
	/// rather than the last presses.
	/// </summary>
	public void ShowPauseElements()
	{
		m_panel.enabled = true;
		m_BottomPanel.enabled = true;
		for ( int index = 0; index < (int)PauseMenuButton.MAX_BUTTON; ++index )
		{
			m_PauseButton[index].gameobject.SetActive(true);
		}
		
		for ( int index = 0; index < (int)OsdSprite.MAX_SPRITE; ++index )
		{
			m_PauseSprite[index].gameObject.SetActive( true );
		}
		
		for ( int index = 0; index < 4; ++index )
		{
			m_Border[index].gameObject.SetActive(true);
		}
		
		for ( int index = 0; index < (int)PauseMenuButton.MAX_BUTTON + 3; ++index )
		{
			m_Title[index].gameObject.SetActive(true);
		}
		
		// Resets each button to its "_off" image. OnOSDPress changes only colours, so this
		// restores a consistent look on each pause.
		m_PauseButton[(int)PauseMenuButton.RETIRE].GetSprite().spriteName = "buttonBig_off";
		m_PauseButton[(int)PauseMenuButton.RESUME].GetSprite().spriteName = "buttonBig_off";
		m_PauseButton[(int)PauseMenuButton.RESTART].GetSprite().spriteName = "buttonBig_off";
		m_PauseButton[(int)PauseMenuButton.TILT].GetSprite().spriteName = "opt_tilt_off";
		m_PauseButton[(int)PauseMenuButton.TOUCH].GetSprite().spriteName = "opt_touch_off";
		m_PauseButton[(int)PauseMenuButton.H_TILT_OFF].GetSprite().spriteName = "button_h_tiltoff_off";
		m_PauseButton[(int)PauseMenuButton.H_TILT_ON].GetSprite().spriteName = "button_h_tilton_off";
		m_PauseButton[(int)PauseMenuButton.CHASE_CAM].GetSprite().spriteName = "chasecam_off";
		m_PauseButton[(int)PauseMenuButton.BONNET_CAM].GetSprite().spriteName = "bonnetcam_off";
		
		// With the touch profile, both horizon-tilt buttons get the invalid colour. Any other
		// profile highlights tilt and whichever horizon-tilt state RaceManager holds.
		switch(InputSystem.GetOptionsInputProfile())
		{
			case InputSystem.OPTIONS_INPUT_TYPE.TOUCH_TYPE:
				m_PauseButton[(int)PauseMenuButton.TILT].GetSprite().color = FeHelpers.g_button_inactive;
				m_PauseButton[(int)PauseMenuButton.TOUCH].GetSprite().color = FeHelpers.g_button_touched;
				m_PauseButton[(int)PauseMenuButton.H_TILT_OFF].GetSprite().color = FeHelpers.g_button_invalid;
				m_PauseButton[(int)PauseMenuButton.H_TILT_ON].GetSprite().color = FeHelpers.g_button_invalid;
			break;
			default:
				m_PauseButton[(int)PauseMenuButton.TILT].GetSprite().color = FeHelpers.g_button_touched;
				m_PauseButton[(int)PauseMenuButton.TOUCH].GetSprite().color = FeHelpers.g_button_inactive;
				if( RaceManager.m_horizon_tilt_on )
				{
					m_PauseButton[(int)PauseMenuButton.H_TILT_ON].GetSprite().color = FeHelpers.g_button_touched;
					m_PauseButton[(int)PauseMenuButton.H_TILT_OFF].GetSprite().color = FeHelpers.g_button_inactive;
				}
				else 
				{
					m_PauseButton[(int)PauseMenuButton.H_TILT_OFF].GetSprite().color = FeHelpers.g_button_touched;
					m_PauseButton[(int)PauseMenuButton.H_TILT_ON].GetSprite().color = FeHelpers.g_button_inactive;
				}
			break;
		}

		// Any camera mode other than BONNET is shown as chase camera.
		if( CarFollow.GetCamMode() == CarFollow.CamMode.BONNET )
		{
			m_PauseButton[(int)PauseMenuButton.BONNET_CAM].GetSprite().color = FeHelpers.g_button_touched;
			m_PauseButton[(int)PauseMenuButton.CHASE_CAM].GetSprite().color = FeHelpers.g_button_inactive;
		}
		else
		{
			m_PauseButton[(int)PauseMenuButton.CHASE_CAM].GetSprite().color = FeHelpers.g_button_touched;
			m_PauseButton[(int)PauseMenuButton.BONNET_CAM].GetSprite().color = FeHelpers.g_button_inactive;
		}		

		// Takes the first instance of the current game state whose name contains "RaceCamera" and
		// caches its CarFollow for the camera buttons.
		GameObject obj = GameStateSystem.m_currentState.m_instances.Find(p => p.name.Contains("RaceCamera"));
		m_Camera = (CarFollow)obj.GetComponent(typeof(CarFollow));
	}

	/// <summary>
	/// The guard makes a second call a no-op. The overlay is shown before time is frozen and sounds
	/// are muted.
	/// </summary>
	public void Pause()
	{
		if ( m_paused == false )
		{
			m_paused = true;
			ShowPauseElements();
			InactivateGame();
		}
	}
	
	/// <summary>
	/// Freezing is done only through Time.timeScale = 0, so anything driven by unscaled time keeps
	/// running.
	/// </summary>
	public void InactivateGame()
	{
		Time.timeScale = 0.0f;
		m_soundManager.MuteGameSounds();
	}

	/// <summary>
	/// Creates all overlay elements on a new OSD panel. Every Create call between the two
	/// SwitchPanel calls lands on that panel, and the method ends with the overlay hidden and
	/// m_paused unchanged.
	/// </summary>
	public void SetBinding( Vector3 pauseMenuPos, OSD Osd, HUDSoundManager soundManager )
	{
		int osdPanelIndex = Osd.CreatePanel( 3.0f );
		Osd.SwitchPanel( osdPanelIndex );
		// Both backing panels are 10 units wider than the OSD and 252 high.
		float panelWidth = FeHelpers.OSDWidth + 10.0f;
		float panelHeight = 252.0f;
		float borderHeight = 2.0f;
		
		m_soundManager = soundManager;
		
		m_panel = Osd.CreateSprite("white_pixel", pauseMenuPos, new Vector2(panelWidth, panelHeight),UIWidget.Pivot.Top);
		
		// The second panel uses the same size, offset 35 in y from the first.
		pauseMenuPos.y += 35;
		m_panel.color = new Color(0.13f, 0.15f, 0.14f, 1.0f);
		m_panel.depth = 101;
		
		m_BottomPanel = Osd.CreateSprite("white_pixel", pauseMenuPos, new Vector2(panelWidth, panelHeight), UIWidget.Pivot.Top);
		m_BottomPanel.color = new Color(0.13f, 0.15f, 0.14f, 1.0f);
		m_BottomPanel.depth = 101;
		
		// Panels go to z -5. Buttons, icons and borders use z -5 as well, and titles use z -10.
		Vector3 temporary = m_BottomPanel.transform.position;
		temporary.z = -5.0f;
		m_BottomPanel.transform.position = temporary;
		temporary = m_panel.transform.position;
		temporary.z = -5.0f;
		m_panel.transform.position = temporary;

		// Two borders per panel: one at the panel anchor with Bottom pivot, and one 100 units off
		// with Top pivot. Indexes 0 and 1 belong to m_panel, and 2 and 3 to m_BottomPanel.
		m_Border[0] = Osd.CreateSprite("white_pixel",Vector3.zero,new Vector2(panelWidth,borderHeight),UIWidget.Pivot.Bottom);
		m_Border[0].SetPositionRelative(Vector3.zero, m_panel.gameObject);
		m_Border[1] = Osd.CreateSprite("white_pixel",Vector3.zero,new Vector2(panelWidth,borderHeight),UIWidget.Pivot.Top);
		m_Border[1].SetPositionRelative(new Vector3(0.0f, 100.0f, 0.0f), m_panel.gameObject);
		m_Border[2] = Osd.CreateSprite("white_pixel",Vector3.zero,new Vector2(panelWidth,borderHeight),UIWidget.Pivot.Bottom);
		m_Border[2].SetPositionRelative(Vector3.zero, m_BottomPanel.gameObject);
		m_Border[3] = Osd.CreateSprite("white_pixel",Vector3.zero,new Vector2(panelWidth,borderHeight),UIWidget.Pivot.Top);
		m_Border[3].SetPositionRelative(new Vector3(0.0f, 100.0f, 0.0f), m_BottomPanel.gameObject);

		// Six option buttons in pairs (tilt/touch, horizon on/off, chase/bonnet) at y 26. The
		// names passed here are the strings OnOSDPress switches on, so renaming either side breaks
		// the dispatch.
		m_PauseButton[(int)PauseMenuButton.TILT] = new OSDButton(Osd, "tilt", "opt_tilt_off", new Vector3(7.0f , ROW_START_Y + FIRST_BT_OFFSET, 1.0f), string.Empty, UIWidget.Pivot.TopLeft);
		m_PauseButton[(int)PauseMenuButton.TOUCH] = new OSDButton(Osd, "touch", "opt_touch_off", new Vector3(20.0f, ROW_START_Y + FIRST_BT_OFFSET, 1.0f), string.Empty, UIWidget.Pivot.TopLeft);
		m_PauseButton[(int)PauseMenuButton.H_TILT_ON] = new OSDButton(Osd, "htiltOn", "button_h_tilton_off", new Vector3(37.0f, ROW_START_Y + FIRST_BT_OFFSET, 1.0f), string.Empty, UIWidget.Pivot.TopLeft);
		m_PauseButton[(int)PauseMenuButton.H_TILT_OFF] = new OSDButton(Osd, "htiltOff", "button_h_tiltoff_off", new Vector3(50.0f, ROW_START_Y + FIRST_BT_OFFSET, 1.0f), string.Empty, UIWidget.Pivot.TopLeft);
		m_PauseButton[(int)PauseMenuButton.CHASE_CAM] = new OSDButton(Osd, "chasecam", "chasecam_off", new Vector3(67.0f, ROW_START_Y + FIRST_BT_OFFSET, 1.0f), string.Empty, UIWidget.Pivot.TopLeft);
		m_PauseButton[(int)PauseMenuButton.BONNET_CAM] = new OSDButton(Osd, "bonnetcam", "bonnetcam_off", new Vector3(80.0f, ROW_START_Y + FIRST_BT_OFFSET, 1.0f), string.Empty, UIWidget.Pivot.TopLeft);

		// Three large buttons at y 57, with x spaced 30 apart (6.5, 36.5, 66.5).
		m_PauseButton[(int)PauseMenuButton.RETIRE] = new OSDButton(Osd, "retire", "buttonBig_off", new Vector3(6.5f, ROW2ND_START_Y + SECOND_BT_OFFSET, 1.0f), string.Empty, UIWidget.Pivot.TopLeft);
		m_PauseButton[(int)PauseMenuButton.RESTART] = new OSDButton(Osd, "restart", "buttonBig_off", new Vector3(36.5f, ROW2ND_START_Y + SECOND_BT_OFFSET, 1.0f), string.Empty, UIWidget.Pivot.TopLeft);
		m_PauseButton[(int)PauseMenuButton.RESUME] = new OSDButton(Osd, "resume", "buttonBig_off", new Vector3(66.5f, ROW2ND_START_Y + SECOND_BT_OFFSET, 1.0f), string.Empty, UIWidget.Pivot.TopLeft);

		// Zero-size, centre-pivot icons placed relative to their large button: (48,50) for retire
		// and (50,50) for the other two.
		m_PauseSprite[(int)OsdSprite.RETIRE] = Osd.CreateSprite("retire_icon", Vector3.zero, Vector2.zero, UIWidget.Pivot.Center);
		m_PauseSprite[(int)OsdSprite.RETIRE].SetPositionRelative(new Vector3(48,50,0), m_PauseButton[(int)PauseMenuButton.RETIRE].gameobject);
		m_PauseSprite[(int)OsdSprite.RESTART] = Osd.CreateSprite("restart_icon", Vector3.zero, Vector2.zero, UIWidget.Pivot.Center);
		m_PauseSprite[(int)OsdSprite.RESTART].SetPositionRelative( new Vector3(50,50,0), m_PauseButton[(int)PauseMenuButton.RESTART].gameobject);
		m_PauseSprite[(int)OsdSprite.RESUME] = Osd.CreateSprite("resume_icon", Vector3.zero, Vector2.zero, UIWidget.Pivot.Center);
		m_PauseSprite[(int)OsdSprite.RESUME].SetPositionRelative( new Vector3(50,50,0), m_PauseButton[(int)PauseMenuButton.RESUME].gameobject);

		// Each heading is centred over its button pair with GetBtCoupleCenter. Only its x is
		// replaced, so y stays at 24.
		m_Title[0] = Osd.CreateLabel(new Vector3(0, ROW_START_Y - 4.0f, 0), UIWidget.Pivot.Center);
		m_Title[0].text = StringTable.Get(232);
		m_Title[0].transform.localScale *= 0.38f;
		Vector3 position = m_Title[0].transform.localPosition;
		position.x = GetBtCoupleCenter(m_PauseButton[(int)PauseMenuButton.TILT].gameobject,m_PauseButton[(int)PauseMenuButton.TOUCH].gameobject);
		m_Title[0].transform.localPosition = position;

		m_Title[1] = Osd.CreateLabel(new Vector3(0, ROW_START_Y - 4.0f, 0), UIWidget.Pivot.Center);
		m_Title[1].text = StringTable.Get(235);
		m_Title[1].transform.localScale *= 0.38f;
		position = m_Title[1].transform.localPosition;
		position.x = GetBtCoupleCenter(m_PauseButton[(int)PauseMenuButton.H_TILT_ON].gameobject,m_PauseButton[(int)PauseMenuButton.H_TILT_OFF].gameobject);
		m_Title[1].transform.localPosition = position;
		
		m_Title[2] = Osd.CreateLabel(new Vector3(0, ROW_START_Y - 4.0f, 0), UIWidget.Pivot.Center);
		m_Title[2].text = StringTable.Get(348);
		m_Title[2].transform.localScale *= 0.38f;
		position = m_Title[2].transform.localPosition;
		position.x = GetBtCoupleCenter(m_PauseButton[(int)PauseMenuButton.CHASE_CAM].gameobject,m_PauseButton[(int)PauseMenuButton.BONNET_CAM].gameobject);
		m_Title[2].transform.localPosition = position;

		// The per-button labels share one offset from their button's position and a 0.38 scale
		// like the headings.
		Vector3 labelsOffset = new Vector3(50, 100, 0) ;
		m_Title[3] = Osd.CreateLabel(Vector3.zero, UIWidget.Pivot.Top);
		m_Title[3].text = StringTable.Get(234);
		m_Title[3].transform.localScale *= 0.38f;
		m_Title[3].SetPositionRelative(labelsOffset, m_PauseButton[(int)PauseMenuButton.TILT].gameobject);

		m_Title[4] = Osd.CreateLabel(Vector3.zero, UIWidget.Pivot.Top);
		m_Title[4].text = StringTable.Get(233);
		m_Title[4].transform.localScale *= 0.38f;
		m_Title[4].SetPositionRelative(labelsOffset, m_PauseButton[(int)PauseMenuButton.TOUCH].gameobject);

		m_Title[5] = Osd.CreateLabel(Vector3.zero, UIWidget.Pivot.Top);
		m_Title[5].text = StringTable.Get(236);
		m_Title[5].transform.localScale *= 0.38f;
		m_Title[5].SetPositionRelative(labelsOffset, m_PauseButton[(int)PauseMenuButton.H_TILT_ON].gameobject);

		m_Title[6] = Osd.CreateLabel(Vector3.zero, UIWidget.Pivot.Top);
		m_Title[6].text = StringTable.Get(237);
		m_Title[6].transform.localScale *= 0.38f;
		m_Title[6].SetPositionRelative(labelsOffset, m_PauseButton[(int)PauseMenuButton.H_TILT_OFF].gameobject);

		m_Title[7] = Osd.CreateLabel(Vector3.zero, UIWidget.Pivot.Top);
		m_Title[7].text = StringTable.Get(349);
		m_Title[7].transform.localScale *= 0.38f;
		m_Title[7].SetPositionRelative(labelsOffset, m_PauseButton[(int)PauseMenuButton.CHASE_CAM].gameobject);

		m_Title[8] = Osd.CreateLabel(Vector3.zero, UIWidget.Pivot.Top);
		m_Title[8].text = StringTable.Get(350);
		m_Title[8].transform.localScale *= 0.38f;
		m_Title[8].SetPositionRelative(labelsOffset, m_PauseButton[(int)PauseMenuButton.BONNET_CAM].gameobject);

		m_Title[9] = Osd.CreateLabel(Vector3.zero, UIWidget.Pivot.Top);
		m_Title[9].text = StringTable.Get(352);
		m_Title[9].transform.localScale *= 0.38f;
		m_Title[9].SetPositionRelative(labelsOffset, m_PauseButton[(int)PauseMenuButton.RETIRE].gameobject);

		m_Title[10] = Osd.CreateLabel(Vector3.zero, UIWidget.Pivot.Top);
		m_Title[10].text = StringTable.Get(351);
		m_Title[10].transform.localScale *= 0.38f;
		m_Title[10].SetPositionRelative(labelsOffset, m_PauseButton[(int)PauseMenuButton.RESTART].gameobject);

		m_Title[11] = Osd.CreateLabel(Vector3.zero, UIWidget.Pivot.Top);
		m_Title[11].text = StringTable.Get(347);
		m_Title[11].transform.localScale *= 0.38f;
		m_Title[11].SetPositionRelative(labelsOffset, m_PauseButton[(int)PauseMenuButton.RESUME].gameobject);

		// Each button gets the OnOSDPress listener, depth 102 (the panels use 101), z -5 and the
		// inactive colour.
		for ( int index = 0; index < (int)PauseMenuButton.MAX_BUTTON; ++index )
		{
			UIEventListener.Get(m_PauseButton[index].gameobject).onPress += OnOSDPress;
			m_PauseButton[index].GetSprite().depth = 102;
			
			temporary = m_PauseButton[index].gameobject.transform.position;
			temporary.z = -5.0f;
			m_PauseButton[index].gameobject.transform.position = temporary;

			m_PauseButton[index].GetSprite().color = FeHelpers.g_button_inactive;
		}

		// Icons get depth 103 so they draw above the buttons at 102.
		for ( int index = 0; index < (int)OsdSprite.MAX_SPRITE; ++index )
		{
			m_PauseSprite[index].gameObject.SetActive( true );
			m_PauseSprite[index].depth = 103;
			
			temporary = m_PauseSprite[index].gameObject.transform.position;
			temporary.z = -5.0f;
			m_PauseSprite[index].gameObject.transform.position = temporary;
		}

		for( int index = 0; index < 4; index++)
		{
			m_Border[index].depth = 102;
			temporary = m_Border[index].transform.position;
			temporary.z = -5.0f;
			m_Border[index].transform.position = temporary;
		}
		
		// Titles also get depth 103, with z -10 instead of -5.
		for( int index = 0; index< (int)PauseMenuButton.MAX_BUTTON + 3 ; index++)
		{
			m_Title[index].depth = 103;
			temporary = m_Title[index].transform.position;
			temporary.z = -10.0f;
			m_Title[index].transform.position = temporary;
		}

		// Switches creation back to panel 0 for later OSD calls.
		Osd.SwitchPanel( 0 );
		
		// The overlay starts hidden, and Pause will show it.
		HidePauseElements();
	}
	
	/// <summary>
	/// Returns the x halfway between BT1's x and BT2's x plus BT2's localScale.x. For example, BT1
	/// at 7 and BT2 at 20 with scale 10 gives (20 + 10 - 7) / 2 + 7 = 18.5.
	/// </summary>
	private float GetBtCoupleCenter(GameObject BT1,GameObject BT2)
	{
		float aux = ((BT2.transform.localPosition.x + BT2.transform.localScale.x) - BT1.transform.localPosition.x)/2 ;
		aux += BT1.transform.localPosition.x ;
		return aux ; 
	}

	/// <summary>
	/// Destroys the buttons and icons through their GameObjects. For borders, the UISprite
	/// component itself is passed to DestroyImmediate.
	/// </summary>
	public void Destroy()
	{
		for( int index = 0 ; index < (int)PauseMenuButton.MAX_BUTTON ; index ++)
		{
			Object.DestroyImmediate( m_PauseButton[index].gameobject );
		}
		
		for( int index = 0 ; index < (int)OsdSprite.MAX_SPRITE ; index ++)
		{
			Object.DestroyImmediate( m_PauseSprite[index].gameObject );
		}

		for( int index = 0 ; index < 4 ; index ++)
		{
			Object.DestroyImmediate( m_Border[index]);
		}
	}

	/// <summary>
	/// state is true on press-down and false on release. A press only recolours buttons and records
	/// m_lastGameObject, and the release applies the setting.
	/// </summary>
	private void OnOSDPress(GameObject go, bool state)
	{		
		if ( state == true )
		{
			// Dispatches on the GameObject names given in SetBinding. An unknown name leaves
			// m_lastGameObject unchanged.
			switch ( go.name ) 
			{
				case "tilt":
					m_lastGameObject = PauseMenuButton.TILT;
					m_PauseButton[(int)PauseMenuButton.TILT].GetSprite().color = FeHelpers.g_button_touched;
					m_PauseButton[(int)PauseMenuButton.TOUCH].GetSprite().color = FeHelpers.g_button_inactive;
					// Choosing tilt brings the horizon-tilt pair back from the invalid colour to
					// show the current state.
					if( RaceManager.m_horizon_tilt_on )
					{
						m_PauseButton[(int)PauseMenuButton.H_TILT_OFF].GetSprite().color = FeHelpers.g_button_inactive;
						m_PauseButton[(int)PauseMenuButton.H_TILT_ON].GetSprite().color = FeHelpers.g_button_touched;
					}
					else 
					{
						m_PauseButton[(int)PauseMenuButton.H_TILT_OFF].GetSprite().color = FeHelpers.g_button_touched;
						m_PauseButton[(int)PauseMenuButton.H_TILT_ON].GetSprite().color = FeHelpers.g_button_inactive;
					}
					break;
				case "touch":
					m_lastGameObject = PauseMenuButton.TOUCH;
					m_PauseButton[(int)PauseMenuButton.TILT].GetSprite().color = FeHelpers.g_button_inactive;
					m_PauseButton[(int)PauseMenuButton.TOUCH].GetSprite().color = FeHelpers.g_button_touched;
					// Choosing touch greys out both horizon-tilt buttons as invalid, matching
					// ShowPauseElements for the touch profile.
					m_PauseButton[(int)PauseMenuButton.H_TILT_OFF].GetSprite().color = FeHelpers.g_button_invalid;
					m_PauseButton[(int)PauseMenuButton.H_TILT_ON].GetSprite().color = FeHelpers.g_button_invalid;
					break;

				case "htiltOn":
					m_lastGameObject = PauseMenuButton.H_TILT_ON;
					// Under the touch profile, the press is still recorded but the colours stay
					// invalid. The release then plays the error sound.
					if( InputSystem.GetOptionsInputProfile() != InputSystem.OPTIONS_INPUT_TYPE.TOUCH_TYPE)
					{
						m_PauseButton[(int)PauseMenuButton.H_TILT_OFF].GetSprite().color = FeHelpers.g_button_inactive;
						m_PauseButton[(int)PauseMenuButton.H_TILT_ON].GetSprite().color = FeHelpers.g_button_touched;
					}
					break;
				case "htiltOff":
					m_lastGameObject = PauseMenuButton.H_TILT_OFF;
					if( InputSystem.GetOptionsInputProfile() != InputSystem.OPTIONS_INPUT_TYPE.TOUCH_TYPE)
					{
						m_PauseButton[(int)PauseMenuButton.H_TILT_OFF].GetSprite().color = FeHelpers.g_button_touched;
						m_PauseButton[(int)PauseMenuButton.H_TILT_ON].GetSprite().color = FeHelpers.g_button_inactive;
					}
					break;
					
				case "bonnetcam":
					m_lastGameObject = PauseMenuButton.BONNET_CAM;
					m_PauseButton[(int)PauseMenuButton.BONNET_CAM].GetSprite().color = FeHelpers.g_button_touched;
					m_PauseButton[(int)PauseMenuButton.CHASE_CAM].GetSprite().color = FeHelpers.g_button_inactive;
					break;
				case "chasecam":
					m_lastGameObject = PauseMenuButton.CHASE_CAM;
					m_PauseButton[(int)PauseMenuButton.BONNET_CAM].GetSprite().color = FeHelpers.g_button_inactive;
					m_PauseButton[(int)PauseMenuButton.CHASE_CAM].GetSprite().color = FeHelpers.g_button_touched;
					break;

				// The large buttons only highlight themselves. RESUME's release resets all three
				// to inactive.
				case "restart":
					m_lastGameObject = PauseMenuButton.RESTART;
					m_PauseButton[(int)PauseMenuButton.RESTART].GetSprite().color = FeHelpers.g_button_touched;
					break;
				case "retire":
					m_lastGameObject = PauseMenuButton.RETIRE;
						m_PauseButton[(int)PauseMenuButton.RETIRE].GetSprite().color = FeHelpers.g_button_touched;
					break;

				case "resume":
					m_lastGameObject = PauseMenuButton.RESUME;
					m_PauseButton[(int)PauseMenuButton.RESUME].GetSprite().color = FeHelpers.g_button_touched;
					break;
				default:
					break;
			}
		}
		else 
		{
			// Applies whichever button was last pressed, whatever object sent this release.
			if ( m_lastGameObject != PauseMenuButton.MAX_BUTTON )
				OnOSDRelease( m_lastGameObject );
		}
	}
	
	/// <summary>
	/// Each toggle plays "toggle" when it changes something and "error" when it is already in the
	/// requested state or not allowed.
	/// </summary>
	private void OnOSDRelease( PauseMenuButton btId )
	{

		switch ( btId )
		{
			case PauseMenuButton.TILT:
				// Tilt is set only when the profile is currently touch. For example, releasing
				// tilt while tilt is already active only plays "error".
				if ( InputSystem.GetOptionsInputProfile() == InputSystem.OPTIONS_INPUT_TYPE.TOUCH_TYPE )
				{
					InputSystem.SetOptionsInputProfile( InputSystem.OPTIONS_INPUT_TYPE.TILT_TYPE );
					AudioController.Play( "toggle" );
				}
				else
				{
					AudioController.Play( "error" );
				}
				break;
			case PauseMenuButton.TOUCH:
				if ( InputSystem.GetOptionsInputProfile() == InputSystem.OPTIONS_INPUT_TYPE.TILT_TYPE )
				{
					InputSystem.SetOptionsInputProfile( InputSystem.OPTIONS_INPUT_TYPE.TOUCH_TYPE );
					AudioController.Play( "toggle" );
				}
				else
				{
					AudioController.Play( "error" );
				}
				break;
			case PauseMenuButton.H_TILT_ON:
				// Horizon tilt can change only outside the touch profile and only toward the
				// opposite of its current value.
				if ( RaceManager.m_horizon_tilt_on == false && InputSystem.GetOptionsInputProfile() != InputSystem.OPTIONS_INPUT_TYPE.TOUCH_TYPE )
				{
					AudioController.Play( "toggle" );
					RaceManager.m_horizon_tilt_on = true;
				}
				else
				{
					AudioController.Play( "error" );
				}
				break;
			case PauseMenuButton.H_TILT_OFF:
				if ( RaceManager.m_horizon_tilt_on == true && InputSystem.GetOptionsInputProfile() != InputSystem.OPTIONS_INPUT_TYPE.TOUCH_TYPE)
				{
					AudioController.Play( "toggle" );
					RaceManager.m_horizon_tilt_on = false;
				}
				else
				{
					AudioController.Play( "error" );
				}
				break;
				
			case PauseMenuButton.CHASE_CAM:
				// SwitchCam is called only when the other mode is active, so each button leads to
				// its own mode. It relies on m_Camera cached in ShowPauseElements.
				if ( CarFollow.GetCamMode() == CarFollow.CamMode.BONNET )
				{
					AudioController.Play( "toggle" );
					m_Camera.SwitchCam();
				}
				else
				{
					AudioController.Play( "error" );
				}
				break;
			case PauseMenuButton.BONNET_CAM:
				if ( CarFollow.GetCamMode() == CarFollow.CamMode.FOLLOW )
				{
					AudioController.Play( "toggle" );
					m_Camera.SwitchCam();
				}
				else
				{
					AudioController.Play( "error" );
				}
				break;

			// ActivateGame runs first, so time scale and sounds are restored before the race state
			// is rebuilt.
			case PauseMenuButton.RESTART:
				AudioController.Play( "select" ); 
				
				ActivateGame();
				
				GameState.m_disableFade = true ;
				
				AnalyticsReporter.RetiredFromStage();
				AnalyticsReporter.PostRaceReport( RaceManager.m_currentDamage );
				GameManager.SaveOptions();

				// Object.Destroy here removes the first listed Camera component, not its
				// GameObject.
				if ( Camera.allCameras.Length > 0 )
				{
					Object.Destroy( Camera.allCameras[0] );
				}
				
				RaceManager.ResetDamage();
				
				// Only championship and single-rally modes reload their profile. Other modes go
				// straight to the new race state.
				if ( GameManager.GetCurrentGameMode() == GameManager.Mode_type.MODE_CHAMPIONSHIP )
				{
					RaceManager.m_RepairProceed = false;
					GameManager.LoadChampionshipProfile( false );
				}
				else if ( GameManager.GetCurrentGameMode() == GameManager.Mode_type.MODE_SINGLE_RALLY )
				{
					RaceManager.m_RepairProceed = false;
					GameManager.LoadRallyProfile( false );
				}
				GameStateSystem.SwitchState(new GameState_Race());
				break;
			// Retire reports and saves like restart, then leaves through GameManager.QuitFlow.
			// ActivateGame and InputSystem.Destroy run after QuitFlow.
			case PauseMenuButton.RETIRE:
				AudioController.Play( "error" ); 
				AnalyticsReporter.RetiredFromStage();
				AnalyticsReporter.PostRaceReport( RaceManager.m_currentDamage );
				GameManager.SaveOptions();

				while(!AudioController.IsPlaying("error")){};
				if ( Camera.allCameras.Length > 0 )
				{
					Object.Destroy( Camera.allCameras[0] );
				}
				GameManager.QuitFlow();
				ActivateGame();
				InputSystem.Destroy(); 
				
				break;
			// Restores the HUD pause button image and the large buttons' colours, saves options,
			// then UnPause hides the overlay while time stays frozen.
			case PauseMenuButton.RESUME:
				AudioController.Play( "back" ); 
				GameState_Race.m_btpause.GetSprite().spriteName = "pause";
				m_PauseButton[(int)PauseMenuButton.RESUME].GetSprite().color = FeHelpers.g_button_inactive;

				m_PauseButton[(int)PauseMenuButton.RETIRE].GetSprite().color = FeHelpers.g_button_inactive;
				m_PauseButton[(int)PauseMenuButton.RESTART].GetSprite().color = FeHelpers.g_button_inactive;
				
				GameManager.SaveOptions();
				UnPause();
			break;
			default:
				break;
		}
	
	}
}

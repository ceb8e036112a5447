/*
 * Builds and runs the options menu. OnEnter sizes a screen to a 1920-wide virtual canvas and
 * places three header boxes side by side. It then calls three builders that put a pair of square
 * toggle buttons under each box, and adds calibrate, credits and an optional website button.
 * Button presses come back through OnFeEvent as EventId values, which change shared settings in
 * InputSystem and RaceManager and recolour the pair so the chosen option uses the touched colour.
 * The horizon tilt pair only accepts presses while the tilt input profile is active and is drawn
 * in the invalid colour otherwise. The builders need the header text and all three boxes to exist,
 * and the second and third builders read m_controlTiltButton, so buildControlMethodButtons must
 * run first.
 */
using UnityEngine;

/// <summary>
/// Receives the per-frame Update and the OnEnter/OnLeave overrides from GameState. Through
/// IFeEventListener it receives button event ids once OnEnter registers it with m_screen.
/// </summary>
public class GameState_Options : GameState, IFeEventListener
{
	/// <summary>
	/// Each value is cast to uint and stored on a button with SetEventId, then cast back in
	/// OnFeEvent. The ids come from member position, so inserting a member renumbers every member
	/// after it. Ids with no case in OnFeEvent reach the default branch and are logged as errors.
	/// </summary>
	private enum EventId
	{
		Back,
		Debug_input,
		Debug_Particles,
		Overlays,
		Unlock_all,
		HorizonOn,
		HorizonOff,
		TiltControl,
		TouchControl,
		ChaseCamera,
		BonnetCamera,
		Credits,
		GameCenter,
		Calibrate,
		Website,
		RaceNet,
		Reset_achievement,
	}
	
	/// <summary>
	/// Read in OnEnter to decide whether to create m_websiteButton and its logo, and in OnLeave to
	/// decide whether to delete it. It must keep the same value between the two calls.
	/// </summary>
	public bool m_bDisplayRendalinWebsiteButton = false;
	/// <summary>
	/// String table index. The Website case both reports the string at this index to analytics and
	/// opens it as a URL.
	/// </summary>
	private const int m_website = 551;
	
	/// <summary>
	/// Parent of every box, button and text built here, and the source of the events delivered to
	/// OnFeEvent.
	/// </summary>
	private FeScreen m_screen;
	private FeBox m_background;
	private FeBottomBar m_bottomBar = null;
	private FeStaticText m_screenName;
	private FeBox m_controlMethodBox;
	private FeBox m_horizonTiltBox;
	private FeBox m_cameraTypeBox;
	
	private FeStaticText m_controlMethod;
	private FeStaticText m_tiltText;
	private FeStaticText m_touchText;
	private FeStaticText m_horizonTilt;
	private FeStaticText m_tiltOn;
	private FeStaticText m_tiltOff;
	private FeStaticText m_cameraType;
	private FeStaticText m_chaseCamera;
	private FeStaticText m_bonnetCamera;
	
	private FeButton m_controlTouchButton;
	private FeButton m_controlTiltButton;
	private FeButton m_tiltOnButton ;
	private FeButton m_tiltOffButton ;
	
	private FeButton m_cameraChaseButton ;
	private FeButton m_cameraBonnetButton ;

	private FeButton	m_creditsButton;
	private FeButton	m_websiteButton;
	private FeButton	m_calibrateButton;
	
	private FeElement	m_websiteLogo;
	private FeElement	m_calibrateLogo;
	private FeElement	m_creditsLogo;

	private FeElement	m_infoBox;
	
	/// <summary>
	/// Builds the whole menu in a fixed order: the screen and background, the header text, the
	/// three column boxes, their button pairs, the top and bottom bars, and finally the three large
	/// buttons positioned from the boxes.
	/// </summary>
	public override void OnEnter()
	{
		InputSystem.Destroy();
		
		// A device-specific suffix is appended to the atlas path, so the same bitmap names resolve
		// against an atlas chosen for the device.
		m_screen = new FeScreen("Art/OSD/buttons/buttons" + UIResolutionHelper.GetDeviceSpecificAtlasAddition());
		
		// Width is fixed at 1920 units and height keeps the device aspect ratio. The division is
		// integer, because Screen.height and Screen.width are ints. For example, 2048x1536 gives
		// 1440, and 1136x640 gives 1228800/1136 = 1081 after truncation.
		m_screen.SetSize(1920.0f, 1920 * Screen.height / Screen.width);
		
		m_screen.RegisterEventListener(this);
		
		m_background = new FeBox(m_screen);
		m_background.SetSize(m_screen.GetWidth(),m_screen.GetHeight());
		m_background.SetColor(FeHelpers.g_fe_screen_background_colour);
		m_background.SetPriority(1);
		
		///////// back arrow etc /////////
		// visual estate
		float space = 100.0f;							// space between vis elems
		// Splits the width into three columns with (space + 4) subtracted per column. With width
		// 1920 this gives (1920 - 312) / 3 = 536.
		float wid = (m_screen.GetWidth() - (space + 4.0f) * 3.0f) / 3.0f;	// vis elem width 
		
		
		// Define Reference HEIGHT
		float screenHeight = m_screen.GetHeight() / 1440.0f;
		
		// r == button width ...
		// calculate gap above email box
		float fe_email_height = 50.0f * screenHeight;
		
		// This equals 100 * screenHeight, so it is 100 on a 1440-high screen and about 75 on a
		// 1081-high screen.
		float scalar_horiz = fe_email_height + 50.0f * screenHeight;	// account for device res
		
		float scalar 	= screenHeight;	// account for device res
		FeHelpers.SetupButtonScreen(m_screen);
		
		// Screen Name
		m_screenName = new FeStaticText(m_screen);
		m_screenName.SetText(110, true);
		m_screenName.SetAnchor(FeAnchor.TopLeft);
		m_screenName.SetPosition(FeHelpers.g_pos_header_x, FeHelpers.g_pos_header_y);
		m_screenName.SetTextSize(FeHelpers.g_text_size_header);
		m_screenName.SetPriority(16);
		m_screenName.SetColor(FeHelpers.g_text_color_header);
		
		// fe_email_height already contains screenHeight and is multiplied by it again here, so the
		// gap scales with its square. At a ratio of 0.75 the gap is 50 * 0.75 * 0.75 ≈ 28.
		float boxY = m_screenName.GetPosition().y + m_screenName.GetTextHeight() + fe_email_height * screenHeight;
		
		// min distance between top box and bottom of screen..
		float size = (m_screen.GetHeight() / 2.0f - boxY) * 2.0f + (fe_email_height + 2) * 2.0f;
		// need to just set it artificially becuase we don't know what the free area is immediatly...
		size = 70.0f * screenHeight;

		// The boxes are placed left to right starting one space in. Each step advances by the box
		// width plus half a space. With 540-wide boxes the left edges fall at 100, 690 and 1280,
		// and the last box ends at 1820, leaving a matching 100 margin.
		float box_x = space;
		
		// Box one
		m_controlMethodBox = new FeBox(m_screen);
		m_controlMethodBox.SetBitmap("white_pixel");
		// The priorities on this screen rise from the background (1) through the info strip (8),
		// boxes (9), buttons (10) and logos (12) to texts (16), so these layers keep that relative
		// order.
		m_controlMethodBox.SetPriority(9);
		m_controlMethodBox.SetSize(wid + 4, size);
		m_controlMethodBox.SetPosition(box_x, boxY);
		m_controlMethodBox.SetColor(FeHelpers.g_fe_options_header_background);
		m_controlMethodBox.SetAnchor(FeAnchor.TopLeft);
		
		box_x += m_controlMethodBox.GetWidth() + space / 2.0f;
		
		// Box two
		m_horizonTiltBox = new FeBox(m_screen);
		m_horizonTiltBox.SetBitmap("white_pixel");
		m_horizonTiltBox.SetPriority(9);
		m_horizonTiltBox.SetSize(wid + 4, size);
		m_horizonTiltBox.SetPosition(box_x, boxY);
		m_horizonTiltBox.SetColor(FeHelpers.g_fe_options_header_background);
		m_horizonTiltBox.SetAnchor(FeAnchor.TopLeft);
		
		// Uses the first box's width for this step, which equals the second box's width because
		// all three boxes are sized wid + 4.
		box_x += m_controlMethodBox.GetWidth() + space / 2.0f;
		
		// Box three
		m_cameraTypeBox = new FeBox(m_screen);
		m_cameraTypeBox.SetBitmap("white_pixel");
		m_cameraTypeBox.SetPriority(9);
		m_cameraTypeBox.SetSize(wid + 4, size);
		m_cameraTypeBox.SetPosition(box_x, boxY);
		m_cameraTypeBox.SetColor(FeHelpers.g_fe_options_header_background);
		m_cameraTypeBox.SetAnchor(FeAnchor.TopLeft);
		
		// button size
		float r = 48.0f * screenHeight;
		
		// The order matters. buildControlMethodButtons reads m_cameraTypeBox and creates
		// m_controlTiltButton, whose height the other two builders use to place their labels.
		buildControlMethodButtons();
		
		buildHorizonTiltButtons();
		
		buildCameraTypeButtons();
		
		///// Setup buttons /////////////////////////////////////////////
	
		m_bottomBar = new FeBottomBar();
		m_bottomBar.ShowGCIcon();	
	
		FeHelpers.ShowTopBarBackButton(true);
		// Routes the top bar's back button to this listener as EventId.Back, the same path used by
		// the Escape key in Update.
		FeHelpers.SetTopLeftIdEvent(this, (uint)EventId.Back);
		
		// Back button ////////////////////////////////////////////
		// Options location
		wid = m_screen.GetWidth() - space * 2.0f + 8;
		boxY = m_cameraTypeBox.GetPosition().y + m_cameraTypeBox.GetHeight() + fe_email_height;
			
		// Splits the width into three equal large-button widths with three spaces removed. For
		// width 1920 this gives (1920 - 300) / 3 = 540.
		float wid2 = (m_screen.GetWidth() - space * 3.0f) / 3.0f;
		// Button height scales with the screen but is clamped below at 270. A 1440-high screen
		// gives 290. A 1081-high screen gives 290 * 0.75 ≈ 218, which is raised to 270.
		float hei = 290.0f * scalar;		// account for device res;
		const float min_hei = 270.0f;
		
		// check min height for o/s
		if (hei < min_hei)	hei = min_hei;
		
		// Adding half of hei here and subtracting it again below leaves m_buttonY equal to
		// scalar_horiz. That is 100 on a 1440-high screen.
		float m_buttonY = hei * 0.5f + scalar_horiz;
		
		// btn_y is the edge length of each square logo. btn_x is the logo's vertical offset from
		// its button's anchor, hei/2 - r/2. At a ratio of 1.0 these are 190 and 145 - 24 = 121.
		float btn_y = 190.0f * scalar;
		float btn_x = hei * 0.5f - r * 0.5f;
		
		m_buttonY -= hei * 0.5f;
		
		// Centres a wid2-wide button under the first box: box centre minus half of wid2. With box
		// x 100, box width 540 and wid2 540, this gives 100 + 270 - 270 = 100.
		float tmp_x = m_controlMethodBox.GetPosition().x + m_controlMethodBox.GetWidth() * 0.5f;
		tmp_x -= wid2 * 0.5f;
		
		// Calirbration
		m_calibrateButton = new FeButton(m_screen);
		m_calibrateButton.SetButtonBitmaps("opt_lg_off", "opt_lg_off");
		m_calibrateButton.SetSize(wid2, hei);
		m_calibrateButton.SetButtonColorNormal(FeHelpers.g_button_inactive);
		m_calibrateButton.SetButtonColorHighlighted(FeHelpers.g_button_touched);
		m_calibrateButton.SetPriority(10);
		m_calibrateButton.SetEventId((uint)EventId.Calibrate);
		m_calibrateButton.SetAnchor(FeAnchor.LeftMiddle);
		m_calibrateButton.SetPosition(tmp_x, m_buttonY);
		
		m_calibrateButton.SetText(StringTable.Get(545));
		// r * 1.1667 is about 56 * screenHeight, so the label grows with the screen.
		m_calibrateButton.SetTextSize(r * 1.1667f);
		m_calibrateButton.SetTextColorNormal(FeHelpers.g_text_color_inactive);
		m_calibrateButton.SetTextColorHighlighted(FeHelpers.g_text_color_options_info);
		m_calibrateButton.SetTextAlignment(FeTextAlignment.BottomCenter);
		// The scalar cancels the scale inside r, so this offset is about -56 units at every screen
		// height. The same holds for the website label.
		m_calibrateButton.SetTextOffsetY(-(r * 1.1667f)/ scalar);
		
		m_calibrateLogo = new FeElement(m_screen);
		m_calibrateLogo.SetAnchor(FeAnchor.LeftMiddle);
		m_calibrateLogo.SetSize(btn_y, btn_y);
		// The logo sits at the button's horizontal middle and btn_x below its anchor point. Its
		// origin is set to its own centre on the next lines.
		m_calibrateLogo.SetPosition(m_calibrateButton.GetPosition().x + m_calibrateButton.GetWidth() * 0.5f, m_calibrateButton.GetPosition().y + btn_x);
		m_calibrateLogo.SetOrigin(btn_y/2.0f, btn_y/2.0f);
		m_calibrateLogo.SetColor(FeHelpers.g_fe_logo_colour);
		m_calibrateLogo.SetBitmap("calibration_icon");
		m_calibrateLogo.SetPriority(12);
		
		// Half the calibrate button's width, negated, for example -270 for a 540-wide button. It
		// is used as the x of the Center-anchored website button.
		tmp_x = -m_calibrateButton.GetWidth() / 2.0f;
		
		// Website
		if(m_bDisplayRendalinWebsiteButton)
		{
			// Creates the website button and logo only when the flag is set. Otherwise
			// m_websiteButton and m_websiteLogo stay null.
			m_websiteButton = new FeButton(m_screen);
			m_websiteButton.SetButtonBitmaps("opt_lg_off", "opt_lg_off");
			m_websiteButton.SetSize(wid2, hei);
			m_websiteButton.SetButtonColorNormal(FeHelpers.g_button_inactive);
			m_websiteButton.SetButtonColorHighlighted(FeHelpers.g_button_touched);
			m_websiteButton.SetPriority(10);
			m_websiteButton.SetEventId((uint)EventId.Website);
			m_websiteButton.SetAnchor(FeAnchor.Center);
			m_websiteButton.SetPosition(tmp_x, m_buttonY);
			
			m_websiteButton.SetText(StringTable.Get(239));
			m_websiteButton.SetTextSize(r * 0.85f);
			m_websiteButton.SetTextColorNormal(FeHelpers.g_text_color_inactive);
			m_websiteButton.SetTextColorHighlighted(FeHelpers.g_text_color_options_info);
			m_websiteButton.SetTextAlignment(FeTextAlignment.BottomCenter);
			m_websiteButton.SetTextOffsetY(-(r * 1.1667f)/ scalar);
			
			m_websiteLogo = new FeElement(m_screen);
			m_websiteLogo.SetAnchor(FeAnchor.Center);
			m_websiteLogo.SetSize(btn_y, btn_y);
			m_websiteLogo.SetPosition(m_websiteButton.GetPosition().x + m_websiteButton.GetWidth() * 0.5f, m_websiteButton.GetPosition().y + btn_x);
			m_websiteLogo.SetOrigin(btn_y/2.0f, btn_y/2.0f);
			m_websiteLogo.SetColor(FeHelpers.g_fe_logo_colour);
			m_websiteLogo.SetBitmap("rendalin_icon");
			m_websiteLogo.SetPriority(12);
		}
		
		// Credits
		tmp_x = m_cameraTypeBox.GetPosition().x + m_cameraTypeBox.GetWidth() * 0.5f;
		// Centres the credits button under the third box, in the same way as the calibrate button
		// under the first box.
		tmp_x -= wid2 * 0.5f;
		
		// Credits
		m_creditsButton = new FeButton(m_screen);
		m_creditsButton.SetButtonBitmaps("opt_lg_off", "opt_lg_off");
		m_creditsButton.SetSize(wid2, hei);
		m_creditsButton.SetButtonColorNormal(FeHelpers.g_button_inactive);
		m_creditsButton.SetButtonColorHighlighted(FeHelpers.g_button_touched);
		m_creditsButton.SetPriority(10);
		m_creditsButton.SetEventId((uint)EventId.Credits);
		m_creditsButton.SetAnchor(FeAnchor.LeftMiddle);
		m_creditsButton.SetPosition(tmp_x, m_buttonY);
		
		m_creditsButton.SetText(StringTable.Get(240));
		m_creditsButton.SetTextSize(r * 0.9f);
		m_creditsButton.SetTextColorNormal(FeHelpers.g_text_color_inactive);
		m_creditsButton.SetTextColorHighlighted(FeHelpers.g_text_color_options_info);
		m_creditsButton.SetTextAlignment(FeTextAlignment.TopLeft);
		// The credits label wraps within 80% of the button width, so a long string becomes several
		// lines instead of overflowing.
		m_creditsButton.SetTextWidth(m_creditsButton.GetWidth()*0.8f);
		m_creditsButton.SetTextMultiLine(true);
		// Takes 20% of the difference between the credits text height and the calibrate text
		// height scaled by 0.9/0.85, and uses it as the vertical text offset.
		float offsetY = (m_creditsButton.GetTextHeight() - m_calibrateButton.GetTextHeight()/0.85f * 0.9f)*.2f;
		m_creditsButton.SetTextOffset(0.0f, offsetY);
		
		Vector2 btnTextPos = m_creditsButton.GetPosition();
		btnTextPos.x += wid2 * 0.5f;
		float textHeight = m_creditsButton.GetTextHeight();
		textHeight *= 0.5f;
		// Places the label's middle at 85.5% of the button height, lifted by half the text height.
		// With hei 290 and a 60-high text, that is 247.95 - 30 ≈ 218 below the button's y.
		btnTextPos.y += m_creditsButton.GetHeight() * 0.855f - textHeight;
		m_creditsButton.SetTextPosition(btnTextPos);
		
		m_creditsButton.SetTextPivot(UIWidget.Pivot.Center);
		
		m_creditsLogo = new FeElement(m_screen);
		m_creditsLogo.SetAnchor(FeAnchor.LeftMiddle);
		m_creditsLogo.SetSize(btn_y, btn_y);
		m_creditsLogo.SetPosition(m_creditsButton.GetPosition().x + m_creditsButton.GetWidth() * 0.5f, m_creditsButton.GetPosition().y + btn_x);
		m_creditsLogo.SetOrigin(btn_y/2.0f, btn_y/2.0f);
		m_creditsLogo.SetColor(FeHelpers.g_fe_logo_colour);
		m_creditsLogo.SetBitmap("credits_icon");
		m_creditsLogo.SetPriority(12);
		
		FeHelpers.ShowTopBarGameLogo(false);
		
		// Launches the options-menu placement each time the menu is entered.
		CMRPlayhavenInterface.LaunchPlacement(CMRPlayhavenInterface.CMRPlacement.OptionsMenu);
	}
	
	/// <summary>
	/// Calls Delete on the elements built in OnEnter and the builders. The website button is
	/// deleted only under the same flag that created it, because the field is null otherwise.
	/// </summary>
	public override void OnLeave()
	{
		m_screenName.Delete();
		
		m_bottomBar.Delete();
		
		m_screen.Delete();
		
		m_controlMethodBox.Delete();
		m_horizonTiltBox.Delete();
		m_cameraTypeBox.Delete();
		
		m_controlTouchButton.Delete();
		m_controlTiltButton.Delete();
		m_tiltOnButton.Delete();
		m_tiltOffButton.Delete();
		m_creditsButton.Delete();
		if(m_bDisplayRendalinWebsiteButton)
			m_websiteButton.Delete();
		m_calibrateButton.Delete();
		
		m_horizonTilt.Delete();
		m_controlMethod.Delete();
		m_touchText.Delete();
		m_tiltText.Delete();
		m_tiltOn.Delete();
		m_tiltOff.Delete();
	}
	
	/// <summary>
	/// Escape follows the same path as the Back event: save the options, unregister this screen,
	/// then switch to the main menu. Saving happens before the state switch.
	/// </summary>
	public override void Update(float deltaTime)
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			GameManager.SaveOptions();
			FeHelpers.UnregisterScreen(this);
			GameStateSystem.SwitchState(new GameState_MainMenu());
		}
	}
	
	public void OnFeEvent(uint id)
	{
		EventId eventId = (GameState_Options.EventId)id;
		// The toggle cases share one pattern. Pressing the option that is already selected plays
		// "error" and changes nothing. Otherwise the case plays "toggle", writes the shared
		// setting and swaps the touched and inactive colours of the pair.
		switch(eventId)
		{
		// Flips RaceManager.m_DisableParticles. It plays "select" when particles are re-enabled
		// and "error" when they are disabled.
		case GameState_Options.EventId.Debug_Particles:
		{
			if(RaceManager.m_DisableParticles)
			{
				AudioController.Play("select");
				RaceManager.m_DisableParticles = false;
			}
			else
			{
				AudioController.Play("error");
				RaceManager.m_DisableParticles = true;
			}
			break;
		}
	// Saves the options before leaving, so choices made on this screen persist. Calibrate and
	// Credits leave without calling SaveOptions.
	case GameState_Options.EventId.Back:
	{
		GameManager.SaveOptions();
		FeHelpers.UnregisterScreen(this);
		GameStateSystem.SwitchState(new GameState_MainMenu());
	break;
	}	
	case GameState_Options.EventId.TiltControl:
	{
		if(InputSystem.GetOptionsInputProfile() == InputSystem.OPTIONS_INPUT_TYPE.TILT_TYPE)
			AudioController.Play("error");
		else
		{
			AudioController.Play("toggle");
			InputSystem.SetOptionsInputProfile(InputSystem.OPTIONS_INPUT_TYPE.TILT_TYPE);
			m_controlTiltButton.SetButtonColorNormal(FeHelpers.g_button_touched);
			m_controlTouchButton.SetButtonColorNormal(FeHelpers.g_button_inactive);
			
			// Switching to tilt makes the horizon pair usable again. It is recoloured from the
			// stored m_horizon_tilt_on value, replacing the invalid colour set by TouchControl.
			if(RaceManager.m_horizon_tilt_on)
			{
				m_tiltOnButton.SetButtonColorNormal(FeHelpers.g_button_touched);
				m_tiltOffButton.SetButtonColorNormal(FeHelpers.g_button_inactive);
			}
			else
			{
				m_tiltOnButton.SetButtonColorNormal(FeHelpers.g_button_inactive);
				m_tiltOffButton.SetButtonColorNormal(FeHelpers.g_button_touched);
			}	
			
			m_tiltOnButton.SetButtonBitmaps("button_h_tilton_off", "button_h_tilton_off");
			m_tiltOffButton.SetButtonBitmaps("button_h_tiltoff_off", "button_h_tiltoff_off");
		}
		break;
	}	
	case GameState_Options.EventId.TouchControl:
	{
		if(InputSystem.GetOptionsInputProfile() == InputSystem.OPTIONS_INPUT_TYPE.TOUCH_TYPE)
			AudioController.Play("error");
		else
		{
			AudioController.Play("toggle");
			InputSystem.SetOptionsInputProfile(InputSystem.OPTIONS_INPUT_TYPE.TOUCH_TYPE);
			m_controlTiltButton.SetButtonColorNormal(FeHelpers.g_button_inactive);
			m_controlTouchButton.SetButtonColorNormal(FeHelpers.g_button_touched);
			
			// Both horizon buttons take the invalid colour while touch is selected.
			// RaceManager.m_horizon_tilt_on is left as it is, so the earlier choice reappears when
			// tilt is chosen again.
			m_tiltOnButton.SetButtonColorNormal(FeHelpers.g_button_invalid);
			m_tiltOffButton.SetButtonColorNormal(FeHelpers.g_button_invalid);
			
			m_tiltOnButton.SetButtonBitmaps("button_h_tilton_off", "button_h_tilton_off");
			m_tiltOffButton.SetButtonBitmaps("button_h_tiltoff_off", "button_h_tiltoff_off");
		}
		break;
	}	
	// Accepts the change only when horizon tilt is currently off and the tilt profile is active.
	// In every other case it plays "error".
	case GameState_Options.EventId.HorizonOn:
	{
		if(RaceManager.m_horizon_tilt_on)
			AudioController.Play("error");
		else if(InputSystem.GetOptionsInputProfile() == InputSystem.OPTIONS_INPUT_TYPE.TILT_TYPE)
		{
			AudioController.Play("toggle");
			RaceManager.m_horizon_tilt_on = true;
			m_tiltOnButton.SetButtonColorNormal(FeHelpers.g_button_touched);
			m_tiltOffButton.SetButtonColorNormal(FeHelpers.g_button_inactive);
		}
		else
			AudioController.Play("error");
		break;
	}	
	// Mirror of HorizonOn. It needs horizon tilt to be currently on and the tilt profile to be
	// active.
	case GameState_Options.EventId.HorizonOff:
	{
		if(!RaceManager.m_horizon_tilt_on)
			AudioController.Play("error");
		else if(InputSystem.GetOptionsInputProfile() == InputSystem.OPTIONS_INPUT_TYPE.TILT_TYPE)
		{
			AudioController.Play("toggle");
			RaceManager.m_horizon_tilt_on = false;
			m_tiltOnButton.SetButtonColorNormal(FeHelpers.g_button_inactive);
			m_tiltOffButton.SetButtonColorNormal(FeHelpers.g_button_touched);
		}
		else
			AudioController.Play("error");
		break;
	}	
	// Selects CarFollow.CamMode.BONNET. The chase button corresponds to CamMode.FOLLOW in the next
	// case.
	case GameState_Options.EventId.BonnetCamera:
	{
		if(RaceManager.m_cam_selected == CarFollow.CamMode.BONNET)
			AudioController.Play("error");
		else
		{
			AudioController.Play("toggle");
			RaceManager.m_cam_selected = CarFollow.CamMode.BONNET;
			m_cameraBonnetButton.SetButtonColorNormal(FeHelpers.g_button_touched);
			m_cameraChaseButton.SetButtonColorNormal(FeHelpers.g_button_inactive);
		}
		break;
	}	
	case GameState_Options.EventId.ChaseCamera:
	{
		if(RaceManager.m_cam_selected == CarFollow.CamMode.FOLLOW)
			AudioController.Play("error");
		else
		{
			AudioController.Play("toggle");
			RaceManager.m_cam_selected = CarFollow.CamMode.FOLLOW;
			m_cameraBonnetButton.SetButtonColorNormal(FeHelpers.g_button_inactive);
			m_cameraChaseButton.SetButtonColorNormal(FeHelpers.g_button_touched);
		}
		break;
	}	
	// Reports the string before opening it. The menu stays on this screen.
	case GameState_Options.EventId.Website:
		AnalyticsReporter.VisitWebsite(StringTable.Get(m_website));
		Application.OpenURL(StringTable.Get(m_website));
		break;
	// Opens Unity's Social leaderboard UI and stays on this screen.
	case GameState_Options.EventId.GameCenter:
	{
		Social.ShowLeaderboardUI();
		break;
	}
	// Unregisters this screen before switching state, as Back and Credits also do.
	case GameState_Options.EventId.Calibrate:
	{
		FeHelpers.UnregisterScreen(this);
		GameStateSystem.SwitchState(new GameState_CalibrationTiltScreen());
		break;
	}
	case GameState_Options.EventId.Credits:
	{
		FeHelpers.UnregisterScreen(this);
		GameStateSystem.SwitchState(new GameState_Credits());
		break;
	}
	default:
		DebugLite.LogError("Options Menu: Error with id..." );
		break;
	}
	}


	/// <summary>
	/// Writes the given bool to the DebugLite log.
	/// </summary>
	private void ResetResult(bool result)
	{
		DebugLite.Log(result);
	}
	
	/// <summary>
	/// Fills the first column with its heading, the tilt and touch square buttons and their labels,
	/// and also creates the full-width info strip. It reads m_screenName, m_controlMethodBox and
	/// m_cameraTypeBox, so these must already exist.
	/// </summary>
	private void buildControlMethodButtons()
	{
		float space = 100.0f;							// space between vis elems
		
		// Define Reference HEIGHT
		float screenHeight = m_screen.GetHeight() / 1440.0f;
		
		// r == button width ...
		// calculate gap above email box
		float fe_email_height = space * 0.5f * screenHeight;
		
		float boxY = m_screenName.GetPosition().y + m_screenName.GetTextHeight() + fe_email_height * screenHeight;
		
		float txtSize = 50.0f * screenHeight;		// account for device res;
		
		// button size
		float r = 48.0f * screenHeight;
		
		// Here size keeps this formula and becomes the info strip height. With a 1440-high screen
		// and boxY of 200, it is (720 - 200) * 2 + 104 = 1144.
		float size = (m_screen.GetHeight() / 2.0f - boxY) * 2.0f + (fe_email_height + 2) * 2.0f;
		
		m_controlMethod = new FeStaticText(m_screen);
		m_controlMethod.SetText(232, false);
		m_controlMethod.SetAnchor(FeAnchor.TopLeft);
		// The heading is centred over the box 15% of the way down. The offset set after it moves
		// the text left by width/3 * (1 - screenHeight). That is 0 on a 1440-high screen and -25
		// for a 300-wide text at a ratio of 0.75.
		m_controlMethod.SetPosition(m_controlMethodBox.GetPosition().x + m_controlMethodBox.GetWidth() / 2.0f, m_controlMethodBox.GetPosition().y + m_controlMethodBox.GetHeight() * 0.15f);
		m_controlMethod.SetTextSize(txtSize);
		m_controlMethod.SetTextAlignment(FeTextAlignment.TopCenter);
		m_controlMethod.SetPriority(16);
		m_controlMethod.SetColor(FeHelpers.g_text_color_options_info);
		
		// hack fix pos
		// move to the left slightly wo width of box - font or smthing else stupid
		m_controlMethod.SetTextOffsetX(m_controlMethod.GetWidth()/-3.0f * (1.0f - screenHeight));
		
		// Square button edge: half the box width minus 16, scaled by the screen ratio. A 540-wide
		// box gives 254 at 1.0 and 190.5 at 0.75.
		float sq = m_cameraTypeBox.GetWidth() * 0.5f;
		
		sq -= 16;
		sq *= screenHeight;
		
		// min distance between top box and bottom of screen..
		float btnY = m_controlMethodBox.GetPosition().y + m_controlMethodBox.GetHeight() + 16.0f;
		
		// Half the label text size, used to raise each label so its top sits inside the bottom of
		// its button.
		float halfSize = r * 0.5f;
		
		boxY	= m_controlMethodBox.GetPosition().y + m_controlMethodBox.GetHeight() / 2.0f;
		boxY	-= sq * 0.5f;
		
		m_controlTiltButton = new FeButton(m_screen);
		
		// The initial colour follows the stored input profile, so the current choice appears
		// selected on entry.
		if(InputSystem.GetOptionsInputProfile() == InputSystem.OPTIONS_INPUT_TYPE.TILT_TYPE)
			m_controlTiltButton.SetButtonColorNormal(FeHelpers.g_button_touched);
		else
			m_controlTiltButton.SetButtonColorNormal(FeHelpers.g_button_inactive);
		
		// The label y is btnY + sq - r/2. With sq 254 and r 48, labels sit 230 units below the
		// buttons' top edge.
		float squash = btnY + sq;
		squash -= halfSize;
		
		// The tilt button is aligned to the box's left edge. The touch button below is aligned to
		// the right edge at box right - sq. For a box at 100 with width 540, they sit at 100 and
		// 386, leaving a 32-unit gap.
		float tempBoxX = m_controlMethodBox.GetPosition().x;
		
		m_controlTiltButton.SetButtonBitmaps("opt_tilt_off", "opt_tilt_off");
		
		m_controlTiltButton.SetButtonColorHighlighted(FeHelpers.g_button_touched);
		m_controlTiltButton.SetPosition(tempBoxX, btnY);
		m_controlTiltButton.SetSize(sq, sq);
		
		m_controlTiltButton.SetPriority(10);
		m_controlTiltButton.SetAudioSample(string.Empty);
		m_controlTiltButton.SetEventId((uint)EventId.TiltControl);
		m_controlTiltButton.SetAnchor(FeAnchor.TopLeft);
		
		
		m_tiltText = new FeStaticText(m_screen);
		m_tiltText.SetText(234, false);
		m_tiltText.SetAnchor(FeAnchor.TopLeft);
		m_tiltText.SetPosition(m_controlTiltButton.GetPosition().x + m_controlTiltButton.GetWidth() * 0.5f, squash);
		m_tiltText.SetTextSize(r);
		m_tiltText.SetPriority(16);
		m_tiltText.SetColor(FeHelpers.g_text_color_options_info);
		m_tiltText.SetTextAlignment(FeTextAlignment.TopCenter);
		
		tempBoxX = m_controlMethodBox.GetPosition().x + m_controlMethodBox.GetWidth();
		tempBoxX -= sq;
		
		m_controlTouchButton = new FeButton(m_screen);
		
		if(InputSystem.GetOptionsInputProfile() == InputSystem.OPTIONS_INPUT_TYPE.TOUCH_TYPE)
			m_controlTouchButton.SetButtonColorNormal(FeHelpers.g_button_touched);
		else
			m_controlTouchButton.SetButtonColorNormal(FeHelpers.g_button_inactive);
		
		m_controlTouchButton.SetButtonBitmaps("opt_touch_off", "opt_touch_off");
		m_controlTouchButton.SetPosition(tempBoxX, btnY);
		m_controlTouchButton.SetSize(sq, sq);
		m_controlTouchButton.SetButtonColorHighlighted(FeHelpers.g_button_touched);
		m_controlTouchButton.SetPriority(10);
		m_controlTouchButton.SetAudioSample(string.Empty);
		m_controlTouchButton.SetEventId((uint)EventId.TouchControl);
		m_controlTouchButton.SetAnchor(FeAnchor.TopLeft);
		
		
		m_touchText = new FeStaticText(m_screen);
		m_touchText.SetText(233, false);
		m_touchText.SetAnchor(FeAnchor.TopLeft);
		m_touchText.SetPosition(m_controlTouchButton.GetPosition().x + m_controlTouchButton.GetWidth() * 0.5f, squash);
		m_touchText.SetTextSize(r);
		m_touchText.SetPriority(16);
		m_touchText.SetColor(FeHelpers.g_text_color_options_info);
		m_touchText.SetTextAlignment(FeTextAlignment.TopCenter);
		
		// Full screen width and size high, with its origin set 10 units above its own middle. No
		// position is set on it here.
		m_infoBox = new FeBox(m_screen);
		m_infoBox.SetAnchor(FeAnchor.LeftMiddle);
		m_infoBox.SetSize(m_screen.GetWidth(), size);
		m_infoBox.SetOriginY(m_infoBox.GetHeight() * 0.5f - 10);
		m_infoBox.SetBitmap("white_pixel");
		m_infoBox.SetColor(FeHelpers.g_fe_swiper_bar_background);
		m_infoBox.SetPriority(8);
	}
	
	/// <summary>
	/// Fills the second column with its heading, the horizon on/off squares and their labels, using
	/// the same sizes as the first column.
	/// </summary>
	private void buildHorizonTiltButtons()
	{
		float space = 100.0f;							// space between vis elems
		
		// Define Reference HEIGHT
		float screenHeight = m_screen.GetHeight() / 1440.0f;
		
		// r == button width ...
		// calculate gap above email box
		float fe_email_height = space * 0.5f * screenHeight;
		
		float boxY = m_screenName.GetPosition().y + m_screenName.GetTextHeight() + fe_email_height * screenHeight;
		
		float txtSize = 50.0f * screenHeight;		// account for device res;
		
		// button size
		float r = 48.0f * screenHeight;
		// Here size is half the label text size. Subtracting it below gives the same label offset
		// as halfSize in the first column.
		float size = r * 0.5f;
		
		// min distance between top box and bottom of screen..
		float btnY = m_horizonTiltBox.GetPosition().y + m_horizonTiltBox.GetHeight() + 16.0f;
		
		m_horizonTilt = new FeStaticText(m_screen);
		m_horizonTilt.SetText(235, false);
		m_horizonTilt.SetAnchor(FeAnchor.TopLeft);
		m_horizonTilt.SetPosition(m_horizonTiltBox.GetPosition().x + m_horizonTiltBox.GetWidth() / 2.0f, m_horizonTiltBox.GetPosition().y + m_horizonTiltBox.GetHeight() * 0.15f);
		m_horizonTilt.SetTextAlignment(FeTextAlignment.TopCenter);
		m_horizonTilt.SetTextSize(txtSize);
		m_horizonTilt.SetPriority(16);
		m_horizonTilt.SetColor(FeHelpers.g_text_color_options_info);
		
		// hack fix pos
		// move to the left slightly wo width of box - font or smthing else stupid
		m_horizonTilt.SetTextOffsetX(m_horizonTiltBox.GetWidth()/-3.0f * (1.0f - screenHeight));
		
		// All three boxes share one width, so the camera box's width gives the same edge length
		// here as in the first column.
		float sq = m_cameraTypeBox.GetWidth() * 0.5f;
		
		sq -= 16;
		sq *= screenHeight;
		
		float tempBoxX = m_horizonTiltBox.GetPosition().x;
		
		boxY	= m_horizonTiltBox.GetPosition().y + m_horizonTiltBox.GetHeight() / 2.0f;
		boxY	-= sq * 0.5f;
		
		// m_controlTiltButton is sq high and all boxes share one y and height, so this equals the
		// first column's label y and the labels line up across columns.
		float squash = btnY + m_controlTiltButton.GetHeight();
		squash -= size;
		
		m_tiltOnButton = new FeButton(m_screen);
		
		// Three states: touched when horizon tilt is on under the tilt profile, inactive when tilt
		// is the profile but this option is not chosen, and invalid when the touch profile is
		// active.
		if(RaceManager.m_horizon_tilt_on && InputSystem.GetOptionsInputProfile() == InputSystem.OPTIONS_INPUT_TYPE.TILT_TYPE)
			m_tiltOnButton.SetButtonColorNormal(FeHelpers.g_button_touched);
		else if(InputSystem.GetOptionsInputProfile() == InputSystem.OPTIONS_INPUT_TYPE.TILT_TYPE)
			m_tiltOnButton.SetButtonColorNormal(FeHelpers.g_button_inactive);
		else
			m_tiltOnButton.SetButtonColorNormal(FeHelpers.g_button_invalid);
		
		m_tiltOnButton.SetButtonBitmaps("button_h_tilton_off", "button_h_tilton_off");
		m_tiltOnButton.SetPosition(tempBoxX, btnY);
		m_tiltOnButton.SetSize(sq, sq);
		m_tiltOnButton.SetButtonColorHighlighted(FeHelpers.g_button_touched);
		m_tiltOnButton.SetPriority(10);
		m_tiltOnButton.SetEventId((uint)EventId.HorizonOn);
		m_tiltOnButton.SetAudioSample(string.Empty);
		m_tiltOnButton.SetAnchor(FeAnchor.TopLeft);
		
		
		m_tiltOn = new FeStaticText(m_screen);
		m_tiltOn.SetText(236, false);
		m_tiltOn.SetAnchor(FeAnchor.TopLeft);
		m_tiltOn.SetPosition(m_tiltOnButton.GetPosition().x + m_tiltOnButton.GetWidth() * 0.5f, squash);
		m_tiltOn.SetTextSize(r);
		m_tiltOn.SetPriority(16);
		m_tiltOn.SetColor(FeHelpers.g_text_color_options_info);
		m_tiltOn.SetTextAlignment(FeTextAlignment.TopCenter);
		
		tempBoxX = m_horizonTiltBox.GetPosition().x + m_horizonTiltBox.GetWidth();
		tempBoxX -= sq;
		
		m_tiltOffButton = new FeButton(m_screen);
		// Mirrors the on button's three-state rule with the horizon flag inverted.
		if(!RaceManager.m_horizon_tilt_on && InputSystem.GetOptionsInputProfile() == InputSystem.OPTIONS_INPUT_TYPE.TILT_TYPE)
			m_tiltOffButton.SetButtonColorNormal(FeHelpers.g_button_touched);
		else if(InputSystem.GetOptionsInputProfile() == InputSystem.OPTIONS_INPUT_TYPE.TILT_TYPE)
			m_tiltOffButton.SetButtonColorNormal(FeHelpers.g_button_inactive);
		else
			m_tiltOffButton.SetButtonColorNormal(FeHelpers.g_button_invalid);
		
		m_tiltOffButton.SetButtonBitmaps("button_h_tiltoff_off", "button_h_tiltoff_off");
		m_tiltOffButton.SetPosition(tempBoxX, btnY);
		m_tiltOffButton.SetSize(sq, sq);
		m_tiltOffButton.SetButtonColorHighlighted(FeHelpers.g_button_touched);
		m_tiltOffButton.SetPriority(10);
		m_tiltOffButton.SetEventId((uint)EventId.HorizonOff);
		m_tiltOffButton.SetAudioSample(string.Empty);
		m_tiltOffButton.SetAnchor(FeAnchor.TopLeft);
		
		
		m_tiltOff = new FeStaticText(m_screen);
		m_tiltOff.SetText(237, false);
		m_tiltOff.SetAnchor(FeAnchor.TopLeft);
		m_tiltOff.SetPosition(m_tiltOffButton.GetPosition().x + m_tiltOffButton.GetWidth() * 0.5f, squash);
		m_tiltOff.SetTextSize(r);
		m_tiltOff.SetPriority(16);
		m_tiltOff.SetColor(FeHelpers.g_text_color_options_info);
		m_tiltOff.SetTextAlignment(FeTextAlignment.TopCenter);
		
	}

	/// <summary>
	/// Fills the third column with its heading, the chase and bonnet squares and their labels,
	/// reusing the square size and label offset of the other columns.
	/// </summary>
	private void buildCameraTypeButtons()
	{
		float space = 100.0f;							// space between vis elems
		
		// Define Reference HEIGHT
		float screenHeight = m_screen.GetHeight() / 1440.0f;
		
		// r == button width ...
		// calculate gap above email box
		float fe_email_height = space * 0.5f * screenHeight;
		
		float boxY = m_screenName.GetPosition().y + m_screenName.GetTextHeight() + fe_email_height * screenHeight;
		
		float txtSize = 50.0f * screenHeight;		// account for device res;
		
		// button size
		float r = 48.0f * screenHeight;
		float size = r * 0.5f;
		
		// min distance between top box and bottom of screen..
		float btnY = m_cameraTypeBox.GetPosition().y + m_cameraTypeBox.GetHeight() + 16.0f;
		
		m_cameraType = new FeStaticText(m_screen);
		m_cameraType.SetText(348, false);
		m_cameraType.SetAnchor(FeAnchor.TopLeft);
		// The vertical offset reads the horizon box's height, which equals this box's height
		// because all three boxes are sized the same.
		m_cameraType.SetPosition(m_cameraTypeBox.GetPosition().x + m_cameraTypeBox.GetWidth()/ 2.0f , m_cameraTypeBox.GetPosition().y + m_horizonTiltBox.GetHeight() * 0.15f);
		m_cameraType.SetTextSize(txtSize);
		m_cameraType.SetTextAlignment(FeTextAlignment.TopCenter);
		m_cameraType.SetPriority(16);
		m_cameraType.SetColor(FeHelpers.g_text_color_options_info);
		// hack fix pos
		// move to the left slightly wo width of box - font or smthing else stupid
		m_cameraType.SetTextOffsetX(m_cameraTypeBox.GetWidth()/-3.0f * (1.0f - screenHeight));
		
		float sq = m_cameraTypeBox.GetWidth() * 0.5f;
		
		sq -= 16;
		sq *= screenHeight;
		
		float tempBoxX = m_cameraTypeBox.GetPosition().x;
		
		boxY	= m_cameraTypeBox.GetPosition().y + m_cameraTypeBox.GetHeight() / 2.0f;
		boxY	-= sq * 0.5f;
		
		float squash = btnY + m_controlTiltButton.GetHeight();
		squash -= size;
		
		m_cameraChaseButton = new FeButton(m_screen);
		m_cameraChaseButton.SetButtonBitmaps("chasecam_off", "chasecam_off");
		m_cameraChaseButton.SetPosition(tempBoxX, btnY);
		m_cameraChaseButton.SetSize(sq, sq);
		m_cameraChaseButton.SetButtonColorHighlighted(FeHelpers.g_button_touched);
		// The normal colours of both camera buttons are chosen only after both exist, in the block
		// further down, because each branch there sets both buttons.
		m_cameraChaseButton.SetColor(FeHelpers.g_button_touched);
		m_cameraChaseButton.SetPriority(10);
		m_cameraChaseButton.SetEventId((uint)EventId.ChaseCamera);
		m_cameraChaseButton.SetAudioSample(string.Empty);
		m_cameraChaseButton.SetAnchor(FeAnchor.TopLeft);
		
		m_chaseCamera = new FeStaticText(m_screen);
		m_chaseCamera.SetText(349, false);
		m_chaseCamera.SetAnchor(FeAnchor.TopLeft);
		m_chaseCamera.SetPosition(m_cameraChaseButton.GetPosition().x + m_cameraChaseButton.GetWidth() * 0.5f, squash);
		m_chaseCamera.SetTextSize(r);
		m_chaseCamera.SetPriority(16);
		m_chaseCamera.SetColor(FeHelpers.g_text_color_options_info);
		m_chaseCamera.SetTextAlignment(FeTextAlignment.TopCenter);
		
		tempBoxX = m_cameraTypeBox.GetPosition().x + m_cameraTypeBox.GetWidth();
		tempBoxX -= sq;
		
		m_cameraBonnetButton = new FeButton(m_screen);
		m_cameraBonnetButton.SetButtonBitmaps("bonnetcam_off", "bonnetcam_off");
		m_cameraBonnetButton.SetPosition(tempBoxX, btnY);
		m_cameraBonnetButton.SetSize(sq, sq);
		m_cameraBonnetButton.SetColor(FeHelpers.g_button_touched);
		m_cameraBonnetButton.SetButtonColorHighlighted(FeHelpers.g_button_touched);
		m_cameraBonnetButton.SetPriority(10);
		m_cameraBonnetButton.SetAudioSample(string.Empty);
		m_cameraBonnetButton.SetEventId((uint)EventId.BonnetCamera);
		m_cameraBonnetButton.SetAnchor(FeAnchor.TopLeft);
		
		// Any mode other than BONNET shows the chase button as selected.
		if(RaceManager.m_cam_selected == CarFollow.CamMode.BONNET)
		{
			m_cameraBonnetButton.SetButtonColorNormal(FeHelpers.g_button_touched);
			m_cameraChaseButton.SetButtonColorNormal(FeHelpers.g_button_inactive);
		}
		else
		{
			m_cameraBonnetButton.SetButtonColorNormal(FeHelpers.g_button_inactive);
			m_cameraChaseButton.SetButtonColorNormal(FeHelpers.g_button_touched);
		}	
		
		m_bonnetCamera = new FeStaticText(m_screen);
		m_bonnetCamera.SetText(350, false);
		m_bonnetCamera.SetAnchor(FeAnchor.TopLeft);
		m_bonnetCamera.SetPosition(m_cameraBonnetButton.GetPosition().x + m_cameraBonnetButton.GetWidth() * 0.5f, squash);
		m_bonnetCamera.SetTextSize(r);
		m_bonnetCamera.SetPriority(16);
		m_bonnetCamera.SetColor(FeHelpers.g_text_color_options_info);
		m_bonnetCamera.SetTextAlignment(FeTextAlignment.TopCenter);
	}
}

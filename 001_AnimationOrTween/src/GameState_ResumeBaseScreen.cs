/*
 * Builds a shared yes/no prompt screen and handles it before a saved championship or rally is
 * resumed. CreateScreen makes the background, a horizontal bar, a message text and two buttons
 * with empty labels. A subclass's OnEnter calls CreateScreen, then sets the labels, event ids and
 * final button positions. Button presses and the top bar's back button arrive in OnFeEvent as
 * EventId values. These load a saved profile, or switch mode and remove that profile, and every
 * path away unregisters the screen first.
 */
using UnityEngine;

public class GameState_ResumeBaseScreen : GameState,IFeEventListener {

	
	protected FeButton m_resume_button;
	protected FeButton m_new_ch_button;
	protected FeScreen m_screen;
	protected FeBox m_background;
	protected FeBottomBar m_bottomBar;
		
	protected FeStaticText m_userText;
	protected FeBox m_backgroundBox;
	 
	/// <summary>
	/// The championship subclass uses ResumeCH and NewCH and the rally subclass uses ResumeRally
	/// and NewRally. Back2MainMenu is bound to the top bar's left button at the end of
	/// CreateScreen.
	/// </summary>
	protected enum EventId {
		ResumeCH,
		NewCH,	
		ResumeRally,
		NewRally,	
		Back2MainMenu,
	}

	
	
	
	protected void CreateScreen() {
		    m_screen=new FeScreen("Art/OSD/buttons/buttons"+UIResolutionHelper.GetDeviceSpecificAtlasAddition());
		    // Width is fixed at 1920 and height follows the device aspect in integer arithmetic,
		    // e.g. a 2340x1080 display gives 1920*1080/2340 = 886 after truncation.
		    m_screen.SetSize(1920.0f,1920*Screen.height/Screen.width);
		    m_screen.RegisterEventListener(this);

			
			m_background=new FeBox(m_screen);
			m_background.SetSize(m_screen.GetWidth(),m_screen.GetHeight());
			m_background.SetColor(FeHelpers.g_fe_screen_background_colour);
			m_background.SetPriority(1);
			
			
			m_userText=new FeStaticText(m_screen);
			m_userText.SetPriority(16);
			m_userText.SetColor(Color.white );
			
			// width leaves 40 on each side (1840 on a 1920 screen). ratio scales text against a
			// 1440 reference height, so a 1080-high screen gives 0.75 and 80-point button text
			// becomes 60.
			float width=m_screen.GetWidth() - 40.0f - 40.0f;
			float ratio=(float)m_screen.GetHeight()/1440;
			m_backgroundBox=new FeBox(m_screen);
			m_backgroundBox.SetAnchor(FeAnchor.LeftMiddle);
			// The bar is 689.6 high, and its Y origin is set to half that (344.8) for the
			// LeftMiddle anchor.
			m_backgroundBox.SetSize(m_screen.GetWidth(), 372.0f + 79.6f + 100.0f + 138.0f);
			m_backgroundBox.SetOriginY(m_backgroundBox.GetHeight()*0.5f);
			m_backgroundBox.SetBitmap("white_pixel");
			m_backgroundBox.SetColor(FeHelpers.g_fe_swiper_bar_background);
			m_backgroundBox.SetPriority(8);
			
			
			m_resume_button=new FeButton(m_screen);
			m_resume_button.SetButtonBitmaps("white_pixel","white_pixel");
			// Provisional positions for 356-wide buttons: resume sits at 920 - 712 - 30 = 178 and
			// the other at 920 - 356 - 10 = 554, one width plus 20 apart. Y is the bar's lower
			// part less the button height and a 30 margin. Subclasses recompute both positions
			// after resizing.
			m_resume_button.SetPosition(width/2.0f - 712.0f - 30.0f,m_backgroundBox.GetPosition().y + m_backgroundBox.GetHeight()*0.5f-178.0f-30.0f);
			m_resume_button.SetSize(356.0f,178.0f);
			m_resume_button.SetButtonColorNormal(FeHelpers.g_button_inactive);
			m_resume_button.SetButtonColorHighlighted(FeHelpers.g_button_touched);
			m_resume_button.SetPriority(11);
			m_resume_button.SetText("");
			m_resume_button.SetTextAlignment(FeTextAlignment.Center);
			m_resume_button.SetAnchor(FeAnchor.Center);
			m_resume_button.SetTextSize((float)80.0f*ratio);
			m_resume_button.SetTextColorNormal(FeHelpers.g_text_color_inactive);
			m_resume_button.SetTextColorHighlighted(FeHelpers.g_text_color_touched);

			
			m_new_ch_button=new FeButton(m_screen);
			m_new_ch_button.SetButtonBitmaps("white_pixel","white_pixel");
			m_new_ch_button.SetPosition(width/2.0f - 356.0f - 10.0f,m_backgroundBox.GetPosition().y + m_backgroundBox.GetHeight()*0.5f-178.0f-30.0f);
			m_new_ch_button.SetSize(356.0f,178.0f);
			m_new_ch_button.SetButtonColorNormal(FeHelpers.g_button_inactive);
			m_new_ch_button.SetButtonColorHighlighted(FeHelpers.g_button_touched);
			m_new_ch_button.SetPriority(11);
			m_new_ch_button.SetText("");
			m_new_ch_button.SetTextAlignment(FeTextAlignment.Center);
			m_new_ch_button.SetAnchor(FeAnchor.Center);
			m_new_ch_button.SetTextSize((float)80.0f*ratio);
			m_new_ch_button.SetTextColorNormal(FeHelpers.g_text_color_inactive);
			m_new_ch_button.SetTextColorHighlighted(FeHelpers.g_text_color_touched);
		

			
			m_bottomBar=new FeBottomBar();
			
		    FeHelpers.CreateTopBar();
			FeHelpers.ShowTopBarBackButton(true);
		    FeHelpers.SetTopLeftIdEvent(this,(uint)EventId.Back2MainMenu);	
	}
	
	public override void OnEnter ()
	{
	  
	}
	
	public override void Update (float deltaTime)
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
		  FeHelpers.UnregisterScreen(this);	
		  GameStateSystem.SwitchState(new GameState_SinglePlayer());	
		}
		
	}
	
	
	public void OnFeEvent(uint id) 
	{	
		// Clearing first means a message from an earlier load attempt does not outlive the next
		// event.
		m_bottomBar.SetHelpText("");		
		switch ((EventId)id) 
		{
		 
			case EventId.ResumeCH:
				FeHelpers.UnregisterScreen(this);
                
                // A non-empty result is shown in the bottom bar and hides the resume button. An
                // empty one leaves the bar blank. The repair flag is reset either way.
                string result = GameManager.LoadChampionshipProfile(true);
                m_bottomBar.SetHelpText(result);
                if (result.Length > 0)
                {
                    m_resume_button.SetVisible(false);
                }

                RaceManager.m_RepairProceed = false;
                break;
			
			case EventId.NewCH:
				FeHelpers.UnregisterScreen(this);
				// The mode switches to championship before the saved profile is removed.
				GameManager.SwitchMode(GameManager.Mode_type.MODE_CHAMPIONSHIP);
				GameManager.RemoveChampionshipProfile();
				break;

			case EventId.ResumeRally:
				FeHelpers.UnregisterScreen(this);
                string result_ra = GameManager.LoadRallyProfile(true);
                m_bottomBar.SetHelpText(result_ra);
                if(result_ra.Length>0)
                {
                    m_resume_button.SetVisible(false);
                }
               
                RaceManager.m_RepairProceed = false;
				break;
			
			case EventId.NewRally:
				FeHelpers.UnregisterScreen(this);
				GameManager.SwitchMode(GameManager.Mode_type.MODE_SINGLE_RALLY);
				GameManager.RemoveRallyProfile();
				break;
				
            case EventId.Back2MainMenu:
				FeHelpers.UnregisterScreen(this);
                GameStateSystem.SwitchState(new GameState_SinglePlayer());
				break;
				


			default:
				
				
				break;
		}
	}
	
	
	public override void OnLeave ()
	{
		// The null checks matter because a subclass's OnEnter skips CreateScreen when no profile
		// exists, which leaves these fields null.
		if(m_resume_button!=null){m_resume_button.Delete();}
		if(m_new_ch_button!=null){m_new_ch_button.Delete();}
		
        if(m_userText!=null){m_userText.Delete();}
	
	    if(m_screen!=null){m_screen.Delete();}
	
	    if(m_bottomBar!=null){m_bottomBar.Delete();}
	}
	
}

/*
 * Shows the rally resume prompt in the same way as the championship screen. With no saved rally
 * profile, it switches straight to single-rally mode. Otherwise it builds the shared screen with
 * rally labels bound to ResumeRally and NewRally.
 */
using UnityEngine;

public class GameState_ResumeRally : GameState_ResumeBaseScreen {
	
	public override void OnEnter ()
	{
	   
		
	  if(!GameManager.RallyProfileExists())
	  {
		GameManager.SwitchMode(GameManager.Mode_type.MODE_SINGLE_RALLY);
	  }else{  
		CreateScreen();	
	
		float prev_width = m_screen.GetWidth() * 0.9f;
		
		float ratio=(float)m_screen.GetHeight()/1440;
		// The message is set by a numeric text id. Its size is 60 times the height ratio instead
		// of 80, e.g. 45 on a 1080-high screen.
		m_userText.SetText(520);
		m_userText.SetAnchor(FeAnchor.Center);
		m_userText.SetTextAlignment(FeTextAlignment.TopCenter);
		m_userText.SetTextOffsetX(-prev_width / 2.0f);
		m_userText.SetTextSize(60.0f*ratio);
		m_userText.SetPriority(16);
		m_userText.SetColor(Color.white );
		m_userText.SetWidth(prev_width);
		m_userText.SetMultiLine(true);
		m_userText.SetPosition(0,m_backgroundBox.GetPosition().y + 50.0f - m_backgroundBox.GetHeight()*0.5f);
		
		
		var userTextTransform = m_userText.GetSprite().transform.localPosition;
		userTextTransform.x = userTextTransform.x * 2;
		// This is the same aspect-dependent shift as the championship screen, and it needs at
		// least one camera.
		if (Camera.allCameras[0].aspect >= 1.6877778f && Camera.allCameras[0].aspect <= 1.8677778f)
			userTextTransform.x -= Screen.width * 0.14f;
		m_userText.GetSprite().transform.localPosition = userTextTransform;
		
		
		//resume_button callback
		m_resume_button.SetEventId((uint)EventId.ResumeRally);
		m_resume_button.SetText(StringTable.Get(StringTable.eStr.rally_resume));
		// The width grows to 1.1 times the label width only when that exceeds the current width.
		float button_width=m_resume_button.GetTextWidth()*1.1f;
		if(m_resume_button.GetWidth() < button_width){m_resume_button.SetSize(button_width, 178.0f);}
		
		
		//new_ch_button callback
		m_new_ch_button.SetEventId((uint)EventId.NewRally);
		m_new_ch_button.SetText(StringTable.Get(StringTable.eStr.rally_new));
		button_width=m_new_ch_button.GetTextWidth()*1.1f;
		if(m_new_ch_button.GetWidth() < button_width){m_new_ch_button.SetSize(button_width, 178.0f);}

		
		//position buttons
		float prev_prev_width=m_screen.GetWidth() - 40.0f - 40.0f;
		// Both buttons are right-aligned with a fixed 20 gap, using their widths after resizing.
		m_resume_button.SetPosition(prev_prev_width/2.0f - (m_resume_button.GetWidth() + m_new_ch_button.GetWidth()) - 30.0f,m_backgroundBox.GetPosition().y + m_backgroundBox.GetHeight()*0.5f-178.0f-30.0f);
		m_new_ch_button.SetPosition(prev_prev_width/2.0f - m_new_ch_button.GetWidth() - 10.0f,m_backgroundBox.GetPosition().y + m_backgroundBox.GetHeight()*0.5f-178.0f-30.0f);

		}
	
	}
	
	
}

/*
 * Shows the championship resume prompt. When no saved championship profile exists, it switches
 * straight to championship mode and builds no screen. Otherwise it builds the shared screen, sets
 * the message and Yes/No labels, widens the buttons to fit their text and right-aligns the pair in
 * the bar.
 */
using UnityEngine;

public class GameState_ResumeChampionship : GameState_ResumeBaseScreen {

	
	public override void OnEnter ()
	{
	    


		
	  if(!GameManager.ChampionshipProfileExists())
	  {
		GameManager.SwitchMode(GameManager.Mode_type.MODE_CHAMPIONSHIP);
	  }else{  
		CreateScreen();	
	
		// The message is 90% of the screen wide (1728 on a 1920 screen) and its text is offset
		// left by half that, -864.
		float prev_width = m_screen.GetWidth() * 0.9f;
		float ratio=(float)m_screen.GetHeight()/1440;

		m_userText.SetText(StringTable.eStr.CH008_Resume_champioship_);
		m_userText.SetAnchor(FeAnchor.Center);
		m_userText.SetTextAlignment(FeTextAlignment.TopCenter);
		m_userText.SetTextOffsetX(-prev_width / 2.0f);
		m_userText.SetTextSize(80.0f*ratio);
		m_userText.SetPriority(16);
		m_userText.SetColor(Color.white );
		m_userText.SetWidth(prev_width);
		m_userText.SetMultiLine(true);
		m_userText.SetPosition(0, m_backgroundBox.GetPosition().y + 50.0f - m_backgroundBox.GetHeight()*0.5f);
		
		
		var userTextTransform = m_userText.GetSprite().transform.localPosition;
		userTextTransform.x = userTextTransform.x * 2;
		// Camera.allCameras must hold at least one camera here. The sprite's local X is doubled,
		// and it moves left by 14% of the pixel width only when the aspect lies in the given
		// range. For example, 1920x1080 (aspect 1.778) qualifies and shifts by 268.8.
		if (Camera.allCameras[0].aspect >= 1.6877778f && Camera.allCameras[0].aspect <= 1.8677778f)
			userTextTransform.x -= Screen.width * 0.14f;
		m_userText.GetSprite().transform.localPosition = userTextTransform;
		
		
		//resume_button callback
		m_resume_button.SetEventId((uint)EventId.ResumeCH);
		m_resume_button.SetText(StringTable.Get(StringTable.eStr.LABEL_YES));
		// Buttons only grow: a label 400 wide needs 440, so the 356 default becomes 440x178.
		float button_width=m_resume_button.GetTextWidth()*1.1f;
		if(m_resume_button.GetWidth() < button_width){m_resume_button.SetSize(button_width, 178.0f);}
		
		
		//new_ch_button callback
		m_new_ch_button.SetEventId((uint)EventId.NewCH);
		m_new_ch_button.SetText(StringTable.Get(StringTable.eStr.LABEL_NO));
		button_width=m_new_ch_button.GetTextWidth()*1.1f;
		if(m_new_ch_button.GetWidth() < button_width){m_new_ch_button.SetSize(button_width, 178.0f);}

		
		//position buttons
		float prev_prev_width=m_screen.GetWidth() - 40.0f - 40.0f;
		// With widths wR and wN, resume X is 920 - (wR + wN) - 30 and the other is 920 - wN - 10,
		// so the gap stays 20. For example, 440 and 356 give 94 and 554.
		m_resume_button.SetPosition(prev_prev_width/2.0f - (m_resume_button.GetWidth() + m_new_ch_button.GetWidth()) - 30.0f,m_backgroundBox.GetPosition().y + m_backgroundBox.GetHeight()*0.5f-178.0f-30.0f);
		m_new_ch_button.SetPosition(prev_prev_width/2.0f - m_new_ch_button.GetWidth() - 10.0f,m_backgroundBox.GetPosition().y + m_backgroundBox.GetHeight()*0.5f-178.0f-30.0f);
		}
	
	}
	
	
}

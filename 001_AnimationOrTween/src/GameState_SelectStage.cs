/*
 * Builds the stage selection screen for the current rally. OnEnter loads an atlas named after the
 * country of the global track, creates one selectable swipe button per track in GameManager's
 * track subset order, and lays out the header, stage name and stage info text. Update polls the
 * swiper each frame. When the centred button changes, it rewrites the help text, the
 * distance-and-surface line, and the stage name for that track. OnFeEvent turns a pressed button's
 * event id back into a track index for GameManager and advances, while the back button and Escape
 * step back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameState_SelectStage : GameState, IFeEventListener
{
	/// <summary>
	/// Here Back2MainMenu is 0 and Locked_Track is 1. Ids 2 to 31 carry a track index as id minus
	/// 2, so at most 30 tracks get distinct ids.
	/// </summary>
	private enum EventId
	{
		Back2MainMenu		= 0,
		Locked_Track		= 1,
		EventTrack_StartPoint	= 2,
		EventTrack_LastPoint	= 32
	}

	private FeScreen			m_screen = null;
	private FeBottomBar			m_bottomBar = null;
	private FeBox				m_background = null;
	private FeSwipeMenu			m_swiper = null;
	private FeStaticText		m_screenName = null;
	private FeStaticText		m_stageName = null;
	private FeStaticText		m_stageInfo = null;
	private List<FeSwipeMenuButton>
								m_button_list = new List<FeSwipeMenuButton>();
	private FeElement 			m_swiperBackground = null;

	private int					m_prevButtonId = -1;
	
	/*************************************************************************/
	/*** OnEnter *************************************************************/
	/*************************************************************************/
	public override void OnEnter ()
	{
		// The atlas is loaded from "Art/OSD/<name>/<name>", where name is "stage" plus the country
		// asset name of the global track.
		string giantAtlas = "stage" + TrackManager.GetCountryAtlasFeAssettName(GameManager.GetGlobalTrackId());
		m_screen = new FeScreen("Art/OSD/" + giantAtlas + "/" + giantAtlas);
		m_screen.SetSize(1920.0f, 1920 * Screen.height / Screen.width);
		m_screen.RegisterEventListener(this);
		
		/* Background */
		m_background = new FeBox(m_screen);
		m_background.SetSize(m_screen.GetWidth(), m_screen.GetHeight());
		m_background.SetColor(FeHelpers.g_fe_screen_background_colour);
		m_background.SetPriority(1);

		Vector2 sprite_button_track_size = new Vector2(922.0f, 646.0f);
		// Scales the 922x646 sprite to a height of 517.2 while keeping its aspect ratio: width =
		// 922 * 517.2 / 646, which is about 738.2.
		Vector2 sprite_button_track_size_irl = new Vector2(sprite_button_track_size.x*(517.20001f/sprite_button_track_size.y),
		                                                   517.20001f);
		
		/* The swiper */
		m_swiper = new FeSwipeMenu(m_screen, 0.35f, 0.47f);
		m_swiper.SetAnchor(FeAnchor.TopLeft);
		
		
		
		// Get the track order
		TrackManager.track_type[] order = GameManager.GetTrackSubsetList();
		
		// Create the actual track list using the order
		for(int i=0;i<order.Length;i++)
		{
			// The track-specific stage art
			string trackNameBase = "button_" + TrackManager.GetTrackFeAssettName(order[i]);
			FeSwipeMenuButton button = new FeSwipeMenuButton(m_screen);
			
			button.SetAnchor(FeAnchor.LeftMiddle);
			button.SetSize(sprite_button_track_size_irl.x, sprite_button_track_size_irl.y);
			button.SetOrigin(button.GetSize().x / 2,
			                 button.GetSize().y / 2);
			
			button.SetButtonBitmaps(trackNameBase,
			                        trackNameBase,
			                        FeHelpers.g_swipe_button_unlocked_foreground_on,
			                        FeHelpers.g_swipe_button_unlocked_foreground_off);
			
			button.SetPriority(10);
			
			// Button i sends 2 + i, which OnFeEvent maps back to i.
			button.SetEventId((uint)((int)EventId.EventTrack_StartPoint + i));
			
			button.SetPosition(m_screen.GetWidth() / 2, 0.0f);
			
			button.SetHelpText(StringTable.Get(525));
			
			button.SetBackgroundBitmap("RoundedSquare",	
			                           FeHelpers.g_swipe_button_unlocked_background_pulse_max,
			                           FeHelpers.g_swipe_button_unlocked_background_pulse_min,	
			                           FeHelpers.g_swipe_button_unlocked_background_inactive);
			
			m_button_list.Add(button);
			m_swiper.AddButton(button);
		}
		
		m_swiper.SetPosition(0.0f, 0.0f);
		
		// Make sure the UI gets updated
		m_swiper.Update(0.0f);

		// Ratio of screen height to 1440, used here for the stage name's text size; a 1440-unit
		// screen gives 100.
		float scale = m_screen.GetHeight() / 1440;

		//screen name
		m_screenName = new FeStaticText(m_screen);	
		m_screenName.SetAnchor(FeAnchor.TopLeft);
		m_screenName.SetPosition(FeHelpers.g_pos_header_x, FeHelpers.g_pos_header_y);
		m_screenName.SetTextSize (FeHelpers.g_text_size_header);
		m_screenName.SetPriority (16);
		m_screenName.SetColor (FeHelpers.g_text_color_header);
		m_screenName.SetText (GameManager.GetCurrentLongRallyTextString().ToUpper());

		m_stageName = new FeStaticText (m_screen);
		
		// Name of the track under the swiping button
		m_stageName.SetText(StringTable.Get(85 + GameManager.GetSubsetTrackId()));
		
		m_stageName.SetAnchor (FeAnchor.TopLeft);
		m_stageName.SetTextAlignment (FeTextAlignment.TopLeft);
		m_stageName.SetTextSize (100*scale);
		m_stageName.SetPriority (10);
		m_stageName.SetColor (FeHelpers.g_text_color_header_2);
		// The stage name is placed 10 units to the right of the header text. Its y is the header's
		// y plus the header text height minus its own, so the bottoms of the two top-left-anchored
		// texts line up.
		m_stageName.SetPosition(FeHelpers.g_pos_header_x+m_screenName.GetTextWidth()+10, m_screenName.GetPosition().y + (m_screenName.GetTextHeight()
		                                - m_stageName.GetTextHeight()));
		
		m_bottomBar = new FeBottomBar ();

		FeHelpers.CreateTopBar();
		FeHelpers.ShowTopBarBackButton(true);
		FeHelpers.SetTopLeftIdEvent(this, (uint)EventId.Back2MainMenu);

		m_swiperBackground = new FeElement (m_screen);
		m_swiperBackground.SetAnchor(FeAnchor.LeftMiddle);
		m_swiperBackground.SetSize(m_screen.GetWidth(), 689.60004f);
		m_swiperBackground.SetOriginY(m_swiperBackground.GetHeight() * 0.5f);
		m_swiperBackground.SetBitmap("white_pixel");
		m_swiperBackground.SetColor(FeHelpers.g_fe_swiper_bar_background);
		m_swiperBackground.SetPriority (8);

		// Information about the surface of the stage/track
		m_stageInfo = new FeStaticText (m_screen);
		// Starts with the surface description of the global track; the first Update replaces it
		// with the distance-and-surface line for the centred track.
		m_stageInfo.SetText(StringTable.Get(TrackManager.getTrackSurfaceDescriptionId(GameManager.GetGlobalTrackId())));
		m_stageInfo.SetAnchor (FeAnchor.Center);
		// The gap between the swiper bar's lower half and a 170-unit band at the screen edge. On a
		// 1080-unit screen: 540 - (170 + 344.8) = 25.2.
		float space = m_screen.GetHeight()*0.5f - (170.0f+m_swiperBackground.GetHeight()*0.5f);
		float offsetY = m_stageInfo.GetTextHeight()*0.5f;
		
		// Calculate the X position
		float margin = -140.3f;
		
		float tOff = space*0.5f - offsetY;
		float cZero = m_swiperBackground.GetHeight()*0.5f;
		// The y position is half the bar height plus half the gap, minus half the text height,
		// plus 10.
		m_stageInfo.SetPosition(margin, (cZero+tOff) + 10.0f);
		m_stageInfo.SetTextSize(50.0f);
		m_stageInfo.SetColor(FeHelpers.g_text_color_description);
		m_stageInfo.SetPriority(10);
		
		m_stageInfo.ForceHorizontalAlignment(UIWidget.Pivot.Top);
	}

	/*************************************************************************/
	/*** OnLeave *************************************************************/
	/*************************************************************************/
	public override void OnLeave ()
	{
		// Each button is deleted first, then the other elements this state created.
		for(int i = 0; i < m_button_list.Count; ++i)
		{
			m_button_list[i].Delete();
		}
		
		m_swiperBackground.Delete();
		m_screenName.Delete();
		m_swiper.Delete();
		m_bottomBar.Delete ();
		m_screen.Delete();
		m_stageInfo.Delete();
		m_stageName.Delete();
	}

	/*************************************************************************/
	/*** Update **************************************************************/
	/*************************************************************************/
	public override void Update (float deltaTime)
	{
		// Things that depend on the Swiper
		int indi = m_swiper.getCurrentButtonId();
		// m_prevButtonId starts at -1, so the first Update fills in the help text, stage info and
		// stage name.
		if (m_prevButtonId!=indi)
		{
			// The button has been changed
			m_bottomBar.SetHelpText(m_swiper.GetHelpText());
			
			// Update the description under the swiper icon
			TrackManager.track_type selectedTrackId = GameManager.GetTrackSubsetList()[indi];
						
			int selectedDistanceId = TrackManager.getTrackDistanceId(selectedTrackId);
			int selectedSurfaceId = TrackManager.getTrackSurfaceDescriptionId(selectedTrackId);
			
			// Joins the labels from string ids 527 and 528 with the selected track's distance and
			// surface strings, separated by string 164.
			m_stageInfo.SetText( StringTable.Get(527)+" "+StringTable.Get(selectedDistanceId)+
			                   StringTable.Get(164)+" "+
				               StringTable.Get(528)+" "+StringTable.Get(selectedSurfaceId));
			
			// Update the track name to match the stage being swiped
			m_stageName.SetText(StringTable.Get(85 + indi));
			
			m_prevButtonId = indi;
		}

		// Escape backs out like the top bar back button: the screen is unregistered, then
		// GameManager.PrevStep runs.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			FeHelpers.UnregisterScreen(this);
			GameManager.PrevStep();
		}
	}
	
	/*************************************************************************/
	/*** OnFeEvent ***********************************************************/
	/*************************************************************************/
	public void OnFeEvent (uint id)
	{
		// For example, id 7 passes track index 5 to GameManager.SetSubsetTrackId before the screen
		// unregisters and NextStep runs.
		if (id >= (uint)EventId.EventTrack_StartPoint && id < (uint)EventId.EventTrack_LastPoint )
		{
			GameManager.SetSubsetTrackId((int)id - (int)EventId.EventTrack_StartPoint);
			FeHelpers.UnregisterScreen(this);
			GameManager.NextStep();
		}
		else if (id != (uint)EventId.Locked_Track)
		{
			if (id == (uint)EventId.Back2MainMenu)
			{
				FeHelpers.UnregisterScreen(this);
				GameManager.PrevStep();
			} else {
				DebugLite.LogError ("GameState_SelectStage: OnFeEvent: Error running Event that is undefined.");
			}
		}
	}
}

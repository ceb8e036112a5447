/*
 * Builds the championship selection screen. OnEnter creates one swipe button per championship
 * subset, stores each championship's best-result state in m_championshipLocked, and lays out the
 * header, description text and result icons. Update polls the swiper each frame. Only when the
 * centred button changes does it call UpdateFeElements, which refreshes the header, bottom help
 * text, description, and which of the lock, gold-cup and silver-cup icons shows. Button presses
 * come back through OnFeEvent, which turns an event id into a championship index for GameManager
 * and advances the flow; the back event and Escape step back instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameState_SelectChampionship : GameState, IFeEventListener
{
	/// <summary>
	/// Event ids shared by the swipe buttons and the top bar back button. Ids from
	/// EventChampionship_StartPoint up to, but not including, EventChampionship_LastPoint each
	/// carry a championship index as id minus 2, so at most 100 championships get distinct ids.
	/// </summary>
	private enum EventId
	{
		Locked_CH			= 0,
		Back2MainMenu		= 1,
		EventChampionship_StartPoint	= 2,
		EventChampionship_LastPoint		= 102
	}

	private FeScreen			m_screen = null;
	private FeBottomBar			m_bottomBar = null;
	private FeBox				m_background = null;
	private FeSwipeMenu			m_swiper = null;
	private FeStaticText		m_screenName = null;
	private FeStaticText 		m_screenName2 = null;
	private FeStaticText		m_championshipDescription = null;
	/// <summary>
	/// One entry per swipe button, in button order. Each entry holds the best-result state that
	/// decides whether the button is selectable and which icon UpdateFeElements shows.
	/// </summary>
	private ChampionshipManager.champ_best_end[] m_championshipLocked = null;
	private FeElement			m_lockedIcon = null;
	private FeElement			m_goldenCupIcon = null;
	private FeElement			m_silverCupIcon = null;
	private List<FeSwipeMenuButton>
								m_button_list = new List<FeSwipeMenuButton>();
	private FeElement 			m_swiperBackground = null;

	/// <summary>
	/// Index of the button the swiper had centred when the elements were last refreshed; Update
	/// compares it with the swiper every frame.
	/// </summary>
	private int					m_currentButton = -1;


	/*************************************************************************/
	/*** OnEnter *************************************************************/
	/*************************************************************************/
	public override void OnEnter ()
	{
		m_screen = new FeScreen("Art/OSD/championships/championships");
		// Width is fixed at 1920 units and height follows the device aspect ratio. The right-hand
		// side is integer arithmetic, so a 2560x1440 display gives 1920*1440/2560 = 1080 units.
		m_screen.SetSize(1920.0f, 1920 * Screen.height / Screen.width);
		m_screen.RegisterEventListener(this);
		
		/* Background */
		m_background = new FeBox(m_screen);
		m_background.SetSize(m_screen.GetWidth(), m_screen.GetHeight());
		m_background.SetColor(FeHelpers.g_fe_screen_background_colour);
		m_background.SetPriority(1);

		// Create the menu
		m_swiper = new FeSwipeMenu(m_screen, 0.35f, 0.47f);
		m_swiper.SetAnchor(FeAnchor.TopLeft);
		
		// Advanced once for every button, locked or not, so button i always owns id 2 + i, which
		// OnFeEvent maps back to i.
		EventId eventId = EventId.EventChampionship_StartPoint;

		int[] m_championshipSubsetIds = GameManager.GetChampionshipSubsetList();
		m_championshipLocked = new ChampionshipManager.champ_best_end[m_championshipSubsetIds.Length];	
		
		for(int i=0;i<m_championshipSubsetIds.Length;i++)
		{
			// Check if the championship has been completed
			m_championshipLocked[i] = ChampionshipManager.GetChampionshipBestPosition(i);
			
			// Create the button
		    string countryDefaultName = "champ_0"+(i+1).ToString();
		    if (i >= 9) countryDefaultName = "champ_"+(i+1).ToString();
			
			FeSwipeMenuButton button = new FeSwipeMenuButton(m_screen);
			
			button.SetAnchor (FeAnchor.LeftMiddle);
			button.SetSize (503, 431);
			button.SetOrigin (button.GetSize ().x / 2, button.GetSize ().y / 2);
			button.SetPriority (10);
			button.SetHelpText(StringTable.Get(124));

			// A locked button sends Locked_CH (0), which OnFeEvent ignores, and it plays the error
			// sample instead of the select sample.
			if(m_championshipLocked[i] == ChampionshipManager.champ_best_end.LOCKED)
			{
				button.SetAudioSample("error");
				button.SetEventId(0);

				button.SetButtonBitmaps(countryDefaultName, countryDefaultName,
				                        FeHelpers.g_swipe_button_locked_foreground_on,
				                        FeHelpers.g_swipe_button_locked_foreground_off);
				button.SetBackgroundBitmap("RoundedSquare",	
				                           FeHelpers.g_swipe_button_locked_background_pulse_max,
				                           FeHelpers.g_swipe_button_locked_background_pulse_min,
				                           FeHelpers.g_swipe_button_locked_background_inactive);
			}
			else
			{
				button.SetAudioSample("select");
				button.SetEventId((uint)eventId);

				button.SetButtonBitmaps(countryDefaultName, countryDefaultName, 
				                        FeHelpers.g_swipe_button_locked_foreground_on,
				                        FeHelpers.g_swipe_button_locked_foreground_off);
				button.SetBackgroundBitmap("RoundedSquare",	
				                           FeHelpers.g_swipe_button_unlocked_background_pulse_max,
				                           FeHelpers.g_swipe_button_unlocked_background_pulse_min,	
				                           FeHelpers.g_swipe_button_unlocked_background_inactive);
			}

			eventId++;
			
			button.SetPosition(m_screen.GetWidth()/2, 0.0f);
			
			m_button_list.Add(button);
			m_swiper.AddButton(button);
		}	
		
		m_swiper.SetPosition(0.0f, 0.0f);

		// Read after every button has been added, so the header, help text and description built
		// below start on the swiper's current entry. UpdateFeElements indexes m_championshipLocked
		// with this value, so at least one championship must exist.
		m_currentButton = m_swiper.getCurrentButtonId();

		// Ratio of screen height to 1440, used to size the icons; a 1440-unit-high screen gives 1.
		float scale = m_screen.GetHeight() / 1440;
		
		//screen name
		m_screenName = new FeStaticText (m_screen);		
		m_screenName.SetAnchor (FeAnchor.TopLeft);
		m_screenName.SetPosition (FeHelpers.g_pos_header_x, FeHelpers.g_pos_header_y);
		m_screenName.SetTextSize (FeHelpers.g_text_size_header);
		m_screenName.SetPriority (16);
		m_screenName.SetColor (Color.white);
		
		m_screenName.SetText(ChampionshipManager.getChampionshipNameId(m_currentButton), true);
		
		string result = ChampionshipManager.GetChampionshipRankingPositionString(m_currentButton);
		
		m_bottomBar = new FeBottomBar ();
		FeHelpers.CreateTopBar();
		FeHelpers.ShowTopBarBackButton(true);
		// The top bar back button sends Back2MainMenu to this listener; OnFeEvent handles it the
		// same way Update handles Escape.
		FeHelpers.SetTopLeftIdEvent(this, (uint)EventId.Back2MainMenu);
		m_bottomBar.HideGCIcon();
		m_bottomBar.SetHelpText(result);

		m_swiperBackground = new FeElement (m_screen);
		m_swiperBackground.SetAnchor (FeAnchor.LeftMiddle);
		m_swiperBackground.SetSize (m_screen.GetWidth (), 689.60004f);
		m_swiperBackground.SetOriginY (m_swiperBackground.GetHeight () * 0.5f);
		m_swiperBackground.SetBitmap ("white_pixel");
		m_swiperBackground.SetColor(FeHelpers.g_fe_swiper_bar_background);
		m_swiperBackground.SetPriority (8);

		float descriptionWidth = m_screen.GetWidth()-40;
		
		// Championship Description
		m_championshipDescription = new FeStaticText (m_screen);
		m_championshipDescription.SetText (ChampionshipManager.getChampionshipDescriptionId(m_currentButton), false);
		m_championshipDescription.SetAnchor (FeAnchor.BottomCenter);
		m_championshipDescription.SetWidth (descriptionWidth);
		m_championshipDescription.SetMultiLine (true);
		float space = m_screen.GetHeight()*0.5f - (170.0f+m_swiperBackground.GetHeight()*0.5f);
		float offsetY = m_championshipDescription.GetTextHeight()*0.5f;
		
		// The description is anchored and pivoted at its bottom and placed at the top of the
		// bottom bar, so extra lines of multi-line text stack upward from the bar.
		float targetYdown = m_bottomBar.GetTop();
		m_championshipDescription.SetPosition(-140.3f, targetYdown);
		m_championshipDescription.SetTextSize (50.0f);
		m_championshipDescription.SetColor (FeHelpers.g_text_color_description);
		m_championshipDescription.SetPriority (10);

		m_championshipDescription.ForceHorizontalAlignment(UIWidget.Pivot.Bottom);

		m_lockedIcon = new FeElement (m_screen);
		m_lockedIcon.SetBitmap("lock");
		m_lockedIcon.SetPriority (10);
		m_lockedIcon.SetSize (112.0f * scale, 112.0f * scale);
		// The lock icon is placed one icon height (112 * scale) from the description's y position,
		// using bottom-left anchoring.
		m_lockedIcon.SetPosition(40.0f, m_championshipDescription.GetPosition().y+112.0f*scale);
		m_lockedIcon.SetAnchor(FeAnchor.BottomLeft);
		m_lockedIcon.SetVisible(false);
		
		m_goldenCupIcon = new FeElement (m_screen);
		m_goldenCupIcon.SetBitmap("gold_cup");
		m_goldenCupIcon.SetPriority (11);
		// Both cup icons copy the lock icon's size, position and anchor so all three share one
		// spot; UpdateFeElements makes at most one of them visible.
		m_goldenCupIcon.SetSize (m_lockedIcon.GetWidth(), m_lockedIcon.GetHeight());
		m_goldenCupIcon.SetPosition (m_lockedIcon.GetX(), m_lockedIcon.GetY());
		m_goldenCupIcon.SetAnchor (m_lockedIcon.GetAnchor());
		m_goldenCupIcon.SetVisible(false);
		
		m_silverCupIcon = new FeElement (m_screen);
		m_silverCupIcon.SetBitmap("silver_cup");
		m_silverCupIcon.SetPriority (12);
		m_silverCupIcon.SetSize (m_lockedIcon.GetWidth(), m_lockedIcon.GetHeight());
		m_silverCupIcon.SetPosition (m_lockedIcon.GetX(), m_lockedIcon.GetY());
		m_silverCupIcon.SetAnchor (m_lockedIcon.GetAnchor());
		m_silverCupIcon.SetVisible(false);


		// Applies the texts and icon for the starting button. Update only refreshes after the
		// swiper index changes, so without this call the description and icons would stay unset
		// until the first swipe.
		UpdateFeElements();
	}

	/*************************************************************************/
	/*** OnLeave *************************************************************/
	/*************************************************************************/
	public override void OnLeave ()
	{
	    // Each button is deleted first, then the other elements this state created.
	    for(int i=0;i<m_button_list.Count;i++)
		{
	        m_button_list[i].Delete();
		}
		
		m_swiperBackground.Delete();
		m_screenName.Delete();
		m_swiper.Delete();
		m_bottomBar.Delete ();
		m_screen.Delete();
		m_lockedIcon.Delete();
		m_goldenCupIcon.Delete();
		m_silverCupIcon.Delete();
	}

	/*************************************************************************/
	/*** Update **************************************************************/
	/*************************************************************************/
	public override void Update (float deltaTime)
	{
		// Polled every frame. Elements are rebuilt only when the index differs from
		// m_currentButton, so frames without a swipe only pay for this call.
		int indi = m_swiper.getCurrentButtonId();
		
		// Things that depend on the Swiper
		if (m_currentButton!=indi)
		{
			// The button has been changed
			m_currentButton = indi;
			UpdateFeElements();
		}

		// Escape backs out exactly like the top bar back button: the screen is unregistered first,
		// then GameManager.PrevStep runs.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			FeHelpers.UnregisterScreen(this);
			GameManager.PrevStep();
		}
	}
	
	/// <summary>
	/// Refreshes everything that depends on m_currentButton. The header and help text always
	/// update. The switch then maps each state to its display: NOT_FINISHED shows no icon,
	/// FINISHED_NOT_FIRST shows the silver cup, FINISHED_FIRST shows the gold cup, and LOCKED shows
	/// the lock with the unlock description. Any other value only logs, which leaves the
	/// description and icons from the previous call in place.
	/// </summary>
	public void UpdateFeElements()
	{
		m_bottomBar.SetHelpText(ChampionshipManager.GetChampionshipRankingPositionString(m_currentButton));
		
		m_screenName.SetText(ChampionshipManager.getChampionshipNameId(m_currentButton), true);
		
		switch (m_championshipLocked[m_currentButton]) {
		case ChampionshipManager.champ_best_end.NOT_FINISHED:
			m_championshipDescription.SetText (ChampionshipManager.getChampionshipDescriptionId(m_currentButton), false);
			m_lockedIcon.SetVisible(false);
			m_goldenCupIcon.SetVisible(false);
			m_silverCupIcon.SetVisible(false);
			break;
		case ChampionshipManager.champ_best_end.FINISHED_NOT_FIRST:
			m_championshipDescription.SetText (ChampionshipManager.getChampionshipDescriptionId(m_currentButton), false);
			m_lockedIcon.SetVisible(false);
			m_goldenCupIcon.SetVisible(false);
			m_silverCupIcon.SetVisible(true);
			break;
		case ChampionshipManager.champ_best_end.FINISHED_FIRST:
			m_championshipDescription.SetText (ChampionshipManager.getChampionshipDescriptionId(m_currentButton), false);
			m_lockedIcon.SetVisible(false);
			m_goldenCupIcon.SetVisible(true);
			m_silverCupIcon.SetVisible(false);
			break;
		case ChampionshipManager.champ_best_end.LOCKED:
			// A locked championship shows its unlock description in place of the normal
			// description.
			m_championshipDescription.SetText (ChampionshipManager.getChampionshipUnlockDescriptionId(m_currentButton), false);

			m_lockedIcon.SetVisible(true);
			m_goldenCupIcon.SetVisible(false);
			m_silverCupIcon.SetVisible(false);
			break;
		default:
			DebugLite.LogError ("SelectChampionship: Wrong Finished Race Type.");
			break;
		}
	}
	
	/*************************************************************************/
	/*** OnFeEvent ***********************************************************/
	/*************************************************************************/
	public void OnFeEvent (uint id)
	{
		// Ids 2 to 101 select a championship. For example, id 5 passes index 3 to
		// GameManager.SetSubsetChId before the screen unregisters and NextStep runs.
		if		(id >= (uint)EventId.EventChampionship_StartPoint && id < (uint)EventId.EventChampionship_LastPoint)
		{
			GameManager.SetSubsetChId((int)id - (int)EventId.EventChampionship_StartPoint);
			FeHelpers.UnregisterScreen(this);
			GameManager.NextStep();
		}
		else if (id == (uint)EventId.Back2MainMenu)
		{
			FeHelpers.UnregisterScreen(this);
			GameManager.PrevStep();
		}
		else if (id != (uint)EventId.Locked_CH)
		{
			DebugLite.LogError ("GameState_SelectChampionship: OnFeEvent: Error running Event that is undefined.");
		}
	}
}

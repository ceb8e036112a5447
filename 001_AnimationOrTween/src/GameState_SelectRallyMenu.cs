/*
 * Builds the rally selection screen. OnEnter creates one swipe button per rally subset, asks
 * UnlockManager whether each rally is locked, records the answer in m_rallyLocked, and then lays
 * out the header, description and lock icon. Update polls the swiper each frame. When the centred
 * button changes, it swaps in the header, help text, description and lock icon for that rally,
 * taken from three fixed string-id tables. OnFeEvent converts a pressed button's event id back
 * into a rally index for GameManager and moves on, while the back button and Escape step back.
 * Locked rallies send an id that OnFeEvent ignores.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameState_SelectRallyMenu : GameState, IFeEventListener
{
	/// <summary>
	/// Ids from 2 up to 101 carry a rally index as id minus 2, and 0 marks a locked button.
	/// </summary>
	private enum EventId
	{
		Locked_Rally		= 0,
		Back2MainMenu		= 1,
		EventRally_StartPoint	= 2,
		EventRally_LastPoint	= 102
	}

	private const string	m_lock_str = "_lock";

	private FeScreen			m_screen = null;
	private FeBottomBar			m_bottomBar = null;
	private FeBox				m_background = null;
	private FeSwipeMenu			m_swiper = null;
	private FeStaticText		m_screenName = null;
	private FeStaticText		m_rallyDescription = null;
	/// <summary>
	/// True where UnlockManager reports the rally locked. Update reads it by swiper index to choose
	/// the lock icon and the locked description.
	/// </summary>
	private bool[]				m_rallyLocked = null;
	private FeElement			m_lockedIcon = null;
	private List<FeSwipeMenuButton>
								m_button_list = new List<FeSwipeMenuButton>();
	private FeElement 			m_swiperBackground = null;

	/// <summary>
	/// Starts at -1, which no swiper index equals, so the first Update call fills in the help text,
	/// header, description and lock icon.
	/// </summary>
	private int					m_prevButtonId = -1;

	/// <summary>
	/// String-table ids indexed by swiper position, so entry k belongs to the k-th button. Each
	/// table holds six entries, covering positions 0 to 5.
	/// </summary>
	private static readonly int[] s_rallyNameTextIds = { 67, 70, 73, 76, 79, 82 };
	private static readonly int[] s_rallyDescriptionTextIds = { 68, 71, 74, 77, 80, 83 };
	private static readonly int[] s_rallyLockedDescriptionTextIds = { 68, 465, 466, 467, 468, 469 };
	
	/*************************************************************************/
	/*** OnEnter *************************************************************/
	/*************************************************************************/
	public override void OnEnter ()
	{
		m_screen = new FeScreen("Art/OSD/flags/flags");
		m_screen.SetSize(1920.0f, 1920 * Screen.height / Screen.width);
		m_screen.RegisterEventListener(this);
		
		/* Background */
		m_background = new FeBox(m_screen);
		m_background.SetSize(m_screen.GetWidth(), m_screen.GetHeight());
		m_background.SetColor(FeHelpers.g_fe_screen_background_colour);
		m_background.SetPriority(1);
		
		Color colorsRallyOn = new Color(1, 1, 1, 0.6f);
		Color colorsRallyOff = new Color(1, 1, 1, 1);
		Color colorsRallyLocked = new Color(1,1,1,0.5f);
		
		/* The swiper */
		m_swiper = new FeSwipeMenu(m_screen, 0.35f, 0.47f);
		m_swiper.SetAnchor(FeAnchor.TopLeft);
		
		EventId eventId = EventId.EventRally_StartPoint;
		
		int[] m_rallySubsets = GameManager.GetRallySubsetList();
		m_rallyLocked = new bool[m_rallySubsets.Length];

		for(int i=0;i<m_rallySubsets.Length;i++)
		{
			// Wraps the index into 0-5 for the flag lookup; for example, i = 7 gives flag 1.
			int secureRallyId = i%6;

		    // Holds the negation of UnlockManager.IsLocked. In the branch below, true sets up a
		    // selectable button and false sets up a locked one.
		    bool isLocked = !(UnlockManager.IsLocked(UnlockManager.unlock_type.UNLOCK_RALLY, RallyManager.GetRallyIdString(m_rallySubsets[i])));

			// Get the flag name of this track id.
			string flagName = RallyManager.GetFlagName(secureRallyId);

			// Create the button
			FeSwipeMenuButton button = new FeSwipeMenuButton(m_screen);
			
			button.SetAnchor (FeAnchor.LeftMiddle);
			button.SetSize (503, 431);
			button.SetOrigin (button.GetSize ().x / 2, button.GetSize ().y / 2);
			button.SetPriority (10);

			// Negated again, so this entry equals UnlockManager.IsLocked for the rally.
			m_rallyLocked[i] = !isLocked;

			if (isLocked) {
				button.SetButtonBitmaps (flagName, flagName, colorsRallyOff, colorsRallyLocked);
			
				// eventId equals 2 + i here because it advances once for every button, which lets
				// OnFeEvent recover i.
				button.SetEventId ((uint)eventId);
				
				button.SetAudioSample("select");

				button.SetButtonBitmaps (flagName, flagName,
				                         FeHelpers.g_swipe_button_unlocked_foreground_on,
				                         FeHelpers.g_swipe_button_unlocked_foreground_off);
				button.SetBackgroundBitmap("RoundedSquare",	
				                           FeHelpers.g_swipe_button_unlocked_background_pulse_max,
				                           FeHelpers.g_swipe_button_unlocked_background_pulse_min,	
				                           FeHelpers.g_swipe_button_unlocked_background_inactive);
			}
			else
			{
				button.SetButtonBitmaps (flagName, flagName, colorsRallyOn, colorsRallyLocked);
				
				// the rally is locked, the event id must be 0
				button.SetEventId (0);
				
				button.SetAudioSample("error");

				button.SetButtonBitmaps (flagName, flagName, 
				                         FeHelpers.g_swipe_button_locked_foreground_on,
				                         FeHelpers.g_swipe_button_locked_foreground_off);
				button.SetBackgroundBitmap("RoundedSquare",	
				                           FeHelpers.g_swipe_button_locked_background_pulse_max,
				                           FeHelpers.g_swipe_button_locked_background_pulse_min,	
				                           FeHelpers.g_swipe_button_locked_background_inactive);
			}
					
			button.SetHelpText(StringTable.Get(229));

			eventId++;

			button.SetPosition (m_screen.GetWidth () / 2, 0.0f);
			
			m_button_list.Add (button);
			m_swiper.AddButton (button);
		}

		m_swiper.SetPosition(0.0f, 0.0f);
		
		// Ratio of screen height to 1440, used to size the lock icon.
		float scale = m_screen.GetHeight() / 1440;
		
		//screen name
		m_screenName = new FeStaticText (m_screen);		
		m_screenName.SetAnchor (FeAnchor.TopLeft);
		m_screenName.SetPosition (FeHelpers.g_pos_header_x, FeHelpers.g_pos_header_y);
		m_screenName.SetTextSize (FeHelpers.g_text_size_header);
		m_screenName.SetPriority (16);
		m_screenName.SetColor (Color.white);
		
		// The initial header comes from the table by swiper position; the first Update call sets
		// it again along with the lock state.
		m_screenName.SetText(s_rallyNameTextIds[m_swiper.getCurrentButtonId()], true);
		
		m_bottomBar = new FeBottomBar ();
		FeHelpers.CreateTopBar();
		FeHelpers.ShowTopBarBackButton(true);
		FeHelpers.SetTopLeftIdEvent(this, (uint)EventId.Back2MainMenu);
		m_bottomBar.HideGCIcon();

		m_swiperBackground = new FeElement (m_screen);
		m_swiperBackground.SetAnchor(FeAnchor.LeftMiddle);
		m_swiperBackground.SetSize(m_screen.GetWidth(), 689.60004f);
		m_swiperBackground.SetOriginY(m_swiperBackground.GetHeight() * 0.5f);
		m_swiperBackground.SetBitmap("white_pixel");
		m_swiperBackground.SetColor(FeHelpers.g_fe_swiper_bar_background);
		m_swiperBackground.SetPriority (8);
		
		m_rallyDescription = new FeStaticText (m_screen);
		// The initial description always comes from the unlocked table. For a locked rally, the
		// first Update swaps in the locked text.
		m_rallyDescription.SetText(StringTable.Get(s_rallyDescriptionTextIds[m_swiper.getCurrentButtonId()]));
		m_rallyDescription.SetAnchor (FeAnchor.Center);
		float rallyDescriptionWidth = m_screen.GetWidth()-240; // 1680
		m_rallyDescription.SetWidth(rallyDescriptionWidth);
		m_rallyDescription.SetMultiLine (true);
		// The gap between the lower half of the 689.6-unit swiper bar and a 170-unit band at the
		// screen edge. On a 1080-unit screen: 540 - (170 + 344.8) = 25.2.
		float space = m_screen.GetHeight()*0.5f - (170.0f+m_swiperBackground.GetHeight()*0.5f);
		float offsetY = m_rallyDescription.GetTextHeight()*0.5f;
		
		// Calculate the X position
		
		float margin = -140.3f;
		
		// The centre-anchored description is offset by half the bar height plus half the gap,
		// minus half its own text height, plus 6. At height 1080 this gives y = 344.8 + 12.6 -
		// offsetY + 6.
		float tOff = space*0.5f - offsetY;
		float cZero = m_swiperBackground.GetHeight()*0.5f;
		m_rallyDescription.SetPosition(margin, (cZero+tOff) + 6.0f);
		m_rallyDescription.SetTextSize (50.0f);
		m_rallyDescription.SetColor (FeHelpers.g_text_color_description);
		m_rallyDescription.SetPriority (10);
		
		m_rallyDescription.ForceHorizontalAlignment(UIWidget.Pivot.Top);

		m_lockedIcon = new FeElement (m_screen);
		m_lockedIcon.SetBitmap("lock");
		m_lockedIcon.SetPriority (10);
		m_lockedIcon.SetSize (112.0f * scale, 112.0f * scale);
		// The lock icon sits 40 units from the left edge, at 5 units less than the description's y
		// position.
		m_lockedIcon.SetPosition(40.0f, m_rallyDescription.GetPosition().y-5.0f);
		m_lockedIcon.SetAnchor(FeAnchor.LeftMiddle);
		m_lockedIcon.SetVisible(false);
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
		m_lockedIcon.Delete();
		m_screen.Delete();
	}

	/*************************************************************************/
	/*** Update **************************************************************/
	/*************************************************************************/
	public override void Update (float deltaTime)
	{
		// Things that depend on the Swiper
		int indi = m_swiper.getCurrentButtonId();

		if (m_prevButtonId!=indi)
		{
			// The button has been changed
			m_bottomBar.SetHelpText(m_swiper.GetHelpText());

			m_screenName.SetText (s_rallyNameTextIds[indi], true);
			
			// A locked rally shows the lock icon and its text from
			// s_rallyLockedDescriptionTextIds. Both tables hold id 68 at position 0, so the first
			// rally's description is the same whether or not it is locked.
			if (m_rallyLocked[indi])
			{			
				m_lockedIcon.SetVisible(true);
				m_rallyDescription.SetText(StringTable.Get(s_rallyLockedDescriptionTextIds[indi]));
			} else {
				m_lockedIcon.SetVisible(false);
				m_rallyDescription.SetText(StringTable.Get(s_rallyDescriptionTextIds[indi]));
			}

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
		// Ids 2 to 101 select a rally; for example, id 4 passes index 2 to
		// GameManager.SetSubsetRallyId before the screen unregisters and NextStep runs.
		if		(id >= (uint)EventId.EventRally_StartPoint && id < (uint)EventId.EventRally_LastPoint)
		{
			GameManager.SetSubsetRallyId((int)id - (int)EventId.EventRally_StartPoint);
			FeHelpers.UnregisterScreen(this);
			GameManager.NextStep();
		}
		else if (id == (uint)EventId.Back2MainMenu)
		{
			FeHelpers.UnregisterScreen(this);
			GameManager.PrevStep();
		}
		else if (id != (uint)EventId.Locked_Rally)
		{
			DebugLite.LogError ("GameState_SelectRally: OnFeEvent: Error running Event that is undefined.");
		}
	}
}

/*
 * Builds and runs the single player mode menu. OnEnter creates a screen with a swipe carousel of
 * three mode buttons, a header, and top and bottom bars. Update keeps the header and help text in
 * step with whichever button the carousel has selected. OnFeEvent or the Escape key leaves for
 * another state, and every exit path first unregisters the screen from FeHelpers and then
 * switches. OnLeave deletes the elements that OnEnter created.
 */
using UnityEngine;

// Single Player mode selector
public class GameState_SinglePlayer : GameState, IFeEventListener
{
    private FeScreen m_screen;
    private FeBottomBar m_bottomBar;
    private FeBox m_background;
    private FeSwipeMenuButton m_button;
    private FeSwipeMenuButton m_button2;
    private FeSwipeMenuButton m_button3;    
    private FeSwipeMenu m_swiper;
    private FeStaticText m_screenName;
    private FeElement m_swiperBackground;

    /// <summary>
    /// Values are cast to uint when passed to SetEventId and SetTopLeftIdEvent, then cast back in
    /// OnFeEvent, so both sides must keep using this enum.
    /// </summary>
    private enum EventId
    {
        Championship,
        SingleRally,
        SingleStage,
        LoadChampionship,   //load a saved championship
        Back2MainMenu
    }
    
    /// <summary>
    /// Header string ids are indexed by the swiper's current button id, so their order must match
    /// the AddButton order below: index 0 is Championship, 1 is Single Rally and 2 is Single Stage.
    /// A button id of 3 or more would index past the end.
    /// </summary>
    private static readonly int[] s_screenNameStringIds = 
    {
        115,
        117,
        116
    };
    /// <summary>
    /// Starts at 0, which matches the header set to entry 0 in OnEnter, so Update only rewrites the
    /// texts once the swiper moves off the first button.
    /// </summary>
    private int m_prevButtonId;
    public override void OnEnter()
    {
        // load the screen etc
        m_screen        = new FeScreen        ("Art/OSD/main_menu/main_menu" + UIResolutionHelper.GetDeviceSpecificAtlasAddition());
        // Fixes the virtual width at 1920 and scales the height by the aspect ratio using integer
        // arithmetic. For example, a 1136x640 display gives 1920*640/1136 = 1081 (truncated).
        m_screen.SetSize(1920, 1920 * Screen.height / Screen.width);
        m_screen.RegisterEventListener(this);
        m_background    = new FeBox           (m_screen);
        m_background.SetSize    (m_screen.GetWidth(), m_screen.GetHeight());
        m_background.SetColor(FeHelpers.g_fe_screen_background_colour);
        m_background.SetPriority(1);
        m_swiper        = new FeSwipeMenu     (m_screen,0.35f,0.47f);
        m_swiper.SetAnchor(FeAnchor.TopLeft);
        m_button        = new FeSwipeMenuButton(m_screen);
        m_button.SetAnchor          (FeAnchor.LeftMiddle);
        m_button.SetSize            (503.0f, 431.0f);
        // Puts the origin at the button's centre, 251.5 by 215.5 for the 503x431 size.
        m_button.SetOrigin          (m_button.GetSize().x / 2.0f, m_button.GetSize().y / 2.0f);
        m_button.SetButtonBitmaps("button_ch", "button_ch", FeHelpers.g_swipe_button_locked_foreground_on, FeHelpers.g_swipe_button_locked_foreground_off);
        m_button.SetPriority(10);
        m_button.SetEventId         ((uint)EventId.Championship);
        // All three buttons get the same position and are then handed to the swiper with
        // AddButton.
        m_button.SetPosition        (m_screen.GetWidth() / 2.0f,0.0f);
        m_button.SetHelpText(StringTable.Get(118));
        m_button.SetBackgroundBitmap("RoundedSquare", FeHelpers.g_swipe_button_unlocked_background_pulse_max, FeHelpers.g_swipe_button_unlocked_background_pulse_min, FeHelpers.g_swipe_button_unlocked_background_inactive);

        m_button2       = new FeSwipeMenuButton(m_screen);
        m_button2.SetAnchor         (FeAnchor.LeftMiddle);
        m_button2.SetSize           (503.0f, 431.0f);
        m_button2.SetOrigin(m_button2.GetSize().x / 2.0f, m_button2.GetSize().y / 2.0f);
        m_button2.SetButtonBitmaps("button_sr", "button_sr", FeHelpers.g_swipe_button_locked_foreground_on, FeHelpers.g_swipe_button_locked_foreground_off);
        m_button2.SetPriority(10);
        m_button2.SetEventId        ((uint)EventId.SingleRally);
        m_button2.SetPosition       (m_screen.GetWidth() / 2.0f,0.0f);
        m_button2.SetHelpText(StringTable.Get(119));
        m_button2.SetBackgroundBitmap("RoundedSquare", FeHelpers.g_swipe_button_unlocked_background_pulse_max, FeHelpers.g_swipe_button_unlocked_background_pulse_min, FeHelpers.g_swipe_button_unlocked_background_inactive);

        m_button3       = new FeSwipeMenuButton(m_screen);
        m_button3.SetAnchor         (FeAnchor.LeftMiddle);
        m_button3.SetSize           (503.0f, 431.0f);
        m_button3.SetOrigin(m_button3.GetSize().x / 2.0f, m_button3.GetSize().y / 2.0f);
        m_button3.SetButtonBitmaps("button_ss", "button_ss", FeHelpers.g_swipe_button_locked_foreground_on, FeHelpers.g_swipe_button_locked_foreground_off);
        m_button3.SetPriority(10);
        m_button3.SetEventId        ((uint)EventId.SingleStage);
        m_button3.SetPosition       (m_screen.GetWidth() / 2.0f,0.0f);
        m_button3.SetHelpText(StringTable.Get(120));
        m_button3.SetBackgroundBitmap("RoundedSquare", FeHelpers.g_swipe_button_unlocked_background_pulse_max, FeHelpers.g_swipe_button_unlocked_background_pulse_min, FeHelpers.g_swipe_button_unlocked_background_inactive);

        // The order of adding fixes the button ids that Update uses to index
        // s_screenNameStringIds.
        m_swiper.AddButton(m_button);
        m_swiper.AddButton(m_button2);
        m_swiper.AddButton(m_button3);
        m_swiper.SetPosition(0.0f, 0.0f);

        m_swiperBackground = new FeElement(m_screen);
        m_swiperBackground.SetAnchor(FeAnchor.LeftMiddle);
        // The bar is 1.6 times a button's height (431*1.6 = 689.6). Its origin is set to half
        // that, which centres it on the LeftMiddle anchor line like the buttons.
        m_swiperBackground.SetSize(m_screen.GetWidth(), m_button.GetHeight() * 1.6f);
        m_swiperBackground.SetOriginY(m_swiperBackground.GetHeight() * 0.5f);
        m_swiperBackground.SetBitmap("white_pixel");
        m_swiperBackground.SetColor(FeHelpers.g_fe_swiper_bar_background);
        // Priorities used in this screen are background 1, bar 8, buttons 10 and header 16.
        m_swiperBackground.SetPriority(8);
        
        m_screenName = new FeStaticText(m_screen);
        m_screenName.SetAnchor(FeAnchor.TopLeft);
        m_screenName.SetPosition(FeHelpers.g_pos_header_x, FeHelpers.g_pos_header_y);
        m_screenName.SetTextSize(FeHelpers.g_text_size_header);
        m_screenName.SetPriority(16);
        m_screenName.SetColor     (Color.white);
        m_screenName.SetText(s_screenNameStringIds[0], true);

        m_bottomBar = new FeBottomBar();
        m_bottomBar.HideGCIcon();
        FeHelpers.CreateTopBar();
        FeHelpers.ShowTopBarBackButton(true);
        // The top bar's back button sends Back2MainMenu to this listener.
        FeHelpers.SetTopLeftIdEvent(this, (uint)EventId.Back2MainMenu);
        FeHelpers.ShowTopBarGameLogo(false);
        // String 118 is the first button's help text, so it matches the button the swiper starts
        // on.
        m_bottomBar.SetHelpText(StringTable.Get(118));

        // Fires the SinglePlayerMenu placement on every entry; LaunchPlacement does nothing if no
        // CMRPlayhavenInterface instance exists yet.
        CMRPlayhavenInterface.LaunchPlacement(CMRPlayhavenInterface.CMRPlacement.SinglePlayerMenu);
    }
    public override void OnLeave()
    {
        // delete the screen etc
        m_swiperBackground.Delete();
        FeHelpers.DestroyTopBar();
        m_screenName       .Delete();
        m_button    .Delete();
        m_button2   .Delete();
        m_button3   .Delete();
        m_swiper        .Delete();
        m_bottomBar.Delete();
        m_screen     .Delete();
    }
    public override void Update(float deltaTime)
    {
        // now help the text
        if (m_swiper.getCurrentButtonId() != m_prevButtonId)
        {
            m_prevButtonId = m_swiper.getCurrentButtonId();
            m_bottomBar.SetHelpText(m_swiper.GetHelpText());
            m_screenName.SetText(s_screenNameStringIds[m_prevButtonId], true);
        }

        // Escape takes the same route as Back2MainMenu in OnFeEvent, and in Unity it also catches
        // the Android back key.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            FeHelpers.UnregisterScreen(this);
            GameStateSystem.SwitchState(new GameState_MainMenu());
        }
    }
    public void OnFeEvent(uint id)
    {
        // Ids that have no case here leave the state as it is.
        switch ((EventId)id)
        {
            case EventId.SingleRally:
                FeHelpers.UnregisterScreen(this);
                GameStateSystem.SwitchState(new GameState_ResumeRally());
                break;
            case EventId.SingleStage:
                FeHelpers.UnregisterScreen(this);
                // Single stage changes GameManager's mode instead of switching the game state
                // directly.
                GameManager.SwitchMode(GameManager.Mode_type.MODE_SINGLE_STAGE);
                break;
            case EventId.Championship:
                FeHelpers.UnregisterScreen(this);
                GameStateSystem.SwitchState(new GameState_ResumeChampionship());
                break;
            case EventId.Back2MainMenu:
                FeHelpers.UnregisterScreen(this);
                GameStateSystem.SwitchState(new GameState_MainMenu());
                break;
        }
    }
}

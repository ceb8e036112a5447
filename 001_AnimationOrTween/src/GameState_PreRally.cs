/*
 * Builds the briefing screen shown before a rally: the rally's name, its flag, a description and
 * the player's best time for it. It then starts the new rally in RaceManager. Sizes and positions
 * are derived from the virtual screen height through a scale factor, so text grows on taller
 * screens. Proceed moves the flow forward, while the top-left event and the Escape key both quit
 * the flow. Each path first unregisters the screen.
 */
using UnityEngine;


public class GameState_PreRally : GameState, IFeEventListener
{
    private FeScreen m_screen;
    private FeBottomBar m_bottomBar;
    private FeBox m_background;
    private FeStaticText m_screenName;
    private FeStaticText m_personalBestTimeText;
    private FeStaticText m_infoHeader;
    private FeStaticText m_infoText;
    private FeBox m_infoBox;
    private FeElement m_rallyFlag;
    
    private enum EventId
    {
        Back2MainMenu,
        Proceed
    }

    /// <summary>
    /// Indexed by GameManager.GetGlobalRallyId when the description is set. There are six entries,
    /// so only ids 0 to 5 have a description.
    /// </summary>
    private static readonly int[] s_eventDescriptionIds = new int[] {
        68,
        71,
        74,
        77,
        80,
        83
    };
    
    public override void OnEnter()
    {
        m_screen = new FeScreen("Art/OSD/flags/flags");
        m_screen.SetSize(1920, 1920 * Screen.height / Screen.width);
        m_screen.RegisterEventListener(this);
        
        m_background = new FeBox(m_screen);
        m_background.SetSize(m_screen.GetWidth(), m_screen.GetHeight());
        m_background.SetColor(FeHelpers.g_fe_screen_background_colour);
        m_background.SetPriority(1);
        
        // Width less 40 units on each side, so 1920 - 80 = 1840.
        float backx = m_screen.GetWidth()-2*40;
        
        float backy = 640;
        float downSpace = 740;
		
        // backy becomes the smaller of 640 and the height minus 740. A height of 1080 gives 340,
        // and a height of 1440 gives 640, since 700 is not less than 640.
        downSpace = m_background.GetHeight() - downSpace; // Length from the end of the menu to the bottom
        if (backy > downSpace)
        {
            backy = downSpace;
        }
        // Height 1080 gives a scale of 0.75 and fastestTimeY = 340 / 2 + 75 * 0.75 = 226.25.
        float scale = m_screen.GetHeight() / 1440.0f;
        float fastestTimeY = backy / 2f + 75 * scale;     
		
        m_screenName = new FeStaticText(m_screen);
        m_screenName.SetText(GameManager.GetCurrentLongRallyTextString().ToUpper());
        m_screenName.SetAnchor(FeAnchor.TopLeft);
        m_screenName.SetPosition(FeHelpers.g_pos_header_x, FeHelpers.g_pos_header_y);
        m_screenName.SetTextSize(FeHelpers.g_text_size_header);
        m_screenName.SetPriority(10);
        m_screenName.SetColor(Color.white);

        // Information container
        // -------------------------------------------
        float padding = 50.0f * scale;
        float aux = m_screenName.GetPosition().y + m_screenName.GetTextHeight() + padding * scale;
        // The height is twice the gap from below the title to the screen middle, plus twice
        // (padding + 2).
        float infoHeight = (m_screen.GetHeight() / 2.0f - aux) * 2.0f + (padding + 2) * 2.0f;
        m_infoBox = new FeBox(m_screen);
        m_infoBox.SetAnchor(FeAnchor.LeftMiddle);
        m_infoBox.SetSize(m_screen.GetWidth(), infoHeight);
        m_infoBox.SetOriginY(m_infoBox.GetHeight() * 0.5f - 10f);
        m_infoBox.SetBitmap("white_pixel");
        m_infoBox.SetColor(FeHelpers.g_fe_swiper_bar_background);
        m_infoBox.SetPriority(8);
        
        m_personalBestTimeText = new FeStaticText(m_screen);
        // A best time of 0 means none is recorded, so a placeholder is shown instead of a
        // formatted time.
        if (RallyManager.GetRallyBestTime(GameManager.GetGlobalRallyId()) == 0.0f)
        {
            m_personalBestTimeText.SetText(StringTable.Get(283) + "--:--.--");
        }
        else
        {
            string aux_text = Chrono.GetTimeString(RallyManager.GetRallyBestTime(GameManager.GetGlobalRallyId()), false, false);
            m_personalBestTimeText.SetText(StringTable.Get(283) + aux_text);
        }
        m_personalBestTimeText.SetAnchor(FeAnchor.LeftMiddle);
        m_personalBestTimeText.SetPosition(20.0f, fastestTimeY);
        m_personalBestTimeText.SetTextSize(70.0f * scale);
        m_personalBestTimeText.SetPriority(10);
        m_personalBestTimeText.SetColor(FeHelpers.g_text_color_description);
 
        m_bottomBar = new FeBottomBar();
        FeHelpers.CreateTopBar();
        FeHelpers.ShowTopBarBackButton(false);
        FeHelpers.ShowTopBarQuitButton(true);
        FeHelpers.SetTopLeftIdEvent(this, (uint)EventId.Back2MainMenu);
        m_bottomBar.EnableProceedButton(this, (uint)EventId.Proceed);
        m_bottomBar.ShowGCIcon();

        // backy 640 gives (640 - 431) / 2 - 50 = 54.5, and backy 340 gives -95.5. The flag's y is
        // the negative of this value.
        float rallyImgheight = (backy - 431.0f) / 2.0f;
        rallyImgheight = rallyImgheight - 50.0f;

        m_rallyFlag = new FeElement(m_screen);
        m_rallyFlag.SetAnchor(FeAnchor.LeftMiddle);
        m_rallyFlag.SetSize(503.0f, 431.0f);
        m_rallyFlag.SetPosition(85.0f, -rallyImgheight);
        // Sets the flag's origin at half its 431 height, which is 215.5.
        m_rallyFlag.SetOrigin(0.0f, m_rallyFlag.GetSize().y / 2.0f);
        m_rallyFlag.SetBitmap(RallyManager.GetFlagName(GameManager.GetGlobalRallyId()));
        m_rallyFlag.SetPriority(10);

        // Information subcontainer
        // -------------------------------------------
      
        m_infoHeader = new FeStaticText(m_screen);
        m_infoHeader.SetText(517, false);        
        m_infoHeader.SetAnchor(FeAnchor.LeftMiddle);
        // The header's x is 85 + 503 + 40 = 628, just right of the flag. Its y is 215.5 above the
        // flag's position, less another 10.
        m_infoHeader.SetPosition(m_rallyFlag.GetPosition().x + m_rallyFlag.GetSize().x + 40, -m_rallyFlag.GetSize().y * 0.5f - rallyImgheight - 10.0f);
        m_infoHeader.SetTextSize(80f * scale);
        m_infoHeader.SetPriority(10);
        m_infoHeader.SetColor(FeHelpers.g_text_color_description);
        
        m_infoText = new FeStaticText(m_screen);
        m_infoText.SetText(StringTable.Get(s_eventDescriptionIds[GameManager.GetGlobalRallyId()]));
        m_infoText.SetAnchor(FeAnchor.LeftMiddle);
        m_infoText.SetPosition(m_infoHeader.GetPosition().x, m_infoHeader.GetPosition().y + 80.0f);
        m_infoText.SetTextSize(70f * scale);
        m_infoText.SetPriority(10);
        m_infoText.SetColor(FeHelpers.g_text_color_description);
        
        // The description wraps within the space left of backx: 1840 - (628 + 40) = 1172.
        float rightSize = backx - (m_infoHeader.GetPosition().x + 40.0f);
        m_infoText.SetWidth(rightSize);
        m_infoText.SetMultiLine(true);
		
        m_bottomBar.SetHelpText(StringTable.Get(518));
		
        // The rally is started only after the screen is fully built.
        RaceManager.StartNewRally();
    }
        
    public override void OnLeave()
    {
        m_screenName.Delete();
        m_bottomBar.Delete();
        m_background.Delete();
        m_personalBestTimeText.Delete();
        m_infoHeader.Delete();
        m_infoText.Delete();
        m_infoBox.Delete();
        m_rallyFlag.Delete();
        // The screen is deleted after all of its elements.
        m_screen.Delete();
    }

    public override void Update(float deltaTime)
    {
        if (Input.GetKeyDown(KeyCode.Escape) == true)
        {
            FeHelpers.UnregisterScreen(this);
            GameManager.QuitFlow();
        }
    }

    /// <summary>
    /// Both known ids unregister the screen before changing the flow. Any other id is logged as an
    /// error.
    /// </summary>
    public void OnFeEvent(uint id)
    {
        if (id == (uint)EventId.Back2MainMenu)
        {
            FeHelpers.UnregisterScreen(this);
            GameManager.QuitFlow();
            return;
        }
        
        if (id == (uint)EventId.Proceed)
        {
            FeHelpers.UnregisterScreen(this);
            GameManager.NextStep();
            return;
        }
		
        DebugLite.LogError("GameState_PreRally: OnFeEvent: Error running Event that is undefined.");
    }
}

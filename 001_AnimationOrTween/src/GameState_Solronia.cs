/*
 * Shows a centred logo splash for five seconds and then moves to the main menu; a full-screen
 * button lets a tap skip the wait. OnLeave deletes the screen elements and fires the AppLaunch
 * placement, so the placement runs whichever way the splash ends.
 */
using UnityEngine;

public class GameState_Solronia : GameState, IFeEventListener 
{
    private FeScreen m_screen;
    private FeBox m_background;
    private FeStaticText m_legalText;
    private float m_screenTimeOut;
    private enum EventId
    {
        Continue      
    }
    
    private FeButton        m_button;
    private FeElement m_solroniaLogo;

    public override void OnEnter()
    {
        // load the screen etc
        FeSystem.Initialise(false, false);
        m_screen        = new FeScreen        ("Art/OSD/legal/legal");
        // Virtual width is 1024 and the height follows the aspect ratio; a 1920x1080 display gives
        // 1024*1080/1920 = 576.
        m_screen.SetSize(1024, 1024 * Screen.height / Screen.width);
        m_screen.RegisterEventListener(this);
        m_background    = new FeBox           (m_screen);
        m_background.SetSize    (m_screen.GetWidth(), m_screen.GetHeight());
        m_background.SetColor(FeHelpers.g_fe_screen_solronia_background_colour);
        m_background.SetPriority(5);
        m_solroniaLogo = new FeElement(m_screen);
        m_solroniaLogo.SetAnchor(FeAnchor.TopLeft);
        m_solroniaLogo.SetSize(780, 280);
        m_solroniaLogo.SetBitmap("Solronia");
        m_solroniaLogo.SetPriority(6);

        float width = (float)m_screen.GetWidth();
        float height = (float)m_screen.GetHeight();
        // Centres the 780x280 logo. On a 1024x576 screen, x = (1024-780)*0.5 = 122 and y =
        // (576-280)*0.5 = 148.
        m_solroniaLogo.SetPosition((width - m_solroniaLogo.GetWidth()) * 0.5f, (height - m_solroniaLogo.GetHeight()) * 0.5f);
        m_button        = new FeButton(m_screen);
        m_button.SetPosition   (0,0);
        // The button covers the whole screen, so a tap anywhere raises Continue.
        m_button.SetSize       (m_screen.GetWidth(), m_screen.GetHeight());
        m_button.SetAnchor     (FeAnchor.TopLeft);
        m_button.SetPosition   (0,0);
        m_button.SetButtonBitmaps("white_pixel", "white_pixel");
        m_button.SetEventId    ((uint)EventId.Continue);
        m_button.SetPriority   (1);

        FeHelpers.CreateTransitionBox();

        // Counted in seconds; Update subtracts deltaTime from it each frame.
        m_screenTimeOut = 5;
    }
    public override void OnLeave()
    {
        // delete the screen etc
        m_background     .Delete();        
        m_button         .Delete();
        m_screen         .Delete(); 

        CMRPlayhavenInterface.LaunchPlacement(CMRPlayhavenInterface.CMRPlacement.AppLaunch);
    }
    public override void Update(float deltaTime)
    {
        m_screenTimeOut -= deltaTime;
        // Uses <= because deltaTime steps rarely land exactly on zero.
        if (m_screenTimeOut <= 0)
        {
            GameStateSystem.SwitchState(new GameState_MainMenu());
        }
    }
    public void OnFeEvent(uint id)
    {
        // The id is not checked, so any event leads to the main menu; Continue is the only id
        // registered.
        GameStateSystem.SwitchState(new GameState_MainMenu());
    }
}

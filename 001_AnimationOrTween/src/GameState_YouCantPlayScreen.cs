/*
 * Displays a full-screen blocking message from string key 554. When built with permitTapToContinue
 * true, a tap anywhere moves on to the legal screen. Update does nothing, so there is no timeout,
 * and without the listener nothing in this class ever leaves the state.
 */
using UnityEngine;

public class GameState_YouCantPlayScreen : GameState, IFeEventListener 
{
    /// <summary>
    /// Public, so other code can refer to the same string table key.
    /// </summary>
    public const int c_youCannotPassTextKey = 554;
    private FeScreen m_screen;
    private FeBox m_background;
    private FeStaticText m_noProgressText;
    private enum EventId
    {
        Continue      
    }

    private FeButton        m_button;
    private bool m_permitTapToContinue;

    public GameState_YouCantPlayScreen(bool permitTapToContinue)
    {
        m_permitTapToContinue = permitTapToContinue;
    }
    public override void OnEnter()
    {
        // load the screen etc
        FeSystem.Initialise(false, false);
        m_screen        = new FeScreen        ("Art/OSD/legal/legal");
        m_screen.SetSize(1920, 1920 * Screen.height / Screen.width);
        // This state becomes the screen's event listener only when the flag is set, so OnFeEvent
        // is reached only in that case.
        if (m_permitTapToContinue)
        {
            m_screen.RegisterEventListener(this);
        }
        m_background    = new FeBox           (m_screen);
        m_background.SetSize    (m_screen.GetWidth(), m_screen.GetHeight());
        m_background.SetColor(FeHelpers.g_fe_screen_background_colour);
        m_background.SetPriority(5);
        m_noProgressText = new FeStaticText(m_screen);
        m_noProgressText.SetTextSize(80f);
        m_noProgressText.SetPriority(16);
        m_noProgressText.SetColor(Color.white);        
        // The text box spans the whole screen and is centred and multi-line, so a long message
        // wraps inside it.
        m_noProgressText.SetWidth(m_screen.GetWidth());
        m_noProgressText.SetHeight(m_screen.GetHeight());
        m_noProgressText.SetMultiLine(true);
        m_noProgressText.SetAnchor(FeAnchor.Center);
        m_noProgressText.SetPivot(UIWidget.Pivot.Center);
        m_noProgressText.SetText(c_youCannotPassTextKey, false);
        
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
    }
    public override void OnLeave()
    {
        // delete the screen etc
        m_background     .Delete();
        m_noProgressText.Delete();
        m_button         .Delete();
        m_screen         .Delete(); 
    }
    public override void Update(float deltaTime)
    {
        
    }
    public void OnFeEvent(uint id)
    {
        // The id is ignored, so any event goes to the legal screen.
        GameStateSystem.SwitchState(new GameState_LegalScreen());
    }
}

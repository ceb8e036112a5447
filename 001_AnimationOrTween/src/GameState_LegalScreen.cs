using UnityEngine;

/// <summary>
/// Shown until a 5 s timeout or a tap, both of which go to GameState_Solronia. Escape instead saves
/// options and skips straight to the main menu.
/// </summary>
public class GameState_LegalScreen : GameState, IFeEventListener
{
    private float m_screenTimeOut;

    enum EventId
    {
        Continue = 0,
    }

    private FeScreen m_screen;
    private FeBox m_background;

    private FeStaticText m_legalText;
    private FeButton m_button;
    private FeElement m_logo;
    private FeElement m_lanromexLogo;

    public override void OnEnter()
    {
        // Runs before any Fe element in this state is created.
        FeSystem.Initialise(false, false);

        m_screen = new FeScreen("Art/OSD/legal/legal");
        m_screen.SetSize(1920, 1920 * (Screen.height) / (Screen.width));
        m_screen.RegisterEventListener(this);

        m_background = new FeBox(m_screen);
        m_background.SetSize(m_screen.GetWidth(), m_screen.GetHeight());
        m_background.SetColor(FeHelpers.g_fe_screen_background_colour);
        m_background.SetPriority(5);

        m_legalText = new FeStaticText(m_screen);
        m_legalText.SetAnchor(FeAnchor.TopLeft);
        m_legalText.SetPosition(20f, 148);
        m_legalText.SetTextSize(40f);
        m_legalText.SetPriority(16);
        m_legalText.SetColor(Color.white);
        m_legalText.SetText(16, false);

        m_lanromexLogo = new FeElement(m_screen);
        m_lanromexLogo.SetAnchor(FeAnchor.BottomRight);
        m_lanromexLogo.SetSize(204f, 223.2f);
        m_lanromexLogo.SetBitmap("lanromex_logo");
        m_lanromexLogo.SetPriority(6);

        // Sort out sizing so that the logo is always on the same corner as the strings and doesnt overbleed for some strings.
        float screenSize = m_screen.GetWidth();
        // The text width leaves room for the logo plus 40, covering the 20 left margin and an
        // equal right margin.
        m_legalText.SetWidth(screenSize - (40f + m_lanromexLogo.GetWidth()));
        m_legalText.SetMultiLine(true);

        float xLanromexLogoPos = m_lanromexLogo.GetHeight() + 100f;
        float yLanromexLogoPos = m_lanromexLogo.GetHeight() + 80f;
        m_lanromexLogo.SetPosition(xLanromexLogoPos, yLanromexLogoPos);

        // Create a button that takes us to the main menu
        m_button = new FeButton(m_screen);
        m_button.SetPosition(0f, 0f);
        // The button covers the whole screen. OnFeEvent ignores the id, so any event it raises
        // continues.
        m_button.SetSize(m_screen.GetWidth(), m_screen.GetHeight());
        m_button.SetAnchor(FeAnchor.TopLeft);
        m_button.SetPosition(0f, 0f);
        m_button.SetButtonBitmaps("white_pixel", "white_pixel");
        m_button.SetEventId((uint)EventId.Continue);
        m_button.SetPriority(1);

        // Sort out our logo..
        m_logo = new FeElement(m_screen);
        m_logo.GetSprite().name = "TopbarLogo";
        m_logo.SetAnchor(FeAnchor.TopLeft);
        m_logo.SetPosition(20f, 10f);
        m_logo.SetPriority(10);
        m_logo.SetSize(700f, 140f);
        m_logo.SetBitmap("bririnia_logo");
        m_logo.SetVisible(true);

        FeHelpers.CreateTransitionBox();

        m_screenTimeOut = 5f;
    }

    public override void OnLeave()
    {
        m_background.Delete();
        m_button.Delete();
        m_logo.Delete();
        m_legalText.Delete();
        m_screen.Delete();
    }

    public override void Update(float deltaTime)
    {
        // Screen is only displayed for 5 seconds, after that, move on to the next splash screen..
        m_screenTimeOut -= deltaTime;
        // Once the timer reaches zero it stays there, so a switch is requested on every Update
        // this state still receives.
        if (m_screenTimeOut <= 0)
            GameStateSystem.SwitchState(new GameState_Solronia());

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Only the Escape path saves options before leaving.
            GameManager.SaveOptions();
            FeHelpers.UnregisterScreen(this);
            GameStateSystem.SwitchState(new GameState_MainMenu());
        }
    }

    public void OnFeEvent(uint id)
    {
        GameStateSystem.SwitchState(new GameState_Solronia());
    }
}

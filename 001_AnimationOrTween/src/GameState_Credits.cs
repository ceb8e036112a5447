/*
 * Shows a credits screen whose long text scrolls continuously inside a soft-clipped NGUI panel,
 * with a button that opens a website. OnEnter builds the header, two background-coloured border
 * boxes, the button and a logo. It then converts the borders' positions into device pixels to size
 * the panel's clip region between them, and parents the credits text into that panel. Update moves
 * the text 60 units per second toward smaller y and sends it back to its start once it passes its
 * own negated wrapped height. OnLeave destroys the panel's anchor object along with the FE
 * elements.
 */
using UnityEngine;
using System;

public class GameState_Credits : GameState, IFeEventListener
{
    /// <summary>
    /// String table id whose text serves both as the analytics value and as the URL the button
    /// opens.
    /// </summary>
    private const int m_website = 550;

    enum EventId
    {
        Back = 0,
        PrivacyPolicy = 1
    }

    private FeScreen m_screen;
    private FeBox m_background;

    private FeBox m_topBorder;
    private FeBox m_bottomBorder;
    
    private FeElement m_lanromexLogo;

    private FeStaticText m_screenName;
    private FeStaticText m_creditsText;

    private FeButton m_privacyPolButton;
    private FeBottomBar m_bottomBar;

    // Scroll management
    private float m_yPos;
    private float m_minYPos;
    /// <summary>
    /// Units per second subtracted from m_yPos each frame.
    /// </summary>
    private float m_scrollSpeed = 60f;


    public override void OnEnter()
    {
        m_screen = new FeScreen("Art/OSD/legal/legal");
        m_screen.SetSize(1920, 1920 * (Screen.height) / (Screen.width));
        m_screen.RegisterEventListener(this);

        m_background = new FeBox(m_screen);
        m_background.SetSize(m_screen.GetWidth(), m_screen.GetHeight());
        m_background.SetColor(FeHelpers.g_fe_screen_background_colour);
        m_background.SetPriority(1);
        
        // Calculate the scale factor, relative to the screen height
        float scale = m_screen.GetHeight() / 1440f;

        //Screen name
        m_screenName = new FeStaticText(m_screen);
        m_screenName.SetText(242, true);
        m_screenName.SetAnchor(FeAnchor.TopLeft);
        m_screenName.SetPosition(FeHelpers.g_pos_header_x, FeHelpers.g_pos_header_y);
        m_screenName.SetTextSize(FeHelpers.g_text_size_header);
        m_screenName.SetPriority(16);
        m_screenName.SetColor(Color.white);

        //Border boxes
        m_topBorder = new FeBox(m_screen);
        m_topBorder.SetPosition(0f, 0f);
        m_topBorder.SetSize(m_screen.GetWidth(), m_screenName.GetPosition().y + m_screenName.GetTextHeight());
        m_topBorder.SetColor(FeHelpers.g_fe_screen_background_colour);
        m_topBorder.SetPriority(6);

        m_bottomBorder = new FeBox(m_screen);
        // 170 units up from the screen's bottom, e.g. y 910 on a 1080-high screen.
        m_bottomBorder.SetPosition(0, m_screen.GetHeight() - 170f);
        m_bottomBorder.SetSize(m_screen.GetWidth(), m_screenName.GetTextHeight());
        m_bottomBorder.SetColor(FeHelpers.g_fe_screen_background_colour);
        m_bottomBorder.SetPriority(6);
        
        // Website button
        float buttonSize = 48f * scale;

        m_privacyPolButton = new FeButton(m_screen);
        m_privacyPolButton.SetButtonBitmaps("opt_lg_off", "opt_lg_off");
        m_privacyPolButton.SetSize(496, 210);
        // With the 496x210 size, the position works out to x 596 and y 210 plus 30% of the device
        // height in pixels, measured from the bottom-right anchor.
        float width = m_privacyPolButton.GetWidth() + 100f;
        float height = m_privacyPolButton.GetHeight() + Screen.height * 0.3f;

        m_privacyPolButton.SetButtonColorNormal(FeHelpers.g_button_inactive);
        m_privacyPolButton.SetButtonColorHighlighted(FeHelpers.g_button_touched);
        m_privacyPolButton.SetPriority(10);
        m_privacyPolButton.SetEventId((uint)EventId.PrivacyPolicy);
        m_privacyPolButton.SetAnchor(FeAnchor.BottomRight);
        m_privacyPolButton.SetPosition(width, height);

        // Text settings
        m_privacyPolButton.SetTextSize(buttonSize * 0.85f);
        m_privacyPolButton.SetTextColorNormal(FeHelpers.g_text_color_inactive);
        m_privacyPolButton.SetTextColorHighlighted(FeHelpers.g_text_color_options_info);
        m_privacyPolButton.SetTextAlignment(FeTextAlignment.Center);

        // Text Data..
        m_privacyPolButton.SetText(StringTable.Get(552));
        m_privacyPolButton.SetTextOffsetY(m_privacyPolButton.GetTextHeight() * 0.4f);
        m_privacyPolButton.SetTextOffsetX(15f);


        // Logo
        m_lanromexLogo = new FeElement(m_screen);
        m_lanromexLogo.SetAnchor(FeAnchor.BottomRight);
        m_lanromexLogo.SetSize(204f, 223.2f);

        // Position..
        float xPos = m_lanromexLogo.GetWidth() / 2 + 100f + m_privacyPolButton.GetWidth() / 2;
        float yPos = m_privacyPolButton.GetY() + m_lanromexLogo.GetHeight() + Screen.height * 0.05f;
        m_lanromexLogo.SetPosition(xPos, yPos);
        m_lanromexLogo.SetBitmap("lanromex_logo");
        m_lanromexLogo.SetPriority(6);


        // Both limits convert FE units to device pixels by dividing by the virtual height and
        // multiplying by Screen.height, each pulled 20 units inside its border. Example: a
        // 1920x1080 device has virtual height 1080, so the bottom limit is (910 - 20) / 1080 *
        // 1080 = 890 pixels.
        float topLimitInPixels = (m_topBorder.GetPosition().y + m_topBorder.GetSize().y + 20f) / m_screen.GetHeight() * Screen.height;
        float BottomLimitInPixels = (m_bottomBorder.GetPosition().y - 20f) / m_screen.GetHeight() * Screen.height;

        float middleYPosition = topLimitInPixels + (BottomLimitInPixels - topLimitInPixels) / 2.0f;
        // Offset of the visible band's centre from the screen centre; with its sign flipped it
        // becomes the clip centre's y.
        float anchorOffsetY = middleYPosition - Screen.height / 2;

        GameObject panelAnchorObj = new GameObject("CreditsPanelAnchor");
        panelAnchorObj.transform.parent = m_lanromexLogo.GetSprite().gameObject.transform.parent;
        panelAnchorObj.transform.localScale = Vector3.one;
        panelAnchorObj.AddComponent<UIAnchor>().side = UIAnchor.Side.Center;
        
        GameObject panelObject = new GameObject("CreditsPanel");
        panelObject.transform.parent = panelAnchorObj.transform;
        // Moves the panel 20 units back along z and half the screen width to the left of the
        // centred anchor; the int cast keeps that shift to whole pixels.
        panelObject.transform.localPosition = Vector3.zero + Vector3.back * 20 + Vector3.left * (int)(Screen.width/2);
        
        panelObject.transform.localScale = Vector3.one;

        // Create a panel with scroll, etc..
        UIPanel panel = panelObject.AddComponent<UIPanel>();
        panel.clipping = UIDrawCall.Clipping.SoftClip;
        panel.clipSoftness = new Vector2(0, 50f);
        // NGUI's clip range is centre x, centre y, width, height: the band is as tall as the gap
        // between the limits and twice the screen width wide, and the 50-pixel soft edge fades
        // text at its top and bottom.
        panel.clipRange = new Vector4(0,-anchorOffsetY,(Screen.width * 2),BottomLimitInPixels-topLimitInPixels);

        // Stops the text 120 units before the button's x, e.g. 1920 - (596 + 120) = 1204.
        float totalWidth = m_screen.GetWidth() - (m_privacyPolButton.GetPosition().x + 120f);

        m_creditsText = new FeStaticText(m_screen, panel);
        m_creditsText.SetText(243, false);
        m_creditsText.SetAnchor(FeAnchor.TopLeft);
        m_creditsText.SetTextAlignment(FeTextAlignment.TopLeft);
        m_creditsText.SetTextSize(60f * scale);
        m_creditsText.SetPriority(4);
        m_creditsText.SetColor(Color.white);
        m_creditsText.SetWidth(totalWidth);
        m_creditsText.SetMultiLine(true);
        m_creditsText.SetPosition(100f, 1300f);
        // Reparenting the sprite under CreditsPanel and adding it to the panel puts the text under
        // the clip region.
        m_creditsText.GetSprite().gameObject.transform.parent = panelObject.transform;

        // Add text white to scroll
        panel.AddWidget(m_creditsText.GetSprite());
        UIPanel screenPanel = FeSystem.GetPanel();

        // Create bottom help text and left key binding
        m_bottomBar = new FeBottomBar();

        // Start y is the bottom border's y relative to the screen centre, e.g. 910 - 540 = 370 on
        // a 1080-high screen.
        m_yPos = m_bottomBorder.GetPosition().y - m_screen.GetHeight() / 2.0f;
        // Read after width and multi-line are set, so it is the wrapped height. Example:
        // 3000-unit-tall text scrolls from 370 to -3000, or 3370 units, about 56 s at 60 per
        // second, before restarting.
        m_minYPos = - m_creditsText.GetProcessedTextHeight();
        m_creditsText.SetPosition(m_creditsText.GetX(), m_yPos);

        FeHelpers.ShowTopBarBackButton(true);
        FeHelpers.SetTopLeftIdEvent(this, (uint)EventId.Back);
    }

    public override void OnLeave()
    {
        UIPanel screenPanel = FeSystem.GetPanel();
        // Found through the text's GameObject, so it must be fetched before the text is deleted;
        // with OnEnter's parenting it is CreditsPanelAnchor, and destroying it removes the panel
        // built there.
        UIAnchor anchor = NGUITools.FindInParents<UIAnchor>(m_creditsText.GetSprite().gameObject);

        m_screenName.Delete();
        m_screen.Delete();
        m_bottomBar.Delete();
        m_creditsText.Delete();

        UnityEngine.Object.Destroy(anchor.gameObject);
        
        m_bottomBorder.Delete();
        m_topBorder.Delete();
        m_privacyPolButton.Delete();
    }

    public override void Update(float deltaTime)
    {
        // Scaling by deltaTime keeps the speed independent of frame rate.
        m_yPos -= deltaTime * m_scrollSpeed;

        if (m_yPos < m_minYPos)
        {
            m_yPos = m_bottomBorder.GetPosition().y - m_screen.GetHeight() / 2.0f;
        }

        m_creditsText.SetPosition(m_creditsText.GetX(), m_yPos);

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            FeHelpers.UnregisterScreen(this);
            GameStateSystem.SwitchState(new GameState_Options());
        }
    }

    public void OnFeEvent(uint id)
    {
        switch (id)
        {
            case (uint)EventId.Back:
                FeHelpers.UnregisterScreen(this);
                GameStateSystem.SwitchState(new GameState_Options());
                break;

            case (uint)EventId.PrivacyPolicy:
                // Reports the visit, then opens the same string as a URL.
                AnalyticsReporter.VisitWebsite(StringTable.Get(m_website));
                Application.OpenURL(StringTable.Get(m_website));
                break;

            default:
                DebugLite.LogError("Options Menu: Error with id...");
                break;
        }
    }
}

/*
 * Draws a frame-time bar along the bottom 3% of the screen. The left half is shaded green and the
 * right half dark red, with the midpoint standing for 1/30 s. The last frame's time is drawn from
 * the left edge, green when under that and red at or over it, while yellow and blue markers show
 * the worst time ever and the worst in roughly the last second. Update stores the frame time and
 * DisplayFPS draws it, but only after CreateTextures has run. The timing state is static, so every
 * instance shares it.
 */
using UnityEngine;

public class FPSCounter
{
    private static float m_frameTime = 0.0f;
    private static int m_initFPS = 0;

    public void CreateTextures()
    {
        m_black = new Texture2D(1, 1, TextureFormat.ARGB32, false);
        m_black.SetPixel(0, 0, Color.black);
        m_black.Apply();

        // Multiplying by this keeps the colour and halves the alpha, so the bars are see-through.
        var halfAlpha = new Color(1,1,1,0.5f);

        m_red = new Texture2D(1, 1, TextureFormat.ARGB32, false);
        m_red.SetPixel(0, 0, Color.red* halfAlpha);
        m_red.Apply();

        m_green = new Texture2D(1, 1, TextureFormat.ARGB32, false);
        m_green.SetPixel(0, 0, Color.green * halfAlpha);
        m_green.Apply();

        m_yellow = new Texture2D(1, 1, TextureFormat.ARGB32, false);
        m_yellow.SetPixel(0, 0, Color.yellow * halfAlpha);
        m_yellow.Apply();

        m_blue = new Texture2D(1, 1, TextureFormat.ARGB32, false);
        m_blue.SetPixel(0, 0, Color.blue * halfAlpha);
        m_blue.Apply();

        // Color.red times this gives (0.25, 0, 0, 0.5), a dim, half-transparent background.
        var darkColor = new Color(0.25f, 0.25f, 0.25f, 0.5f);
        m_darkRed = new Texture2D(1,1,TextureFormat.ARGB32,false);
        m_darkRed.SetPixel(0, 0, Color.red * darkColor);
        m_darkRed.Apply();

        m_darkGreen = new Texture2D(1,1,TextureFormat.ARGB32,false);
        m_darkGreen.SetPixel(0, 0, Color.green * darkColor);
        m_darkGreen.Apply();

    }

    static float m_worstEver = 0.0f;
    static float m_worstRecently = 0.0f;
    static float m_worstRecentlyTimer = 0.0f;

    public void ResetFPS()
    {
        m_worstEver = 0.0f;
        m_worstRecently = 0.0f;
        m_worstRecentlyTimer = 0;
        // After a reset, the next 120 DisplayFPS calls draw nothing and the worst markers start
        // again from zero.
        m_initFPS = 120;
        m_frameTime = 0.0f;
    }

    public void Update(float frameTime)
    {
        m_frameTime = frameTime;
    }

    public void DisplayFPS()
    {
        if (m_initFPS > 0) 
        {
            m_initFPS--;
            return;
        }

        float dt = m_frameTime;

        var maxDT = (1.0f / 30.0f);
        // Example: a 0.05 s frame gives 0.05 / (1/30) = 1.5, within the 0 to 2 clamp, so the red
        // bar reaches three quarters of the screen width.
        float timeMultiplier = dt/maxDT;

        GUI.DrawTexture(new Rect(Screen.width * 0.5f, Screen.height - Screen.height*0.03f, Screen.width * 0.5f, Screen.height*0.03f), m_darkRed);
        GUI.DrawTexture(new Rect(0,      Screen.height - Screen.height * 0.03f, Screen.width * 0.5f, Screen.height * 0.03f), m_darkGreen);
        
        if (timeMultiplier < 0) timeMultiplier = 0;
        if (timeMultiplier > 2) timeMultiplier = 2;

        if (timeMultiplier > m_worstEver)
        {
            m_worstEver = timeMultiplier;
        }

        if (timeMultiplier > m_worstRecently)
        {
            m_worstRecently = timeMultiplier;
        }

        // Each time more than a second has built up, the recent worst restarts from the current
        // frame.
        m_worstRecentlyTimer += dt;
        if (m_worstRecentlyTimer > 1)
        {
            m_worstRecently = timeMultiplier;
            m_worstRecentlyTimer = 0;
        }

        float yOffset = Screen.height*0.03f*0.5f;

        Texture2D texture = m_green;
        if (timeMultiplier >= 1)
        {
            texture = m_red;
        }

        GUI.DrawTexture(new Rect(0, Screen.height - Screen.height * 0.03f + yOffset/2, Screen.width * 0.5f * timeMultiplier, yOffset), texture);

        GUI.DrawTexture(new Rect(Screen.width * 0.5f * m_worstEver, Screen.height - Screen.height * 0.03f, Screen.width * 0.003f, Screen.height * 0.03f), m_yellow);

        GUI.DrawTexture(new Rect(Screen.width * 0.5f * m_worstRecently, Screen.height - Screen.height * 0.03f, Screen.width * 0.003f, Screen.height * 0.03f), m_blue);
        var s = GUI.skin.GetStyle("Label");
        s.alignment = TextAnchor.UpperCenter;
        // Each label sits where a frame at that rate would end: x = half width * 30 / fps, so 120
        // fps is at one eighth and 15 fps at the right edge.
        GUI.Label(new Rect(Screen.width* 0.125f - 50, Screen.height - 0.003f - 20, 100, 20), "120");
        GUI.Label(new Rect(Screen.width * 0.25f - 50, Screen.height - 0.003f - 20, 100, 20), "60");
        GUI.Label(new Rect(Screen.width * 0.5f - 50, Screen.height - 0.003f - 20, 100, 20), "30");
        GUI.Label(new Rect(Screen.width *0.75f - 50, Screen.height - 0.003f - 20, 100, 20), "20");
        GUI.Label(new Rect(Screen.width - 50 -10, Screen.height - 0.003f - 20, 100, 20), "15");

        // With no game state, the whole screen is covered in black.
        if(GameStateSystem.m_currentState == null)
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), m_black);
    }

    private Texture2D m_black;
    private Texture2D m_red;
    private Texture2D m_green;
    private Texture2D m_darkRed;
    private Texture2D m_darkGreen;
    private Texture2D m_yellow;
    private Texture2D m_blue;
}

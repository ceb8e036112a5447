/*
 * Builds the bottom bar on a screen of its own, 1920 units wide with a height that keeps the
 * device's aspect ratio. Menu screens use it to set the help text, show or hide the icon and
 * switch on the Proceed button. The button stays hidden until EnableProceedButton registers a
 * listener on this private screen.
 */
using UnityEngine;

/// <summary>
/// The bar along the bottom of the menu screens, on a screen of its own: help text, the Game
/// Center icon and a Proceed button a screen can enable.
/// </summary>
public class FeBottomBar : FeObject
{
	private const float c_barHeight = 170.0f;
	private const float c_margin = 40.0f;

	private const float c_proceedWidth = 400.0f;
	private const float c_proceedHeight = 130.0f;
	private const float c_iconSize = 120.0f;

	private const float c_helpTextSize = 44.0f;
	private const float c_proceedTextSize = 60.0f;

	// String table id of the Proceed button's label.
	private const int c_proceedTextId = 5;

	private FeScreen m_screen;

	private FeBox m_background;
	private FeStaticText m_helpText;
	private FeElement m_gcIcon;
	private FeButton m_proceed;

	public FeBottomBar()
	{
		m_screen = new FeScreen("Art/OSD/buttons/buttons" + UIResolutionHelper.GetDeviceSpecificAtlasAddition());
		// Integer arithmetic, so the height is rounded down: a 2436 by 1125 screen gives 1920 *
		// 1125 / 2436 = 886 units.
		m_screen.SetSize(1920.0f, 1920 * Screen.height / Screen.width);

		float width = m_screen.GetWidth();
		// With a right-hand anchor the x position is the left edge measured in from the right, so
		// the button spans 440 to 40 from the right and the icon spans 600 to 480, with 40 unit
		// gaps.
		float proceedRight = c_margin + c_proceedWidth;
		float iconRight = proceedRight + c_margin + c_iconSize;

		m_background = new FeBox(m_screen);
		m_background.GetSprite().name = "BottomBarBackground";
		m_background.SetAnchor(FeAnchor.BottomLeft);
		m_background.SetSize(width, c_barHeight);
		// A bottom anchor measures y up from the bottom to the element's top, so 170 puts the bar
		// flush with the bottom.
		m_background.SetPosition(0.0f, c_barHeight);
		m_background.SetColor(0.0f, 0.0f, 0.0f, 1.0f);
		m_background.SetPriority(100);

		m_helpText = new FeStaticText(m_screen);
		m_helpText.GetSprite().name = "BottomBarHelpText";
		m_helpText.SetAnchor(FeAnchor.BottomLeft);
		m_helpText.SetTextAlignment(FeTextAlignment.LeftMiddle);
		// On a 1920 wide screen this is 1920 - 80 - 600 = 1240, ending 40 units short of the icon.
		m_helpText.SetSize(width - c_margin * 2.0f - iconRight, c_barHeight);
		m_helpText.SetPosition(c_margin, c_barHeight);
		m_helpText.SetTextSize(c_helpTextSize);
		m_helpText.SetMultiLine(true);
		m_helpText.SetColor(FeHelpers.g_text_color_description);
		m_helpText.SetPriority(105);

		m_gcIcon = new FeElement(m_screen);
		m_gcIcon.GetSprite().name = "BottomBarGameCenterIcon";
		m_gcIcon.SetAnchor(FeAnchor.BottomRight);
		m_gcIcon.SetSize(c_iconSize, c_iconSize);
		// With (170 + 120) / 2 = 145 there are 25 units above and below the icon, which centres it
		// in the bar.
		m_gcIcon.SetPosition(iconRight, (c_barHeight + c_iconSize) * 0.5f);
		m_gcIcon.SetBitmap("gamecenter_icon");
		m_gcIcon.SetColor(FeHelpers.g_fe_logo_colour);
		m_gcIcon.SetPriority(105);

		m_proceed = new FeButton(m_screen);
		m_proceed.SetName("BottomBarProceedButton");
		m_proceed.SetAnchor(FeAnchor.BottomRight);
		m_proceed.SetSize(c_proceedWidth, c_proceedHeight);
		m_proceed.SetPosition(proceedRight, (c_barHeight + c_proceedHeight) * 0.5f);
		m_proceed.SetButtonBitmaps("white_pixel", "white_pixel");
		m_proceed.SetButtonColorNormal(FeHelpers.g_button_inactive);
		m_proceed.SetButtonColorHighlighted(FeHelpers.g_button_touched);
		m_proceed.SetPriority(106);
		m_proceed.SetText(StringTable.Get(c_proceedTextId));
		m_proceed.SetTextSize(c_proceedTextSize);
		m_proceed.SetTextAlignment(FeTextAlignment.Center);
		m_proceed.SetTextColorNormal(FeHelpers.g_text_color_inactive);
		m_proceed.SetTextColorHighlighted(FeHelpers.g_text_color_touched);
		m_proceed.SetAudioSample("select");
		m_proceed.SetVisible(false);
	}

	public void SetHelpText(string text)
	{
		m_helpText.SetText(text);
		// The wrap and the vertical centring depend on the text.
		m_helpText.ApplySize();
		m_helpText.ApplyPosition();
	}

	public void ShowGCIcon()
	{
		m_gcIcon.SetVisible(true);
	}

	public void HideGCIcon()
	{
		m_gcIcon.SetVisible(false);
	}

	public void EnableProceedButton(IFeEventListener listener, uint id)
	{
		m_proceed.SetEventId(id);
		// The button sends its id through this bar's own screen, so the listener must be
		// registered here to hear it.
		m_screen.RegisterEventListener(listener);
		m_proceed.SetVisible(true);
	}

	// Height of the bar's top edge above the bottom of the screen.
	public float GetTop()
	{
		return c_barHeight;
	}

	public override void Delete()
	{
		m_proceed.Delete();
		m_gcIcon.Delete();
		m_helpText.Delete();
		m_background.Delete();
		// The screen goes last, because each element's Delete removes itself and destroys its
		// widget through it.
		m_screen.Delete();

		base.Delete();
	}
}

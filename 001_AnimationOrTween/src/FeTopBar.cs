/*
 * Builds the front end's top bar on its own FeScreen: a black background strip with a shadow below
 * it, a back/quit button, a hidden logo, and a label showing the unlocked percentage. The button
 * raises an event id on the internal screen. SetTopLeftIdEvent can change that id and register
 * another screen as a listener, so that screen handles the press. UpdateTextValues must be called
 * again whenever the percentage or language changes.
 */
using UnityEngine;

public class FeTopBar : FeObject, IFeEventListener
{
	//Internal screen
	private FeScreen m_screen;
	
	private FeBox m_background;
	
	private FeButton m_back;
	
	private FeBox m_bottomShadow;
	
	private FeStaticText m_unlockedText;

	private FeElement m_logo;

	
	/// <summary>
	/// Initializes a new instance of the FeTopBar class.
	/// </summary>
	public FeTopBar()
	{
		m_screen = new FeScreen("Art/OSD/buttons/buttons" + UIResolutionHelper.GetDeviceSpecificAtlasAddition());
		// The height follows the device's aspect ratio using integer arithmetic. For a 1334x750
		// screen: 1920*750 = 1440000, and 1440000/1334 truncates to 1079.
		m_screen.SetSize(1920.0f, 1920 * Screen.height / Screen.width);
		
		m_screen.RegisterEventListener(this);
		
		float largeTextSize = 72.0f;
		float smallTextSize = 36.0f;
		
		//Create background
		m_background = new FeBox(m_screen);
		m_background.GetSprite().name = "TopBarBackButton";
		m_background.SetSize(m_screen.GetWidth(), 148.0f);
		m_background.SetColor(0.0f, 0.0f, 0.0f, 1.0f);
		m_background.SetPriority(102);

		// The shadow starts at y 148, directly under the 148-high background, and extends 32 units
		// below it.
		m_bottomShadow = new FeBox(m_screen);
		m_bottomShadow.GetSprite().name = "TopBarBackButton";
		m_bottomShadow.SetBitmap("white_pixel");
		m_bottomShadow.FixU(4.0f);
		m_bottomShadow.SetPosition(0.0f, 148.0f);
		m_bottomShadow.SetWidth(m_screen.GetWidth());
		m_bottomShadow.SetPriority(99);
		m_bottomShadow.SetHeight(32.0f);
		
		//Create exit button
		m_back = new FeButton(m_screen);
		m_back.SetName("TopBarBackButton");
		m_back.SetPosition(0.0f, 
		                   0.0f);
		m_back.SetSize(326.0f, 
		               148.0f);
		m_back.SetButtonBitmaps("white_pixel",
		                        "white_pixel");
		m_back.SetColor (FeHelpers.g_button_touched);
		m_back.SetButtonColorNormal(FeHelpers.g_button_inactive);
		m_back.SetButtonColorHighlighted(FeHelpers.g_button_touched);
		m_back.SetEventId((uint)EventId.Back);
		m_back.SetPriority(103);
		m_back.SetText(StringTable.Get(4));
		m_back.SetTextSize(largeTextSize);
		m_back.SetAudioSample("back");
		m_back.SetColor(0.0f, 0.0f, 0.0f, 1.0f);

		//Create unlocked text
		m_unlockedText = new FeStaticText(m_screen);
		m_unlockedText.GetSprite().name = "TopbarUnlockText";
		m_unlockedText.SetText(StringTable.Get(255));
		m_unlockedText.SetAnchor(FeAnchor.TopRight);
		m_unlockedText.SetTextAlignment(FeTextAlignment.BottomLeft);
		m_unlockedText.SetPosition(0.0f, 110.0f);
		m_unlockedText.SetPriority(110);
		m_unlockedText.SetTextSize(smallTextSize);
		// The origin is offset by 1.05 times the text width so the right-anchored label sits just
		// inside the right edge. It has to be recomputed whenever the text changes, as
		// UpdateTextValues does.
		m_unlockedText.SetOrigin(m_unlockedText.GetTextWidth()*1.05f,
		                         0.0f);

		m_logo = new FeElement(m_screen);
		m_logo.GetSprite().name = "TopbarLogo";
		m_logo.SetAnchor(FeAnchor.TopLeft);
		m_logo.SetPosition(20.0f, 10.0f);
		m_logo.SetPriority(104);
		m_logo.SetSize(700.0f, 140.0f);
		m_logo.SetBitmap("colin_logo");
		m_logo.SetVisible(false);

		UpdateTextValues();
	}
	
	/// <summary>
	/// The button only ever grows, to 1.2 times its text width. If the text is 300 wide, 360 &gt;
	/// 326, so the button becomes 360x148. Shorter text leaves its current width.
	/// </summary>
	public void ShowBackButton(bool bVisible)
	{
		m_back.SetVisible(bVisible);
		m_back.SetText(StringTable.Get(4));
		float textWidth =m_back.GetTextWidth()*1.2f;
		if(m_back.GetWidth() < textWidth)
		{
			m_back.SetSize(textWidth, 148.0f);
		}
	}

	public void ShowGameLogo(bool bVisible)
	{
		m_logo.SetVisible(bVisible);
	}

	/// <summary>
	/// Shares the same button as ShowBackButton. Only the caption changes, and the event id stays
	/// whatever was set last.
	/// </summary>
	public void ShowQuitButton(bool bVisible)
	{
		m_back.SetVisible(bVisible);
		m_back.SetText(StringTable.Get(10));
		float textWidth =m_back.GetTextWidth()*1.2f;
		if(m_back.GetWidth() < textWidth)
		{
			m_back.SetSize(textWidth, 148.0f);
		}
	}
	
	public void UpdateTextValues()
	{
		// The German branch puts a space before the percent sign. Otherwise both branches build
		// the same label and re-centre it the same way.
		if (StringTable.m_languageSelect == StringTable.LANGUAGE.GERMAN)
		{
			m_unlockedText.SetText(StringTable.Get(255) + " " + RaceManager.GetPercentageUnlocked() + " %");
			m_unlockedText.SetOrigin(m_unlockedText.GetTextWidth()*1.05f, 0.0f);
		}
		else
		{
			m_unlockedText.SetText(StringTable.Get(255) + " " + RaceManager.GetPercentageUnlocked() + "%");
			m_unlockedText.SetOrigin(m_unlockedText.GetTextWidth()*1.05f, 0.0f);
		}

		// Red if the debug option to unlock everything is on.
		if(UnlockManager.m_debug_unlock_all)
		{
			m_unlockedText.SetColor(Color.red);
		}
		else
		{
			m_unlockedText.SetColor(Color.white);
		}
	}
	
	
	
	/// <summary>
	/// Deletes the object.
	/// </summary>
	public override void Delete()
	{
		m_unlockedText.Delete();
		
		m_back.Delete();
		
		m_background.Delete();
		
		m_bottomShadow.Delete();
		
		m_screen.Delete();
		
		base.Delete();
	}
	
	/// <summary>
	/// Retargets the button's event and adds the given screen as a listener on the internal screen.
	/// UnregisterScreen must be called with the same screen to detach it.
	/// </summary>
	public void SetTopLeftIdEvent(IFeEventListener screen, uint id)
	{
		m_back.SetEventId(id);
		m_screen.RegisterEventListener(screen);
	}
	
	public void UnregisterScreen(IFeEventListener screen)
	{
		m_screen.UnregisterEventListener(screen);
	}
	
	public void OnFeEvent(uint id)
	{
		switch((EventId)id)
		{
		case EventId.Purchase:
									
			break;
		case EventId.Back:
									
			break;
			
		}
	}
	
	
	/// <summary>
	/// Ids the button can raise. Back is the default set in the constructor until SetTopLeftIdEvent
	/// replaces it.
	/// </summary>
	private enum EventId
	{
		Purchase = 10000,
		Back = 10001
	}
}// end of FeTopBar class

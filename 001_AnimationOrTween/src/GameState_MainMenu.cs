/*
 * Builds a main menu of three swipeable buttons on a front-end screen, keeps the header and help
 * text in step with the button currently selected, and turns button presses into a change of game
 * state or mode. OnEnter creates every element and registers this object as the screen's event
 * listener. It also clears damage, lighting and progression values left over from a race. Update
 * watches the swiper's current button id each frame, OnFeEvent handles presses, and OnLeave
 * deletes what OnEnter created.
 */
using UnityEngine;

public class GameState_MainMenu : GameState, IFeEventListener
{
	/// <summary>
	/// The values 0, 1 and 2 match the SetEventId calls on the three buttons, so OnFeEvent can cast
	/// the incoming id straight to this enum.
	/// </summary>
	private enum EventId
	{
		SinglePlayer,
		Options,
		GO,
		DEBUG_MODE
	}

	/// <summary>
	/// Indexed by the swiper's current button id in Update, and entry 0 is shown first in OnEnter,
	/// so there must be an entry for every id the swiper can return.
	/// </summary>
	private static readonly int[] s_screenNameStringIds = new int[]
	{
		108,
		110,
		109,
		109
	};

	private FeScreen m_screen;

	private FeBottomBar m_bottomBar;

	private FeBox m_background;

	private FeSwipeMenuButton m_button;

	private FeSwipeMenuButton m_button2;

	private FeSwipeMenuButton m_button3;

	private FeSwipeMenuButton m_button4;

	private FeSwipeMenu m_swiper;

	private FeStaticText m_screenName;

	private FeElement m_swiperBackground;

	/// <summary>
	/// Starts at -1, which matches no button id, so the first Update always fills in the help text
	/// and header.
	/// </summary>
	private int m_prevButtonId = -1;

	public override void OnEnter()
	{
		FeSystem.Initialise(false, false);
		this.m_screen = new FeScreen("Art/OSD/main_menu/main_menu" + UIResolutionHelper.GetDeviceSpecificAtlasAddition());
		// Width is fixed at 1920 and height follows the device aspect ratio, for example a
		// 2048x1536 display gives 1920*1536/2048 = 1440. The multiply and divide are done in
		// integers, so any fraction is truncated.
		this.m_screen.SetSize(1920f, (float)(1920 * Screen.height / Screen.width));
		this.m_screen.RegisterEventListener(this);
		this.m_background = new FeBox(this.m_screen);
		this.m_background.SetSize(this.m_screen.GetWidth(), this.m_screen.GetHeight());
		this.m_background.SetColor(FeHelpers.g_fe_screen_background_colour);
		this.m_background.SetPriority(1);
		this.m_swiper = new FeSwipeMenu(this.m_screen, 0.35f, 0.47f);
		this.m_swiper.SetAnchor(FeAnchor.TopLeft);
		this.m_button = new FeSwipeMenuButton(this.m_screen);
		this.m_button.SetAnchor(FeAnchor.LeftMiddle);
		this.m_button.SetName("swipeButton1");
		this.m_button.SetSize(503f, 431f);
		// Puts the origin at the button's centre, (251.5, 215.5) for a 503x431 button, so
		// positions refer to its middle.
		this.m_button.SetOrigin(this.m_button.GetSize().x / 2f, this.m_button.GetSize().y / 2f);
		this.m_button.SetButtonBitmaps("button_sp", "button_sp", FeHelpers.g_swipe_button_locked_foreground_on, FeHelpers.g_swipe_button_locked_foreground_off);
		this.m_button.SetPriority(10);
		this.m_button.SetEventId(0u);
		this.m_button.SetPosition(this.m_screen.GetWidth() / 2f, 0f);
		this.m_button.SetHelpText(StringTable.Get(111));
		this.m_button.SetBackgroundBitmap("RoundedSquare", FeHelpers.g_swipe_button_unlocked_background_pulse_max, FeHelpers.g_swipe_button_unlocked_background_pulse_min, FeHelpers.g_swipe_button_unlocked_background_inactive);
		this.m_swiper.AddButton(this.m_button);
		this.m_button2 = new FeSwipeMenuButton(this.m_screen);
		this.m_button2.SetName("swipeButton2");
		this.m_button2.SetAnchor(FeAnchor.LeftMiddle);
		this.m_button2.SetSize(503f, 431f);
		this.m_button2.SetOrigin(this.m_button2.GetSize().x / 2f, this.m_button2.GetSize().y / 2f);
		this.m_button2.SetButtonBitmaps("button_op", "button_op", FeHelpers.g_swipe_button_locked_foreground_on, FeHelpers.g_swipe_button_locked_foreground_off);
		this.m_button2.SetPriority(10);
		this.m_button2.SetEventId(1u);
		this.m_button2.SetPosition(this.m_screen.GetWidth() / 2f, 0f);
		this.m_button2.SetHelpText(StringTable.Get(113));
		this.m_button2.SetBackgroundBitmap("RoundedSquare", FeHelpers.g_swipe_button_unlocked_background_pulse_max, FeHelpers.g_swipe_button_unlocked_background_pulse_min, FeHelpers.g_swipe_button_unlocked_background_inactive);
		this.m_swiper.AddButton(this.m_button2);
		this.m_button3 = new FeSwipeMenuButton(this.m_screen);
		this.m_button3.SetName("swipeButton3");
		this.m_button3.SetAnchor(FeAnchor.LeftMiddle);
		this.m_button3.SetSize(503f, 431f);
		this.m_button3.SetOrigin(this.m_button3.GetSize().x / 2f, this.m_button3.GetSize().y / 2f);
		this.m_button3.SetButtonBitmaps("button_go", "button_go", FeHelpers.g_swipe_button_locked_foreground_on, FeHelpers.g_swipe_button_locked_foreground_off);
		this.m_button3.SetPriority(10);
		this.m_button3.SetEventId(2u);
		this.m_button3.SetPosition(this.m_screen.GetWidth() / 2f, 0f);
		this.m_button3.SetHelpText(StringTable.Get(112));
		this.m_button3.SetBackgroundBitmap("RoundedSquare", FeHelpers.g_swipe_button_unlocked_background_pulse_max, FeHelpers.g_swipe_button_unlocked_background_pulse_min, FeHelpers.g_swipe_button_unlocked_background_inactive);
		this.m_swiper.AddButton(this.m_button3);
		// No fourth button is built, so OnLeave checks this field for null before deleting it.
		this.m_button4 = null;
		this.m_swiper.SetPosition(0f, 0f);
		this.m_screenName = new FeStaticText(this.m_screen);
		this.m_screenName.GetSprite().name = "screenName";
		this.m_screenName.SetAnchor(FeAnchor.TopLeft);
		this.m_screenName.SetPosition(FeHelpers.g_pos_header_x, FeHelpers.g_pos_header_y);
		this.m_screenName.SetTextSize(FeHelpers.g_text_size_header);
		this.m_screenName.SetPriority(16);
		this.m_screenName.SetColor(Color.white);
		this.m_screenName.SetText(GameState_MainMenu.s_screenNameStringIds[0], true);
		this.m_swiperBackground = new FeElement(this.m_screen);
		this.m_swiperBackground.GetSprite().name = "swipeBackGround";
		this.m_swiperBackground.SetAnchor(FeAnchor.LeftMiddle);
		// The bar is 1.6 times the button height (431*1.6 = 689.6), and its origin is set to half
		// that height so it is centred on its LeftMiddle anchor.
		this.m_swiperBackground.SetSize(this.m_screen.GetWidth(), this.m_button.GetHeight() * 1.6f);
		this.m_swiperBackground.SetOriginY(this.m_swiperBackground.GetHeight() * 0.5f);
		this.m_swiperBackground.SetBitmap("white_pixel");
		this.m_swiperBackground.SetColor(FeHelpers.g_fe_swiper_bar_background);
		this.m_swiperBackground.SetPriority(8);
		this.m_bottomBar = new FeBottomBar();
		this.m_bottomBar.HideGCIcon();
		FeHelpers.CreateTopBar();
		FeHelpers.ShowTopBarBackButton(false);
		FeHelpers.ShowTopBarGameLogo(true);
		FeHelpers.UpdateTopBar();
		FeSystem.ActivateSwipe();
		// Clears the race damage, driver info, visual damage flags, progression and dirt amount,
		// so a new game started from this menu begins from zero.
		RaceManager.ResetDamage();
		RaceManager.CleanChDriverInfo();
		this.m_bottomBar.ShowGCIcon();
		VisualDamage.BumperInfo = 0;
		VisualDamage.SpoilerInfo = 0;
		VisualDamage.BonnetInfo = 0;
		CatseyesManager.m_TotalProgression = 0f;
		CarLighting.m_DirtAmount = 0f;
		CMRPlayhavenInterface.LaunchPlacement(CMRPlayhavenInterface.CMRPlacement.FrontendMenu);
	}

	public override void OnLeave()
	{
		// The screen is deleted last, after every element that was created on it.
		this.m_swiperBackground.Delete();
		this.m_bottomBar.Delete();
		this.m_screenName.Delete();
		this.m_button.Delete();
		this.m_button2.Delete();
		this.m_button3.Delete();
		if (this.m_button4 != null)
		{
			this.m_button4.Delete();
		}
		this.m_swiper.Delete();
		this.m_screen.Delete();
	}

	public override void Update(float deltaTime)
	{
		// Text is refreshed only when the selection changes, not on every frame.
		int currentButtonId = this.m_swiper.getCurrentButtonId();
		if (this.m_prevButtonId != currentButtonId)
		{
			this.m_bottomBar.SetHelpText(this.m_swiper.GetHelpText());
			this.m_screenName.SetText(GameState_MainMenu.s_screenNameStringIds[currentButtonId], true);
			this.m_prevButtonId = currentButtonId;
		}
		// On Android, Unity reports the back key as Escape, so the back key also quits the app
		// here.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Application.Quit();
		}
	}

	public void OnFeEvent(uint id)
	{
		// Called with the event id of the pressed button, because OnEnter registers this object as
		// the screen's listener.
		switch ((EventId)id)
		{
		case EventId.SinglePlayer:
			GameStateSystem.SwitchState(new GameState_SinglePlayer());
			break;
		case EventId.Options:
			GameStateSystem.SwitchState(new GameState_Options());
			break;
		case EventId.GO:
			// GO changes the game mode rather than the game state, and unregisters this screen
			// before the switch.
			FeHelpers.UnregisterScreen(this);
			GameManager.SwitchMode(GameManager.Mode_type.MODE_GO);
			break;
		case EventId.DEBUG_MODE:
			break;
		}
	}
}

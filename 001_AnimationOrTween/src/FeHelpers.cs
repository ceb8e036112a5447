using UnityEngine;

/// <summary>
/// Shared front-end pieces: the palette, the header placement, the shared top bar and the black
/// transition box GameStateSystem fades through.
/// </summary>
public static class FeHelpers
{
	// Buttons.
	public static readonly Color g_button_inactive = new Color(0.30f, 0.31f, 0.33f, 1.0f);
	public static readonly Color g_button_touched = new Color(0.95f, 0.60f, 0.10f, 1.0f);
	public static readonly Color g_button_invalid = new Color(0.40f, 0.16f, 0.14f, 1.0f);

	public static readonly Color g_radio_button_not_selected = new Color(0.30f, 0.31f, 0.33f, 1.0f);
	public static readonly Color g_radio_button_touched = new Color(0.95f, 0.60f, 0.10f, 1.0f);

	// Screen backgrounds and boxes.
	public static readonly Color g_fe_screen_background_colour = new Color(0.09f, 0.10f, 0.13f, 1.0f);
	public static readonly Color g_fe_screen_solronia_background_colour = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	public static readonly Color g_fe_swiper_bar_background = new Color(0.17f, 0.19f, 0.23f, 1.0f);
	public static readonly Color g_fe_options_header_background = new Color(0.20f, 0.22f, 0.27f, 1.0f);
	public static readonly Color g_fe_background_serv_area = new Color(0.14f, 0.16f, 0.20f, 1.0f);
	public static readonly Color g_fe_top_box_background = new Color(0.95f, 0.60f, 0.10f, 1.0f);
	public static readonly Color g_fe_leaderboard_highlight = new Color(0.95f, 0.60f, 0.10f, 0.5f);
	public static readonly Color g_fe_logo_colour = new Color(1.0f, 1.0f, 1.0f, 1.0f);

	public static readonly Color g_fe_repair_button_background_on = new Color(0.95f, 0.60f, 0.10f, 1.0f);
	public static readonly Color g_fe_repair_button_background_off = new Color(0.30f, 0.31f, 0.33f, 1.0f);

	public static readonly Color g_service_area_damaged_color = new Color(0.85f, 0.15f, 0.10f, 1.0f);
	public static readonly Color g_service_area_fixed_color = new Color(0.20f, 0.75f, 0.25f, 1.0f);

	public static readonly Color g_zero_credit_on = new Color(0.45f, 0.45f, 0.45f, 1.0f);
	public static readonly Color g_zero_credit_off = new Color(0.25f, 0.25f, 0.25f, 1.0f);

	public static readonly Color g_calibration_box_valid_on = new Color(0.20f, 0.85f, 0.25f, 1.0f);
	public static readonly Color g_calibration_box_valid_off = new Color(0.10f, 0.28f, 0.12f, 1.0f);
	public static readonly Color g_calibration_box_invalid_on = new Color(0.90f, 0.15f, 0.10f, 1.0f);
	public static readonly Color g_calibration_box_invalid_off = new Color(0.30f, 0.08f, 0.06f, 1.0f);

	// Swipe menu buttons: the picture, and the pulsing square behind the centred one.
	public static readonly Color g_swipe_button_unlocked_foreground_on = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	public static readonly Color g_swipe_button_unlocked_foreground_off = new Color(0.75f, 0.75f, 0.75f, 1.0f);
	public static readonly Color g_swipe_button_unlocked_background_inactive = new Color(0.22f, 0.24f, 0.29f, 1.0f);
	public static readonly Color g_swipe_button_unlocked_background_pulse_max = new Color(0.95f, 0.60f, 0.10f, 1.0f);
	public static readonly Color g_swipe_button_unlocked_background_pulse_min = new Color(0.55f, 0.33f, 0.06f, 1.0f);

	public static readonly Color g_swipe_button_locked_foreground_on = new Color(0.90f, 0.90f, 0.90f, 1.0f);
	public static readonly Color g_swipe_button_locked_foreground_off = new Color(0.55f, 0.55f, 0.55f, 1.0f);
	public static readonly Color g_swipe_button_locked_background_inactive = new Color(0.18f, 0.18f, 0.20f, 1.0f);
	public static readonly Color g_swipe_button_locked_background_pulse_max = new Color(0.55f, 0.55f, 0.58f, 1.0f);
	public static readonly Color g_swipe_button_locked_background_pulse_min = new Color(0.30f, 0.30f, 0.33f, 1.0f);

	// Text.
	public static readonly Color g_text_white = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	public static readonly Color g_text_black = new Color(0.0f, 0.0f, 0.0f, 1.0f);
	public static readonly Color g_text_color_header = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	public static readonly Color g_text_color_header_2 = new Color(0.95f, 0.60f, 0.10f, 1.0f);
	public static readonly Color g_text_color_description = new Color(0.80f, 0.82f, 0.85f, 1.0f);
	public static readonly Color g_text_color_inactive = new Color(0.85f, 0.85f, 0.85f, 1.0f);
	public static readonly Color g_text_color_touched = new Color(0.0f, 0.0f, 0.0f, 1.0f);
	public static readonly Color g_text_color_options_info = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	public static readonly Color g_text_repair_red = new Color(0.90f, 0.12f, 0.10f, 1.0f);

	// Screen titles sit just under the 148 unit top bar and its shadow, on the 1920 wide screens.
	public static float g_pos_header_x = 40.0f;
	public static float g_pos_header_y = 180.0f;
	public static float g_text_size_header = 80.0f;

	private static FeTopBar m_topBar = null;

	private static FeTransitionBox m_transitionBox = null;
	private static UIPanel m_transitionPanel = null;

	// The race OSD's units are screen pixels.
	public static float OSDWidth
	{
		get { return Screen.width; }
	}

	public static float OSDHeight
	{
		get { return Screen.height; }
	}

	public static void CreateTopBar()
	{
		if (m_topBar == null)
		{
			m_topBar = new FeTopBar();
		}
	}

	public static void DestroyTopBar()
	{
		if (m_topBar != null)
		{
			m_topBar.Delete();
			m_topBar = null;
		}
	}

	public static void ShowTopBarBackButton(bool visible)
	{
		if (m_topBar != null)
		{
			m_topBar.ShowBackButton(visible);
		}
	}

	public static void ShowTopBarQuitButton(bool visible)
	{
		if (m_topBar != null)
		{
			m_topBar.ShowQuitButton(visible);
		}
	}

	public static void ShowTopBarGameLogo(bool visible)
	{
		if (m_topBar != null)
		{
			m_topBar.ShowGameLogo(visible);
		}
	}

	public static void UpdateTopBar()
	{
		if (m_topBar != null)
		{
			m_topBar.UpdateTextValues();
		}
	}

	// The top bar's back button sends id to listener until UnregisterScreen.
	public static void SetTopLeftIdEvent(IFeEventListener listener, uint id)
	{
		if (m_topBar != null)
		{
			m_topBar.SetTopLeftIdEvent(listener, id);
		}
	}

	public static void UnregisterScreen(IFeEventListener listener)
	{
		if (m_topBar != null)
		{
			m_topBar.UnregisterScreen(listener);
		}
	}

	// Option buttons go under the shared top bar.
	public static void SetupButtonScreen(FeScreen screen)
	{
		CreateTopBar();
	}

	/// <summary>
	/// The full-screen black box the fades go through, on the front end's panel; it starts opaque.
	/// A box whose panel was torn down (the race replaces the front end) is made again.
	/// </summary>
	public static void CreateTransitionBox()
	{
		UIPanel panel = FeSystem.GetPanel();

		if (m_transitionBox != null)
		{
			if (object.ReferenceEquals(panel, m_transitionPanel))
			{
				return;
			}
			m_transitionBox.Delete();
		}

		m_transitionBox = new FeTransitionBox();
		m_transitionPanel = panel;
	}

	// Whether the front end is up, so that a fade can be shown.
	public static bool CanShowTransition()
	{
		return FeSystem.GetPanel() != null;
	}

	// 0 clear to 1 black.
	public static void UpdateTransition(float blackness)
	{
		if (!CanShowTransition())
		{
			return;
		}

		CreateTransitionBox();
		m_transitionBox.UpdateTransition(blackness);
	}

	// Milliseconds as minutes, seconds and hundredths: 1805230 gives "30:05.23".
	public static string ConvertToTime(int milliseconds)
	{
		int minutes = milliseconds / 60000;
		int seconds = (milliseconds / 1000) % 60;
		int hundredths = (milliseconds / 10) % 100;

		return minutes.ToString("00") + ":" + seconds.ToString("00") + "." + hundredths.ToString("00");
	}
}

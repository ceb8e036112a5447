using UnityEngine;

/// <summary>
/// Shared front-end pieces: the palette, the header placement, the top bar every menu shares,
/// the black transition box GameStateSystem fades through, and a few helpers.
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

	/// <summary>
	/// Width of the race OSD in its own units, which are screen pixels.
	/// </summary>
	public static float OSDWidth
	{
		get { return Screen.width; }
	}

	/// <summary>
	/// Height of the race OSD in its own units, which are screen pixels.
	/// </summary>
	public static float OSDHeight
	{
		get { return Screen.height; }
	}

	// ---- Top bar ----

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

	/// <summary>
	/// The top bar's back button sends id to listener until UnregisterScreen.
	/// </summary>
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

	/// <summary>
	/// Readies a screen of option buttons: they go under the shared top bar, so it is made if no
	/// earlier menu left one.
	/// </summary>
	public static void SetupButtonScreen(FeScreen screen)
	{
		CreateTopBar();
	}

	// ---- Transition box ----

	/// <summary>
	/// Makes the full-screen black box the state fades go through, on the front end's current
	/// panel. It starts opaque. Repeat calls keep the existing box; a box whose panel was torn down
	/// (the race replaces the front end) is made again.
	/// </summary>
	public static void CreateTransitionBox()
	{
		UIPanel panel = FeSystem.GetPanel();

		if (m_transitionBox != null && panel != null && object.ReferenceEquals(panel, m_transitionPanel))
		{
			return;
		}

		DestroyTransitionBox();

		if (panel != null)
		{
			m_transitionBox = new FeTransitionBox();
			m_transitionPanel = panel;
		}
	}

	private static void DestroyTransitionBox()
	{
		if (m_transitionBox != null)
		{
			m_transitionBox.Delete();
			m_transitionBox = null;
		}

		m_transitionPanel = null;
	}

	/// <summary>
	/// Whether the front end is up, so that a fade can be shown.
	/// </summary>
	public static bool CanShowTransition()
	{
		return FeSystem.GetPanel() != null;
	}

	/// <summary>
	/// Sets how black the screen is, 0 clear to 1 black, making the box if needed.
	/// </summary>
	public static void UpdateTransition(float blackness)
	{
		if (!CanShowTransition())
		{
			return;
		}

		CreateTransitionBox();

		if (m_transitionBox != null)
		{
			m_transitionBox.UpdateTransition(Mathf.Clamp01(blackness));
		}
	}

	// ---- Text ----

	/// <summary>
	/// A time in milliseconds as minutes, seconds and hundredths: 1805230 gives "30:05.23".
	/// Minutes are not wrapped into hours.
	/// </summary>
	public static string ConvertToTime(int milliseconds)
	{
		string sign = milliseconds < 0 ? "-" : string.Empty;
		long ms = System.Math.Abs((long)milliseconds);

		long minutes = ms / 60000;
		long seconds = (ms / 1000) % 60;
		long hundredths = (ms / 10) % 100;

		return sign + minutes.ToString("00") + ":" + seconds.ToString("00") + "." + hundredths.ToString("00");
	}
}

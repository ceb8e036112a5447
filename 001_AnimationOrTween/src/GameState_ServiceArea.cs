/*
 * Builds and runs the service-area screen shown between rally stages. It offers a stage tab that
 * previews up to two upcoming stages and a repairs tab whose four buttons spend the shared repair
 * time, plus a car setup tab that exists only while the static m_car_setup_activate flag is set.
 * OnEnter creates every element and registers this object for events, and OnFeEvent reacts to
 * button presses. Update redraws the remaining repair time each frame, and OnLeave reports
 * analytics and deletes the elements. Damage, repair time and setup choices live in RaceManager,
 * CarSetup and VisualDamage statics, so this screen only reads and changes that shared state.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Implements IFeEventListener so that the screen, the bottom bar and the top bar can route button
/// ids back into OnFeEvent.
/// </summary>
public class GameState_ServiceArea : GameState, IFeEventListener
{
    /// <summary>
    /// Each member is cast to uint and handed to a button as its event id, and OnFeEvent casts the
    /// id back to this enum. Reordering members is therefore consistent within this class but
    /// changes the numbers sent.
    /// </summary>
    enum EventId
    {
        Stage_Tab,
        CarSetup_Tab,
        Repairs_Tab,
        CarSetup_Tyres,
        CarSetup_GearRatio,
        CarSetup_Suspension,
        CarSetup_BrakeBias,
        CarSetup_SetupAssist,
        CarSetup_Previous,
        CarSetup_Next,
        Repairs_Desc_Engine,
        Repairs_Desc_Suspension,
        Repairs_Desc_Bodywork,
        Repairs_Desc_Wheels,
        Repairs_Engine,
        Repairs_Suspension,
        Repairs_Bodywork,
        Repairs_Wheels,
        Proceed,
        Quit,
    }

    /// <summary>
    /// Selects which colour scheme CheckRepairColours applies to the repair time text and the
    /// repair buttons.
    /// </summary>
    private enum repair_state_type
    {
        GREEN_STATE,
        YELLOW_STATE,
        RED_STATE,
    }

    /// <summary>
    /// OPT_TOTAL equals the count of real options (4). OPT_DEFAULT aliases OPT_TYRES, which is
    /// value 0 and also the default value of m_current_car_setup.
    /// </summary>
    private enum car_setup_type
    {
        OPT_TYRES,
        OPT_GEARS,
        OPT_SUSPENSION,    
        OPT_BRAKES,
        OPT_TOTAL,
        OPT_DEFAULT = OPT_TYRES,
    }

    /// <summary>
    /// Read by both OnEnter and OnLeave to decide whether the setup elements exist. It must keep
    /// the same value between entering and leaving, or OnLeave would delete null fields or skip
    /// created ones.
    /// </summary>
    public static bool m_car_setup_activate = false;

    private FeScreen    m_screen;
    private FeTabManager m_tab_manager;
    private FeBox       m_background;
    private FeBottomBar m_bottomBar;
    private FeStaticText m_trackName;
    private FeStaticText m_stageName;
    private FeElement   m_repairInfoBox;
    private FeElement   m_tabBackground;

    //Repair tab
    private FeStaticText    m_descriptionName;
    private FeStaticText    m_descriptionName2;
    private FeStaticText    m_repairTimeName;
    private FeStaticText    m_repairTimeName2;
    private FeStaticText    m_car_setup_desc;

    //Repair buttons
    private FeRepairButton  m_rep_buttonEngine;
    private FeRepairButton  m_rep_buttonSuspension;
    private FeRepairButton  m_rep_buttonBodywork;
    private FeRepairButton  m_rep_buttonWheels;

    //Stage tab
    private FeElement[]     m_stageGraphic;
    private FeStaticText[]  m_stageInfoHeaderText;
    private FeStaticText[]  m_stageDistance;
    private FeStaticText[]  m_stageSurfaceDescription;

    //Car Setup Choice buttons
    private FeButton m_tyre_setup_button;
    private FeButton m_gear_ratio_setup_button;
    private FeButton m_suspension_setup_button;
    private FeButton m_brake_bias_setup_button;
    private FeButton m_assist_setup_button;

    private FeButton m_prev_setup_button; // Car Setup prevous button.
    private FeButton m_next_setup_button; // Car Setup next button.
    
    private FeElement m_verticalDivider;         //A faint vertical divider line for the tabs.
    private FeElement m_verticalDividerRepair;   //A faint vertical divider line for the tabs.

    /// <summary>
    /// Last colour scheme applied. CheckRepairColours compares against it so that colours are only
    /// pushed when the scheme changes.
    /// </summary>
    private repair_state_type m_current_state;
    /// <summary>
    /// Category that the previous and next setup buttons act on. It is set by the four category
    /// events and starts as OPT_TYRES before any selection.
    /// </summary>
    private car_setup_type m_current_car_setup;

    public override void OnEnter()
    {
        // The atlas name chosen for the current global track selects the screen's art folder and
        // asset, giving a path of the form Art/OSD/stageX/stageX.
        string country_name = "stage" + TrackManager.GetCountryAtlasFeAssettName(GameManager.GetGlobalTrackId());
        // Despite its name, this value is only used as the pixel width of the two vertical divider
        // lines.
        float text_size = 6.0f;

        //Create the screen and listen for events.
        m_screen = new FeScreen("Art/OSD/" + country_name + "/" + country_name);
        // The width is fixed at 1920 and the height follows the device aspect ratio using integer
        // arithmetic. For example, a 2560x1440 device gives 1920*1440/2560 = 1080.
        m_screen.SetSize(1920.0f, 1920 * Screen.height / Screen.width);
        m_screen.RegisterEventListener(this);

        float width = m_screen.GetWidth() - 80.0f;
        m_background = new FeBox(m_screen);
        m_background.SetSize(m_screen.GetWidth(), m_screen.GetHeight());
        m_background.SetColor(FeHelpers.g_fe_screen_background_colour);
        m_background.SetPriority(1);

        // Layout was authored for a 1920x1440 screen. With the 1080 height above, fRatio is 0.75,
        // and many sizes and offsets below are scaled by it.
        float fRatio = m_screen.GetHeight() / 1440f;
        float FeText_Size = 50 * fRatio;

        m_trackName = new FeStaticText(m_screen);
        m_trackName.SetText(GameManager.GetCurrentLongRallyTextString().ToUpper());
        m_trackName.SetAnchor(FeAnchor.TopLeft);
        m_trackName.SetPosition(FeHelpers.g_pos_header_x, FeHelpers.g_pos_header_y);
        m_trackName.SetTextSize(FeHelpers.g_text_size_header);
        m_trackName.SetPriority(8);
        // This size overrides the header size set just above. At fRatio 0.75 the track name is
        // drawn at 75.
        float fTextSize = 100 * fRatio;
        m_trackName.SetTextSize(fTextSize);    //Converting to the fixed width.

        m_stageName = new FeStaticText(m_screen);
        m_stageName.SetText(StringTable.Get(152));
        m_stageName.SetAnchor(FeAnchor.TopLeft);
        m_stageName.SetTextSize(60 * fRatio);
        m_stageName.SetSize(1920, 66);
        // Places the stage name directly after the rendered track name. It uses the text's
        // measured width, so SetText and SetTextSize must already have run.
        float fPosX_StageName = (m_trackName.GetTextWidth() + m_trackName.GetPosition().x);
        // fMaxPos_Y is the same ratio as fRatio, so the vertical offset is 31*fRatio squared. At
        // 0.75 that is about 17.4, which lowers the smaller stage name toward the larger title's
        // baseline.
        float fMaxPos_Y = m_screen.GetHeight() / 1440f;
        float s_pos_offset_y = fMaxPos_Y * fMaxPos_Y;
        s_pos_offset_y *= 31f;
        m_stageName.SetPosition(fPosX_StageName + 10, FeHelpers.g_pos_header_y + s_pos_offset_y);
        m_stageName.SetColor(FeHelpers.g_fe_top_box_background);
        m_stageName.SetPriority(8);

        //Dynamic bits of the screen.
        m_repairInfoBox = new FeElement(m_screen);
        m_repairInfoBox.SetAnchor(FeAnchor.LeftMiddle);
        m_repairInfoBox.SetSize(m_screen.GetWidth(), 689.60004f);
        // The origin sits 20 units above the box centre. With the LeftMiddle anchor this shifts
        // the whole band upward.
        m_repairInfoBox.SetOriginY(m_repairInfoBox.GetHeight() * 0.5f - 20);//Move up a little bit so the buttons appear more centrally.
        m_repairInfoBox.SetBitmap("white_pixel");
        m_repairInfoBox.SetColor(FeHelpers.g_fe_swiper_bar_background);
        m_repairInfoBox.SetPriority(2);

        //Description text.
        float desc_fontsize = FeText_Size;

        //Repair buttons
        int rep_pcnt_width = 734;
        int rep_xpos = -197;
        float margin = 60.0f;
        // Scales with the square of the ratio rather than linearly. At fRatio 0.75 the tab bar is
        // 74.25 high, against 132 at the design height.
        float button_height = 132 * (fRatio * fRatio);
        // Y of the tab bar, which centres a 646*fRatio block minus half a tab height. With height
        // 1080 and fRatio 0.75: (1080-484.5)*0.5 - 37.125 = 260.625.
        float rep_general_yPos = (m_screen.GetHeight() - 646.0f * fRatio) * 0.5f - button_height * 0.5f;
        // The first repair button sits 40 below the bottom of the tab bar, at 374.875 in the
        // example above.
        float rep_ypos = rep_general_yPos + 40f + button_height;
        int rep_height = 126;

        m_rep_buttonEngine = new FeRepairButton(m_screen, (uint)EventId.Repairs_Desc_Engine, FeHelpers.g_service_area_damaged_color, FeHelpers.g_service_area_fixed_color,
            StringTable.Get(198), StringTable.Get(203), 5, "Fix Engine");
        m_rep_buttonEngine.SetButtonBitmaps("white_pixel", "white_pixel");
        m_rep_buttonEngine.SetSize(rep_pcnt_width, rep_height);
        m_rep_buttonEngine.SetAnchor(FeAnchor.TopCenter);
        m_rep_buttonEngine.SetOrigin(25, 25);
        m_rep_buttonEngine.SetPosition(rep_xpos, (float) rep_ypos);
        m_rep_buttonEngine.SetPriority(11);
        m_rep_buttonEngine.SetButtonColorNormal(FeHelpers.g_fe_repair_button_background_off);
        m_rep_buttonEngine.SetButtonColorHighlighted(FeHelpers.g_fe_repair_button_background_on);
        m_rep_buttonEngine.SetTextColorNormal(FeHelpers.g_text_color_inactive);
        m_rep_buttonEngine.SetTextColorHighlighted(FeHelpers.g_text_color_touched);
        m_rep_buttonEngine.SetEventId((uint)EventId.Repairs_Desc_Engine);
        m_rep_buttonEngine.SetRepairEventId((uint)EventId.Repairs_Engine);

        // Each later row moves down by the engine button's height plus a 22 gap. Because all four
        // buttons share rep_height, the spacing stays even.
        rep_ypos += 22 + m_rep_buttonEngine.GetHeight();

        m_rep_buttonSuspension = new FeRepairButton(m_screen, (uint)EventId.Repairs_Desc_Engine, FeHelpers.g_service_area_damaged_color, FeHelpers.g_service_area_fixed_color,
            StringTable.Get(199), StringTable.Get(204), 5, "Fix Suspension");
        m_rep_buttonSuspension.SetButtonBitmaps("white_pixel", "white_pixel");
        m_rep_buttonSuspension.SetSize(rep_pcnt_width, rep_height);
        m_rep_buttonSuspension.SetAnchor(FeAnchor.TopCenter);
        m_rep_buttonSuspension.SetOrigin(25, 25);
        m_rep_buttonSuspension.SetPosition(rep_xpos, (float)rep_ypos);
        m_rep_buttonSuspension.SetPriority(11);
        m_rep_buttonSuspension.SetButtonColorNormal(FeHelpers.g_fe_repair_button_background_off);
        m_rep_buttonSuspension.SetButtonColorHighlighted(FeHelpers.g_fe_repair_button_background_on);
        m_rep_buttonSuspension.SetTextColorNormal(FeHelpers.g_text_color_inactive);
        m_rep_buttonSuspension.SetTextColorHighlighted(FeHelpers.g_text_color_touched);
        m_rep_buttonSuspension.SetEventId((uint)EventId.Repairs_Desc_Suspension);
        m_rep_buttonSuspension.SetRepairEventId((uint)EventId.Repairs_Suspension);

        rep_ypos += 22 + m_rep_buttonEngine.GetHeight();

        m_rep_buttonBodywork = new FeRepairButton(m_screen, (uint)EventId.Repairs_Desc_Engine, FeHelpers.g_service_area_damaged_color, FeHelpers.g_service_area_fixed_color,
            StringTable.Get(200), StringTable.Get(205), 5, "Fix Body");
        m_rep_buttonBodywork.SetButtonBitmaps("white_pixel", "white_pixel");
        m_rep_buttonBodywork.SetSize(rep_pcnt_width, rep_height);
        m_rep_buttonBodywork.SetAnchor(FeAnchor.TopCenter);
        m_rep_buttonBodywork.SetOrigin(25, 25);
        m_rep_buttonBodywork.SetPosition(rep_xpos, (float)rep_ypos);
        m_rep_buttonBodywork.SetPriority(11);
        m_rep_buttonBodywork.SetButtonColorNormal(FeHelpers.g_fe_repair_button_background_off);
        m_rep_buttonBodywork.SetButtonColorHighlighted(FeHelpers.g_fe_repair_button_background_on);
        m_rep_buttonBodywork.SetTextColorNormal(FeHelpers.g_text_color_inactive);
        m_rep_buttonBodywork.SetTextColorHighlighted(FeHelpers.g_text_color_touched);
        m_rep_buttonBodywork.SetEventId((uint)EventId.Repairs_Desc_Bodywork);
        m_rep_buttonBodywork.SetRepairEventId((uint)EventId.Repairs_Bodywork);

        rep_ypos += 22 + m_rep_buttonEngine.GetHeight();

        m_rep_buttonWheels = new FeRepairButton(m_screen, (uint)EventId.Repairs_Desc_Engine, FeHelpers.g_service_area_damaged_color, FeHelpers.g_service_area_fixed_color,
            StringTable.Get(201), StringTable.Get(206), 5, "Fix Wheel");
        m_rep_buttonWheels.SetButtonBitmaps("white_pixel", "white_pixel");
        m_rep_buttonWheels.SetSize(rep_pcnt_width, rep_height);
        m_rep_buttonWheels.SetAnchor(FeAnchor.TopCenter);
        m_rep_buttonWheels.SetOrigin(25, 25);
        m_rep_buttonWheels.SetPosition(rep_xpos, (float)rep_ypos);
        m_rep_buttonWheels.SetPriority(11);
        m_rep_buttonWheels.SetButtonColorNormal(FeHelpers.g_fe_repair_button_background_off);
        m_rep_buttonWheels.SetButtonColorHighlighted(FeHelpers.g_fe_repair_button_background_on);
        m_rep_buttonWheels.SetTextColorNormal(FeHelpers.g_text_color_inactive);
        m_rep_buttonWheels.SetTextColorHighlighted(FeHelpers.g_text_color_touched);
        m_rep_buttonWheels.SetEventId((uint)EventId.Repairs_Desc_Wheels);
        m_rep_buttonWheels.SetRepairEventId((uint)EventId.Repairs_Wheels);

        m_descriptionName = new FeStaticText(m_screen);
        m_descriptionName.SetText(209, false);
        // The description heading sits 30 below the tab bar, level with the top of the repair
        // column.
        m_descriptionName.SetPosition(margin, rep_general_yPos + 30f + button_height);
        m_descriptionName.SetAnchor(FeAnchor.TopLeft);
        m_descriptionName.SetColor(FeHelpers.g_text_color_description);
        m_descriptionName.SetTextSize(desc_fontsize);
        m_descriptionName.SetPriority(15);

        int desc_priority = (int) 60;
        // Uses a named font and a 540 width with multi-line wrapping, so long repair descriptions
        // written by OnFeEvent wrap inside the left column.
        m_descriptionName2 = new FeStaticText(m_screen,"HelveticaRegular");
        m_descriptionName2.SetText(StringTable.Get(207));
        m_descriptionName2.SetPosition(m_descriptionName.GetPosition().x, m_descriptionName.GetPosition().y + 50);
        m_descriptionName2.SetAnchor(m_descriptionName.GetAnchor());
        m_descriptionName2.SetColor(FeHelpers.g_text_color_description);
        m_descriptionName2.SetTextSize(desc_fontsize);
        m_descriptionName2.SetPriority(desc_priority);
        m_descriptionName2.SetWidth(540);
        m_descriptionName2.SetMultiLine(true);

        //Time required to repair.
        m_repairTimeName = new FeStaticText(m_screen);
        m_repairTimeName.SetText(208, false);
        // Places the repair time label in the lower part of the info band, 110 above the band's
        // half-height offset from its position. It also takes the band's anchor so both move
        // together.
        m_repairTimeName.SetPosition(margin, m_repairInfoBox.GetPosition().y + m_repairInfoBox.GetSize().y * 0.5f - 110);
        m_repairTimeName.SetAnchor(m_repairInfoBox.GetAnchor());
        m_repairTimeName.SetColor(FeHelpers.g_text_color_description);
        m_repairTimeName.SetTextSize(44 * fRatio);
        m_repairTimeName.SetPriority(15);

        //Displays the calculated time for repair.
        m_repairTimeName2 = new FeStaticText(m_screen);
        // Placeholder text shown only until the first Update call replaces it with the formatted
        // repair time.
        m_repairTimeName2.SetText("00:00.00");
        m_repairTimeName2.SetPosition(m_repairTimeName.GetPosition().x, m_repairTimeName.GetPosition().y + 40);
        m_repairTimeName2.SetAnchor(m_repairTimeName.GetAnchor());
        m_repairTimeName2.SetColor(FeHelpers.g_text_color_description);
        m_repairTimeName2.SetTextSize(desc_fontsize);
        m_repairTimeName2.SetPriority(15);

        m_verticalDividerRepair = new FeElement(m_screen);
        m_verticalDividerRepair.SetAnchor(FeAnchor.TopLeft);
        m_verticalDividerRepair.SetSize(text_size, m_repairInfoBox.GetSize().y * 0.85f - 16);
        // The divider is drawn 632 right of the description text (540 wide), leaving a gap before
        // the repair buttons. It starts 16 below the tab bar.
        m_verticalDividerRepair.SetPosition(m_descriptionName2.GetPosition().x + 600 + 32, rep_general_yPos + button_height + 16);
        m_verticalDividerRepair.SetBitmap("white_pixel");
        m_verticalDividerRepair.SetColor(FeHelpers.g_text_color_description);
        m_verticalDividerRepair.SetPriority(100);

        // Groups the repair contents so the tab manager can show or hide them together; the tab's
        // own header button is attached further down.
        FeTab our_repair_tab = new FeTab(m_screen);
        our_repair_tab.SetPriority(10);
        our_repair_tab.AddElement(m_rep_buttonEngine);
        our_repair_tab.AddElement(m_rep_buttonSuspension);
        our_repair_tab.AddElement(m_rep_buttonBodywork);
        our_repair_tab.AddElement(m_rep_buttonWheels);
        our_repair_tab.AddElement(m_descriptionName);
        our_repair_tab.AddElement(m_descriptionName2);
        our_repair_tab.AddElement(m_repairTimeName);
        our_repair_tab.AddElement(m_repairTimeName2);
        our_repair_tab.AddElement(m_verticalDividerRepair);

        //Big Tab buttons.
        float button_width = (m_screen.GetWidth() / 2) - (margin * 2);

        m_tabBackground = new FeElement(m_screen);
        m_tabBackground.SetAnchor(FeAnchor.TopLeft);
        m_tabBackground.SetSize(m_screen.GetWidth(), button_height);
        m_tabBackground.SetPosition(0, rep_general_yPos);
        m_tabBackground.SetBitmap("white_pixel");
        m_tabBackground.SetColor(FeHelpers.g_fe_background_serv_area);
        m_tabBackground.SetPriority(6);

        // The repair header starts at the screen midpoint plus one margin, which is 1020,
        // mirroring the stage header at 60.
        float current_x_pos = m_screen.GetWidth() * 0.5f;
        current_x_pos += margin;

        FeTab our_stage_buttons = new FeTab(m_screen);
        our_stage_buttons.SetPriority(10);
        our_stage_buttons.SetButton(margin, rep_general_yPos, button_width, button_height, StringTable.Get(153), 80, !m_car_setup_activate, (uint)EventId.Stage_Tab);

        our_repair_tab.SetButton(current_x_pos, rep_general_yPos, button_width, button_height, StringTable.Get(155), 80, !m_car_setup_activate, (uint)EventId.Repairs_Tab);

        FeTab our_setup_tab = new FeTab(m_screen);
        our_setup_tab.SetPriority(10);

        // All setup controls are built only when the flag is set. Every later use of these fields,
        // in OnFeEvent and OnLeave, depends on that same flag.
        if (m_car_setup_activate)
        {
            m_tyre_setup_button = new FeButton(m_screen);
            m_tyre_setup_button.SetButtonBitmaps("button_tryes_off", "button_tryes_on");            
            // The four category buttons are 280 wide and spaced 320 apart, at 60, 380, 700 and
            // 1020, with the assist button at 1340. All of them sit 20 below the info band's
            // position.
            m_tyre_setup_button.SetPosition(60, m_repairInfoBox.GetPosition().y + 20f);
            m_tyre_setup_button.SetSize(280, 280);
            m_tyre_setup_button.SetButtonColorNormal(FeHelpers.g_button_inactive);
            m_tyre_setup_button.SetButtonColorHighlighted(FeHelpers.g_button_touched);
            // Setup controls are given one priority level above the info band so they draw over
            // it.
            m_tyre_setup_button.SetPriority(m_repairInfoBox.GetPriority() + 1);
            m_tyre_setup_button.SetText(StringTable.Get(173));
            m_tyre_setup_button.SetEventId((uint)EventId.CarSetup_Tyres);
            m_tyre_setup_button.SetTextAlignment(FeTextAlignment.Center);
            m_tyre_setup_button.SetTextOffsetY(140);
            m_tyre_setup_button.SetTextSize(20);

            m_gear_ratio_setup_button = new FeButton(m_screen);
            m_gear_ratio_setup_button.SetButtonBitmaps("button_gears_off", "button_gears_on");
            m_gear_ratio_setup_button.SetPosition(380, m_repairInfoBox.GetPosition().y + 20f);
            m_gear_ratio_setup_button.SetSize(280, 280);
            m_gear_ratio_setup_button.SetButtonColorNormal(FeHelpers.g_button_inactive);
            m_gear_ratio_setup_button.SetButtonColorHighlighted(FeHelpers.g_button_touched);
            m_gear_ratio_setup_button.SetPriority(m_repairInfoBox.GetPriority() + 1);
            m_gear_ratio_setup_button.SetText(StringTable.Get(181));
            m_gear_ratio_setup_button.SetEventId((uint)EventId.CarSetup_GearRatio);
            m_gear_ratio_setup_button.SetTextAlignment(FeTextAlignment.Center);
            m_gear_ratio_setup_button.SetTextOffsetY(140);
            m_gear_ratio_setup_button.SetTextSize(20);

            m_suspension_setup_button = new FeButton(m_screen);
            m_suspension_setup_button.SetButtonBitmaps("button_susp_off", "button_susp_on");
            m_suspension_setup_button.SetPosition(700, m_repairInfoBox.GetPosition().y + 20f);
            m_suspension_setup_button.SetSize(280, 280);
            m_suspension_setup_button.SetButtonColorNormal(FeHelpers.g_button_inactive);
            m_suspension_setup_button.SetButtonColorHighlighted(FeHelpers.g_button_touched);
            m_suspension_setup_button.SetPriority(m_repairInfoBox.GetPriority() + 1);
            m_suspension_setup_button.SetText(StringTable.Get(185));
            m_suspension_setup_button.SetEventId((uint)EventId.CarSetup_Suspension);
            m_suspension_setup_button.SetTextAlignment(FeTextAlignment.Center);
            m_suspension_setup_button.SetTextOffsetY(140);
            m_suspension_setup_button.SetTextSize(20);

            m_brake_bias_setup_button = new FeButton(m_screen);
            m_brake_bias_setup_button.SetButtonBitmaps("button_brakes_off", "button_brakes_on");
            m_brake_bias_setup_button.SetPosition(1020, m_repairInfoBox.GetPosition().y + 20f);
            m_brake_bias_setup_button.SetSize(280, 280);
            m_brake_bias_setup_button.SetButtonColorNormal(FeHelpers.g_button_inactive);
            m_brake_bias_setup_button.SetButtonColorHighlighted(FeHelpers.g_button_touched);
            m_brake_bias_setup_button.SetPriority(m_repairInfoBox.GetPriority() + 1);
            m_brake_bias_setup_button.SetText(StringTable.Get(189));
            m_brake_bias_setup_button.SetEventId((uint)EventId.CarSetup_BrakeBias);
            m_brake_bias_setup_button.SetTextAlignment(FeTextAlignment.Center);
            m_brake_bias_setup_button.SetTextOffsetY(140);
            m_brake_bias_setup_button.SetTextSize(20);

            m_assist_setup_button = new FeButton(m_screen);
            m_assist_setup_button.SetButtonBitmaps("button_setup_off", "button_setup_on");
            m_assist_setup_button.SetPosition(1340, m_repairInfoBox.GetPosition().y + 20f);
            m_assist_setup_button.SetSize(356, 178);
            m_assist_setup_button.SetButtonColorNormal(FeHelpers.g_button_inactive);
            m_assist_setup_button.SetButtonColorHighlighted(FeHelpers.g_button_touched);
            m_assist_setup_button.SetPriority(m_repairInfoBox.GetPriority() + 1);
            m_assist_setup_button.SetText("setup assist ST");
            m_assist_setup_button.SetTextAlignment(FeTextAlignment.Center);
            m_assist_setup_button.SetTextSize(20);

            m_prev_setup_button = new FeButton(m_screen);
            m_prev_setup_button.SetButtonBitmaps("steer_l", "steer_l");
            // The previous and next arrows sit in a second row, 20 below the 280-high category
            // buttons.
            m_prev_setup_button.SetPosition(60, m_repairInfoBox.GetPosition().y + 20f + 280 + 20);
            m_prev_setup_button.SetSize(250, 250);
            m_prev_setup_button.SetButtonColorNormal(FeHelpers.g_button_inactive);
            m_prev_setup_button.SetButtonColorHighlighted(FeHelpers.g_button_touched);
            m_prev_setup_button.SetPriority(m_repairInfoBox.GetPriority() + 1);
            m_prev_setup_button.SetText(StringTable.Get(193));
            m_prev_setup_button.SetTextAlignment(FeTextAlignment.Center);
            m_prev_setup_button.SetEventId((uint)EventId.CarSetup_Previous);
            m_prev_setup_button.SetTextSize(20);

            m_next_setup_button = new FeButton(m_screen);
            m_next_setup_button.SetButtonBitmaps("steer_r", "steer_r");
            // Right-aligns the next arrow. With the band 1920 wide, x is 40 + 1920 - 250 - 20 =
            // 1690.
            m_next_setup_button.SetPosition(40 + m_repairInfoBox.GetSize().x - 250 - 20, m_repairInfoBox.GetPosition().y + 20f + 280 + 20);
            m_next_setup_button.SetSize(250, 250);
            m_next_setup_button.SetButtonColorNormal(FeHelpers.g_button_inactive);
            m_next_setup_button.SetButtonColorHighlighted(FeHelpers.g_button_touched);
            m_next_setup_button.SetPriority(m_repairInfoBox.GetPriority() + 1);
            m_next_setup_button.SetText("setup assist ST");
            m_next_setup_button.SetTextAlignment(FeTextAlignment.Center);
            m_next_setup_button.SetEventId((uint)EventId.CarSetup_Next);
            m_next_setup_button.SetTextSize(20);

            m_car_setup_desc = new FeStaticText(m_screen);
            m_car_setup_desc.SetText("Press a button above to setup you car.");
            // Placed 80 below the arrows' top edge. OnFeEvent rewrites this text with the selected
            // category and its current value.
            m_car_setup_desc.SetPosition(50, m_next_setup_button.GetPosition().y + 80);
            m_car_setup_desc.SetAnchor(FeAnchor.TopCenter);
            m_car_setup_desc.SetColor(Color.white);
            m_car_setup_desc.SetTextAlignment(FeTextAlignment.Center);
            m_car_setup_desc.SetTextSize(desc_fontsize);
            m_car_setup_desc.SetPriority(12);

            // The setup tab gets its own fixed-position header, 601 wide starting at 659, rather
            // than the two half-width headers computed above.
            our_setup_tab.SetButton(659f, rep_general_yPos, 601f, button_height, StringTable.Get(154), 80, false, (uint)EventId.CarSetup_Tab);
            our_setup_tab.AddElement(m_tyre_setup_button);
            our_setup_tab.AddElement(m_gear_ratio_setup_button);
            our_setup_tab.AddElement(m_suspension_setup_button);
            our_setup_tab.AddElement(m_brake_bias_setup_button);
            our_setup_tab.AddElement(m_assist_setup_button);
            our_setup_tab.AddElement(m_prev_setup_button);
            our_setup_tab.AddElement(m_next_setup_button);
            our_setup_tab.AddElement(m_car_setup_desc);
        }

        // Stage Tab
        TrackManager.track_type[] subset_array = GameManager.GetTrackSubsetList();
        int num_tracks = subset_array.Length;
        // Single-stage mode always previews exactly the current stage.
        if (GameManager.GetCurrentGameMode() == GameManager.Mode_type.MODE_SINGLE_STAGE)
        {
            num_tracks = 1;
        }
        else // show at most two upcoming stages
        {
            // Counts the stages remaining from the current index and caps the preview at two. With
            // 5 stages and index 3 this gives min(2,2)=2, and at index 4 it gives 1.
            num_tracks = Mathf.Min(num_tracks - GameManager.GetSubsetTrackId(), 2);
        }

        // The divider separates two side-by-side previews, so it is only needed when there are
        // exactly two.
        if (num_tracks == 2)
        {
            m_verticalDivider = new FeElement(m_screen);
            m_verticalDivider.SetAnchor(FeAnchor.TopCenter);
            m_verticalDivider.SetSize(text_size, m_repairInfoBox.GetSize().y * 0.85f - 16);
            // Under the TopCenter anchor an x of -3 (half the 6 width) centres the line on the
            // screen midpoint.
            m_verticalDivider.SetPosition(-text_size * 0.5f, rep_general_yPos + button_height + 16);
            m_verticalDivider.SetBitmap("white_pixel");
            m_verticalDivider.SetColor(FeHelpers.g_text_color_description);
            m_verticalDivider.SetPriority(30);
        }
        
        // All four arrays share num_tracks as their length. OnLeave relies on this when it walks
        // them using the header array's length.
        m_stageGraphic = new FeElement[num_tracks];
        m_stageInfoHeaderText = new FeStaticText[num_tracks];
        m_stageDistance = new FeStaticText[num_tracks];
        m_stageSurfaceDescription = new FeStaticText[num_tracks];

        // Base index into both subset_array and the string table. Element first_track+i must exist
        // for every i below num_tracks.
        int first_track = GameManager.GetSubsetTrackId();
        float left_offset = 40;     // x position relative to pos_x
        float pos_x = 0;

        float pos_y = 438 * fRatio;
        int priority_header = 40;

        //distance
        float pos_y2 = 90 * fRatio;
        int priority_asset_text = 60;
        float image_original_x = 922;
        float image_original_y = 646;

        // Although named like a method, this is a local anchor. It is TopLeft for the first
        // preview and TopCenter for any second preview, so identical offsets place the second
        // stage relative to the screen centre.
        FeAnchor GetTextAlignment = FeAnchor.TopLeft;
        for (int i = 0; i < num_tracks; i++)
        {
            // Column width per preview, taken from the screen width less 80. For example, 1840/2 =
            // 920 with two stages and 1840 with one.
            pos_x = (width / num_tracks);
            // Distance text is raised from the band's bottom by three description lines, one
            // distance line and 60. At fRatio 0.75 that is 112.5 + 67.5 + 60 = 240.
            float distance_offset_y = desc_fontsize * 3 + pos_y2 + 60;
            float header_text_size = 140;

            float pos_x3 = left_offset;

            //Stage information 
            m_stageInfoHeaderText[i] = new FeStaticText(m_screen);
            // Stage header strings are consecutive table entries starting at 478, indexed by the
            // stage's position in the subset.
            m_stageInfoHeaderText[i].SetText(StringTable.Get(478 + first_track + i));
            // Both headers share these offsets, (70, 470*fRatio), and are told apart only by their
            // anchor.
            m_stageInfoHeaderText[i].SetPosition(left_offset + 30, pos_y + 32 * fRatio);
            m_stageInfoHeaderText[i].SetAnchor(GetTextAlignment);
            m_stageInfoHeaderText[i].SetColor(FeHelpers.g_text_color_description);
            m_stageInfoHeaderText[i].SetTextSize(header_text_size);
            m_stageInfoHeaderText[i].SetPriority(priority_header);

            //Graphic
            string name = "button_" + TrackManager.GetTrackFeAssettName(subset_array[first_track + i]);
            float size_banner_y = (m_repairInfoBox.GetSize().y*0.8f);
            // Keeps the 922:646 proportions of the source image while fitting 80 percent of the
            // band height. For example, 551.68 high gives about 787 wide.
            float size_banner_x = image_original_x * (size_banner_y / image_original_y);
            m_stageGraphic[i] = new FeElement(m_screen);
            m_stageGraphic[i].SetPriority(priority_asset_text);
            m_stageGraphic[i].SetSize(size_banner_x, size_banner_y);
            // Under the LeftMiddle or Center anchor, a y of -0.45 times the height lifts the image
            // so it sits mostly above the anchor line.
            m_stageGraphic[i].SetPosition(left_offset - 40, -size_banner_y * 0.45f);
            if (GetTextAlignment == FeAnchor.TopLeft)
                m_stageGraphic[i].SetAnchor(FeAnchor.LeftMiddle);
            else
                m_stageGraphic[i].SetAnchor(FeAnchor.Center);
            m_stageGraphic[i].SetBitmap(name);

            // Text starts 360 left of the column's right edge, plus the 40 left offset. That gives
            // x 600 with two stages or 1520 with one.
            pos_x3 += (pos_x - 360);
            //distance
            m_stageDistance[i] = new FeStaticText(m_screen);
            int distance_id = TrackManager.getTrackDistanceId(subset_array[first_track + i]);
            // Appends table string 164 to the stage's distance string.
            m_stageDistance[i].SetText(StringTable.Get(distance_id) + StringTable.Get(164));
            m_stageDistance[i].SetPosition(pos_x3, pos_y + m_repairInfoBox.GetHeight() - distance_offset_y);
            m_stageDistance[i].SetAnchor(GetTextAlignment);
            m_stageDistance[i].SetColor(FeHelpers.g_text_color_description);
            m_stageDistance[i].SetTextSize(pos_y2);
            m_stageDistance[i].SetPriority(priority_header);
            m_stageDistance[i].SetTextAlignment(FeTextAlignment.TopLeft);
            //surface text
            m_stageSurfaceDescription[i] = new FeStaticText(m_screen);
            // The loop below removes every comma after the first character. It also inserts a line
            // break before the first digit that follows a space, and that flag then resets until
            // the next space.
            string StrText = StringTable.Get(TrackManager.getTrackSurfaceDescriptionId(subset_array[first_track + i]));
            bool after_space = false;
            // Example: "Gravel 60, Tarmac 40" becomes "Gravel \n60 Tarmac \n40". Letters between
            // the space and the digit keep the flag set.
            for (int a = 1; a < StrText.Length; ++a)
            {
                if (StrText[a] == ' ')
                {
                    after_space = true;
                }
                else if (StrText[a] == ',')
                {
                    // Removing a character shifts the rest left, so the index steps back to
                    // re-examine the character that moved into this slot.
                    StrText = StrText.Remove(a, 1);
                    --a;
                }
                else if (after_space && StrText[a] >= '0' && StrText[a] <= '9')
                {
                    // After the insert, the loop's increment lands on the digit again, and the
                    // cleared flag stops a second break from being inserted there.
                    StrText = StrText.Insert(a, "\n");
                    after_space = false;
                }
            }
            m_stageSurfaceDescription[i].SetText(StrText);
            // Surface text hangs 10*fRatio below the bottom of the distance line, in the same
            // column.
            m_stageSurfaceDescription[i].SetPosition(pos_x3, m_stageDistance[i].GetPosition().y + pos_y2 + 10 * fRatio);
            m_stageSurfaceDescription[i].SetAnchor(GetTextAlignment);
            m_stageSurfaceDescription[i].SetColor(FeHelpers.g_text_color_description);
            m_stageSurfaceDescription[i].SetTextSize(desc_fontsize);
            m_stageSurfaceDescription[i].SetPriority(priority_header);
            m_stageSurfaceDescription[i].SetTextAlignment(FeTextAlignment.TopLeft);
            m_stageSurfaceDescription[i].SetMultiLine(true);
            m_stageSurfaceDescription[i].SetWidth(330);

            // Every preview after the first is laid out relative to the screen centre instead of
            // the left edge.
            GetTextAlignment = FeAnchor.TopCenter;
        }

        for (int i = 0; i < num_tracks; i++)
        {
            our_stage_buttons.AddElement(m_stageInfoHeaderText[i]);
            our_stage_buttons.AddElement(m_stageGraphic[i]);
            our_stage_buttons.AddElement(m_stageDistance[i]);
            our_stage_buttons.AddElement(m_stageSurfaceDescription[i]);
        }

        if (num_tracks == 2)
            our_stage_buttons.AddElement(m_verticalDivider);

        //Tab contents all done, so create and tab manager and register the tabs with it.
        m_tab_manager = new FeTabManager(m_screen);
        m_tab_manager.AddTab(our_stage_buttons);
        m_tab_manager.AddTab(our_repair_tab);

        if (m_car_setup_activate)
        {
            m_tab_manager.AddTab(our_setup_tab);
            our_setup_tab.SetVisible(m_car_setup_activate);
        }

        //To create the top bar.
        m_bottomBar = new FeBottomBar();

        // The top bar must be created before it is updated and before its quit button and event
        // are configured.
        FeHelpers.CreateTopBar();

        FeHelpers.UpdateTopBar();

        FeHelpers.ShowTopBarQuitButton(true);

        // Routes the top-left quit button back into OnFeEvent as EventId.Quit.
        FeHelpers.SetTopLeftIdEvent(this, (uint)EventId.Quit);
        m_bottomBar.EnableProceedButton(this, (uint) EventId.Proceed);

        m_bottomBar.SetHelpText(StringTable.Get(484));

        // Called before CheckDamage, so the colours reflect the repair time budget rather than the
        // damage values.
        CheckRepairColours();

        //Use the damage to work out which tab to show.
        if (CheckDamage())
        {
            m_tab_manager.ActivateTab(1);
        }
        else
        {
            m_tab_manager.ActivateTab(0);
        }
        // Cleared on entry and set only when a repair button is pressed, so it records whether a
        // repair was attempted during this visit.
        RaceManager.m_RepairProceed = false;
    }

    public override void OnLeave()
    {
#region Analytics

        // Passes true unless the car is damaged and repair time remains. CheckDamage runs here
        // again and rewrites the button damage values just before they are deleted.
        AnalyticsReporter.NoteRepairs(!(CheckDamage() && (RaceManager.GetRepairTime() > 0 ))); 

#endregion


        // Must mirror the same branch in OnEnter, since these fields are only assigned when the
        // flag was set.
        if (m_car_setup_activate)
        {
            m_car_setup_desc.Delete();

            m_tyre_setup_button.Delete();
            m_gear_ratio_setup_button.Delete();
            m_suspension_setup_button.Delete();
            m_brake_bias_setup_button.Delete();
            m_assist_setup_button.Delete();

            m_prev_setup_button.Delete();
            m_next_setup_button.Delete();
        }

        m_rep_buttonEngine.Delete();
        m_rep_buttonSuspension.Delete();
        m_rep_buttonBodywork.Delete();
        m_rep_buttonWheels.Delete();

        m_trackName.Delete();
        m_stageName.Delete();
        m_repairInfoBox.Delete();
        m_background.Delete();
        m_descriptionName.Delete();
        m_descriptionName2.Delete();
        m_repairTimeName.Delete();
        m_repairTimeName2.Delete();
        m_tab_manager.Delete();
        m_bottomBar.Delete();
        m_screen.Delete();

        // All four arrays share one length, so the header array's length bounds each of them.
        for (int i = 0; i < m_stageInfoHeaderText.Length; ++i)
        {
            m_stageGraphic[i].Delete();
            m_stageInfoHeaderText[i].Delete();
            m_stageDistance[i].Delete();
            m_stageSurfaceDescription[i].Delete();
        }
        // The divider is only created when two stages are shown.
        if(m_verticalDivider !=null)
        {
            m_verticalDivider.Delete();
            // Cleared because OnEnter only reassigns the divider for two-stage previews; a later
            // one-stage visit would otherwise delete the old element a second time.
            m_verticalDivider = null;
        }
    }

    public override void Update(float deltaTime)
    {
        // Guards against Update running before OnEnter has created the text.
        if (m_repairTimeName2 != null)
        {
            // Read every frame, so the display follows repairs made in OnFeEvent without any
            // explicit refresh.
            int repairTimeInMs = RaceManager.GetRepairTime();
            m_repairTimeName2.SetText(FeHelpers.ConvertToTime(repairTimeInMs));
        }

        //Visual stuff on the top bar.
        FeHelpers.UpdateTopBar();
    }

    public void OnFeEvent(uint id)
    {
        // Fetched on every event. Damage can be null, and every repair case checks for that before
        // using it.
        Damage m_currentDamage = RaceManager.m_currentDamage;

        switch ((EventId)id)
        {
            // The screen is unregistered before the game flow changes, so no further events reach
            // this object.
            case EventId.Quit:
                FeHelpers.UnregisterScreen(this);
                GameManager.QuitFlow();
                break;
            // Each tab header also swaps the bottom bar help text to match the tab being opened.
            case EventId.Stage_Tab:
                m_bottomBar.SetHelpText(StringTable.Get(484));
                m_tab_manager.ActivateTab(0);
                break;
            // Index 2 only exists when the setup tab was added, which happens only when
            // m_car_setup_activate is set.
            case EventId.CarSetup_Tab:
                m_tab_manager.ActivateTab(2);
                break;
            case EventId.Repairs_Tab:
                m_bottomBar.SetHelpText(StringTable.Get(197));
                m_tab_manager.ActivateTab(1);
                break;
            
            case EventId.Repairs_Engine:
                // Repairs only when damage data exists, RaceManager accepts the button's cost and
                // that part is not already fully repaired. Otherwise only the description and
                // colours below are refreshed.
                if (m_currentDamage != null && RaceManager.CanRepair(m_rep_buttonEngine.GetRepairCost()) && !m_rep_buttonEngine.IsFullyRepaired())
                {
                    // The part is repaired first, then the button is refreshed from the new damage
                    // value, and only then is the cost charged to RaceManager.
                    m_currentDamage.RepairEngineTransmission();
                    m_rep_buttonEngine.SetDamage(m_currentDamage.GetEngineTransmissionDamage());
                    RaceManager.Repair(m_rep_buttonEngine.GetRepairCost());
                }

                // The description is shown whether or not the repair went ahead, so pressing a
                // repair button also selects it for the text panel.
                m_descriptionName2.SetText(m_rep_buttonEngine.GetDescription());

                // Charging the cost may have used up the repair time, so the colour scheme is
                // rechecked after each press.
                CheckRepairColours();
                // Set on every press of a repair button, even when the guard above blocked the
                // repair.
                RaceManager.m_RepairProceed = true;
                // Clears three VisualDamage values after an engine repair; the suspension and
                // bodywork cases do the same.
                VisualDamage.BonnetInfo = 0;
                VisualDamage.BumperInfo = 0;
                VisualDamage.SpoilerInfo = 0;
                
                break;
            case EventId.Repairs_Suspension:
                if (m_currentDamage != null && RaceManager.CanRepair(m_rep_buttonSuspension.GetRepairCost()) && !m_rep_buttonSuspension.IsFullyRepaired())
                {
                    m_currentDamage.RepairSuspension();
                    m_rep_buttonSuspension.SetDamage(m_currentDamage.GetSuspensionDamage());
                    RaceManager.Repair(m_rep_buttonSuspension.GetRepairCost());
                }

                m_descriptionName2.SetText(m_rep_buttonSuspension.GetDescription());

                CheckRepairColours();
                RaceManager.m_RepairProceed = true;
                VisualDamage.BonnetInfo = 0;
                VisualDamage.BumperInfo = 0;
                VisualDamage.SpoilerInfo = 0;
                break;
            
            case EventId.Repairs_Bodywork:
                if (m_currentDamage != null && RaceManager.CanRepair(m_rep_buttonBodywork.GetRepairCost()) && !m_rep_buttonBodywork.IsFullyRepaired())
                {
                    m_currentDamage.RepairBodyWork();
                    m_rep_buttonBodywork.SetDamage(m_currentDamage.GetBodyWorkDamage());
                    RaceManager.Repair(m_rep_buttonBodywork.GetRepairCost());
                }

                m_descriptionName2.SetText(m_rep_buttonBodywork.GetDescription());

                CheckRepairColours();
                RaceManager.m_RepairProceed = true;
                VisualDamage.BonnetInfo = 0;
                VisualDamage.BumperInfo = 0;
                VisualDamage.SpoilerInfo = 0;
                break;
            
            case EventId.Repairs_Wheels:
                // Same guard and order as the engine case, but this case leaves the VisualDamage
                // values unchanged.
                if (m_currentDamage != null && RaceManager.CanRepair(m_rep_buttonWheels.GetRepairCost()) && !m_rep_buttonWheels.IsFullyRepaired())
                {
                    m_currentDamage.RepairWheelsTyres();
                    m_rep_buttonWheels.SetDamage(m_currentDamage.GetWheelsTyresDamage());
                    RaceManager.Repair(m_rep_buttonWheels.GetRepairCost());
                }
             
                m_descriptionName2.SetText(m_rep_buttonWheels.GetDescription());
                
                CheckRepairColours();
                RaceManager.m_RepairProceed = true;
                break;
            
            // The description events, whose ids are set on the repair buttons via SetEventId, only
            // change the text panel and never repair anything.
            case EventId.Repairs_Desc_Engine:
                m_descriptionName2.SetText(m_rep_buttonEngine.GetDescription());
                break;
            case EventId.Repairs_Desc_Suspension:
                m_descriptionName2.SetText(m_rep_buttonSuspension.GetDescription());
                break;
            case EventId.Repairs_Desc_Bodywork:
                m_descriptionName2.SetText(m_rep_buttonBodywork.GetDescription());
                break;
            case EventId.Repairs_Desc_Wheels:
                m_descriptionName2.SetText(m_rep_buttonWheels.GetDescription());
                break;

            // Unregisters before advancing so that no event from this screen is handled after the
            // flow moves on.
            case EventId.Proceed:
                FeHelpers.UnregisterScreen(this);
                GameManager.NextStep();
                break;

            // Each category event records the choice for later previous and next presses. It shows
            // the current value and labels the arrows with CarSetup's adjacent option strings.
            case EventId.CarSetup_BrakeBias:
                m_current_car_setup = car_setup_type.OPT_BRAKES;
                m_car_setup_desc.SetText(StringTable.Get(189) + " : " + CarSetup.GetBrakeBiasSetupString());
                m_next_setup_button.SetText(CarSetup.GetBrakeBiasNextString());
                m_prev_setup_button.SetText(CarSetup.GetBrakeBiasPrevString());
                break;
            
            case EventId.CarSetup_Suspension:
                m_current_car_setup = car_setup_type.OPT_SUSPENSION;
                m_car_setup_desc.SetText(StringTable.Get(185) + " : " + CarSetup.GetSuspensionSetupString());
                m_next_setup_button.SetText(CarSetup.GetSuspensionNextString());
                m_prev_setup_button.SetText(CarSetup.GetSuspensionPrevString());
                break;
            
            case EventId.CarSetup_GearRatio:
                m_current_car_setup = car_setup_type.OPT_GEARS;
                m_car_setup_desc.SetText(StringTable.Get(181) + " : " + CarSetup.GetGearRatioSetupString());
                m_next_setup_button.SetText(CarSetup.GetGearRatioNextString());
                m_prev_setup_button.SetText(CarSetup.GetGearRatioPrevString());
                break;
            
            case EventId.CarSetup_Tyres:
                m_current_car_setup = car_setup_type.OPT_TYRES;
                m_car_setup_desc.SetText(StringTable.Get(173) + " : " + CarSetup.GetCurrentTyreSetupString());
                m_next_setup_button.SetText(CarSetup.GetTyreNextString());
                m_prev_setup_button.SetText(CarSetup.GetTyrePrevString());
                break;
            
            // Changes the stored setting for the last chosen category and redraws only the
            // description. The arrow labels keep the text written when the category was selected.
            case EventId.CarSetup_Previous:
                switch (m_current_car_setup)
                {
                    case car_setup_type.OPT_BRAKES:
                        CarSetup.SetPreviousBrakeBiasSetup();
                        m_car_setup_desc.SetText(StringTable.Get(189) + " : " + CarSetup.GetBrakeBiasSetupString());
                        break;
                    
                    case car_setup_type.OPT_SUSPENSION:
                        CarSetup.SetPreviousSuspensionSetup();
                        m_car_setup_desc.SetText(StringTable.Get(185) + " : " + CarSetup.GetSuspensionSetupString());
                        break;
                    
                    case car_setup_type.OPT_GEARS:
                        CarSetup.SetPreviousGearRatioSetup();
                        m_car_setup_desc.SetText(StringTable.Get(181) + " : " + CarSetup.GetGearRatioSetupString());
                        break;
                    
                    case car_setup_type.OPT_TYRES:
                        CarSetup.SetPreviousTyreSetup();
                        m_car_setup_desc.SetText(StringTable.Get(173) + " : " + CarSetup.GetCurrentTyreSetupString());
                        break;
                    
                    // Reached only if m_current_car_setup holds a value outside the four real
                    // options, such as OPT_TOTAL.
                    default:
                        DebugLite.LogError("CarSetup: Error selecting option in Car Setup.");
                        break;
                }
                break;
            
            // Mirror of the previous case, stepping each setting forward instead of backward.
            case EventId.CarSetup_Next:
                switch (m_current_car_setup)
                {
                    case car_setup_type.OPT_BRAKES:
                        CarSetup.SetNextBrakeBiasSetup();
                        m_car_setup_desc.SetText(StringTable.Get(189) + " : " + CarSetup.GetBrakeBiasSetupString());
                        break;
                    
                    case car_setup_type.OPT_SUSPENSION:
                        CarSetup.SetNextSuspensionSetup();
                        m_car_setup_desc.SetText(StringTable.Get(185) + " : " + CarSetup.GetSuspensionSetupString());
                        break;
                    
                    case car_setup_type.OPT_GEARS:
                        CarSetup.SetNextGearRatioSetup();
                        m_car_setup_desc.SetText(StringTable.Get(181) + " : " + CarSetup.GetGearRatioSetupString());
                        break;
                    
                    case car_setup_type.OPT_TYRES:
                        CarSetup.SetNextTyreSetup();
                        m_car_setup_desc.SetText(StringTable.Get(173) + " : " + CarSetup.GetCurrentTyreSetupString());
                        break;
                    
                    default:
                        DebugLite.LogError("CarSetup: Error selecting option in Car Setup.");
                        break;
                }
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Applies a colour scheme from the repair time alone: time at or below zero turns the time
    /// text and the repair buttons red, and any positive time uses the normal colours.
    /// </summary>
    public void CheckRepairColours()
    {
        // Keeps the old scheme so the switch below runs only on a change. Because the field starts
        // at GREEN_STATE, a first call with positive time leaves the default colours untouched.
        repair_state_type current_state = m_current_state;

        if (RaceManager.GetRepairTime() <= 0)
        {
            //Repair costs more than we have...
            m_current_state = repair_state_type.RED_STATE;
        }
        else
        {
            m_current_state = repair_state_type.GREEN_STATE;
        }

        // Skipping unchanged states means the many setColor calls run once per transition, not on
        // every repair press.
        if (current_state != m_current_state)
        {
            switch (m_current_state)
            {
                case repair_state_type.GREEN_STATE:
                    
                    m_repairTimeName.SetColor(FeHelpers.g_text_white);
                    m_repairTimeName2.SetColor(FeHelpers.g_text_white);
                    

                    m_rep_buttonEngine.setRepairTextColor(FeHelpers.g_text_black, FeHelpers.g_text_black);
                    m_rep_buttonSuspension.setRepairTextColor(FeHelpers.g_text_black, FeHelpers.g_text_black);
                    m_rep_buttonBodywork.setRepairTextColor(FeHelpers.g_text_black, FeHelpers.g_text_black);
                    m_rep_buttonWheels.setRepairTextColor(FeHelpers.g_text_black, FeHelpers.g_text_black);

                    m_rep_buttonEngine.setRepairColor(FeHelpers.g_button_inactive, FeHelpers.g_button_touched);
                    m_rep_buttonSuspension.setRepairColor(FeHelpers.g_button_inactive, FeHelpers.g_button_touched);
                    m_rep_buttonBodywork.setRepairColor(FeHelpers.g_button_inactive, FeHelpers.g_button_touched);
                    m_rep_buttonWheels.setRepairColor(FeHelpers.g_button_inactive, FeHelpers.g_button_touched);
                    break;

                case repair_state_type.RED_STATE:
                    
                    m_repairTimeName.SetColor(FeHelpers.g_text_repair_red);
                    m_repairTimeName2.SetColor(FeHelpers.g_text_repair_red);
                    

                    m_rep_buttonEngine.setRepairTextColor(FeHelpers.g_text_black, FeHelpers.g_text_black);
                    m_rep_buttonSuspension.setRepairTextColor(FeHelpers.g_text_black, FeHelpers.g_text_black);
                    m_rep_buttonBodywork.setRepairTextColor(FeHelpers.g_text_black, FeHelpers.g_text_black);
                    m_rep_buttonWheels.setRepairTextColor(FeHelpers.g_text_black, FeHelpers.g_text_black);

                    m_rep_buttonEngine.setRepairColor(FeHelpers.g_zero_credit_off, FeHelpers.g_zero_credit_on);
                    m_rep_buttonSuspension.setRepairColor(FeHelpers.g_zero_credit_off, FeHelpers.g_zero_credit_on);
                    m_rep_buttonBodywork.setRepairColor(FeHelpers.g_zero_credit_off, FeHelpers.g_zero_credit_on);
                    m_rep_buttonWheels.setRepairColor(FeHelpers.g_zero_credit_off, FeHelpers.g_zero_credit_on);
                    break;

                // No branch assigns any state other than GREEN_STATE or RED_STATE above, so this
                // branch only logs.
                default:
                    DebugLite.LogError("FeRepairScreen: This state should never happen.");
                    break;
            }
        }
    }

    //Check if we have damage, and update repair buttons accordingly.
    private bool CheckDamage()
    {
        // Reads the shared Damage object; each of the four parts is tested against exactly zero.
        Damage m_currentDamage = RaceManager.m_currentDamage;
        bool have_damage = false;
        if (m_currentDamage != null)
        {
            float temp_damage = m_currentDamage.GetEngineTransmissionDamage();
            // Any single nonzero part marks the car as damaged, but all four buttons are still
            // updated.
            if (temp_damage != 0)
            {
                have_damage = true;
            }
            // Each button is given its part's damage here, which is how the repair buttons get
            // their initial state on entry.
            m_rep_buttonEngine.SetDamage(temp_damage);

            temp_damage = m_currentDamage.GetSuspensionDamage();
            if (temp_damage != 0)
            {
                have_damage = true;
            }
            m_rep_buttonSuspension.SetDamage(temp_damage);

            temp_damage = m_currentDamage.GetBodyWorkDamage();
            if (temp_damage != 0)
            {
                have_damage = true;
            }
            m_rep_buttonBodywork.SetDamage(temp_damage);

            temp_damage = m_currentDamage.GetWheelsTyresDamage();
            if (temp_damage != 0)
            {
                have_damage = true;
            }
            m_rep_buttonWheels.SetDamage(temp_damage);
        }
        else
        {
            //For debug purposes
            m_rep_buttonEngine.SetDamage(0);
            // Without damage data every button is shown as undamaged, and the method returns
            // false.
            m_rep_buttonSuspension.SetDamage(0);
            m_rep_buttonBodywork.SetDamage(0);
            m_rep_buttonWheels.SetDamage(0);
        }

        // OnEnter uses this result to pick the opening tab, and OnLeave uses it for the analytics
        // report.
        return have_damage;
    }
}

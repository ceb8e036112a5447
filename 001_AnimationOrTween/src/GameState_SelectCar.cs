/*
 * Runs car selection. OnEnter builds a swipe menu with one button per car in the game manager's
 * current subset, each marked locked or unlocked. It also adds a name header, a description and a
 * hidden lock icon. Update polls the menu's current id and refreshes those elements only when the
 * id changes. Selecting an unlocked car stores its subset id and advances the game manager, while
 * back or Escape steps back; both unregister the screen first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


/**
 * State object to manage Car Selection
 */

public class GameState_SelectCar : GameState, IFeEventListener 
{
    private const string m_lock_str = "_lock";
    private const string m_car_start_str = "button_";
    
    
	/// <summary>
	/// An unlocked car button sends its subset index as event id, so the first four values double
	/// as car indexes 0 to 3. All locked buttons share Locked_Car.
	/// </summary>
	private enum EventId { 
		Car_FOCUS1,
		Car_IMPREZA1,
        Car_LANCER1,
		Car_STRATOS1,
		BackToMainMenu,
        Locked_Car
	};
	
	
	FeScreen m_screen;
	FeBottomBar m_bottomBar;	
	FeBox m_background;
	FeSwipeMenu m_swiper;

	private List<FeSwipeMenuButton> m_button_list = new List<FeSwipeMenuButton>();
	
	FeStaticText m_screenName;
	FeStaticText m_screenName2;
	FeStaticText m_carPerformanceText;
    FeElement m_lockedIcon;

    /// <summary>
    /// Holds one entry per car in the subset, true when the unlock check reports that car locked.
    /// OnEnter fills it and Update reads it by current id.
    /// </summary>
    bool[] m_carLocked;

    /// <summary>
    /// Holds four description ids for ids 0 to 3. The locked table reuses the performance text at
    /// index 0 and has locked-vehicle texts at 1 to 3.
    /// </summary>
    static readonly int[] s_carPerformanceDescriptionTextIds = { (int)StringTable.eStr.LABEL_car_performance_description_0_performance_level_info,
                                                                 (int)StringTable.eStr.LABEL_car_performance_description_1_performance_level_info,
                                                                 (int)StringTable.eStr.LABEL_car_performance_description_2_performance_level_info,
                                                                 (int)StringTable.eStr.LABEL_car_performance_description_3_performance_level_info  };

    static readonly int[] s_carLockedDescriptionTextIds = { (int)StringTable.eStr.LABEL_car_performance_description_0_performance_level_info,
                                                            (int)StringTable.eStr.LABEL_car_performance_description_1_locked_vehicle_info,
                                                            (int)StringTable.eStr.LABEL_car_performance_description_2_locked_vehicle_info,
                                                            (int)StringTable.eStr.LABEL_car_performance_description_3_locked_vehicle_info };

    /// <summary>
    /// OnEnter sets this to -1, so the first Update always refreshes the texts.
    /// </summary>
    int m_prevButtonId;
	FeElement m_swiperBackground;
	
	public override void OnEnter ()
    {

        m_screen=new FeScreen("Art/OSD/cars/cars");
        // Height comes from integer arithmetic: 1920x1080 gives 1080, and 2340x1080 truncates to
        // 886.
        m_screen.SetSize(1920.0f, 1920*Screen.height/Screen.width);
        m_screen.RegisterEventListener(this);
     
        m_background=new FeBox(m_screen);
        m_background.SetSize(m_screen.GetWidth(),m_screen.GetHeight());
        m_background.SetColor(FeHelpers.g_fe_screen_background_colour);
        m_background.SetPriority(1);

		
		// Unlocked cars get opaque white as their first button colour and locked cars get 0.6
		// alpha. Both use 0.5 alpha as the second colour.
		Color focusedColor=new Color(1.0f,1.0f,1.0f,0.6f);
		Color selectedColor=new Color(1.0f,1.0f,1.0f);
        Color invisibleColor = new Color(1f, 1f, 1f, 0.5f);

		m_swiper=new FeSwipeMenu(m_screen,0.35f,0.65f);
		m_swiper.SetAnchor(FeAnchor.TopLeft);
		
        CarManager.car_type[] carTypes = GameManager.GetCarSubsetList();
        int numberOfCars = carTypes.Length;
        m_carLocked = new bool[numberOfCars];
        
        for(uint i=0;i<numberOfCars;++i)
        {
            // A car counts as unlocked only when IsLocked returns false for its name. The bitmap
            // name is button_ followed by the car's asset name.
            bool carUnlocked = (UnlockManager.IsLocked(UnlockManager.unlock_type.UNLOCK_CAR,CarManager.GetCarName(carTypes[i])) == false);
            string bitmap = m_car_start_str+CarManager.GetCarFeAssettName(carTypes[i]);
            m_carLocked[i]=!carUnlocked;
            
            FeSwipeMenuButton carButton = new FeSwipeMenuButton(m_screen);
            carButton.SetBitmap(bitmap);
			carButton.SetAnchor(FeAnchor.LeftMiddle);

            carButton.SetSize(1148.0f,688.0f);
			carButton.SetOrigin(carButton.GetSize().x / 2.0f, carButton.GetSize().y/2.0f);
			carButton.SetPriority(10);

            // Unlocked buttons send index i with the select sample. Locked ones send Locked_Car,
            // which OnFeEvent ignores, and get the error sample and the locked foreground and
            // background colours.
            if (carUnlocked)
            {
                carButton.SetEventId(i);
                carButton.SetHelpText(StringTable.Get(StringTable.eStr.LABEL_PRESS_SELECT));
                carButton.SetButtonColours(selectedColor, invisibleColor);
                carButton.SetAudioSample("select");
                carButton.SetButtonBitmaps(bitmap, bitmap, FeHelpers.g_swipe_button_unlocked_foreground_on,FeHelpers.g_swipe_button_unlocked_foreground_off);
                carButton.SetBackgroundBitmap("RoundedRetangle",
															FeHelpers.g_swipe_button_unlocked_background_pulse_max,
															FeHelpers.g_swipe_button_unlocked_background_pulse_min,
															FeHelpers.g_swipe_button_unlocked_background_inactive);
            }
            else
            {
                carButton.SetEventId((uint)EventId.Locked_Car);
                carButton.SetHelpText(StringTable.Get(StringTable.eStr.LABEL_PRESS_SELECT));
                carButton.SetButtonColours(focusedColor, invisibleColor);
                carButton.SetAudioSample("error");
                carButton.SetButtonBitmaps(bitmap,bitmap, FeHelpers.g_swipe_button_locked_foreground_on, FeHelpers.g_swipe_button_locked_foreground_off);
                carButton.SetBackgroundBitmap("RoundedRetangle", FeHelpers.g_swipe_button_locked_background_pulse_max,
															   FeHelpers.g_swipe_button_locked_background_pulse_min,
															   FeHelpers.g_swipe_button_locked_background_inactive);
            }
			carButton.SetPosition(m_screen.GetWidth() / 2.0f,0.0f);
			carButton.SetBackgroundSize(1000.0f,600.0f);
			// Each button starts hidden and is kept in m_button_list so that OnLeave can delete
			// it.
			carButton.Hide();
			m_button_list.Add(carButton);
            m_swiper.AddButton(carButton);
		}
		
		
		m_swiper.SetPosition(0,0.0f);

		float ratio=(float)m_screen.GetHeight()/1440;
		
		m_screenName = new FeStaticText(m_screen);
		m_screenName.SetAnchor(FeAnchor.TopLeft);
    	m_screenName.SetPosition(FeHelpers.g_pos_header_x, FeHelpers.g_pos_header_y);
		m_screenName.SetTextSize(FeHelpers.g_text_size_header);
		m_screenName.SetPriority(16);
		m_screenName.SetColor(Color.white );
	    // The menu's current id is cast straight to a car type for the upper-cased header.
	    m_screenName.SetText(CarManager.GetOfficialCarName((CarManager.car_type)m_swiper.getCurrentButtonId()).ToUpper());

	    m_bottomBar=new FeBottomBar();
        FeHelpers.CreateTopBar();
        FeHelpers.ShowTopBarBackButton(true);
	    FeHelpers.SetTopLeftIdEvent(this,(uint)EventId.BackToMainMenu);	
		m_bottomBar.HideGCIcon();
	
		//swiper background
		m_swiperBackground=new FeElement(m_screen);
		m_swiperBackground.SetAnchor(FeAnchor.LeftMiddle);
		m_swiperBackground.SetSize(m_screen.GetWidth(), 372.0f+79.6f+100.0f+138.0f);
		m_swiperBackground.SetOriginY(m_swiperBackground.GetHeight()*0.5f);
		m_swiperBackground.SetBitmap("white_pixel");
		m_swiperBackground.SetColor(FeHelpers.g_fe_swiper_bar_background);
		m_swiperBackground.SetPriority(8);
		
		

		m_carPerformanceText=new FeStaticText(m_screen);
        // This first text always comes from the performance table. Update replaces it on its first
        // call.
        m_carPerformanceText.SetText(StringTable.Get((StringTable.eStr)s_carPerformanceDescriptionTextIds[m_swiper.getCurrentButtonId()]));
		m_carPerformanceText.SetAnchor(FeAnchor.BottomCenter);
		float width1=m_screen.GetWidth()-40.0f;
		m_carPerformanceText.SetWidth(width1);
        m_carPerformanceText.SetMultiLine(true);
		float swiper_offset=((float)m_screen.GetHeight()*0.5f)-(170.0f+m_swiperBackground.GetHeight()*0.5f);
		float height=m_carPerformanceText.GetTextHeight()*0.5f;
		
		float pos=m_bottomBar.GetTop();
        // The text is placed 6 above the bottom bar's top, and Update keeps this Y on every
        // refresh.
        m_carPerformanceText.SetPosition(-140.3f,pos+6.0f);
		m_carPerformanceText.SetTextSize(50.0f);
		m_carPerformanceText.SetColor(FeHelpers.g_text_color_description);
		m_carPerformanceText.SetPriority(10);
        m_carPerformanceText.ForceHorizontalAlignment(UIWidget.Pivot.Bottom);

        m_lockedIcon = new FeElement(m_screen);
        m_lockedIcon.SetBitmap("lock");
        m_lockedIcon.SetPriority(10);
        m_lockedIcon.SetSize(112.0f*ratio,112.0f*ratio);
        // The icon is 112 times the height ratio square (84 on a 1080-high screen). It sits at X
        // 40, one icon height above the description's Y.
        m_lockedIcon.SetPosition(40, m_carPerformanceText.GetPosition().y+(112.0f*ratio));
        m_lockedIcon.SetAnchor(FeAnchor.BottomLeft);
        m_lockedIcon.SetVisible(false);

       m_prevButtonId=-1;
	
    }
    
    public override void OnLeave()
    {
		for(int i=0; i<m_button_list.Count; ++i)
		{
			m_button_list[i].Delete();
		}

        m_swiperBackground.Delete();

        m_screenName.Delete();
 

        m_swiper.Delete();
        m_bottomBar.Delete();
		m_screen.Delete();
    }
    
    
    public override void Update (float deltaTime)
    {
		// Frames with an unchanged id skip the refresh and only check Escape.
		int currentButtonId=m_swiper.getCurrentButtonId();
		if(m_prevButtonId!=currentButtonId)
		{
			m_bottomBar.SetHelpText(m_swiper.GetHelpText());
	    	m_screenName.SetText(CarManager.GetOfficialCarName((CarManager.car_type)currentButtonId).ToUpper());
            // A locked car shows the icon and its locked text at width screen - 300 (1620). An
            // unlocked car hides the icon and uses screen - 40 (1880). Both branches reapply size,
            // colour, priority and alignment.
            if (m_carLocked[currentButtonId])
            {
                m_lockedIcon.SetVisible(true);
                m_carPerformanceText.SetText(StringTable.Get((StringTable.eStr)s_carLockedDescriptionTextIds[currentButtonId]));
                float width1=m_screen.GetWidth()-300.0f;
                m_carPerformanceText.SetWidth(width1);
                m_carPerformanceText.SetMultiLine(true);
                m_carPerformanceText.SetPosition(-140.3f,m_carPerformanceText.GetPosition().y);
                m_carPerformanceText.SetTextSize(50.0f);
                m_carPerformanceText.SetColor(FeHelpers.g_text_color_description);
                m_carPerformanceText.SetPriority(10);
                m_carPerformanceText.ForceHorizontalAlignment(UIWidget.Pivot.Bottom);
            }
            else
            {
                m_lockedIcon.SetVisible(false);   
                m_carPerformanceText.SetText(StringTable.Get((StringTable.eStr)s_carPerformanceDescriptionTextIds[currentButtonId]));
                float width1=m_screen.GetWidth()-40.0f;
                m_carPerformanceText.SetWidth(width1);
                m_carPerformanceText.SetMultiLine(true);
                m_carPerformanceText.SetPosition(-140.3f,m_carPerformanceText.GetPosition().y);
                m_carPerformanceText.SetTextSize(50.0f);
                m_carPerformanceText.SetColor(FeHelpers.g_text_color_description);
                m_carPerformanceText.SetPriority(10);
                m_carPerformanceText.ForceHorizontalAlignment(UIWidget.Pivot.Bottom);
            }
			m_prevButtonId=currentButtonId;
	    }
        // Escape acts like the back button: it unregisters the screen and steps the game manager
        // back.
        if(Input.GetKeyDown(KeyCode.Escape))
			{
                    FeHelpers.UnregisterScreen(this);
	                GameManager.PrevStep();
			}
		
		
    }
		
    public void OnFeEvent(uint id)
    {		
	
		
        // Ids 0 to 3 are car presses. The id is stored as the subset car before the screen is
        // unregistered and the game manager advances.
        if(id == (uint)EventId.Car_FOCUS1 || id == (uint)EventId.Car_LANCER1 || id == (uint)EventId.Car_STRATOS1 || id == (uint)EventId.Car_IMPREZA1)
        {
            GameManager.SetSubsetCarId((int)id);

            FeHelpers.UnregisterScreen(this);
	        GameManager.NextStep();
        }
        else if (id == (uint)EventId.Locked_Car)
        {
        } 
 	    else if(id == (uint)EventId.BackToMainMenu)
		{
            FeHelpers.UnregisterScreen(this);
            
	        GameManager.PrevStep();

		}else{
		    // Any other id is logged and ignored.
		    DebugLite.LogError("GameState_SelectCar: OnFeEvent: Error running Event that is undefined.");
            return;
        }
	}
}

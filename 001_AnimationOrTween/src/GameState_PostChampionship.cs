/*
 * Builds the end-of-championship results screen and then commits the result. OnEnter lays out a
 * championship emblem, a sentence giving the player's final standing and lists of rewards that are
 * still locked, all on a virtual screen 1920 units wide. It reads the rewards' lock state to
 * choose what to list. Only after the UI is built does it apply the championship rewards and the
 * new championship position, save both, refresh the top bar and remove the championship profile.
 * OnFeEvent and the Escape key both unregister the screen before moving the game flow back or
 * forward.
 */
using UnityEngine;

public class GameState_PostChampionship : GameState, IFeEventListener
{
    private const string m_lock_str = "_lock";
    private FeScreen m_screen;
    private FeBottomBar m_bottomBar;
	
    private FeBox m_background;
    private FeStaticText m_screenName;
    private FeStaticText m_resultText;
    private FeStaticText m_unlockHeaderText;
    private FeStaticText[] m_unlockText;
    private FeStaticText m_finishFirstHeaderText;
    private FeStaticText[] m_finishFirstUnlocksText;
    private FeElement m_championshipGraphic;
    private FeElement m_tableBack;
	
    /// <summary>
    /// These values are cast to uint and handed to the top bar and the bottom bar, and they come
    /// back as the id given to OnFeEvent.
    /// </summary>
    private enum EventId
    {
        Back2MainMenu,
        Proceed
    }
	
    public override void OnEnter()
    {		
        m_screen = new FeScreen("Art/OSD/championships/championships");
        // The height keeps the device aspect ratio in integer math. For example, 1920x1080 gives
        // 1080, and 2436x1125 gives 2160000 / 2436 = 886.
        m_screen.SetSize(1920, 1920 * Screen.height / Screen.width);
        m_screen.RegisterEventListener(this);
       
        m_background = new FeBox(m_screen);
        m_background.SetSize(m_screen.GetWidth(), m_screen.GetHeight());
        m_background.SetColor(FeHelpers.g_fe_screen_background_colour);
        // Priorities on this screen are 1 for the background, 8 for the bar behind the table and
        // 10 for all content.
        m_background.SetPriority(1);
		
        m_screenName = new FeStaticText(m_screen);
        m_screenName.SetText(334, true);
        m_screenName.SetAnchor(FeAnchor.TopLeft);
        m_screenName.SetPosition(FeHelpers.g_pos_header_x, FeHelpers.g_pos_header_y);
        m_screenName.SetTextSize(FeHelpers.g_text_size_header);
        m_screenName.SetPriority(10);
        m_screenName.SetColor(Color.white);
		
        //Championship Graphic
        float imgHeight = 569.6f;
        // The width is derived from the height: 1.1670533 * 569.6 ≈ 664.75.
        float imgWidth = 1.1670533f * imgHeight;

        int subsetId = GameManager.GetSubsetChampId();
        //Championship bars
        m_tableBack = new FeElement(m_screen);
        m_tableBack.SetAnchor(FeAnchor.LeftMiddle);
        m_tableBack.SetSize(m_screen.GetWidth(), 689.6f);
        // Moves the bar's origin to half its 689.6 height, which is 344.8.
        m_tableBack.SetOriginY(m_tableBack.GetHeight()*0.5f);
        m_tableBack.SetBitmap("white_pixel");
        m_tableBack.SetColor(FeHelpers.g_fe_swiper_bar_background);
        m_tableBack.SetPriority(8);

        m_championshipGraphic = new FeElement(m_screen);
        // Pads the one-based championship number to two digits. subsetId 0 gives "champ_01", 8
        // gives "champ_09" and 9 gives "champ_10".
        if (subsetId < 9)
            m_championshipGraphic.SetBitmap("champ_0" + (subsetId +1));
        else
            m_championshipGraphic.SetBitmap("champ_" + (subsetId + 1));
        m_championshipGraphic.SetPriority(10);
        m_championshipGraphic.SetSize(imgWidth, imgHeight);
        // Sets y to -284.8, which is half the emblem height.
        m_championshipGraphic.SetPosition(80f, -imgHeight / 2.0f);
        m_championshipGraphic.SetAnchor((FeAnchor.LeftMiddle));
        m_championshipGraphic.SetColor(FeHelpers.g_text_color_description);

      
        m_resultText = new FeStaticText(m_screen);
        m_resultText.SetText(StringTable.Get(331));
        m_resultText.SetAnchor(FeAnchor.LeftMiddle); 
        m_resultText.SetTextAlignment(FeTextAlignment.BottomLeft);
		
		// The right-hand column starts 100 units past the emblem: 80 + 664.75 + 100 ≈ 844.75. Its
		// width leaves another 100 units at the right edge: 1920 - 944.75 = 975.25.
		float resulttpos_x = m_championshipGraphic.GetPosition().x + m_championshipGraphic.GetWidth() + 100.0f;
        float rigthside_width = m_screen.GetWidth() - (resulttpos_x + 100.0f);
        m_resultText.SetWidth(rigthside_width);
        m_resultText.SetMultiLine(true);
        m_resultText.SetTextSize(50f);
		
        m_resultText.SetPriority(10);
        m_resultText.SetColor(FeHelpers.g_text_color_description);
        // The height is measured while the text is still string 331, with the width, multi-line
        // mode and size already set. The final result text replaces it below without re-measuring.
        float resulttext_height = m_resultText.GetProcessedTextHeight();
        // With BottomLeft alignment, this puts the text's bottom at -284.8 plus the measured
        // height.
        m_resultText.SetPosition(m_championshipGraphic.GetPosition().x + m_championshipGraphic.GetWidth() + 100.0f, -imgHeight/2.0f + resulttext_height );

        // Calculated real position in Y
        float current_height = m_resultText.GetPosition().y;
        // The first line of any reward list starts 40 units below the result text.
        current_height += resulttext_height + 40.0f;
		
        // Positions are one-based, and 1 means the championship was won.
        int racePos = RaceManager.SortChampionshipPosition();

        if (racePos == 1)
        {
            string[] tokens = new string[1];
            tokens[0] = ChampionshipManager.getChampionshipNameString(subsetId);

            string text = StringTable.Get(222, tokens);
            m_resultText.SetText(text);
        }
        else
        {
            string[] tokens = new string[3];
            tokens[0] = ChampionshipManager.getChampionshipNameString(subsetId);
            tokens[1] = racePos.ToString();
            // Only 2 and 3 get their own suffix strings, so 4, 21 and 22 all get string 538.
            if (racePos == 2)
            {
                tokens[2] = StringTable.Get(536); //"nd";
            }
            else if (racePos == 3)
            {
                tokens[2] = StringTable.Get(537);// "rd";
            }
            else
            {
                tokens[2] = StringTable.Get(538); //"th";
            }
			
            // String 223 takes three tokens: the championship name, the position number and the
            // suffix.
            string text = StringTable.Get(223, tokens);
            m_resultText.SetText(text);
        }

        //Generate Unlock rewards lists
        System.Collections.Generic.List<string> unlockRewards = new System.Collections.Generic.List<string>();
        System.Collections.Generic.List<string> finishFirstUnlockRewards = new System.Collections.Generic.List<string>();
        ChampionshipManager.Championship c = ChampionshipManager.GetChampionship(subsetId);

        // A first-place reward goes to unlockRewards on a win and to finishFirstUnlockRewards
        // otherwise. Rewards that are no longer locked appear in neither list. These checks run
        // before UnlockManager.RewardsCompletedChampionship is called near the end of OnEnter.
        if (UnlockManager.IsLocked(UnlockManager.unlock_type.UNLOCK_CH, c.m_FirstPlaceChampReward))
        {
            string champNameString = ChampionshipManager.getChampionshipNameIdFromStringTableId(c.m_FirstPlaceChampReward);
            if (racePos == 1)
                unlockRewards.Add(champNameString);
            else
                finishFirstUnlockRewards.Add(champNameString);
        }

        if (UnlockManager.IsLocked(UnlockManager.unlock_type.UNLOCK_CAR, c.m_FirstPlaceCarReward))
        {
            string carNameString = c.m_FirstPlaceCarRewardDisplay;
            if (racePos == 1)
                unlockRewards.Add(carNameString);
            else
                finishFirstUnlockRewards.Add(carNameString);
        }

        if(UnlockManager.IsLocked(UnlockManager.unlock_type.UNLOCK_RALLY, c.m_FirstPlaceStagesReward))
        {
            string stageNameString = RallyManager.GetRallyShortTextStringFromRewardString(c.m_FirstPlaceStagesReward);
            if (racePos == 1)
                unlockRewards.Add(stageNameString);
            else
                finishFirstUnlockRewards.Add(stageNameString);
        }

        // Finish rewards are listed whatever the position, as long as they are still locked.
        if (UnlockManager.IsLocked(UnlockManager.unlock_type.UNLOCK_CH, c.m_FinishChampReward))
        {
            string champNameString = ChampionshipManager.getChampionshipNameIdFromStringTableId(c.m_FinishChampReward);
            unlockRewards.Add(champNameString);
        }

        if (UnlockManager.IsLocked(UnlockManager.unlock_type.UNLOCK_CAR, c.m_FinishCarReward))
        {
            string carNameString = c.m_FinishCarRewardDisplay;
            unlockRewards.Add(carNameString);
        }

        if (UnlockManager.IsLocked(UnlockManager.unlock_type.UNLOCK_RALLY, c.m_FinishStagesReward))
        {
            string stageNameString = RallyManager.GetRallyShortTextStringFromRewardString(c.m_FinishStagesReward);
            unlockRewards.Add(stageNameString);
        }

        //initialize rewards arrays
        m_unlockText = new FeStaticText[unlockRewards.Count];
        m_finishFirstUnlocksText = new FeStaticText[finishFirstUnlockRewards.Count];

        //Configure Info sub-container font sizes
        float text_size = 36.0f;
        FeTextAlignment unlockHeaderAlign = FeTextAlignment.TopLeft;

        if (unlockRewards.Count > 0)
        {
            m_unlockHeaderText = new FeStaticText(m_screen);
            m_unlockHeaderText.SetAnchor(FeAnchor.LeftMiddle);
            m_unlockHeaderText.SetPosition(resulttpos_x, current_height);
            m_unlockHeaderText.SetTextSize(40f);
            m_unlockHeaderText.SetPriority(10);
            m_unlockHeaderText.SetColor(FeHelpers.g_text_color_description);
            m_unlockHeaderText.SetText(224, false);
            m_unlockHeaderText.SetTextAlignment(unlockHeaderAlign);

            // The header takes 36 * 1.1 = 39.6 units and each reward line takes 36. For example,
            // with two rewards starting at h, the lines sit at h+39.6 and h+75.6, and
            // current_height ends at h+111.6.
            current_height += text_size * 1.1f;

            for (int i = 0; i < unlockRewards.Count; i++)
            {
                m_unlockText[i] = new FeStaticText(m_screen);
                m_unlockText[i].SetAnchor(FeAnchor.LeftMiddle);
                m_unlockText[i].SetPosition(resulttpos_x, current_height);
                m_unlockText[i].SetTextSize(text_size);
                m_unlockText[i].SetPriority(10);
                m_unlockText[i].SetColor(FeHelpers.g_text_color_description);
                m_unlockText[i].SetText(unlockRewards[i]);
                m_unlockText[i].SetTextAlignment(unlockHeaderAlign);
                current_height += text_size;
            }
            
            // After a reward list, any further text is built from the bottom. Alignment turns to
            // BottomLeft and y resets to 569.6 / 2.1 ≈ 271.24.
            unlockHeaderAlign = FeTextAlignment.BottomLeft;
            current_height = imgHeight / 2.1f; //Bottom Aligned
        }

        if (racePos != 1 && finishFirstUnlockRewards.Count > 0)
        {
            // When both lists show, the first-place list grows upward from the bottom, 36 units
            // per line, and its header goes above the last line.
            if (unlockRewards.Count > 0)
            {
                for (int i = 0; i < finishFirstUnlockRewards.Count; i++)
                {
                    m_finishFirstUnlocksText[i] = new FeStaticText(m_screen);
                    m_finishFirstUnlocksText[i].SetAnchor(FeAnchor.LeftMiddle);
                    m_finishFirstUnlocksText[i].SetPosition(resulttpos_x, current_height);
                    m_finishFirstUnlocksText[i].SetTextSize(text_size);
                    m_finishFirstUnlocksText[i].SetPriority(10);
                    m_finishFirstUnlocksText[i].SetColor(Color.white);
                    m_finishFirstUnlocksText[i].SetText(finishFirstUnlockRewards[i]);
                    m_finishFirstUnlocksText[i].SetTextAlignment(unlockHeaderAlign);
                    current_height -= text_size;
                }

                m_finishFirstHeaderText = new FeStaticText(m_screen);
                m_finishFirstHeaderText.SetAnchor(FeAnchor.LeftMiddle);
                m_finishFirstHeaderText.SetPosition(resulttpos_x, current_height);
                m_finishFirstHeaderText.SetTextSize(40f);
                m_finishFirstHeaderText.SetPriority(10);
                m_finishFirstHeaderText.SetColor(Color.white);
                m_finishFirstHeaderText.SetText(225, false);
                m_finishFirstHeaderText.SetTextAlignment(unlockHeaderAlign);
                m_finishFirstHeaderText.SetMultiLine(true);
                m_finishFirstHeaderText.SetWidth(rigthside_width);
                // Lifts the header by its measured height less one line. For example, a 90-unit
                // header rises 54 more, and the SetPosition below overrides the one set above.
                current_height -= m_finishFirstHeaderText.GetTextHeight() - text_size;
                m_finishFirstHeaderText.SetPosition(resulttpos_x, current_height);
            }
            else
            {
                // With no unlock list, the header and its lines flow downward from below the
                // result text, with TopLeft alignment.
                m_finishFirstHeaderText = new FeStaticText(m_screen);
                m_finishFirstHeaderText.SetAnchor(FeAnchor.LeftMiddle);
                m_finishFirstHeaderText.SetPosition(resulttpos_x, current_height);
                m_finishFirstHeaderText.SetTextSize(40f);
                m_finishFirstHeaderText.SetPriority(10);
                m_finishFirstHeaderText.SetColor(Color.white);
                m_finishFirstHeaderText.SetText(225, false);
                m_finishFirstHeaderText.SetTextAlignment(unlockHeaderAlign);
                current_height += text_size * 1.1f;
                for (int i = 0; i < finishFirstUnlockRewards.Count; i++)
                {
                    m_finishFirstUnlocksText[i] = new FeStaticText(m_screen);
                    m_finishFirstUnlocksText[i].SetAnchor(FeAnchor.LeftMiddle);
                    m_finishFirstUnlocksText[i].SetPosition(resulttpos_x, current_height);
                    m_finishFirstUnlocksText[i].SetTextSize(text_size);
                    m_finishFirstUnlocksText[i].SetPriority(10);
                    m_finishFirstUnlocksText[i].SetColor(Color.white);
                    m_finishFirstUnlocksText[i].SetText(finishFirstUnlockRewards[i]);
                    m_finishFirstUnlocksText[i].SetTextAlignment(unlockHeaderAlign);
                    current_height += text_size;
                }                
            }
        } 

        // Shows string 345 only for a win in the final championship. m_finishFirstHeaderText is
        // assigned above only when racePos is not 1. The text uses whatever current_height and
        // alignment the previous blocks left.
        if (m_finishFirstHeaderText == null && racePos == 1 && GameManager.IsGlobalChIdFinalChampionship())
        {
            m_finishFirstHeaderText = new FeStaticText(m_screen);
            m_finishFirstHeaderText.SetAnchor(FeAnchor.LeftMiddle);
            m_finishFirstHeaderText.SetPosition(resulttpos_x, current_height);
            m_finishFirstHeaderText.SetWidth(rigthside_width);
            m_finishFirstHeaderText.SetMultiLine(true);
            m_finishFirstHeaderText.SetTextSize(40f);
            m_finishFirstHeaderText.SetPriority(10);
            m_finishFirstHeaderText.SetColor(Color.white);
            m_finishFirstHeaderText.SetText(345, false);
            m_finishFirstHeaderText.SetTextAlignment(unlockHeaderAlign);            
        }

        // The back button is hidden. The top-left event is wired to Back2MainMenu and the bottom
        // bar's proceed button to Proceed.
        m_bottomBar = new FeBottomBar();
        FeHelpers.CreateTopBar();
        FeHelpers.ShowTopBarBackButton(false);
        FeHelpers.SetTopLeftIdEvent(this, (uint)EventId.Back2MainMenu);
        m_bottomBar.EnableProceedButton(this, (uint)EventId.Proceed);
		
        //Process unlocks
        UnlockManager.RewardsCompletedChampionship(subsetId, racePos);
        UnlockManager.SaveCurrentContent();

        //Process new championship position
        ChampionshipManager.UpdateNewChampionshipPosition(subsetId, racePos - 1);
        ChampionshipManager.SavePersistentChPositions();
		
        //Update topBar after we change unlockableContent.
        FeHelpers.UpdateTopBar();

        // Removing the profile comes last, after all the reads from the championship state above.
        GameManager.RemoveChampionshipProfile();
		    
    }	

    public override void OnLeave()
    {
        // The screen is deleted last, after its elements.
        m_tableBack.Delete();
        m_screenName.Delete();
        m_bottomBar.Delete();
        m_screen.Delete();
    }
	
    public override void Update(float deltaTime)
    {
        // Escape does the same as the top-left event.
        if (Input.GetKeyDown(KeyCode.Escape) == true)
        {
            FeHelpers.UnregisterScreen(this);
            GameManager.PrevStep();
        }
    }

    /// <summary>
    /// Each known id unregisters the screen before stepping the flow and then returns. Any other id
    /// falls through to the error log.
    /// </summary>
    public void OnFeEvent(uint id)
    {
        if (id == (uint)EventId.Back2MainMenu)
        {
            FeHelpers.UnregisterScreen(this);
            GameManager.PrevStep();
            return;
        }
		
        if (id == (uint)EventId.Proceed)
        {
            FeHelpers.UnregisterScreen(this);
            GameManager.NextStep();
            return;			
        }
		
        DebugLite.LogError("GameState_PostChampionship: OnFeEvent: Error running Event that is undefined.");
    }
}

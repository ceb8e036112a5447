/*
 * Debug pause overlay for a race: SetBinding builds a black panel, a header, an input-profile
 * label, three fixed buttons and one labelled button per available input profile through the OSD,
 * then hides them all. Pause stops time by setting Time.timeScale to 0, shows every widget and
 * looks up the race camera's CarFollow. UnPause hides everything and sets m_CloseMenu but leaves
 * time stopped; ActivateGame restores it. Every button click goes to OnOSDClick, which dispatches
 * on the clicked object's name.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DebugPauseMenu : MonoBehaviour
{
    /// <summary>
    /// Changes only through SwitchPause; calling Pause or UnPause directly leaves it as it was.
    /// </summary>
    bool m_paused = false;

    UISprite m_header;
    UISprite m_panel;
    UILabel m_header_label;
    List<OSDButton> m_button_list = new List<OSDButton>();
    List<UILabel> m_button_names_list = new List<UILabel>();
    OSDButton m_resetButton;
    OSDButton m_switchcamButton;
    OSDButton m_backButton;
    UILabel m_current_input_profile;
    List<string> m_profile_list;
    /// <summary>
    /// Set true by UnPause and cleared by ActivateGame.
    /// </summary>
    public bool m_CloseMenu = false;

    OSD m_osd;
    CarFollow m_Camera;

    public bool GetPaused()
    {
        return m_paused;
    }

    /// <summary>
    /// Acts on the old state, then flips it and returns the new one: true means the menu is now
    /// showing.
    /// </summary>
    public bool SwitchPause()
    {
        if (m_paused)
            UnPause();
        else
            Pause();

        m_paused = !m_paused;
        return m_paused;
    }

    public void ActivateGame()
    {
        // Undoes Pause's timeScale of 0.
        Time.timeScale = 1;
        m_CloseMenu = false;
    }

    public void Pause()
    {
        Time.timeScale = 0;
        m_panel.enabled = true;
        m_current_input_profile.enabled = true;
        m_header_label.enabled = true;
        m_header.enabled = true;

        // Unity's object truth test skips a button whose GameObject is missing or destroyed.
        if (m_resetButton.gameobject)
            m_resetButton.gameobject.SetActive(true);

        if (m_backButton.gameobject)
            m_backButton.gameobject.SetActive(true);

        if (m_switchcamButton.gameobject)
            m_switchcamButton.gameobject.SetActive(true);

        for (int i = 0; i < m_button_list.Count; i ++)
        {
            m_button_list[i].gameobject.SetActive(true);
        }

        for (int i = 0; i < m_button_names_list.Count; i++)
        {
            if(m_button_names_list[i])
                m_button_names_list[i].enabled = true;
        }

        // Looked up on every Pause; the Switch_Camera button uses this reference, so it works only
        // after a Pause has run.
        GameObject obj = GameStateSystem.m_currentState.m_instances.Find(instance => instance.name.Contains("RaceCamera"));
        m_Camera = (CarFollow)obj.GetComponent(typeof(CarFollow));
    }

    public void UnPause()
    {
        m_panel.enabled         = false;
        m_current_input_profile.enabled = false;
        m_header_label.enabled  = false;
        m_header.enabled        = false;

        if (m_resetButton.gameobject)
            m_resetButton.gameobject.SetActive(false);

        if (m_backButton.gameobject)
            m_backButton.gameobject.SetActive(false);

        if (m_switchcamButton.gameobject)
            m_switchcamButton.gameobject.SetActive(false);

        for (int i = 0; i < m_button_list.Count; i++)
        {
            m_button_list[i].gameobject.SetActive(false);
        }

        for (int i = 0; i < m_button_names_list.Count; i++)
        {
            if (m_button_names_list[i])
                m_button_names_list[i].enabled = false;
        }

        m_CloseMenu = true;
    }

    public void SetBinding(Vector3 pauseMenuPos, OSD Osd, HUDSoundManager soundManager)
    {
        m_osd = Osd;
        m_profile_list = InputSystem.getAvailableProfiles();
        // Panel height grows by 75 per profile: 3 profiles give a 500 by 325 panel.
        int num_options = m_profile_list.Count;

        //PANEL WORLD POSITION OFFSET
        m_panel = Osd.CreateSprite("black_pixel", pauseMenuPos, new Vector2(500, 100 + num_options * 75), UIWidget.Pivot.Top);
        m_header = Osd.CreateSprite("white_pixel",
            pauseMenuPos + new Vector3(0, 0, 2),
            new Vector2(500, 40),UIWidget.Pivot.Top);
        m_header_label = Osd.CreateLabel(pauseMenuPos + new Vector3(0, 0, 3), UIWidget.Pivot.Top);
        m_header_label.color = Color.black;
        m_header_label.text = "Pause";
        // The y offset cancels pauseMenuPos.y, so the label sits at y 90 wherever the menu is
        // placed.
        m_current_input_profile = Osd.CreateLabel(   pauseMenuPos + new Vector3(0,-pauseMenuPos.y + 90,3), 
                                                    UIWidget.Pivot.Top);
        m_current_input_profile.color = Color.red;
        m_current_input_profile.text = "Current(IS): "+InputSystem.GetCurrentInputSystemInputProfileName()+ 
                                       " - RM: "+RaceManager.GetCurrentInputProfile();
        m_current_input_profile.transform.localScale *= 0.5f;
        // The GameObject name given here is what OnOSDClick switches on.
        m_resetButton = new OSDButton(Osd, "Reset_Stage", "reset",
            pauseMenuPos + new Vector3(-10, 6, 1), string.Empty, UIWidget.Pivot.Top);
        UIEventListener.Get(m_resetButton.gameobject).onClick += OnOSDClick;
        m_switchcamButton = new OSDButton(Osd, "Switch_Camera", "reset",
            pauseMenuPos + new Vector3(0, 6, 1), string.Empty, UIWidget.Pivot.Top);
        UIEventListener.Get(m_switchcamButton.gameobject).onClick += OnOSDClick;
        m_backButton = new OSDButton(Osd, "Go_Back_2_MM", "steer_l",
            pauseMenuPos + new Vector3(10, 6, 1), string.Empty, UIWidget.Pivot.Top);
        UIEventListener.Get(m_backButton.gameobject).onClick += OnOSDClick;

        m_button_list.Clear();
        m_button_names_list.Clear();
        // One row per profile, 7 units apart in y: a label at x-8 and a button at x+15 named
        // "Profile_" plus the profile, which OnOSDClick strips to recover it.
        for (int i = 0; i < num_options; ++i)
        {
            m_button_names_list.Add(Osd.CreateLabel(pauseMenuPos + new Vector3(-8, 20 + 7 * i, 1), UIWidget.Pivot.Top));
            m_button_names_list[i].color = Color.white;
            m_button_names_list[i].cachedTransform.localScale*=0.5f;
            m_button_names_list[i].text = m_profile_list[i];
            m_button_list.Add(new OSDButton(Osd, "Profile_"+m_profile_list[i], "steer_r",
                pauseMenuPos + new Vector3(15, 20 + 7 * i, 1), string.Empty, UIWidget.Pivot.Top));
            m_button_list[i].GetSprite().cachedTransform.localScale*= 0.7f;

            UIEventListener.Get(m_button_list[i].gameobject).onClick += OnOSDClick;
        }

        // Starts hidden until Pause shows it.
        UnPause();
    }

    private void OnOSDClick(GameObject go)
    {
        switch (go.name)
        {
            // Restores time before restarting the race state, since the menu is open with
            // timeScale at 0.
            case "Reset_Stage":
                {
                    AudioController.Play("error");
                    Time.timeScale = 1.0f;
                    GameStateSystem.SwitchState(new GameState_Race());
                    break;
                }
            // Uses the camera found in Pause, then closes the menu through SwitchPause so m_paused
            // stays in step.
            case "Switch_Camera":
                {
                    AudioController.Play("toggle");
                    m_Camera.SwitchCam();
                    SwitchPause();
                    break;
                }
            // Resets time, reinitialises the front end, leaves the race, hides the menu, then
            // destroys the input system, in that order.
            case "Go_Back_2_MM":
                {
                    Time.timeScale = 1.0f;
                    FeSystem.Initialise(false, false);
                    GameManager.QuitFlow();
                    UnPause();
                    InputSystem.Destroy();
                    break;
                }
            default:
                {
                    // The part after the prefix is the profile to switch to; the label is then
                    // refreshed, with the race manager's profile shown in brackets.
                    if (go.name.StartsWith("Profile_"))
                    {
                        AudioController.Play("move");
                        string profile_name = go.name.Substring("Profile_".Length);
                        InputSystem.SwitchProfile(profile_name, m_osd);
                        m_current_input_profile.text = "Current(IS): " + InputSystem.GetCurrentInputSystemInputProfileName() +
                                       " - RM: [" + RaceManager.GetCurrentInputProfile()+"]";
                    }

                    break;
                }
        }
    }
}

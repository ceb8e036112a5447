/*
 * Runs a tilt calibration screen: OnEnter builds the layout and two rows of 11 indicator boxes,
 * and Update then polls the gyroscope and accelerometer every frame. Update asks CheckGyroscope
 * whether the last 10 rotation-rate samples are steady. While they are, the seconds since m_timer
 * pick the step: from 2 s acceleration samples are collected and averaged, and past 7 s the
 * average's y is judged, ending in DONE_SUCCESS or DONE_FAILED. Any unsteady frame resets the
 * timer, the step and the collected samples, so the 7 s must be one unbroken steady stretch. The
 * done steps enable a proceed button whose event either saves the average through TiltAxis or
 * leaves without saving.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameState_CalibrationTiltScreen : GameState, IFeEventListener
{
    /// <summary>
    /// Ids raised by the proceed button and the top-left bar; OnFeEvent switches on them, and only
    /// SaveCalibrationAndExit stores the calibration.
    /// </summary>
    protected enum EventId
    {
        SaveCalibrationAndExit = 0,
        ExitWithoutSaving = 1,
        Back2Options = 2
    }

    /// <summary>
    /// The two DONE steps are terminal, because Update skips all sampling once either is reached.
    /// CHECKING_POSITION is the default value of m_current_calib_step, so a fresh state starts
    /// there.
    /// </summary>
    enum calibration_step
    {
        CHECKING_POSITION,
        CALCULATING,
        DONE_SUCCESS,
        DONE_FAILED
    }

    /// <summary>
    /// Eleven boxes per row, created in OnEnter. Gyro index 5 is the centre box and index 0 has the
    /// largest x; acceleration index 0 shares the x of gyro index 10, one 52-unit row away in y.
    /// </summary>
    List<FeBox> m_accBoxes = new List<FeBox>();
    List<FeBox> m_gyroBoxes = new List<FeBox>();
    
    protected FeScreen m_screen;
    protected FeBox m_background;
    protected FeBottomBar m_bottomBar;
	protected FeStaticText m_screenName;
    protected FeStaticText m_userText;
    protected FeBox m_backgroundBox;
    protected FeBox m_calibrationImage;

    calibration_step m_current_calib_step;

    // QUEUE GYRO
    Queue<Vector3> m_queue_gyro = new Queue<Vector3>();
    /// <summary>
    /// Accelerometer samples gathered during CALCULATING; cleared on any unsteady frame, so the
    /// average only covers one unbroken steady stretch.
    /// </summary>
    List<Vector3> m_queue_acc = new List<Vector3>();
    /// <summary>
    /// Its y decides validity, and this vector is what SaveAverageAcceleration stores; it is not
    /// reset when samples are cleared.
    /// </summary>
    Vector3 m_average_acc = Vector3.zero; 

    float m_checking_position_time = 2f; // Check the position during this time and if it is stable go to the next step
    float m_calibrating_position_time = 7f; // We will be checking for this time if it is in the right position. If this is not achieved, we will go back to the previous step

    /// <summary>
    /// Time.time at the start of the current steady stretch; Update resets it whenever
    /// CheckGyroscope fails, which includes the first 10 frames while the window fills.
    /// </summary>
    float m_timer;
    float m_gyro_magnitude_dif_MAX = 0.5f; // if any value in the queue is greater than this there is still some movement, so we cannot start the calibration
    int MAX_GYRO_ELEMS = 10; // This is how many elements we check in the gyroscope


    public override void OnEnter()
    {       
		m_screen = new FeScreen("Art/OSD/buttons/buttons" + UIResolutionHelper.GetDeviceSpecificAtlasAddition());
        // Width is fixed at 1920 and height follows the device aspect with integer division, e.g.
        // a 2400x1080 device gives 1920*1080/2400 = 864, and then scale = 864/1440 = 0.6.
        m_screen.SetSize(1920, 1920 * (Screen.height) / (Screen.width));
        m_screen.RegisterEventListener(this);

        m_background = new FeBox(m_screen);
        m_background.SetSize(m_screen.GetWidth(), m_screen.GetHeight());
        m_background.SetColor(FeHelpers.g_fe_screen_background_colour);
        m_background.SetPriority(1);

        // Calculate the scale factor, relative to the screen height
        float scale = m_screen.GetHeight() / 1440f;

        //Screen name
        m_screenName = new FeStaticText(m_screen);
        m_screenName.SetText(545, true);
        m_screenName.SetAnchor(FeAnchor.TopLeft);
        m_screenName.SetPosition(FeHelpers.g_pos_header_x, FeHelpers.g_pos_header_y);
        m_screenName.SetTextSize(FeHelpers.g_text_size_header);
        m_screenName.SetPriority(16);
        m_screenName.SetColor(Color.white);

        float box_width = m_screen.GetWidth() * 0.94f;
        float backgroundBox_height = 100f;
        // At scale 0.6 this is 30; spacingBetween_elements multiplies it by scale a second time,
        // giving the header's bottom plus 18.
        float progressBar_onBoxPercent = backgroundBox_height / 2f * scale;
        float spacingBetween_elements = m_screenName.GetPosition().y + m_screenName.GetTextHeight() + (progressBar_onBoxPercent) * scale;
        // Twice the gap from spacingBetween_elements to the screen's middle, plus a
        // (progressBar_onBoxPercent + 2) margin at each end; the LeftMiddle anchor and half-height
        // origin set below centre the band on that middle.
        float box_height = (m_screen.GetHeight() / 2f - spacingBetween_elements) * 2f + (progressBar_onBoxPercent + 2f) * 2f;

        m_backgroundBox = new FeBox(m_screen);
        m_backgroundBox.SetAnchor(FeAnchor.LeftMiddle);
        m_backgroundBox.SetSize(m_screen.GetWidth(), box_height);
        m_backgroundBox.SetOriginY(m_backgroundBox.GetHeight() * 0.5f);

        m_backgroundBox.SetBitmap("white_pixel");
        m_backgroundBox.SetColor(FeHelpers.g_fe_swiper_bar_background);
        m_backgroundBox.SetPriority(8);


        m_userText = new FeStaticText(m_screen);
        m_userText.SetPriority(16);
        m_userText.SetColor(FeHelpers.g_text_color_description);
        m_userText.SetText(546, false);
        m_userText.SetAnchor(FeAnchor.Center);
        m_userText.SetTextAlignment(FeTextAlignment.TopCenter);
        m_userText.SetTextOffsetX(-box_width / 2.0f + 20f);
        m_userText.SetTextSize(48f * scale);
        m_userText.SetPriority(16);
        m_userText.SetWidth(box_width);
        m_userText.SetMultiLine(true);
        // Offset from the band's own y by 20% of the band's height.
        m_userText.SetPosition(0,
            m_backgroundBox.GetPosition().y + m_backgroundBox.GetHeight() * 0.2f);
                                                             

        m_userText.SetAnchor(FeAnchor.Center);
        m_userText.ForceHorizontalAlignment(UIWidget.Pivot.Top);


        //Calibration image
		m_calibrationImage = new FeBox(m_screen);
		m_calibrationImage.SetAnchor(FeAnchor.Center);
		m_calibrationImage.SetSize(1024, 512);
		// The negative half-width centres the 1024-wide image horizontally on the Center anchor;
		// vertically it is offset by half the band's height.
		m_calibrationImage.SetPosition(-m_calibrationImage.GetWidth() * 0.5f, -m_backgroundBox.GetHeight() * 0.5f);
		
		m_calibrationImage.SetBitmap("Hands");
		m_calibrationImage.SetPriority(10);

        const float boxWidth = 41.0f;
        const float boxOffset = 11.0f;
        float halfBox = boxWidth / 2.0f;
        // Worked: (41 + 11) * 5 - 20.5 = 239.5, so gyro box i sits at x = 239.5 - 52*i, putting
        // box 5, the middle one, at -20.5 and box 10 at -280.5.
        float middeGyroSeparation = (boxWidth + boxOffset) * 5.0f - halfBox;
        float yPosBoxesGyro = m_screen.GetHeight() * 0.54f;


        //Create the gyro boxes
        for (int i = 0; i < 11; i++)
        {
            FeBox box = new FeBox(m_screen);
            box.SetSize(boxWidth, boxWidth);
			box.SetAnchor(FeAnchor.TopCenter);
			box.SetPosition(middeGyroSeparation - (boxWidth + boxOffset) * i, yPosBoxesGyro + 36f);
            box.SetPriority(m_backgroundBox.GetPriority() + 1);
            box.SetColor(FeHelpers.g_service_area_fixed_color);

            m_gyroBoxes.Add(box);

        }

        // The acceleration row starts at the last gyro box's x (-280.5) and steps +52 per box, so
        // the rows line up column for column in reverse index order.
        float middleAccSeparation = m_gyroBoxes[m_gyroBoxes.Count - 1].GetPosition().x;
        yPosBoxesGyro = yPosBoxesGyro - (boxWidth + boxOffset);


        //Create the accelerometer boxes
        for (int i = 0; i < 11; i++)
        {
            FeBox box = new FeBox(m_screen);
            box.SetSize(boxWidth, boxWidth);
            box.SetAnchor(FeAnchor.TopCenter);
            box.SetPosition(middleAccSeparation + (boxWidth + boxOffset) * i, yPosBoxesGyro + 36f);
            box.SetPriority(m_backgroundBox.GetPriority() + 1);
            box.SetColor(FeHelpers.g_service_area_fixed_color);

            m_accBoxes.Add(box);

        }

        // Initial display: at zero magnitude only the gyro centre box is green and the other gyro
        // boxes take the damaged colour; at zero acceleration every acceleration box takes its off
        // colour.
        SetGyroBoxes(0.0f);
        SetAccBoxes(0.0f);

        // Create bottom help text and left key binding
        m_bottomBar = new FeBottomBar();

        FeHelpers.CreateTopBar();
        FeHelpers.ShowTopBarQuitButton(true);
        // The top-left quit button raises Back2Options, which OnFeEvent turns into a return to the
        // options screen.
        FeHelpers.SetTopLeftIdEvent(this, (uint)EventId.Back2Options);
    }

    /// <summary>
    /// Grows a symmetric bar outward from the centre box: total_active_boxes = (int)(value / 2 *
    /// 11), and ring i (1..5) around index 5 gets the fixed colour only when i &lt;
    /// total_active_boxes. Example: magnitude 0.5 gives (int)2.75 = 2, so only ring 1 is
    /// fixed-coloured and rings 2-5 damaged-coloured; any value from 12/11 (about 1.09) up fixes
    /// all five rings. The centre box is green whatever the value.
    /// </summary>
    public void SetGyroBoxes(float boxes_value)
    {
        int total_active_boxes = (int)((boxes_value / 2.0f) * m_gyroBoxes.Count);
        int maxValidBox = m_gyroBoxes.Count / 2;

        m_gyroBoxes[maxValidBox].SetColor(Color.green);

        for (int i = 1; i <= maxValidBox; i++)
        {
            if (i >= total_active_boxes)
            {
                m_gyroBoxes[maxValidBox + i].SetColor(FeHelpers.g_service_area_damaged_color);
                m_gyroBoxes[maxValidBox - i].SetColor(FeHelpers.g_service_area_damaged_color);
            }
            else
            {
                m_gyroBoxes[maxValidBox + i].SetColor(FeHelpers.g_service_area_fixed_color);
                m_gyroBoxes[maxValidBox - i].SetColor(FeHelpers.g_service_area_fixed_color);
            }
        }
    }

    /// <summary>
    /// Lights boxes from index 0 up to (int)(value * 11), using the valid palette for indices 0-2
    /// and the invalid palette beyond. Example: |y| = 0.25 gives 2, lighting boxes 0 and 1; |y| =
    /// 0.3, the IsAValidCalibration limit, gives (int)3.3 = 3, lighting exactly the three valid
    /// boxes; 0.4 gives 4, which also lights box 3 in the invalid palette.
    /// </summary>
    public void SetAccBoxes(float boxes_value)
    {
        int total_active_boxes = (int)(boxes_value * m_accBoxes.Count);
        int maxValidBox = 3;

        // Valids
        for (int i = 0; i < m_accBoxes.Count; i++)
        {
            if(i >= maxValidBox)
            {
                if (i >= total_active_boxes)
                {
                    m_accBoxes[i].SetColor(FeHelpers.g_calibration_box_invalid_off);
                }
                else
                {
                    m_accBoxes[i].SetColor(FeHelpers.g_calibration_box_invalid_on);
                }
            }
            else
            {
                if (i >= total_active_boxes)
                {
                    m_accBoxes[i].SetColor(FeHelpers.g_calibration_box_valid_off);
                }
                else
                {
                    m_accBoxes[i].SetColor(FeHelpers.g_calibration_box_valid_on);
                }
            }
        }    
    }

    /// <summary>
    /// Returns false until an 11th sample arrives and the oldest is dropped. It then averages the
    /// 10 vectors, shows the mean's magnitude on the gyro row, and reports steady only if every
    /// sample lies within 0.5 of that mean, so a device rotating at a constant rate also counts as
    /// steady.
    /// </summary>
    bool CheckGyroscope()
    {
        m_queue_gyro.Enqueue(Input.gyro.rotationRate);

        if (m_queue_gyro.Count > MAX_GYRO_ELEMS)
        {
            m_queue_gyro.Dequeue();

            Vector3 m_gyroRef = Vector3.zero;
            Vector3[] gyros = m_queue_gyro.ToArray();

            for (int i = 0; i < m_queue_gyro.Count; i++)
            {
                m_gyroRef += gyros[i];
            }

            m_gyroRef /= m_queue_gyro.Count;

            SetGyroBoxes(m_gyroRef.magnitude);

            for (int i = 0; i < m_queue_gyro.Count; i++)
            {
                if ((gyros[i] - m_gyroRef).magnitude > m_gyro_magnitude_dif_MAX)
                    return false;
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// Called once per steady frame in the 2-7 s window, so every frame carries equal weight in the
    /// average regardless of its duration.
    /// </summary>
    void AddAccelerationCorrection() { m_queue_acc.Add(Input.acceleration); }
    void RebootAccelerationCorrection() { m_queue_acc.Clear(); }
    /// <summary>
    /// Recomputes from the whole list on each call instead of keeping a running sum.
    /// </summary>
    void CalculateAverageAcceleration()
    {
        m_average_acc = Vector3.zero;

        for (int i = 0; i < m_queue_acc.Count; i++)
        {
            m_average_acc += m_queue_acc[i];
        }

        m_average_acc /= m_queue_acc.Count;
    }
    /// <summary>
    /// Hands the averaged vector to TiltAxis; reached only from the SaveCalibrationAndExit event.
    /// </summary>
    void SaveAverageAcceleration() { TiltAxis.SavingCalibration(m_average_acc); }
    /// <summary>
    /// Valid when the averaged y lies within ±0.3 of zero; x and z are not checked.
    /// </summary>
    public bool IsAValidCalibration() { return Mathf.Abs(m_average_acc.y) <= 0.3f; }

    public override void Update(float deltaTime)
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            FeHelpers.UnregisterScreen(this);
            GameStateSystem.SwitchState(new GameState_Options());
        }

        // Once a DONE step is reached this block is skipped, so sampling stops, the result is
        // frozen, and the switch below runs for a DONE step only on the frame it was entered.
        if(m_current_calib_step != calibration_step.DONE_SUCCESS && m_current_calib_step != calibration_step.DONE_FAILED)
        {
            if (CheckGyroscope())
            {
                // Seconds steady so far: under 2 nothing is collected, from 2 up to 7 acceleration
                // is gathered, and over 7 the result is judged. At exactly 7 neither branch runs
                // and the next frame decides.
                float time = Time.time - m_timer;

                if (time >= m_checking_position_time && time < m_calibrating_position_time)
                {
                    m_current_calib_step = calibration_step.CALCULATING;

                    AddAccelerationCorrection();
                    CalculateAverageAcceleration();
                }
                else if (time > m_calibrating_position_time)
                {
                    // Final average over every sample collected since the 2 s mark.
                    CalculateAverageAcceleration();
                    float pre_acc = m_average_acc.y;

                    if (IsAValidCalibration())
                    {
                        // Success reports the distance between the new y and the stored
                        // calibration's y, which is still the previous value because saving waits
                        // for the proceed button; failure reports the raw y instead.
                        AnalyticsReporter.CalibrationReport(true, Mathf.Abs(TiltAxis.GetCalibration().y - pre_acc));
                        m_current_calib_step = calibration_step.DONE_SUCCESS;
                    }
                    else
                    {
                        AnalyticsReporter.CalibrationReport(false, pre_acc);
                        m_current_calib_step = calibration_step.DONE_FAILED;
                    }
                }

                // Runs on every steady frame, including before the 2 s mark, when m_average_acc
                // still holds the last value computed.
                SetAccBoxes(Mathf.Abs(m_average_acc.y));
            }
            else
            {
                // Any unsteady frame restarts the sequence and discards collected samples, even in
                // the middle of CALCULATING.
                m_timer = Time.time;
                m_current_calib_step = calibration_step.CHECKING_POSITION;

                RebootAccelerationCorrection();
            }

            switch (m_current_calib_step)
            {
                case calibration_step.CHECKING_POSITION:

                    m_bottomBar.SetHelpText(string.Empty);

                    m_userText.SetVisible(true);
                    break;

                case calibration_step.CALCULATING:
                    
                    m_userText.SetVisible(true);
                    m_bottomBar.SetHelpText(StringTable.Get(547));
                    break;
                case calibration_step.DONE_SUCCESS:

                    m_bottomBar.SetHelpText(StringTable.Get(548));
                    m_userText.SetVisible(false);
                    FeHelpers.ShowTopBarQuitButton(false);
                    // Proceed raises SaveCalibrationAndExit here and ExitWithoutSaving in the
                    // failed case; the quit button is hidden, leaving that button or Escape as the
                    // way out.
                    m_bottomBar.EnableProceedButton(this, (uint)EventId.SaveCalibrationAndExit);

                    break;
                case calibration_step.DONE_FAILED:

                    m_bottomBar.SetHelpText(StringTable.Get(549));
                    m_userText.SetVisible(false);
                    FeHelpers.ShowTopBarQuitButton(false);
                    m_bottomBar.EnableProceedButton(this, (uint)EventId.ExitWithoutSaving);

                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Help text is cleared before dispatch. Each handled id unregisters the screen and switches to
    /// the options state; only SaveCalibrationAndExit stores m_average_acc first.
    /// </summary>
    public void OnFeEvent(uint id)
    {
        m_bottomBar.SetHelpText(string.Empty);

        switch ((EventId)id)
        {
            case EventId.ExitWithoutSaving:
                FeHelpers.UnregisterScreen(this);
                GameStateSystem.SwitchState(new GameState_Options());
                break;
            case EventId.SaveCalibrationAndExit:
                SaveAverageAcceleration();
                FeHelpers.UnregisterScreen(this);
                GameStateSystem.SwitchState(new GameState_Options());
                break;
            case EventId.Back2Options:
                FeHelpers.UnregisterScreen(this);
                GameStateSystem.SwitchState(new GameState_Options());
                break;
            default:
                break;
        }
    }	

    public override void OnLeave()
	{
		// Delete everything
		m_screenName.Delete();
        m_screen.Delete();
        m_bottomBar.Delete();
        m_calibrationImage.Delete();
        m_backgroundBox.Delete();
        m_background.Delete();

        for (int i = 0; i < m_gyroBoxes.Count; ++i)
        {
            m_gyroBoxes[i].Delete();
        }
        // Clearing the lists after deleting the boxes leaves no references to deleted elements.
        m_gyroBoxes.Clear();

        for (int i = 0; i < m_accBoxes.Count; ++i)
        {
            m_accBoxes[i].Delete();
        }
        m_accBoxes.Clear();
	}
}

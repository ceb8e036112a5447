/*
 * Runs one race stage's on-screen display and flow. SetBinding builds the bar, labels, progress
 * markers and fade overlay, and hooks the car's trigger event; it must run before Update, which
 * reads all of them. Each frame Update runs the start countdown, follows checkpoint progress from
 * the CatseyesManager, compares split times against the first entry of RaceManager.m_DriverInfo,
 * then calls UpdateUI and UpdateFade. A car reset first waits through a short pending delay set by
 * RequestResetCar, then ResetCarInCatseye starts a fade, and UpdateFade re-enables damage when
 * that fade ends. Once the track is finished, a final fade runs before GameManager.NextStep is
 * called.
 */
using UnityEngine;
using System.Collections.Generic;

public class RaceControl : MonoBehaviour
{
  /// <summary>
  /// When set, dragging the hidden relocate slider teleports the car to a catseye chosen by the
  /// slider position; Update checks this every frame.
  /// </summary>
  public static bool m_allowDebugSkip = false;

  private const float RESET_DISTANCE = 30.0f;
  private const float CHECK_POINT_DISPLAY = 2.0f;
  /// <summary>
  /// Countdown in seconds before the start. The spoken count begins once it drops below 4 and GO
  /// fires below 1, so about four seconds pass before the car is released.
  /// </summary>
  private float m_StartTime = 5.0f;
  private const float RESET_TIMER = 3.0f;
  private const float PRE_FADE_TIMER = 0.5f;
  private const float FADE_TIMER = 1.0f;
  private const float RESET_PULSE_TIMER = 1.0f;

  private CMR2Car m_Car;

  private UILabel m_ChronoLabel;
  private UILabel m_SplitTimeLabel;

  private UISprite m_WrongWay;

  private UISprite m_PlayerCursor;
  private UISprite m_BestPosition;

  private UISprite m_SplitTimeBackground;
  private UILabel m_StartIndication;

  /// <summary>
  /// Progress bar x positions: one per checkpoint plus the bar's end, so the list holds the
  /// checkpoint count plus one entries.
  /// </summary>
  private List<float> m_CheckPointIconPos = new List<float>();

  private CarFollow m_Camera;
  private Chrono m_Chrono;
  private CatseyesManager m_CatManager;

  private int m_LastCheckPointId;
  private int m_nCurrentCheckPoint;
  private float m_PlayerCursorPos;
  private float m_LastPlayerCursorPos;
  /// <summary>
  /// Length of the current checkpoint segment in catseye IDs, used as the divisor for the player
  /// cursor's fraction.
  /// </summary>
  private float m_PlayerTotalDistance;
  /// <summary>
  /// Highest countdown number not yet announced; stepping it 4, 3, 2, 1, 0 makes each sound play
  /// once.
  /// </summary>
  private int m_CountPlayed = 4;

  /// <summary>
  /// Seconds left on the split time display. It is set to CHECK_POINT_DISPLAY on each new
  /// checkpoint and drained in UpdateUI.
  /// </summary>
  private float m_CheckPointReached;
  private bool m_IsPlayerLate;

  /// <summary>
  /// Blend factor from 0 to 1 that eases the player cursor from its last position to its target
  /// over one second.
  /// </summary>
  private float m_SmoothIndicator;

  private OSDSlider m_resetCtrlButton;
  private float m_FadeTimer;
  private float m_PulseTimer;
  private float m_LastResetTime = 0f;
  private bool m_EnableReset = true;
  private bool m_bRaceOver = false;

  // Global Timer Controls
  private float m_PreReset;

  /// <summary>
  /// Left and right x limits of the progress bar, read back from the two vertical marker sprites.
  /// </summary>
  private float m_GhostStart;
  private float m_GhostEnd;
  private float m_PlayerSplitTime;
  /// <summary>
  /// Ghost's cumulative time up to the last checkpoint reached, summed from the first driver's
  /// split times.
  /// </summary>
  private float m_GhostTime;
  private float m_LastCheckPointTime;
  private bool  m_pulseActive = true;

  private OSD m_Osd;
  private UISprite m_BackgroundFade;
  private OSDButton m_ResetBt;
  private bool m_bFadeIn;

  /// <summary>
  /// Ghost marker state: the index of the split it is running and the seconds spent in that split.
  /// </summary>
  private int m_CurrentAiSplit = 0;
  private float CurrentAiTime = 0.0f;

  // Use this for initialization
  public void SetBinding(OSD Osd, CatseyesManager Cmanager, CarFollow camera, OSDButton btReset)
  {
    // Every field Update dereferences (car, manager, labels, sprites, buttons) is assigned here,
    // so this must run before the first frame.
    m_CatManager = Cmanager;
    m_Camera = camera;
    m_ResetBt = btReset;

    // Prepare the surface
    UISprite bar1 = Osd.CreateSprite("black_pixel",new Vector3(50,0,0),new Vector2(FeHelpers.OSDWidth,80), UIWidget.Pivot.Top);
    bar1.alpha = 0.4f;
    Vector2 bsize = bar1.GetSize();
    UISprite bar3 = Osd.CreateSprite("white_pixel", Vector3.zero, new Vector2(FeHelpers.OSDWidth, bsize.y * 0.06f), UIWidget.Pivot.Top);
    bar3.SetPositionRelative(new Vector3(0,100, 1), bar1.gameObject);

    m_ChronoLabel = Osd.CreateLabel(Vector3.zero, UIWidget.Pivot.Right);
    m_ChronoLabel.text = "00:00:00";

    m_ChronoLabel.transform.localScale *= 0.50f;

    m_SplitTimeLabel = Osd.CreateLabel(Vector3.zero, UIWidget.Pivot.Right);
    m_SplitTimeLabel.text = "00:00:00";

    m_SplitTimeLabel.transform.localScale *= 0.50f;

    m_StartIndication = Osd.CreateLabel(new Vector3(50, 50, 0), UIWidget.Pivot.Center);

    m_WrongWay = Osd.CreateSprite("cd_icon_wrongway", new Vector3(50, 20, 1), Vector2.zero, UIWidget.Pivot.Center);
    m_WrongWay.enabled = false;

    UISprite bar4 = Osd.CreateSprite("white_pixel", new Vector3(96, 0, 1), new Vector2(bsize.x * (0.004f), bsize.y), UIWidget.Pivot.Top);

    UISprite right = Osd.CreateSprite("white_pixel", new Vector3(8, 0, 1), new Vector2(bsize.x * (0.004f), bsize.y), UIWidget.Pivot.Top);
    right.SetPositionPercent(new Vector3(9.5f, 0, 1));
    bar4.SetPositionPercent(new Vector3(90.5f, 0, 1));
    // The marker x positions become the bar's limits; all markers placed along the bar are
    // interpolated between them.
    m_GhostStart = right.gameObject.transform.localPosition.x;
    m_GhostEnd = bar4.gameObject.transform.localPosition.x;

    m_resetCtrlButton = new OSDSlider(Osd, "relocate", "white_pixel", "black_pixel", new Vector3(50, 0, 5), new Vector2(80, 9), string.Empty, UIWidget.Pivot.Top);
    m_resetCtrlButton.hideSprites();
    
    // Split Times
    UISprite splitTimeBackground = Osd.CreateSprite("black_pixel", new Vector3(0,15,0), new Vector2(bsize.x*0.18f,m_ChronoLabel.GetSize().y), UIWidget.Pivot.TopLeft);
    splitTimeBackground.alpha = 0.4f;

    m_SplitTimeBackground = Osd.CreateSprite("white_pixel", new Vector3(0, 20, 0), new Vector2(bsize.x * 0.18f, m_ChronoLabel.GetSize().y), UIWidget.Pivot.TopLeft);

    // Offset of 2.8 times the chrono background's height, which places the split time background
    // below it.
    float additionalSpace = splitTimeBackground.GetSize().y * 2 + (splitTimeBackground.GetSize().y * 0.8f);

    // the little offset on y is just to avoid a small jump because those small pixels get deform a bit if the object doesn't fit pixel to pixels exctly (e.g. fixed at 480x600 instead of adapting to the resolution).
    m_SplitTimeBackground.SetPositionRelative(new Vector3(0, additionalSpace, 0), splitTimeBackground.gameObject);
    m_SplitTimeBackground.alpha = 0.4f;

    m_ChronoLabel.SetPositionRelative(new Vector3(95, 50, -10), splitTimeBackground.gameObject);
    m_SplitTimeLabel.SetPositionRelative(new Vector3(95,50,-10), m_SplitTimeBackground.gameObject);

    // Example: with markers at x 10 and 90 and eight checkpoints, spacing is 10, giving icons at
    // 10, 20, up to 80; the bar end at 90 is appended after the loop.
    float spacing = (m_GhostEnd - m_GhostStart) / m_CatManager.GetCheckPointCount();

    Vector2 pointSize = new Vector2(right.GetSize().x, right.GetSize().y * 0.2f);

    for (int i = 0; i < m_CatManager.GetCheckPointCount(); ++i)
    {
      Vector3 point = new Vector3(m_GhostStart + spacing * i, bar3.transform.localPosition.y, 0);

      UISprite pointbar = Osd.CreateSprite("white_pixel", new Vector3(0, 0, 1), pointSize, UIWidget.Pivot.Bottom);
      pointbar.transform.localPosition = point;

      m_CheckPointIconPos.Add(point.x);
    }

    // The appended end position lets the last segment and the ghost marker interpolate all the way
    // to the bar's end.
    m_CheckPointIconPos.Add(m_GhostEnd);

    m_PlayerTotalDistance = 0;

    // The Chrono is added as a component and zeroed here; the countdown starts it at GO.
    m_Chrono = (Chrono)gameObject.AddComponent(typeof(Chrono));
    m_Chrono.ResetChrono();

    m_Car = (CMR2Car)Cmanager.GetTarget().GetComponent(typeof(CMR2Car));
    // The car is held idle until the countdown reaches GO. Subscribing to OnTrigger routes trigger
    // hits to OnCarEnterTrigger.
    m_Car.idle = true;

    m_Car.m_OnTrigger += new CMR2Car.OnTrigger(OnCarEnterTrigger);

    m_Osd = Osd;

    // Panel 1 holds both cursors and is hard-clipped to the bar's horizontal span, so a marker
    // past either end is cut off.
    Osd.CreatePanel(-1);
    Osd.SwitchPanel(1);

    Vector4 clip = new Vector4(m_GhostStart, 0, m_GhostEnd - m_GhostStart, FeHelpers.OSDHeight);
    Osd.SetPanelClipping(clip, UIDrawCall.Clipping.HardClip);

    m_PlayerCursor = Osd.CreateSprite("player_position", Vector3.zero, Vector2.zero, UIWidget.Pivot.Top);
    m_PlayerCursor.enabled = true;
    m_PlayerCursor.SetPositionRelative(new Vector3(0, 0, 2), right.gameObject);

    m_BestPosition = Osd.CreateSprite("best_position", Vector3.zero, Vector2.zero, UIWidget.Pivot.Top);
    m_BestPosition.SetPositionRelative(new Vector3(0, 0, 1), right.gameObject);

    // Both cursor positions start at the first checkpoint icon, so smoothing begins from a real
    // bar position.
    m_LastPlayerCursorPos = m_CheckPointIconPos[0];
    m_PlayerCursorPos = m_LastPlayerCursorPos;

    // Panel 2 holds the full-screen black overlay. It starts fully opaque and is moved forward in
    // z to cover the display until StartFade changes its alpha.
    Osd.CreatePanel(0);
    Osd.SwitchPanel(2);

    m_BackgroundFade = Osd.CreateSprite("black_pixel", Vector3.zero, (Vector2)new Vector3(FeHelpers.OSDWidth + 40, FeHelpers.OSDHeight,10), UIWidget.Pivot.TopLeft);
    m_BackgroundFade.alpha = 1.0f;
    Vector3 pos = Osd.GetCurrentPanel().transform.position;
    pos.z -= 20;
    m_BackgroundFade.gameObject.transform.position = pos;

    pos = Osd.GetCurrentPanel().transform.localPosition;
    pos.x -= 20;
    pos.z -= 10;
    m_BackgroundFade.gameObject.transform.localPosition = pos;

    // Later OSD calls target panel 0 again. Damage stays off until the countdown's GO.
    m_Osd.SwitchPanel(0);
    m_Car.canTakeDamage = false;
  }

  /// <summary>
  /// Shrinks an 8 by 8 UV rect to its centre: x 0, y 0, width 8, height 8 becomes x 3, y 3, width
  /// 2, height 2. Rects of any other size are written back unchanged.
  /// </summary>
  void FixUV(UISprite sprite)
  {
    Rect uvrect = sprite.GetUVRect();

    if (uvrect.width == 8 && uvrect.height == 8)
    {
      uvrect.width -= 6;
      uvrect.height -= 6;

      uvrect.x += 3;
      uvrect.y += 3;
    }

    sprite.SetUVRect(uvrect);
  }

  private void OnTrackChange(GameObject go)
  {
    // Advances RaceManager to the next track and restarts the race by switching to a new race game
    // state.
    RaceManager.NextTrack();
    GameStateSystem.SwitchState(new GameState_Race());
  }

  private void OnCarEnterTrigger(Collider other)
  {
    // Any collider on layer 12 counts as an automatic reset and requests one; RequestResetCar's
    // gates still decide whether it happens.
    if (other.gameObject.layer == 12)
    {
      AnalyticsReporter.CountAutoReset();
      RequestResetCar();
    }
  }

  void Update()
  {
    float resetevent = 0;
    if( m_allowDebugSkip && m_resetCtrlButton.updateSliderContactPoint(ref resetevent) )
    {
      // The slider value is scaled to the catseye count, so 0.5 with 200 catseyes gives catseye
      // 100. This path skips the pending delay and m_EnableReset.
      int newCatseye = (int)(resetevent * m_CatManager.GetCatsEyesCount());
      ResetCarInCatseye(newCatseye);
    }
    
    // Camera latency changes only when every entry of surfaceUnderPoint reports the same surface;
    // any mismatch keeps the previous latency.
    int firstsurf = (int)m_Car.car.surfaceUnderPoint[0];
    bool bForcesetting = true;
    for (int i = 1; i < m_Car.car.surfaceUnderPoint.Length; ++i)
    {
      if (firstsurf != (int)m_Car.car.surfaceUnderPoint[i])
      {
        bForcesetting = false;
        break;
      }
    }

    // slowing the camera rotation in some surfaces
    if (bForcesetting && firstsurf != 19 && firstsurf < CMR2Surfaces.CamRotationLatency.Length)
      m_Camera.m_RotationLatency = CMR2Surfaces.CamRotationLatency[firstsurf, 0] * CMR2Surfaces.CamRotationLatency[firstsurf, 1];

    if (!m_bRaceOver)
    {      
      // m_nCurrentCheckPoint lags this value, so a rise is handled only once per checkpoint.
      int nowCheckPoint = m_CatManager.GetCurrentCheckPoint();

      // Feedback on slow, tricky and stuck events.
      if (m_Car.m_slow && Chrono.GetTime() - m_LastResetTime > 10.0f && m_PulseTimer == 0)
        m_PulseTimer = RESET_PULSE_TIMER;

      if (m_Car.m_stuck)
      {
        AnalyticsReporter.CountAutoReset();
        // While the car stays stuck, this requests a reset every frame; RequestResetCar ignores
        // the repeats while a reset is pending or a fade runs.
        RequestResetCar();
      }
      // End of feedback loop

      if (m_nCurrentCheckPoint < nowCheckPoint)
      {
        if (m_nCurrentCheckPoint == 0)
          m_PlayerCursor.enabled = true;

        m_CheckPointReached = CHECK_POINT_DISPLAY;

        // Splits are compared only when ghost data exists and this is not the first checkpoint.
        // Example: a ghost total of 30.0 and a chrono of 31.5 give -1.5, which is stored as 1.5
        // with late set and shown as "+" on red.
        if (RaceManager.m_DriverInfo.Count > 0 && m_nCurrentCheckPoint > 0)
        {
          m_GhostTime += RaceManager.m_DriverInfo[0].SplitTimes[m_nCurrentCheckPoint - 1];

          m_PlayerSplitTime = Chrono.GetTime();
          m_PlayerSplitTime = m_GhostTime - m_PlayerSplitTime;

          if (m_PlayerSplitTime < 0.0f)
          {
            m_PlayerSplitTime *= -1;
            m_IsPlayerLate = true;
          }
          else
            m_IsPlayerLate = false;

          m_SplitTimeBackground.enabled = true;
          m_SplitTimeLabel.enabled = true;
        }

        m_LastCheckPointTime = 0;
        m_nCurrentCheckPoint = nowCheckPoint;
        // Segment length in catseye IDs between the new checkpoint and the previous one; it is the
        // denominator of the cursor fraction below.
        m_PlayerTotalDistance = m_CatManager.GetCheckPointID(m_nCurrentCheckPoint) - m_CatManager.GetCheckPointID(m_nCurrentCheckPoint - 1);
      }

      if (m_CatManager.IsTargetTrackFinish()) // last checkpoint
      {
        // The final fade goes to black. Stopping the chrono and setting m_bRaceOver sends every
        // later frame to the else branch.
        StartFade(true);
        m_bRaceOver = true;
        m_Car.canTakeDamage = false;
        m_Chrono.StopChrono();
      }

      if (nowCheckPoint > 0)
      {
        // calculate player's cursor pos
        float stepsfromStart = m_CatManager.GetCheckPointID(nowCheckPoint) - m_CatManager.GetCurrentCatsEyeID();

        // Example: for a 50-catseye segment with 20 still ahead, the fraction is 0.6, so the
        // cursor sits 60% of the way from icon nowCheckPoint-1 to icon nowCheckPoint.
        float lerpval = 1 - (stepsfromStart / m_PlayerTotalDistance);

        m_PlayerCursorPos = Mathf.Lerp(m_CheckPointIconPos[nowCheckPoint - 1], m_CheckPointIconPos[nowCheckPoint], lerpval);

        // Zero counts as unset here; snapping to the target keeps the cursor from sliding in from
        // x 0.
        if (m_LastPlayerCursorPos == 0)
          m_LastPlayerCursorPos = m_PlayerCursorPos;

        m_LastCheckPointTime += Time.deltaTime;
      }
      else if (m_StartTime > 0.0f)
      {
        // The countdown runs only before the first checkpoint and is driven by Time.deltaTime.
        m_StartTime -= Time.deltaTime;
        if (m_StartTime < 4)
        {
          // With timeScale at zero, the displayed number and sounds are left as they are.
          if (Time.timeScale != 0)
          {
            if (m_StartTime < 1)
            {
              // GO fires only after ONE has been announced. It releases the car, enables damage,
              // starts the chrono and zeroes m_StartTime so this branch ends.
              if (m_CountPlayed == 1)
              {
                m_StartIndication.text = "GO !";
                AudioController.Play("GO", 1.0f);
                m_CountPlayed = 0;
                m_Car.idle = false;
                m_Car.canTakeDamage = true;
                InputSystem.activateNGUIPulsing(false);
                m_StartTime = 0;
                m_Chrono.StartChrono(true);
              }
            }
            else
            {
              // Example: 3.4 shows "3" and plays THREE, 2.7 shows "2", 1.2 shows "1";
              // m_CountPlayed keeps each sound to a single play.
              m_StartIndication.text = ((int)m_StartTime).ToString();
              if (m_StartTime > 3.0f)
              {
                if (m_CountPlayed > 3)
                {
                  AudioController.Play("THREE", 1.0f);
                  m_CountPlayed = 3;
                }
              }
              else if (m_StartTime > 2.0f)
              {
                if (m_CountPlayed > 2)
                {
                  AudioController.Play("TWO", 1.0f);
                  m_CountPlayed = 2;
                }
              }
              else if (m_CountPlayed > 1)
              {
                AudioController.Play("ONE", 1.0f);
                m_CountPlayed = 1;
              }
            }
          }
        }
        m_StartIndication.enabled = true;
      }
      // "GO !" stays visible until the chrono passes 0.8 s.
      if (m_StartTime <= 0.0f && m_StartIndication.enabled && Chrono.GetTime() > 0.8f)
        m_StartIndication.enabled = false;

      UpdateUI();
      // While a fade runs, the camera is reset every frame, so it follows the car to wherever a
      // reset moved it.
      if (m_FadeTimer > 0.0f && !m_bRaceOver)
        m_Camera.Reset();
    }
    else // m_bRaceOver
    {
      // NextStep waits until the final fade's timer has reached zero; keeping the car idle stops
      // it moving afterwards.
      if (m_FadeTimer <= 0.0f)
      {
        GameManager.NextStep();

        // skip the next fade since the race controller will not be live by then and thus unable to fade out, raising an exception.
        GameState.m_disableFade = true;
      }

      m_Car.idle = true;
    }

    // Update global timer
    if (m_PreReset > 0.0f)
    {
      // When the pending delay expires it is zeroed, and ResetCar starts the relocation fade.
      m_PreReset -= Time.deltaTime;

      if (m_PreReset <= 0.0f)
      {
        m_PreReset = 0.0f;
        ResetCar();
      }
    }

    // manage fade
    UpdateFade();
  }

  public void StartFade(bool fadein)
  {
    // A fade in goes to black, with alpha rising from 0 to 1 over FADE_TIMER; a fade out falls
    // from 1 to 0. Calling this during a fade restarts the timer.
    m_FadeTimer = FADE_TIMER;
    m_bFadeIn = fadein;
    m_BackgroundFade.enabled = true;

    if (fadein)
      m_BackgroundFade.alpha = 0.0f;
    else
      m_BackgroundFade.alpha = 1.0f;
  }

  public bool isScreenFadeHappening()
  {
    // True while the fade timer runs; the same condition blocks reset requests.
    return m_FadeTimer > 0;
  }

  public void UpdateFade()
  {
    // Returning on zero deltaTime freezes both the fade and the reset button pulse while the game
    // is paused.
    if (Time.deltaTime == 0) // game is paused
    {
      return;
    }

    if (m_FadeTimer > 0.0f)
    {
      m_FadeTimer -= Time.deltaTime;
      if (m_FadeTimer <= 0.0f)
      {
        // The end of a fade is where damage comes back on and the reset button returns to white
        // after a reset.
        m_FadeTimer = 0.0f;
        m_Car.canTakeDamage = true;
        m_ResetBt.GetSprite().color = Color.white;
      }

      // Example: a fade in with 0.25 s of 1 s left gives alpha Lerp(1, 0, 0.25) = 0.75.
      if (m_bFadeIn)
        m_BackgroundFade.alpha = Mathf.Lerp(1.0f, 0.0f, m_FadeTimer / FADE_TIMER);
      else
        m_BackgroundFade.alpha = Mathf.Lerp(0.0f, 1.0f, m_FadeTimer / FADE_TIMER);
    }

    if (m_PulseTimer > 0.0f)
    {
      m_PulseTimer = Mathf.Max(0, m_PulseTimer - Time.deltaTime);
      // Triangle wave over the pulse: 0 at a timer of 1, 1 at 0.5, 0 at 0. At the peak, white
      // minus Color.grey is (0.5, 0.5, 0.5, 0), so the button dims and turns transparent midway.
      float val = 1 - Mathf.Abs((m_PulseTimer / RESET_PULSE_TIMER - 0.5f) * 2);
      Color col = Color.white - Color.grey * val;
      if (!m_pulseActive)
        col = Color.grey;

      m_ResetBt.GetSprite().color = col;
    }

  }

  public void SwitchReset(bool enable)
  {
    // Disabling blocks RequestResetCar, cancels any pulse and greys the button; enabling restores
    // white.
    m_EnableReset = enable;
    m_PulseTimer = 0;

    if (!m_EnableReset)
    {
      m_pulseActive = false;
      m_ResetBt.GetSprite().color = Color.grey;
    }
    else
    {
      m_pulseActive = true;
      m_ResetBt.GetSprite().color = Color.white;
    }
  }

  public void RequestResetCar()
  {
    // The request is accepted only when resets are enabled, no fade runs and none is pending. The
    // recorded time feeds the 10-second gate for the slow pulse.
    if (m_EnableReset && m_FadeTimer <= 0.0f && m_PreReset <= 0.0f)
    {
      // disable resetting for a few sec
      m_PreReset = PRE_FADE_TIMER;
      m_ResetBt.GetSprite().color = Color.grey;
      m_LastResetTime = Chrono.GetTime();
    }
  }

  public void ResetCarInCatseye(int catseye_id)
  {
    // Requests made during a fade are ignored; m_EnableReset is not checked. A fade out starts
    // from black while the car moves, and damage stays off until UpdateFade ends the fade.
    if (m_FadeTimer <= 0.0f)
    {
      m_ResetBt.GetSprite().color = Color.grey;

      StartFade(false);
      m_Car.canTakeDamage = false;
      m_CatManager.ResetCar(m_Car, catseye_id);
      m_Car.canTakeDamage = false;
    }
  }

  public void ResetCar()
  {
    // Relocates the car to the catseye the manager reports as current.
    ResetCarInCatseye(m_CatManager.GetCurrentCatsEyeID());
  }

  void UpdateUI()
  {
    // Updates ChronoTime
    m_ChronoLabel.text = m_Chrono.GetTimeString();

    // Update WrongWay
    m_WrongWay.enabled = m_CatManager.IsWrongWay();

    // Update the little man
    m_SmoothIndicator += Time.deltaTime;
    // The factor rises by deltaTime and clamps at 1. The cursor interpolates toward the current
    // target each frame, and at 1 its start snaps to that target, so it catches up within one
    // second.
    if (m_SmoothIndicator > 1)
      m_SmoothIndicator = 1;

    float indipos = Mathf.Lerp(m_LastPlayerCursorPos, m_PlayerCursorPos, m_SmoothIndicator);

    m_PlayerCursor.gameObject.transform.localPosition = new Vector2(indipos, m_PlayerCursor.gameObject.transform.localPosition.y);

    if (m_SmoothIndicator >= 1)
    {
      m_SmoothIndicator = 0;
      m_LastPlayerCursorPos = m_PlayerCursorPos;
    }

    // calculate AI position
    if (!m_Car.idle && RaceManager.m_DriverInfo.Count > 0)
    {
      // The ghost marker advances by time only while the car moves and ghost data exists. Example:
      // with split 0 lasting 12 s, after 6 s the marker is halfway between icons 0 and 1. It reads
      // splits 0 to 7 and icons up to index 8.
      CurrentAiTime += Time.deltaTime;
      if (m_CurrentAiSplit < 8)
      {
        float aiFactor = CurrentAiTime / RaceManager.m_DriverInfo[0].SplitTimes[m_CurrentAiSplit];

        // At a split's end the marker moves to the next split and its factor restarts at zero.
        if (aiFactor >= 1)
        {
          m_CurrentAiSplit++;
          CurrentAiTime = 0;
          aiFactor = 0;
        }
        if (m_CurrentAiSplit < 8)
        {
          float aiPosition = Mathf.Lerp(m_CheckPointIconPos[m_CurrentAiSplit], m_CheckPointIconPos[m_CurrentAiSplit + 1], aiFactor);
          m_BestPosition.SetPosition(new Vector2(aiPosition, m_PlayerCursor.gameObject.transform.localPosition.y));
        }
      }
    }

    // While the race is paused this goes to the else branch, hiding the split display without
    // draining its timer.
    if (m_CheckPointReached > 0.0f && !GameState_Race.IsGameStateRacePaused())
    {
      string suffix = "-";
      Color backgroundcol = Color.green;

      // A late player gets "+" on red with the fail sound; otherwise "-" on green with the pass
      // sound.
      if (m_IsPlayerLate)
      {
        suffix = "+";
        backgroundcol = Color.red;

        AudioController.Play("Checkpoint_fail", 1.0f);
      }
      else
      {
        AudioController.Play("Checkpoint_pass", 1.0f);
      }

      m_SplitTimeBackground.color = backgroundcol;

      // Each one-second half ramps alpha by the remaining timer: at 1.5 the background is 0.2 and
      // the label 0.5, and at 0.5 they are again 0.2 and 0.5.
      if (m_CheckPointReached >= 1.0f)
      {
        m_SplitTimeBackground.alpha = Mathf.Lerp(0.4f, 0.0f, m_CheckPointReached - 1.0f);
        m_SplitTimeLabel.alpha = Mathf.Lerp(1.0f, 0.0f, m_CheckPointReached - 1.0f);
      }
      else
      {
        m_SplitTimeBackground.alpha = Mathf.Lerp(0.0f, 0.4f, m_CheckPointReached);
        m_SplitTimeLabel.alpha = Mathf.Lerp(0.0f, 1.0f, m_CheckPointReached);
      }

      // The label shows the sign followed by the absolute time difference.
      m_SplitTimeLabel.text = suffix + Chrono.GetTimeString(m_PlayerSplitTime, true, false);

      m_CheckPointReached -= Time.deltaTime;
    }
    else
    {
      m_SplitTimeBackground.enabled = false;
      m_SplitTimeLabel.enabled = false;
    }
  }
}

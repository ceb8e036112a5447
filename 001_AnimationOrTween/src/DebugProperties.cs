/*
 * A scene component that holds inspector switches for debug features and runs the race-time debug
 * tools. Awake copies the switches other code reads into static fields, and creates the FPS
 * counter and the profiler when asked. Each Update passes the frame time to the counter and
 * watches the game state, starting the tools once a race is running and stopping them when that
 * state is left. While a car is known, it also drives auto drive and the profiler. The test type
 * the profiler returns is turned into car and track mesh visibility and a physics step by
 * SetRendering.
 */
using System.Collections.Generic;
using UnityEngine;

// Storage for all member variables that we'll want to display in the debug output
public class DebugProperties : MonoBehaviour
{
  /// <summary>
  /// Choices for m_input_system_force; DEFAULT is the value it starts with.
  /// </summary>
  public enum input_system_force_type
  {
    IPAD_FORCE,
    IPHONE_FORCE,
    IPHONE5_FORCE,
    NEXUS7_FORCE,
    EDITOR_FORCE,
    DEFAULT
  }

  /// <summary>
  /// Inspector switches. Those that other code reads through static fields are copied once in
  /// Awake, so editing them later in play does not reach the statics.
  /// </summary>
  public bool m_lockTo30FPS = false;
  public bool m_displayVersionNumber = false;
  public bool m_displayFreeRAM = true;
  public bool m_displayFPSmiss = true;
  public bool m_stringTableDebug = false;
  public bool m_skipFrontEnd = false;
  public bool m_displayFPS = false;
  public bool m_displayCatsEye = false;
  public bool m_displayDamageDebug = false;
  public bool m_disableCarDamage = false;
  public bool m_profileBuild = false;
  /// <summary>
  /// Has effect only when m_profileBuild also creates a profiler; a shot is then saved once per
  /// checkpoint.
  /// </summary>
  public bool m_profileBuildTakeScreenshots = false;
  /// <summary>
  /// TEST_MAX runs all five render tests at each checkpoint; any other value runs that one profile.
  /// </summary>
  public DebugProfiler.ProfileTestType m_profileTestToRun = DebugProfiler.ProfileTestType.TEST_MAX;
  public bool m_renderCar = true;
  public bool m_renderTrack = true;
  public bool m_DrawCamCoord = false;
  public bool m_DrawSplitTime = false;

  public bool m_MMDebugButton = false;

  public bool m_cycleTracks = false;
  public bool m_cycleCars = false;
  public bool m_showAudioEngine = false;
  public bool m_showAudioSurface = false;
  public bool m_displayPhysicsSurfaceInfo = false;
  public bool m_displayInputDebug = false;
  public bool m_displayInputGraph = false;
  public bool m_displayDebugInputDisplay = false;
  public bool m_overridePerformanceRecommendation = false;
  public Utilities.DeviceBehaviourRecommendation m_overridePerformanceRecommendationToUse = Utilities.DeviceBehaviourRecommendation.HighPerformance;
  public bool m_DebugPauseMenu = false;
  public bool m_DisplayResetLines = false;

  public bool m_unlock_all = false;

  /// <summary>
  /// Turns the whole component off in Awake before any statics are copied, so they keep their
  /// default values.
  /// </summary>
  public bool m_DisableDebugProperties = false;

  public input_system_force_type m_input_system_force = input_system_force_type.DEFAULT;

  public bool m_AllowFinishRace = true;

  public bool m_useAutoDrive = false;

  /// <summary>
  /// Static mirrors read without a reference to this component. They hold these defaults until
  /// Awake runs.
  /// </summary>
  public static bool StringTableDebug = false;
  public static bool DrawCamCoord = false;
  public static bool DrawSplitTime = false;
  public static List<string> m_LastSplitTime = new List<string>();

  public static bool MMDebugButton = false;

  public static bool CycleTracks = false;
  public static bool CycleCars = false;

  public int m_numberOfTracksToCycle = 30;
  public TrackManager.track_type m_track = TrackManager.track_type.TRACK_INVALID;
  /// <summary>
  /// Copy of m_track made in Awake, as static_car is of m_car; TRACK_INVALID and CAR_INVALID are
  /// the defaults.
  /// </summary>
  public static TrackManager.track_type static_track = TrackManager.track_type.TRACK_INVALID;
  /// <summary>
  /// Track order for cycling. The last six entries repeat tracks from earlier in the list.
  /// </summary>
  public TrackManager.track_type[] m_trackList = 
  {
    
    TrackManager.track_type.TRACK_AUS_01,
    TrackManager.track_type.TRACK_AUS_02,
    TrackManager.track_type.TRACK_AUS_03,
    TrackManager.track_type.TRACK_AUS_04,
    TrackManager.track_type.TRACK_AUS_05,
    TrackManager.track_type.TRACK_AUS_06,
    TrackManager.track_type.TRACK_AUS_07,
    TrackManager.track_type.TRACK_AUS_08,
    TrackManager.track_type.TRACK_AUS_09,
    TrackManager.track_type.TRACK_AUS_10,
    TrackManager.track_type.TRACK_GRE_01,
    TrackManager.track_type.TRACK_GRE_02,
    TrackManager.track_type.TRACK_GRE_03,
    TrackManager.track_type.TRACK_GRE_04,
    TrackManager.track_type.TRACK_GRE_05,
    TrackManager.track_type.TRACK_GRE_06,
    TrackManager.track_type.TRACK_GRE_07,
    TrackManager.track_type.TRACK_GRE_08,
    TrackManager.track_type.TRACK_GRE_09,
    TrackManager.track_type.TRACK_GRE_10,
    TrackManager.track_type.TRACK_ITA_01,
    TrackManager.track_type.TRACK_ITA_02,
    TrackManager.track_type.TRACK_FRA_01,
    TrackManager.track_type.TRACK_FRA_02,
    TrackManager.track_type.TRACK_FRA_03,
    TrackManager.track_type.TRACK_FRA_04,
    TrackManager.track_type.TRACK_FRA_05,
    TrackManager.track_type.TRACK_FRA_06,

    TrackManager.track_type.TRACK_ITA_01,
    TrackManager.track_type.TRACK_ITA_02,
    TrackManager.track_type.TRACK_FRA_01,
    TrackManager.track_type.TRACK_FRA_02,
    TrackManager.track_type.TRACK_FRA_03,
    TrackManager.track_type.TRACK_FRA_04,
  };
  /// <summary>
  /// Same entries as m_trackList, but a separate array: Awake does not copy the inspector list into
  /// it.
  /// </summary>
  public static TrackManager.track_type[] trackList =
  {
    
    TrackManager.track_type.TRACK_AUS_01,
    TrackManager.track_type.TRACK_AUS_02,
    TrackManager.track_type.TRACK_AUS_03,
    TrackManager.track_type.TRACK_AUS_04,
    TrackManager.track_type.TRACK_AUS_05,
    TrackManager.track_type.TRACK_AUS_06,
    TrackManager.track_type.TRACK_AUS_07,
    TrackManager.track_type.TRACK_AUS_08,
    TrackManager.track_type.TRACK_AUS_09,
    TrackManager.track_type.TRACK_AUS_10,
    TrackManager.track_type.TRACK_GRE_01,
    TrackManager.track_type.TRACK_GRE_02,
    TrackManager.track_type.TRACK_GRE_03,
    TrackManager.track_type.TRACK_GRE_04,
    TrackManager.track_type.TRACK_GRE_05,
    TrackManager.track_type.TRACK_GRE_06,
    TrackManager.track_type.TRACK_GRE_07,
    TrackManager.track_type.TRACK_GRE_08,
    TrackManager.track_type.TRACK_GRE_09,
    TrackManager.track_type.TRACK_GRE_10,
    TrackManager.track_type.TRACK_ITA_01,
    TrackManager.track_type.TRACK_ITA_02,
    TrackManager.track_type.TRACK_FRA_01,
    TrackManager.track_type.TRACK_FRA_02,
    TrackManager.track_type.TRACK_FRA_03,
    TrackManager.track_type.TRACK_FRA_04,
    TrackManager.track_type.TRACK_FRA_05,
    TrackManager.track_type.TRACK_FRA_06,

	
    TrackManager.track_type.TRACK_ITA_01,
    TrackManager.track_type.TRACK_ITA_02,
    TrackManager.track_type.TRACK_FRA_01,
    TrackManager.track_type.TRACK_FRA_02,
    TrackManager.track_type.TRACK_FRA_03,
    TrackManager.track_type.TRACK_FRA_04,

  };

  public CarManager.car_type m_car = CarManager.car_type.CAR_INVALID;
  public static CarManager.car_type static_car = CarManager.car_type.CAR_INVALID;
  /// <summary>
  /// The same four cars repeated three times; carList below is a separate static array with the
  /// same entries.
  /// </summary>
  public CarManager.car_type[] m_carList = 
  {
    CarManager.car_type.CAR_FOCUS1,
    CarManager.car_type.CAR_IMPREZA1,
    CarManager.car_type.CAR_LANCER1,
    CarManager.car_type.CAR_STRATOS1,
    CarManager.car_type.CAR_FOCUS1,
    CarManager.car_type.CAR_IMPREZA1,
    CarManager.car_type.CAR_LANCER1,
    CarManager.car_type.CAR_STRATOS1,
    CarManager.car_type.CAR_FOCUS1,
    CarManager.car_type.CAR_IMPREZA1,
    CarManager.car_type.CAR_LANCER1,
    CarManager.car_type.CAR_STRATOS1,
    

  };
  public static CarManager.car_type[] carList =
  {
    CarManager.car_type.CAR_FOCUS1,
    CarManager.car_type.CAR_IMPREZA1,
    CarManager.car_type.CAR_LANCER1,
    CarManager.car_type.CAR_STRATOS1,
    CarManager.car_type.CAR_FOCUS1,
    CarManager.car_type.CAR_IMPREZA1,
    CarManager.car_type.CAR_LANCER1,
    CarManager.car_type.CAR_STRATOS1,
    CarManager.car_type.CAR_FOCUS1,
    CarManager.car_type.CAR_IMPREZA1,
    CarManager.car_type.CAR_LANCER1,
    CarManager.car_type.CAR_STRATOS1,
  };
  public StringTable.LANGUAGE m_debugLanguage = StringTable.LANGUAGE.LANGUAGE_DEFAULT;

  public static bool ShowAudioSurface = false;
  public static bool ShowAudioEngine = false;
  public static bool DisableOverlays = true;
  public static bool Debug_input = false;

  // Input Debugging
  private OSDSlider m_input_steer;
  private OSDSlider m_input_throttle;
  private OSDSlider m_handling_steer;
  private OSDSlider m_handling_throttle;

  public static bool AllowFinishRace = true;

  /// <summary>
  /// Created in Awake only for a profile build. It stays null otherwise, which skips every profiler
  /// step in Update and StartRace.
  /// </summary>
  private DebugProfiler m_profiler;
  private FPSCounter m_fpsCounter;
  /// <summary>
  /// Time.deltaTime of the current frame, passed to both the FPS counter and the profiler.
  /// </summary>
  private float m_frameTime = 0.0f;
  /// <summary>
  /// The race state the tools were started for; null while waiting for a race to begin.
  /// </summary>
  private GameState m_gameState;
  private int m_numberOfTracksCycled;
  private int m_initialNumberOfTracksToCycle;
  private int m_trackListIndex = 0;
  private int m_carListIndex = 0;

  private int m_totalFrameCount = 0;
  private int m_missedFrameCount = 0;
  private bool m_missedFrame = false;

  private MeshRenderer[] m_carMeshes;
  private MeshRenderer[] m_trackMeshes;
  /// <summary>
  /// Enabled state of each track mesh when the race started, so SetRendering never turns on a mesh
  /// that was off then.
  /// </summary>
  private bool[] m_trackMeshBeingRendered;

  /// <summary>
  /// Test type last applied by SetRendering, compared each frame with the profiler's return value.
  /// </summary>
  private DebugProfiler.ProfileTestType m_profileTest;

  private CatseyesManager m_catsEyeManager;
  private CMR2Car m_CMR2Car;

  /// <summary>
  /// Static so other code can reach the active auto drive; it is cleared whenever the game state
  /// changes.
  /// </summary>
  public static AutoDrive m_autoDrive = null;

  void Awake()
  {
    if (m_DisableDebugProperties)
    {
      enabled = false;
      return;
    }

    StringTableDebug = m_stringTableDebug;
    DrawCamCoord = m_DrawCamCoord;
    DrawSplitTime = m_DrawSplitTime;
    MMDebugButton = m_MMDebugButton;
    CycleTracks = m_cycleTracks;
    CycleCars = m_cycleCars;
    static_track = m_track;
    static_car = m_car;
    AllowFinishRace = m_AllowFinishRace;
    ShowAudioEngine = m_showAudioEngine;
    ShowAudioSurface = m_showAudioSurface;
    // The audio overlays (engine, surface and the scrape line under it) show only when asked for.
    DisableOverlays = !(m_showAudioEngine || m_showAudioSurface);
    GameState_Race.m_activateDebugPauseMenu = m_DebugPauseMenu;
    UnlockManager.m_debug_unlock_all = m_unlock_all;

    // FPSCounter needs its textures before DisplayFPS is first called from OnGUI.
    if (m_displayFPS)
    {
      m_fpsCounter = new FPSCounter();
      m_fpsCounter.CreateTextures();
    }

    if (m_profileBuild)
    {
      m_profiler = new DebugProfiler();
    }
  }

  void Update()
  {
    m_frameTime = Time.deltaTime;

    if (m_fpsCounter != null)
    {
      m_fpsCounter.Update(m_frameTime);
    }

    // The race tools start once a race is running and stop when its state is left.
    if (GameStateSystem.m_currentState != m_gameState)
    {
      // A profile build ends with its race (the stage's finish): the profiler's file is written
      // and the game quits.
      if (m_gameState != null && m_profiler != null)
      {
        m_profiler.WriteLogFile();
        Application.Quit();
      }

      // Clearing the car stops the auto drive and profiler steps below until StartRace finds a car
      // again.
      m_gameState = null;
      m_CMR2Car = null;
      m_autoDrive = null;

      // They start at the GO, when the clock starts: the profiler releases the car every frame.
      if (GameStateSystem.m_currentState is GameState_Race && GameState_Race.m_state == GameState_Race.RACE_STATE.RACE_RUNNING && Chrono.GetTime() > 0.0f)
      {
        // Only here does m_gameState become non-null. While it stays null, the check above is
        // tried again on later frames until the race is running and the clock has passed zero.
        m_gameState = GameStateSystem.m_currentState;
        StartRace();
      }
    }

    // Nothing below runs until StartRace has found a car.
    if (m_CMR2Car == null)
    {
      return;
    }

    if (m_autoDrive != null)
    {
      m_autoDrive.Update();
    }

    if (m_profiler != null)
    {
      // The returned type changes when a test finishes, and SetRendering is called only on a
      // change.
      DebugProfiler.ProfileTestType test = m_profiler.Update(m_frameTime);
      if (test != m_profileTest)
      {
        m_profileTest = test;
        SetRendering();
      }

      // A screenshot needs both the inspector switch and the profiler's once-per-checkpoint flag.
      // The capture runs as a coroutine on this component because the profiler is not a
      // MonoBehaviour.
      if (m_profileBuildTakeScreenshots && m_profiler.GetTakeScreenshot())
      {
        StartCoroutine(m_profiler.TakeScreenshot());
      }
    }
  }

  void OnGUI()
  {
    // GUI.DrawTexture and GUI.Label work only inside OnGUI, so drawing happens here rather than in
    // Update.
    if (m_fpsCounter != null)
    {
      m_fpsCounter.DisplayFPS();
    }
  }

  private void StartRace()
  {
    // The car and cats-eye manager are found by their scene names. m_gameState is already set, so
    // a race missing either is not tried again until the game state changes.
    GameObject car = GameObject.Find("Car(Clone)");
    GameObject catsEyes = GameObject.Find("CatseyesManager");
    if (car == null || catsEyes == null)
    {
      DebugLite.LogWarning("DebugProperties: no car or catseyes in the race");
      return;
    }

    m_CMR2Car = car.GetComponent(typeof(CMR2Car)) as CMR2Car;
    m_catsEyeManager = catsEyes.GetComponent(typeof(CatseyesManager)) as CatseyesManager;

    m_carMeshes = car.GetComponentsInChildren<MeshRenderer>();
    // The track object's name is the track name plus "(Clone)". When it is not found, the mesh
    // list is empty and the track switches do nothing.
    GameObject track = GameObject.Find(GameManager.GetCurrentTrackName() + "(Clone)");
    m_trackMeshes = track != null ? track.GetComponentsInChildren<MeshRenderer>() : new MeshRenderer[0];
    m_trackMeshBeingRendered = new bool[m_trackMeshes.Length];
    for (int i = 0; i < m_trackMeshes.Length; i++)
    {
      m_trackMeshBeingRendered[i] = m_trackMeshes[i].enabled;
    }

    if (m_useAutoDrive)
    {
      m_autoDrive = new AutoDrive();
      // Auto drive gets the car and manager by ref, and the car is switched to take its input.
      m_autoDrive.Initialise(ref m_CMR2Car, ref m_catsEyeManager);
      m_CMR2Car.useAutoDriveInput(true);
    }

    if (m_profiler != null)
    {
      m_profiler.Initialise(m_profileTestToRun);
      // Mirrors the profiler's own start type, so the first Update calls SetRendering only once a
      // test has changed it.
      m_profileTest = m_profileTestToRun == DebugProfiler.ProfileTestType.TEST_MAX ? DebugProfiler.ProfileTestType.RENDER_ALL : m_profileTestToRun;
    }

    // Rendering is touched only when something may hide a mesh or change the physics step;
    // otherwise meshes keep their scene state.
    if (m_profiler != null || !m_renderCar || !m_renderTrack)
    {
      SetRendering();
    }
  }

  // Shows the car and the track as the switches and the current profile test ask.
  private void SetRendering()
  {
    bool renderCar = m_renderCar;
    bool renderTrack = m_renderTrack;
    if (m_profiler != null)
    {
      // NO_CAR and TRACK_ONLY hide the car, and NO_TRACK hides the track. The tests can only turn
      // rendering off, never back on against a switch.
      renderCar &= m_profileTest != DebugProfiler.ProfileTestType.NO_CAR && m_profileTest != DebugProfiler.ProfileTestType.TRACK_ONLY;
      renderTrack &= m_profileTest != DebugProfiler.ProfileTestType.NO_TRACK;
      // The physics step is 1/30 s for THIRTY_FPS_FIXED_UPDATE and 1/60 s for the other tests.
      // With no profiler, Time.fixedDeltaTime is left as it is.
      Time.fixedDeltaTime = m_profileTest == DebugProfiler.ProfileTestType.THIRTY_FPS_FIXED_UPDATE ? 1.0f / 30.0f : 1.0f / 60.0f;
    }

    for (int i = 0; i < m_carMeshes.Length; i++)
    {
      m_carMeshes[i].enabled = renderCar;
    }
    for (int i = 0; i < m_trackMeshes.Length; i++)
    {
      // A track mesh comes back on only if it was on at race start.
      m_trackMeshes[i].enabled = renderTrack && m_trackMeshBeingRendered[i];
    }
  }
}

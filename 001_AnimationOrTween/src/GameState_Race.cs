using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

using Object = UnityEngine.Object;
using Vector3 = UnityEngine.Vector3;
using Quaternion = UnityEngine.Quaternion;
using Color = UnityEngine.Color;
using Camera = UnityEngine.Camera;
using GameObject = UnityEngine.GameObject;
using Transform = UnityEngine.Transform;
using TextAsset = UnityEngine.TextAsset;

// Gamestate for transition into racing.
// Will load the car, track and trigger level load.

public class GameState_Race : GameState
{
    private static RaceControl m_RaceControl = null;

	#region UI_VARS
    private CoDriverManager m_codriver_manager = null;
    private static PauseMenu m_PauseMenu = null;

    private static DebugPauseMenu m_DebugPauseMenu = null;

    public static OSDButton m_btpause;

    private EngineSoundContainer m_carNoiseMaker = null;
    private SurfaceSoundManager m_surfaceNoiseMaker = null;
    private ScrapeSoundManager m_scrapeSounder = null;
    private HUDSoundManager m_HUDSoundManager = null;
	#endregion

    private static ParticleEffectManager m_particleEffectManager;

    private CarLighting m_CarLighting = null;

    private Vector3 m_DirectLightPos;
    private Vector3 m_DirectLightTarget;
    private Color  m_DirectLightColor;

    private Color m_AmbientColor;

    /// <summary>
    /// This is static, so only one race state machine can run at a time.
    /// </summary>
    public static RACE_STATE m_state = RACE_STATE.RACE_BEGIN_LOAD;

    public static bool m_activateDebugPauseMenu = false;

    // trackShader ratian value for alpha and beta
    // indexed by rallyId
    private static float[] m_trackShaderUpperClamps = new float[] { 1.4f, 1.4f, 1.2f, 1.2f, 1.6f, 1.6f };
    /// <summary>
    /// Indexed by rally id, in step with the upper clamps.
    /// </summary>
    private static float[] m_trackShaderLowerClamps = new float[] { -0.4f, -0.4f, -0.4f, -0.4f, -0.4f, -0.4f };

    GameObject[] m_audioEmitters;

    private int m_numberOfDynamicObjects;
    private Camera m_CarFollow = null;
    private Camera m_FeCamera;
    private float m_ActivateCameraTime = 0;

    private GameObject m_collisionTrack = null;
    private GameObject m_track = null;
    private GameObject m_parentObj = null;          // parent for all invisible ornaments
    private GameObject m_parentResetLine = null;    // parent for all reset lines

    public static bool m_keepLoading = true;
    /// <summary>
    /// A progress counter shared by every incremental load step. Each step resets it to 0 before
    /// handing over.
    /// </summary>
    public static int m_index = 0;
    /// <summary>
    /// The number of track children handled per frame by the incremental steps.
    /// </summary>
    private int m_iterationCount = 50;
    private List<GameObject> Ornaments = new List<GameObject>();

    // Temporary variables  needed to load ornamentsfile
    private TextAsset m_ornamentdata = null;
    private GameObject m_car = null;
    private Stream m_stream;
    private BinaryReader m_binaryReader;
    private OSD m_raceOsd = null;
    private OSDButton m_btreset;
    private CatseyesManager m_CatManager = null;


    // Name fragments of track objects that are turned into dynamic physics objects
    private static readonly string[] m_dynamicObjectNames =
    {
        "sign",
        "flag",
        "bollard",
        "dumpster",
        "metalchair",
        "metaltable",
        "phone_box",
        "checkpoint"
    };

    private UIPanel m_LoadingPanel1 = null;
    private UIPanel m_LoadingPanel = null;

    /// <summary>
    /// m_PauseMenu is static and exists only from the audio load step until OnLeave.
    /// </summary>
    public static bool IsGameStateRacePaused()
    {
        return m_PauseMenu.IsGamePaused();
    }

    public override void Update( float deltaTime )
    {
        switch (m_state)
        {
            case RACE_STATE.RACE_BEGIN_LOAD:
                LoadingStep();
                m_state = RACE_STATE.RACE_LOADING;
                break;
            case RACE_STATE.RACE_LOADING:
            case RACE_STATE.RACE_LOAD_PARTICLES:
            case RACE_STATE.RACE_LOAD_TRACK:
            case RACE_STATE.RACE_LOAD_TRACK_ORNAMENTS_DATA:
            case RACE_STATE.RACE_LOAD_TRACK_ORNAMENTS:
            case RACE_STATE.RACE_LOAD_PROCESS_COLLISION_TRACK:
            case RACE_STATE.RACE_LOAD_PROCESS_DYNAMIC_OBJECTS:
            case RACE_STATE.RACE_LOAD_PROCESS_TREE_SHEETS:
            case RACE_STATE.RACE_LOAD_PROCESS_TRACK_LAYER:
            case RACE_STATE.RACE_LOAD_CAR:
            case RACE_STATE.RACE_LOAD_UI:
            case RACE_STATE.RACE_LOAD_RACE_CONTROL:
            case RACE_STATE.RACE_LOAD_AUDIO:
            {
                ContinueEntering();
                break;
            }
            case RACE_STATE.RACE_FINALISE_LOAD:
                // dependencies: 
                // DetailsOverlay needs to be loaded fo the RC display
                // OSD element needs to be loaded prior to setting up the control
                {
                    // True only on the first frame after RACE_LOAD_AUDIO sets 0.5, before the
                    // first decrement, so the car is reset and activated exactly once.
                    if ( m_ActivateCameraTime == 0.5f )
                    {
                        m_RaceControl.ResetCar();
                        m_car.SetActive( true );
                    }

                    {
                        
                        m_ActivateCameraTime -= Time.deltaTime;

                        // A time scale of zero left behind without an active pause is restored to
                        // normal so that the countdown can run.
                        if (Time.timeScale == 0.0f && m_PauseMenu != null && !m_PauseMenu.IsGamePaused())
                        {
                            Time.timeScale = 1.0f;
                        }

                        // Loading ends after half a second, or at once if the game is paused, so
                        // pausing during this window does not hold up the finish.
                        if (m_ActivateCameraTime <= 0.0f ||
                           (m_PauseMenu != null && m_PauseMenu.IsGamePaused()))
                        {
                            System.GC.Collect();
                            System.GC.WaitForPendingFinalizers();

                            // Clearing this lets ApplicationPaused open the pause menu from now
                            // on.
                            m_keepLoading = false;
                            m_ActivateCameraTime = 0.0f;

                            if (m_CarFollow) { m_CarFollow.enabled = true; }
                            if (m_FeCamera) { m_FeCamera.enabled = true; }
                            if (m_particleEffectManager) { m_particleEffectManager.enabled = true; }

                            // Race control, both cameras and particles stay disabled until this
                            // point.
                            m_RaceControl.enabled = true;

                            m_state = RACE_STATE.RACE_RUNNING;
                        }
                    }
                }
                break;
            case RACE_STATE.RACE_RUNNING:
                // prevent reset when pausing
                // only checks for pause state which means it can potentially override a button in the pause menu
                // but pasue menu has no buttons in that reside in the trigger area of the screen
                if ((!m_activateDebugPauseMenu && m_PauseMenu.IsPauseWaitingForUserInput())
                    || ((m_activateDebugPauseMenu && m_DebugPauseMenu != null && m_DebugPauseMenu.m_CloseMenu)))
                {
                    // While the pause menu waits for input, reset is switched on again. Any key or
                    // touch, or a screen fade, then resumes the game.
                    m_RaceControl.SwitchReset( true );

                    // clear the trigger reset values, in case they are full
					if (Input.anyKeyDown || m_RaceControl.isScreenFadeHappening()) // Touching the screen throws a key down event.
                    {
                        m_PauseMenu.ActivateGame();
                        if (m_DebugPauseMenu != null)
                        {
                            m_DebugPauseMenu.ActivateGame();
                        }
                    }
                }
                break;
        }

    }

    private void ShowMem( string phase )
    {
    }

    public void LoadingStep()
    {
        // Assets left unreferenced by the front end are released before the loading screen builds.
        Resources.UnloadUnusedAssets();

        ///////////////////////////////////////////////////////
        // Visualisation Widgets

        UIFont NormalFont = (UIFont)Resources.Load("Prefabs/Font/Helvetica", typeof(UIFont));
        UIFont boldFont = (UIFont)Resources.Load("Prefabs/Font/HelveticaRegular", typeof(UIFont));

        string carAtlasName = "stage" + TrackManager.GetCountryAtlasFeAssettName(GameManager.GetGlobalTrackId());
        UIAtlas loadOsdCarAtlas = (UIAtlas)Resources.Load("Art/OSD/" + carAtlasName + "/" + carAtlasName + UIResolutionHelper.GetDeviceSpecificAtlasAddition(),
                                                            typeof(UIAtlas));

        // The track atlas is null unless high-res assets are in use. In that case the logo and
        // wireframe are loaded as textures, not sprites.
        UIAtlas loadOsdTrackAtlas = UIResolutionHelper.GetUseHighResAssets() ? (UIAtlas)Resources.Load("Art/OSD/CarsLoadingScreen/CarsLoadingScreen" + UIResolutionHelper.GetDeviceSpecificAtlasAddition(),
                                                            typeof(UIAtlas)) : null;
        
        FeSystem.GetCamera().backgroundColor = FeHelpers.g_fe_screen_background_colour;

        // The first camera is taken as the UI camera. Its first UIAnchor child must exist, because
        // both loading panels are parented to it.
        Camera UICamera = Camera.allCameras[0];
        // Set background color of loading image to mtach background of all FE menu screens, as the image loads AFTER the FE system has been torn down. 
        UICamera.backgroundColor = FeHelpers.g_fe_screen_background_colour;

        // Two OSDs are built on separate atlases so that each loading panel can be destroyed on
        // its own.
        OSD loadOsdCar = new OSD(loadOsdTrackAtlas, boldFont, null, UIResolutionHelper.GetUseHighResAssets());
        OSD loadOsdTrack = new OSD(loadOsdCarAtlas, NormalFont, null, UIResolutionHelper.GetUseHighResAssets());

        m_LoadingPanel1 = loadOsdCar.GetPanel(0);
        m_LoadingPanel1.name = "LOADING_PANEL_CAR";
        m_LoadingPanel1.transform.parent = UICamera.transform.GetComponentsInChildren<UIAnchor>()[0].transform;
        m_LoadingPanel1.transform.localPosition = new Vector3(0, 0, 0);
	    m_LoadingPanel1.transform.localScale = new Vector3(1,1,1);

        m_LoadingPanel = loadOsdTrack.GetPanel(0);
        m_LoadingPanel.name = "LOADING_PANEL_TRACK";
        m_LoadingPanel.transform.parent = UICamera.transform.GetComponentsInChildren<UIAnchor>()[0].transform;
        m_LoadingPanel.transform.localPosition = new Vector3(0, 0, 0);
		m_LoadingPanel.transform.localScale = new Vector3(1,1,1);

        // apply logo
        UIWidget logo = GetLogoWidget(loadOsdCar);

        // track title button
        string trackTitleName = "button_" + TrackManager.GetTrackFeAssettName(GameManager.GetGlobalTrackId());
        UISprite trackTitleBtn = loadOsdTrack.CreateSprite(trackTitleName, new Vector3(50, 50), Vector2.zero, UIWidget.Pivot.TopLeft);
        // scale to a percentage of the screen
        trackTitleBtn.transform.localScale *= (FeHelpers.OSDWidth * 0.4f)/ trackTitleBtn.GetSize().x;

        // car name
        UILabel carName = loadOsdTrack.CreateLabel(new Vector3(50, 50), UIWidget.Pivot.TopLeft);
        carName.text = GameManager.GetCurrentOfficialCarName();
        carName.multiLine = true;
        carName.lineWidth = (int)(FeHelpers.OSDWidth * 0.45f);

        UILabel carDetails = loadOsdTrack.CreateLabel(new Vector3(50, 50), UIWidget.Pivot.TopLeft);

        carDetails.text = StringTable.Get(553);
        carDetails.transform.localScale *= (0.4f);
        carDetails.color = Color.white;

        // apply wireframe
        UIWidget wireframe = GetCarWidget(loadOsdCar, GameManager.GetCurrentCarModel().ToLower() + "_wireframe");

        // rally date
        UILabel rallyDetails = loadOsdCar.CreateLabel(new Vector3(50, 50), UIWidget.Pivot.TopLeft);
        rallyDetails.text = GameManager.GetCurrentShortRallyTextString();
        rallyDetails.transform.localScale *= (0.6f);
        rallyDetails.color = Color.white;

        // location
        UILabel country = loadOsdCar.CreateLabel(new Vector3(50, 50), UIWidget.Pivot.TopLeft);
        // Country name strings are consecutive, one per subset track id.
        country.text = StringTable.Get(85 + GameManager.GetSubsetTrackId());
        country.transform.localScale *= (0.6f);
        country.color = Color.black;

        // aply logo
        logo.transform.localPosition = new Vector3(20, -30, -11);
        // track title
        trackTitleBtn.transform.localPosition = new Vector3(FeHelpers.OSDWidth - trackTitleBtn.GetSize().x - FeHelpers.OSDWidth * 0.05f,
                                                       -FeHelpers.OSDHeight/8 , -12);
        // car details
        carDetails.transform.localPosition = new Vector3( logo.transform.localPosition.x + 10 ,
                                                       logo.transform.localPosition.y - logo.GetSize().y - 10, -11 ); 
        rallyDetails.transform.localPosition = new Vector3( trackTitleBtn.transform.localPosition.x ,
                                                            trackTitleBtn.transform.localPosition.y - trackTitleBtn.GetSize().y - rallyDetails.GetSize().y - 8, -11); 

        // compute the width of the date
        float countrylength = rallyDetails.font.CalculatePrintedSize(rallyDetails.processedText,false).x;
        // The date's printed width in screen units, so that the country can be placed 10 units to
        // its right.
        countrylength *= rallyDetails.transform.localScale.x;


        country.transform.localPosition = new Vector3( rallyDetails.transform.localPosition.x + countrylength + 10 , rallyDetails.transform.localPosition.y , -10); 
        carName.transform.localPosition = new Vector3( rallyDetails.transform.localPosition.x , rallyDetails.transform.localPosition.y - country.GetSize().y - 3, -10); 
        // apply wireframe
        wireframe.transform.localPosition = new Vector3(20, -FeHelpers.OSDHeight / 4, -11);
        
        ShowMem( "LOADINGSTEP_END" );
    }

    public static UIWidget GetLogoWidget(OSD loadOsdCar)
    {
        // High-res builds take the logo from the atlas, all others from a separate texture.
        return UIResolutionHelper.GetUseHighResAssets()
            ? loadOsdCar.CreateSprite("colin_logo" + UIResolutionHelper.GetDeviceSpecificAtlasAddition(), new Vector3(50, 50), Vector2.zero, UIWidget.Pivot.TopLeft)
            : loadOsdCar.CreateTexture(c_rawUITexturePath + "colin_logo" + UIResolutionHelper.GetDeviceSpecificAtlasAddition(), new Vector3(50, 50), Vector2.zero, UIWidget.Pivot.TopLeft, 1);

    }

    private const string c_rawUITexturePath = "Art/FE/CarsLoadingScreen/";

    public static UIWidget GetCarWidget(OSD loadOsdCar, string carName)
    {
        return UIResolutionHelper.GetUseHighResAssets()
            ? loadOsdCar.CreateSprite(carName + UIResolutionHelper.GetDeviceSpecificAtlasAddition(), new Vector3(0, 0), Vector2.zero, UIWidget.Pivot.TopLeft)
            : loadOsdCar.CreateTexture(c_rawUITexturePath + carName + UIResolutionHelper.GetDeviceSpecificAtlasAddition(), new Vector3(50, 50), Vector2.zero, UIWidget.Pivot.TopLeft, 1);
    }

    private const int c_maxNumberOfDynamicObjects = 256;

    public override void OnEnter()
    {
        m_ActivateCameraTime = 0;

        ShowMem( "FE_RESET" );
        // Keeps ApplicationPaused from acting until loading finishes.
        m_keepLoading = true;

        // clean up the top bar if it's still on screen, before we tear off the FE. 
        FeHelpers.DestroyTopBar();

        // initialise the front end system here
        FeSystem.Initialise(true, true);
        
        m_state = RACE_STATE.RACE_BEGIN_LOAD;
    }

    public void ContinueEntering()
    {
        string trackName = GameManager.GetCurrentTrackName();
        
        switch ( m_state )
        {
            case RACE_STATE.RACE_LOADING:
                {
                    // The particle manager is static and survives between races. It is created and
                    // disabled only once.
                    if (m_particleEffectManager == null)
                    {
                        m_particleEffectManager = (ParticleEffectManager)CreateObjectWithComponent(typeof(ParticleEffectManager)).GetComponent(typeof(ParticleEffectManager));
                        m_particleEffectManager.enabled = false;
                        m_index = 0;
                    }
                    m_state = RACE_STATE.RACE_LOAD_TRACK;
                }    
                break;
            case RACE_STATE.RACE_LOAD_PARTICLES:
                // init is called with an increasing step index, one step per frame, until it
                // reports completion.
                if (m_particleEffectManager.init(m_index) == true)
                {
                    m_state = RACE_STATE.RACE_LOAD_PROCESS_COLLISION_TRACK;
                    m_index = 0;
                }
                else
                {
                    m_index++;
                }
                break;
            case RACE_STATE.RACE_LOAD_TRACK:
                m_track = CreatePrefab( "Art/Tracks/" + trackName + "/" + trackName );
                Shader.EnableKeyword("DETAIL_ON"); // needed for visual layer only, not used for physics. Don't want to do in CarLighting as the carlighting is per car
                Shader.DisableKeyword("DETAIL_OFF");

                m_collisionTrack = CreatePrefab("Art/Tracks/" + trackName + "/" + trackName + "CollisionPref");
                m_state = RACE_STATE.RACE_LOAD_TRACK_ORNAMENTS_DATA;
                break;
            case RACE_STATE.RACE_LOAD_TRACK_ORNAMENTS_DATA:
                // Load the ornament data
                CreateOrnamentsData("Art/Tracks/" + trackName + "/" + trackName + "CollisionData");
                m_state = RACE_STATE.RACE_LOAD_TRACK_ORNAMENTS;
                break;
            case RACE_STATE.RACE_LOAD_TRACK_ORNAMENTS:
                // Ornaments run before the particle and layer steps. The enum order is not the
                // order in which the steps run.
                if (CreateOrnaments())
                {
                    // The surface map is built from the collision track once the ornaments exist.
                    CMR2Surfaces.initialiseSurfaceMap(m_collisionTrack);
                    m_index = 0;
                    m_state = RACE_STATE.RACE_LOAD_PARTICLES;
                }
                break;
            case RACE_STATE.RACE_LOAD_PROCESS_COLLISION_TRACK:
                if (ProcessTrackLayer(m_collisionTrack))
                {
                    m_index = 0;
                    m_state = RACE_STATE.RACE_LOAD_PROCESS_DYNAMIC_OBJECTS;
                }
                break;
            case RACE_STATE.RACE_LOAD_PROCESS_DYNAMIC_OBJECTS:
                if (ProcessTrackDynamicObjects( m_track, true ))
                {
                    m_index = 0;
                    m_state = RACE_STATE.RACE_LOAD_PROCESS_TREE_SHEETS;
                }
                break;
            
            case RACE_STATE.RACE_LOAD_PROCESS_TREE_SHEETS:
                // Tree sheets and collision layers are processed on the collision track, and
                // dynamic props and the visual layers on the visible track.
                if (ProcessTrackTreeSheets(m_collisionTrack, true))
                {
                    m_index = 0;
                    m_state = RACE_STATE.RACE_LOAD_PROCESS_TRACK_LAYER;
                }
                break;
            case RACE_STATE.RACE_LOAD_PROCESS_TRACK_LAYER:
                if (ProcessTrackLayer(m_track))
                {
                    m_state = RACE_STATE.RACE_LOAD_CAR;
                    m_index = 0;
                }
                break; 
            case RACE_STATE.RACE_LOAD_CAR:

                // this can be destroyed here!
                FeSystem.Terminate();

                // The front end is torn down first. The start position needs the collision track
                // from RACE_LOAD_TRACK.
                m_car = CreateCar(GameManager.GetGlobalCarId(), GetStartPosition(m_track));
                CreateRaceCamera(m_car);

                m_carNoiseMaker = (EngineSoundContainer)CreateObjectWithComponent(typeof(EngineSoundContainer)).GetComponent(typeof(EngineSoundContainer));
                m_carNoiseMaker.SetEngine(m_car);

                m_surfaceNoiseMaker = (SurfaceSoundManager)CreateObjectWithComponent(typeof(SurfaceSoundManager)).GetComponent(typeof(SurfaceSoundManager));
                m_surfaceNoiseMaker.SetCar(m_car);

                if (m_CarLighting)
                {
                    m_CarLighting.SetTrackMesh(m_collisionTrack);
                    int rallyId = GameManager.GetGlobalRallyId();
                    // Rally ids without an entry keep the lighting defaults. The lower clamps
                    // array must be at least as long as the upper one.
                    if (rallyId < m_trackShaderUpperClamps.Length)
                        m_CarLighting.SetTrackClamps(m_trackShaderUpperClamps[rallyId], m_trackShaderLowerClamps[rallyId]);
                }

                m_state = RACE_STATE.RACE_LOAD_UI;
                break;

            case RACE_STATE.RACE_LOAD_UI:
                
                UIAtlas osdRaceAtlas = (UIAtlas)Resources.Load("Art/OSD/RaceOSD/RaceOSD" + UIResolutionHelper.GetDeviceSpecificAtlasAddition(), typeof(UIAtlas));
                UIFont normalFont = (UIFont)Resources.Load("Prefabs/Font/Helvetica", typeof(UIFont));

                GameObject raceOsd = CreatePrefab("Prefabs/UI/OSD");
                UIPanel osdpanel = (UIPanel)raceOsd.GetComponentInChildren(typeof(UIPanel));

                // Camera for osd
                m_FeCamera = raceOsd.GetComponentInChildren(typeof(Camera)) as Camera;
                // The OSD camera stays off until loading finishes.
                m_FeCamera.enabled = false;
                m_raceOsd = new OSD( osdRaceAtlas, normalFont, osdpanel, UIResolutionHelper.GetUseHighResAssets());

                m_btpause = new OSDButton( m_raceOsd, "pause", "pause", new Vector3(1, 0, 1), string.Empty, UIWidget.Pivot.TopLeft );
                m_btreset = new OSDButton( m_raceOsd, "reset", "reset", new Vector3(99, -0.5f, 1), string.Empty, UIWidget.Pivot.TopRight);

                // Register eventlisteners
                UIEventListener.Get( m_btpause.gameobject ).onClick += OnOSDClick;
                UIEventListener.Get( m_btreset.gameobject ).onClick += OnOSDClick;
                m_state = RACE_STATE.RACE_LOAD_RACE_CONTROL;
                break;

            case RACE_STATE.RACE_LOAD_RACE_CONTROL:

                // Cathmanager does not require UI
                m_CatManager = (CatseyesManager)CreateObjectWithComponent(typeof(CatseyesManager)).GetComponent(typeof(CatseyesManager));
                m_CatManager.Init(m_car.transform);

                // Race control is created disabled. It needs the car camera from RACE_LOAD_CAR and
                // the OSD from RACE_LOAD_UI.
                m_RaceControl = (RaceControl)CreatePrefab("Prefabs/Race/RaceControl").GetComponent(typeof(RaceControl));
                // Disable rc until all stuff has been created
                m_RaceControl.enabled = false;

                CarFollow car = m_CarFollow.GetComponent(typeof(CarFollow))as CarFollow;

                m_RaceControl.SetBinding( m_raceOsd, m_CatManager, car, m_btreset );

                m_state = RACE_STATE.RACE_LOAD_AUDIO;
                break;
            
            case RACE_STATE.RACE_LOAD_AUDIO:

                
                // shutdown the panels after the final load step in this function

                if ( m_LoadingPanel )
                {
                    // doing this much earlier is the way to go. Just means we don't have black screens :/
                    Object.DestroyImmediate( m_LoadingPanel.gameObject );
                    // The two loading panels are always destroyed together, so m_LoadingPanel1 is
                    // taken to exist whenever m_LoadingPanel does.
                    Object.DestroyImmediate( m_LoadingPanel1.gameObject );
                }

                GameObject speedometer = CreateObjectWithComponent(typeof(SpeedometerControl));
                SpeedometerControl speedometerControl  = (SpeedometerControl)speedometer.GetComponent(typeof(SpeedometerControl));
                // English and default languages show mph, all others kph.
                if ((StringTable.m_languageSelect == StringTable.LANGUAGE.ENGLISH) || (StringTable.m_languageSelect == StringTable.LANGUAGE.LANGUAGE_DEFAULT))
                {
                    speedometerControl.SetBinding(m_car, SpeedometerControl.m_mph_string, m_raceOsd );
                }
                else
                {
                    speedometerControl.SetBinding(m_car, SpeedometerControl.m_kph_string, m_raceOsd );
                }

                m_scrapeSounder = (ScrapeSoundManager)CreateObjectWithComponent(typeof(ScrapeSoundManager)).GetComponent(typeof(ScrapeSoundManager));
                m_scrapeSounder.Initialise( m_car );

                m_HUDSoundManager = (HUDSoundManager)CreateObjectWithComponent(typeof(HUDSoundManager)).GetComponent(typeof(HUDSoundManager));
                // HUD sound needs the engine sound created in RACE_LOAD_CAR.
                m_HUDSoundManager.SetEngine( m_carNoiseMaker );

                // We have to switch profile here, because all UI has been created, we need indoftmation on its size to calculate buttons
                // we might be moving this to a point earlier than UI, because input needs to be available directly for hud / ui synchronisation
                InputSystem.SwitchProfile(RaceManager.GetCurrentInputProfile(), m_raceOsd);
                InputSystem.activateNGUIPulsing( true );
 
                // Until this step, m_PauseMenu is null, so IsGameStateRacePaused and the running
                // checks in Update must not be reached earlier.
                m_PauseMenu = (PauseMenu)CreateObjectWithComponent(typeof(PauseMenu)).GetComponent(typeof(PauseMenu));
                m_PauseMenu.SetBinding(new Vector3(50, 20, 0), (OSD)m_raceOsd, m_HUDSoundManager);

                if ( m_activateDebugPauseMenu == true )
                {
                    m_DebugPauseMenu = ( DebugPauseMenu )CreateObjectWithComponent( typeof( DebugPauseMenu ) ).GetComponent( typeof( DebugPauseMenu ) );
                    m_DebugPauseMenu.SetBinding( new Vector3( 30, 20, 0 ), ( OSD )m_raceOsd , m_HUDSoundManager );
                }

                m_codriver_manager = (CoDriverManager)CreateObjectWithComponent(typeof(CoDriverManager)).GetComponent(typeof(CoDriverManager));
                m_codriver_manager.SetBinding( GameManager.GetCurrentTrackName(), m_CatManager, m_raceOsd );

                SetupSkybox( GameManager.GetCurrentTrackName() );

                CreateAudioEmitters( GameManager.GetCurrentTrackName() );

                RaceManager.GenerateCompetitorData();

                // Get the Analytics system to log the damage... level...
                // Done here since it would also happen after the practice runs if it was in the initialisecar
                AnalyticsReporter.PreRaceSnapshot( RaceManager.m_currentDamage );

                GameState.m_disableFade = false;

                ShowMem( "ENTERED" );
                // Starts the half-second countdown handled in RACE_FINALISE_LOAD.
                m_ActivateCameraTime = 0.5f; //Instead of waiting for screen fade for set time, it waits until all the particlesystems etc.. are loaded to any reasonable degree

                m_state = RACE_STATE.RACE_FINALISE_LOAD;
                break;
        }
    }

    /// <summary>
    /// States run in order RACE_BEGIN_LOAD, RACE_LOADING, RACE_LOAD_TRACK,
    /// RACE_LOAD_TRACK_ORNAMENTS_DATA, RACE_LOAD_TRACK_ORNAMENTS, RACE_LOAD_PARTICLES, then the
    /// remaining ones as listed.
    /// </summary>
    public enum RACE_STATE
    {
        RACE_BEGIN_LOAD = 0,
        RACE_LOADING,
        RACE_LOAD_PARTICLES,
        RACE_LOAD_TRACK,
        RACE_LOAD_TRACK_ORNAMENTS_DATA,
        RACE_LOAD_TRACK_ORNAMENTS,
        RACE_LOAD_PROCESS_COLLISION_TRACK,
        RACE_LOAD_PROCESS_DYNAMIC_OBJECTS,
        RACE_LOAD_PROCESS_TREE_SHEETS,
        RACE_LOAD_PROCESS_TRACK_LAYER,
        RACE_LOAD_CAR,
        RACE_LOAD_UI,
        RACE_LOAD_RACE_CONTROL,
        RACE_LOAD_AUDIO,
        RACE_FINALISE_LOAD,
        RACE_RUNNING,
        RACE_STATE_MAX,
    }

    public override void OnLeave()
    {
        ShowMem( "ONLEAVE_START" );

        // Race specific termination
        if ( m_carNoiseMaker != null )
        {
            m_carNoiseMaker.DestroyEngine();
        }
        if ( m_scrapeSounder != null )
        {
            m_scrapeSounder.Terminate();
        }
        if ( m_surfaceNoiseMaker != null )
        {
            m_surfaceNoiseMaker.Terminate();
        }

        CleanUpAudioEmitters();

        for (int i = 0; i < Ornaments.Count; i++)
        {
            if (Ornaments[i] != null)
            {
                // Removed immediately so that no ornament colliders remain once the state is left.
                Object.DestroyImmediate(Ornaments[i].gameObject);
            }
        }

        Ornaments.Clear();

        if (m_PauseMenu != null)
        {
            Object.Destroy(m_PauseMenu);
            m_PauseMenu = null;
        }

        if (m_DebugPauseMenu != null)
        {
            Object.Destroy(m_DebugPauseMenu);
            m_DebugPauseMenu = null;
        }

        if (m_RaceControl)
        {
            Object.Destroy(m_RaceControl);
        }

        m_RaceControl = null;

        if (m_LoadingPanel != null)
        {
            // doing this much earlier is the way to go. Just means we don't have black screens :/
            Object.DestroyImmediate( m_LoadingPanel.gameObject );
            // The two loading panels are destroyed together, as in RACE_LOAD_AUDIO.
            Object.DestroyImmediate( m_LoadingPanel1.gameObject );
        }

        ShowMem( "ONLEAVE_END" );

    }

    /// <summary>
    /// Children are handled before the object itself. The whole hierarchy ends on the same layer.
    /// </summary>
    private void SetLayerRecursively( GameObject obj, int newLayer )
    {
        for ( int i = 0; i < obj.transform.GetChildCount(); i++ )
        {
            SetLayerRecursively( obj.transform.GetChild( i ).gameObject, newLayer );
        }
        obj.layer = newLayer;
    }

    /// <summary>
    /// Returns the index-th direct child whose name starts with the prefix (case-insensitive), or
    /// null if there are fewer matches.
    /// </summary>
    private Transform FindObject( Transform parent, string startsWith, int index )
    {
        int j = 0;
        for ( int i = 0; i < parent.childCount; i++ )
        {
            Transform t = parent.GetChild( i );
            if ( t.name.StartsWith( startsWith, StringComparison.OrdinalIgnoreCase ) )
            {
                if ( j == index )
                {
                    return t;
                }
                else
                {
                    j++;
                }
            }
        }

        return null;
    }
    
    private void CreateAudioEmitters( string trackName )
    {
       string audioEmittersFilePath = AudioEmitterScript.GenerateFilePath( trackName );
        // read in from a text file.
        TextAsset metaTextAsset = Resources.Load( audioEmittersFilePath ) as TextAsset;

        if ( metaTextAsset == null || string.IsNullOrEmpty( metaTextAsset.text ) == true )
        {
            // No Audio Emitter file - that's fine, carry on!
            DebugLite.Log( "Failed to read Audio Emitters file; " + audioEmittersFilePath );
            return;
        }

        // The asset text is written into a memory stream and rewound so that it can be read line
        // by line.
        using ( MemoryStream fileStream = new MemoryStream() )
        {
            StreamWriter sw = new StreamWriter( fileStream );
            sw.Write( metaTextAsset.text );
            sw.Flush();
            fileStream.Position = 0;

            using ( StreamReader file = new StreamReader( fileStream ) )
            {
                if ( file.Peek() >= 0 )
                {
                    string currentLine = file.ReadLine();

                    string[] splitLine;

                    splitLine = currentLine.Split( new char[] { ',' } );

                    // The first line must be exactly two comma-separated fields, the second being
                    // the emitter count. A non-numeric count throws from int.Parse.
                    if ( splitLine.Length != 2 )
                    {
                        DebugLite.Log( "Unexpected line '" + currentLine + "' encountered in Audio Emitters file " + audioEmittersFilePath );
                        return;
                    }

                    int numberOfEmitters = 0;

                    numberOfEmitters = int.Parse( splitLine[ 1 ] );

                    // With a count of zero or less nothing is created.
                    if ( numberOfEmitters > 0 )
                    {
                        m_audioEmitters = new GameObject[ numberOfEmitters ];

                        int count = 0;
                        // Each Deserialise call consumes the lines of one emitter from the same
                        // reader.
                        while ( file.Peek() >= 0 )
                        {
                            if ( count > numberOfEmitters )
                            {
                                DebugLite.Log( audioEmittersFilePath + " claims to contain " + numberOfEmitters + " emitters but more were encountered" );
                                return;
                            }

                            GameObject emitter = CreatePrefab( "Prefabs/Audio/AudioEmitter" );

                            AudioEmitterScript emitterScript = emitter.GetComponent( "AudioEmitterScript" ) as AudioEmitterScript;

                            emitterScript.Deserialise( file );

                            if ( count < m_audioEmitters.Length )
                            {
                                // Emitters fill the array from the end. With a count of 3, the
                                // first emitter read goes into slot 2 and the third into slot 0.
                                m_audioEmitters[ numberOfEmitters - count - 1 ] = emitter;
                            }

                            count++;
                        }

                        if ( count < numberOfEmitters )
                        {
                            DebugLite.Log( audioEmittersFilePath + " claims to contain " + numberOfEmitters + " emitters but less were encountered" );
                        }
                    }
                }
            }
        }
    }

    private GameObject CreateCar( CarManager.car_type carType, Vector3 startPosition )
    {
        GameObject geaCar = CreatePrefab( "Prefabs/Race/Car" );

        string carName = CarManager.GetCarName(carType);


        // The car stays inactive until RACE_FINALISE_LOAD has called ResetCar, so its scripts do
        // not run while loading continues.
        geaCar.SetActive(false);

        GameObject carM = CreatePrefab("Art/Cars/" + carName + "/" + carName);

        // This rotation must come before wheel positions are read, because those positions are
        // taken in world space.
        carM.transform.localRotation = Quaternion.Euler(new Vector3( -90, 90, 0 ));
      
        // The first four children starting with "01" are taken in order FL, FR, RL, RR. If there
        // are fewer, the rear wheels come from the children starting with "03".
        Transform wheelFL = FindObject( carM.transform, "01", 0 );
        Transform wheelFR = FindObject( carM.transform, "01", 1 );
        Transform wheelRL = FindObject( carM.transform, "01", 2 );
        Transform wheelRR = FindObject( carM.transform, "01", 3 );
        if ( !wheelRL )
        {
            wheelRL = FindObject( carM.transform, "03", 0 );
        }
        if ( !wheelRR )
        {
            wheelRR = FindObject( carM.transform, "03", 1 );
        }

        Vector3 pos = wheelFL.position;
        geaCar.transform.FindChild( "WheelFL" ).position = pos;
        // The right wheels mirror the left ones across world x = 0. This holds because carM is
        // still at the origin and geaCar has not yet been moved to the start.
        pos.x *= -1;
        geaCar.transform.FindChild( "WheelFR" ).position = pos;

        pos = wheelRL.position;
        geaCar.transform.FindChild( "WheelRL" ).position = pos;
        pos.x *= -1;
        geaCar.transform.FindChild( "WheelRR" ).position = pos;

        // Each wheel mesh is moved under its physics wheel node and given a zero local offset, so
        // it sits exactly on the node.
        wheelFL.parent = geaCar.transform.FindChild( "WheelFL" );
        wheelFR.parent = geaCar.transform.FindChild( "WheelFR" );
        wheelRL.parent = geaCar.transform.FindChild( "WheelRL" );
        wheelRR.parent = geaCar.transform.FindChild( "WheelRR" );
        wheelFL.localPosition = Vector3.zero;
        wheelFR.localPosition = Vector3.zero;
        wheelRL.localPosition = Vector3.zero;
        wheelRR.localPosition = Vector3.zero;

        // The collision mesh is a child named "collision" (hidden when found). Otherwise it is the
        // first child of the "05" mesh whose name starts with "06".
        Transform mesh = FindObject( carM.transform, "05", 0 );
        Transform collider = FindObject( carM.transform, "collision", 0 );
        if ( collider == null )
        {
            collider = FindObject( mesh, "06", 0 );
        }
        else
        {
            collider.renderer.enabled = false;
        }


        MeshCollider worldCollider = collider.gameObject.AddComponent( "MeshCollider" ) as MeshCollider;
        // Unity only simulates mesh colliders on a moving rigidbody when they are convex.
        worldCollider.convex = true;

        carM.transform.parent = geaCar.transform;
        // The start position is applied only after the model is parented, so the model moves with
        // the car.
        geaCar.transform.position = startPosition;

        CMR2Car car = geaCar.GetComponent( "CMR2Car" ) as CMR2Car;
        GameObject dataObj = CreatePrefab( "Prefabs/Race/CarData/" + carName + "Data");
        CMR2CarData carData = dataObj.GetComponent( typeof( CMR2CarData ) ) as CMR2CarData;
        carData.transform.parent = geaCar.transform;
        car.car = carData;

        car.m_damage = RaceManager.SaveDamage(carType);

        car.m_damage.InitDamageVisual( carM );

        car.wheels = new CMWheel[ 4 ];

        // Wheel order in the array is FL, FR, RL, RR, taken from the wheel nodes the meshes were
        // parented to.
        car.wheels[ 0 ] = wheelFL.parent.GetComponent( "CMWheel" ) as CMWheel;
        car.wheels[ 1 ] = wheelFR.parent.GetComponent( "CMWheel" ) as CMWheel;
        car.wheels[ 2 ] = wheelRL.parent.GetComponent( "CMWheel" ) as CMWheel;
        car.wheels[ 3 ] = wheelRR.parent.GetComponent( "CMWheel" ) as CMWheel;

        car.initialise( carType );

        // Sets layer 8 on the whole car hierarchy, including the wheels, data object and collider.
        SetLayerRecursively( geaCar, 8 );

        m_CarLighting = geaCar.AddComponent(typeof(CarLighting)) as CarLighting;

        if (m_CarLighting)
        {
            // The light direction is position minus target, both read from the track's Direct001
            // nodes.
            Vector3 relPos = m_DirectLightPos - m_DirectLightTarget;
            m_CarLighting.InitLight(carM, geaCar, relPos, m_DirectLightColor, m_AmbientColor);
            m_CarLighting.AddLightParts(wheelFL.gameObject);
            m_CarLighting.AddLightParts(wheelFR.gameObject);
            m_CarLighting.AddLightParts(wheelRL.gameObject);
            m_CarLighting.AddLightParts(wheelRR.gameObject);
        }
        // Attach the shadow, we need to do this so we can directly correct the rotations of the shadow projector on terrain
        // The bounding box is attached to the child of the car mesh, which makes it move along in the calculation. This is undesireable
        // for rendering wheels and other bits.
        // CarShadows are placed in the prefabs directory to allow designer convenience.
        GameObject carShadow = CreatePrefab("Prefabs/CarShadows/" + CarManager.GetCarModelName(GameManager.GetGlobalCarId()) + "Shadow");
        carShadow.transform.parent = carM.transform;
        carShadow.transform.localPosition = Vector3.zero;


        car.initialiseParticleEffects(ref m_particleEffectManager);

        return geaCar;
    }

    private void CreateOrnamentsData( string path )
    {
        // Create a new parent for the ornaments if there is none yet
        if ( m_parentObj == null )
        {
            m_parentObj = GameObject.CreatePrimitive( PrimitiveType.Cube );
            m_parentObj.name = "OrnamentsParent";
            m_parentObj.transform.position = Vector3.zero;
            m_parentObj.transform.rotation = Quaternion.identity;
        }

        // Create a new parent for the reset lines if there is none yet
        if ( m_parentResetLine == null )
        {
            m_parentResetLine = GameObject.CreatePrimitive( PrimitiveType.Cube );
            m_parentResetLine.name = "ResetLinesParent";
            m_parentResetLine.transform.position = Vector3.zero;
            m_parentResetLine.transform.rotation = Quaternion.identity;
        }

        if ( m_ornamentdata == null )
        {
            m_ornamentdata = Resources.Load( path, typeof( TextAsset ) ) as TextAsset;
            m_index = 0;
        }
    }

    /// <summary>
    /// Builds every remaining ornament in one call, with no per-frame cap, and always returns true.
    /// Each record becomes a hidden cube whose box collider takes the stored scale.
    /// </summary>
    private bool CreateOrnaments()
    {
        m_stream = new MemoryStream( m_ornamentdata.bytes );
        m_binaryReader = new BinaryReader( m_stream );

        using ( m_binaryReader )
        {
            // Each ornament record is 13 four-byte floats, 52 bytes in all: position (3), box
            // scale (3), rotation quaternion (4), trigger flag, layer and physics material id.
            // Record 10 starts at byte 520.
            m_binaryReader.BaseStream.Seek(m_index * sizeof(float) * 13, SeekOrigin.Begin); // cause we have 13 parameters

            // Whole records only: a 530-byte asset gives 530 / 4 / 13 = 10 records, and the
            // trailing 10 bytes are never read.
            int finalons = (int)m_binaryReader.BaseStream.Length / sizeof( float ) / 13;

            while ( m_index < finalons )
            {
                GameObject pmitv = GameObject.CreatePrimitive( PrimitiveType.Cube );

                // Positional vectors
                pmitv.transform.position = new Vector3( m_binaryReader.ReadSingle(), m_binaryReader.ReadSingle(), m_binaryReader.ReadSingle() );
                Vector3 scale = new Vector3( m_binaryReader.ReadSingle(), m_binaryReader.ReadSingle(), m_binaryReader.ReadSingle() );
                Quaternion rot = new Quaternion( m_binaryReader.ReadSingle(), m_binaryReader.ReadSingle(), m_binaryReader.ReadSingle(), m_binaryReader.ReadSingle() );

                // Is trigger
                pmitv.collider.isTrigger = m_binaryReader.ReadSingle() < 1.0f;

                // Layer ( Speedtree considerations )
                pmitv.layer = (int)m_binaryReader.ReadSingle();

                // Physics material
                int physicsMaterialId = (int)m_binaryReader.ReadSingle();

                // Records on a layer other than 11 become reset-line volumes. Their scale and
                // rotation are applied exactly as stored.
                if ( pmitv.layer != 11 )
                {
                    // scale
                    BoxCollider a = (BoxCollider)pmitv.collider;
                    a.size = scale;

                    pmitv.transform.rotation = rot;

                    pmitv.name = "ResetLines";

                    pmitv.transform.parent = m_parentResetLine.transform;
                }
                else
                {
                    // scale
                    BoxCollider a = (BoxCollider)pmitv.collider;
                    // Layer-11 ornaments store scale with y and z swapped. A stored scale of (2,
                    // 3, 4) gives a box of (2, 4, 3), and the next line raises the cube by half
                    // its height (2 here) so that the box rests on its stored position.
                    a.size = new Vector3( scale.x, scale.z, scale.y );

                    pmitv.transform.position = new Vector3( pmitv.transform.position.x, pmitv.transform.position.y + a.size.y / 2, pmitv.transform.position.z );

                    // if fully rotated we want to match the stack y value
                    if ( pmitv.transform.position.sqrMagnitude > 100.0f )
                        pmitv.transform.rotation = Quaternion.Euler( rot.eulerAngles.x, rot.eulerAngles.y, rot.eulerAngles.z );

                    // apply physics material here
                    if ( physicsMaterialId != -1 )
                    {
                        // materials are loaded on resource creation
                        pmitv.collider.material = CMR2Surfaces.getPhysicMaterial( (PhysicMaterialType)( physicsMaterialId ) );
                    }

                    // Trigger ornaments are moved to layer 13 after the physics material is set,
                    // so the material is applied before the layer changes.
                    if ( pmitv.collider.isTrigger )
                    {
                        pmitv.layer = 13;
                    }

                    pmitv.name = "Ornament" + m_index.ToString();

                    // store the ornaments in a parent
                    pmitv.transform.parent = m_parentObj.transform;
                }

                // hide the ornaments
                pmitv.renderer.enabled = false;

                // The list is used by OnLeave to destroy everything built here. The two parents
                // are appended after the loop so they go as well.
                Ornaments.Add( pmitv );

                m_index++;
            }

            m_stream.Close();

            Ornaments.Add(m_parentObj);
            Ornaments.Add(m_parentResetLine);

            return true;
        }
    }

    private void CleanUpAudioEmitters()
    {
        if (m_audioEmitters != null)
        {
            for (int i = 0; i < m_audioEmitters.Length; i++)
            {
                GameObject go = m_audioEmitters[i];
                if (go != null)
                {
                    AudioEmitterScript a = (AudioEmitterScript)go.GetComponent(typeof(AudioEmitterScript));
                    if (a != null)
                    {
                        a.Stop();
                    }

                    PoolableObject p = go.GetComponent<PoolableObject>();
                    if (p != null)
                    {
                        p.DeactivateAllPoolableObjectsOfMyKind();
                    }
                }
            }

            // Emitters are stopped and their pooled kind deactivated, not destroyed.
            m_audioEmitters = null;
        }
    }

    private bool ProcessTrackLayer( GameObject track )
    {
        // Processes up to 50 children per frame, resuming at m_index. The caller must reset
        // m_index to 0 before the first call on a new track object.
        for ( int i = 0; m_index < track.transform.childCount && i < m_iterationCount; i++ )
        {
            Transform obj = track.transform.GetChild( m_index );
            
            // Every child goes to layer 11. A name containing "Ornament" is tested first, so a
            // name containing both "Ornament" and "Track" stays on 11 rather than going to 9.
            obj.gameObject.layer = 11;

            // If we set the LOD groups to smaller bias values it would make the collider on distance 
            // Atm this is not nice so its the next best solution
            if (obj.name.IndexOf("Ornament", StringComparison.OrdinalIgnoreCase) != -1)
            {
                obj.gameObject.layer = 11;
            }
            else if (obj.name.IndexOf("Track", StringComparison.OrdinalIgnoreCase) != -1)
            {
                obj.gameObject.layer = 9;
            }

            m_index++;
        }

        return m_index >= track.transform.childCount;
    }
    
    // Create volume from mesh. Used for reset trigger.
    public static GameObject CreateResetBox(GameObject go)
    {
        MeshFilter mf = go.GetComponent(typeof(MeshFilter)) as MeshFilter;
        if (mf != null)
        {
            GameObject reset = GameObject.CreatePrimitive(PrimitiveType.Cube);
            reset.name = "ResetVolume";
            Vector3 ma = Vector3.zero;      // ResetVolume max vector
            Vector3 x = Vector3.zero;       // ResetVolume corner finder
            Vector3 i = Vector3.zero;       // ResetVolume corner finder floor
            Vector3 p = go.transform.position;
            // The object is moved to the origin while vertices are transformed, so the bounds
            // include rotation and scale but no translation. Its position is restored below.
            go.transform.position = Vector3.zero;
            
            Vector3[] vertices = mf.sharedMesh.vertices;

            float m = 0.0f;
            float n = 0.0f;
            bool matchHorizontal = false;

            Matrix4x4 localToWorldMatrix = go.transform.localToWorldMatrix;
            for ( int j = 0; j < vertices.Length; j++ )
            {
                Vector3 vvv = localToWorldMatrix.MultiplyPoint3x4( vertices[ j ] );
                n += Mathf.Abs( vvv.x );
                m += Mathf.Abs( vvv.z );
            }

            // The box is treated as horizontal when its vertices spread further along x than along
            // z.
            if ( n > m )
            {
                matchHorizontal = true;
            }

            for ( int j = 0; j < vertices.Length; j++ )
            {
                Vector3 vert = localToWorldMatrix.MultiplyPoint3x4( vertices[ j ] );
                // only look for the top corners and the front floor corner
                if ( vert.y > 0 )
                {
                    if ( matchHorizontal )
                    {
                        if ( vert.x > 0 )
                        {
                            i = vert;
                        }
                        else
                        {
                            ma = vert;
                        }
                    }
                    else
                    {
                        if ( vert.z > 0 )
                        {
                            i = vert;
                        }
                        else
                        {
                            ma = vert;
                        }
                    }
                }
                else
                {
                    // Only the point that is nearest to us is important for the floor
                    if ( matchHorizontal )
                    {
                        if ( vert.x > 0 )
                        {
                            x = vert;
                        }
                    }
                    else
                    {
                        if ( vert.z > 0 )
                        {
                            x = vert;
                        }
                    }
                }
            }

            // For top vertices (y > 0), the last one on the positive side becomes i and the last
            // on the other side becomes ma. The last positive-side floor vertex becomes x. The
            // width is |ma - i| and the height is |i - x|.
            Vector3 v = ma - i;
            Vector3 v2 = ma - i;
            Vector3 v3 = i - x;

            // Take width a
            reset.transform.localScale = new Vector3( v2.magnitude, v3.magnitude, 1 );

            // only need to align to the center horizontal point
            reset.transform.rotation = Quaternion.AngleAxis( -Mathf.Atan2( v.z, v.x ) * 57.29578f, Vector3.up );

            // if the floor is on the same z point as object, we have a ramp. Ramps need to be handled differently.
            if ( v3.y < 0.1f && v3.y > -0.1f )
            {
                // tilt on the x-Axis by 90.0f
                Vector3 radii = reset.transform.eulerAngles;
                // When the height vector is nearly flat (y within ±0.1), the shape is taken as a
                // ramp and the box is pitched 90 degrees. The yaw above converts Atan2's radians
                // to degrees.
                radii.x = 90.0f;
                reset.transform.eulerAngles = radii;
            }

            reset.transform.position = p;
            go.transform.position = p;
            ( (BoxCollider)reset.collider ).isTrigger = true;
            // Trigger on layer 12, with both the source mesh and the box hidden. A GameObject
            // without a MeshFilter gets no box and returns null.
            reset.layer = 12;

            go.renderer.enabled      = false;
            reset.renderer.enabled   = false;
            return reset;
        }

        return null;
    }

    private bool ProcessTrackDynamicObjects( GameObject track, bool deepSearch )
    {
        // Without deepSearch only the first child is examined.
        int numChildren = 1;

        // If we only want to search the first few children or go through them all
        if ( deepSearch ) numChildren = track.transform.GetChildCount();

        int currentObjendex = 0;
        // At most m_iterationCount children are handled per call. The method returns true only
        // once every child has been visited.
        for ( int i = 0; m_index < numChildren && i < m_iterationCount; i++ )
        {
            Transform t = track.transform.GetChild( m_index );

            for ( int j = 0; j < m_dynamicObjectNames.Length; j++ )
            {
                // Each child tests all eight name fragments once, starting wherever the previous
                // child stopped and wrapping round. After a match, currentObjendex is the index of
                // the matched fragment, so 0 always means "sign".
                if ( t.name.IndexOf( m_dynamicObjectNames[ currentObjendex ], 0, StringComparison.CurrentCultureIgnoreCase) != -1 &&
                   t.gameObject.collider == null )
                {
                    // 5-5: The Scoreboard/Finish Sign is clipping through the backdrop scenery next to the finish line in Finland and as a result becomes a dynamic object and will fly away in the end
                    bool isConstruction = false;

                    // Signs are left static on TRACK_FRA_01, and on TRACK_AUS_10 when "sign1"
                    // occurs within the first five characters of the name, that is, when the name
                    // starts with it.
                    isConstruction = ( ( currentObjendex == 0 )
                        && ( ( GameManager.GetGlobalTrackId() == TrackManager.track_type.TRACK_FRA_01 )
                        || ( ( GameManager.GetGlobalTrackId() == TrackManager.track_type.TRACK_AUS_10 ) && !( t.name.IndexOf( "sign1", 0, 5, StringComparison.CurrentCultureIgnoreCase ) == -1 ) ) )
                        );

                    if ( !isConstruction )
                    {
                        bool giveProperRigidbodySizes = true;
                        // How close to distance 0 should the physics of these objects be
                        float extremeHitDistance = 0.15f;

                        // Create rigidbody
                        if ( t.gameObject.rigidbody == null )
                        {
                            if ( giveProperRigidbodySizes )
                            {
                                Rigidbody rb = t.gameObject.AddComponent( "Rigidbody" ) as Rigidbody;
                                // ContinousDynamic is expensive as hell, however it allows the box collider to collide with all physics objects, even if its all too close or stuck into each other
                                rb.collisionDetectionMode = CollisionDetectionMode.Discrete;
                                // This is a default value of a cube, if one wants to configure inner tensor via script...
                                rb.mass = 1;
                                // Props start asleep with unit mass, so they stay put until
                                // something touches them. Mass is replaced further down.
                                rb.Sleep();
                            }
                        }

                        // Create collider and apply physic material
                        BoxCollider box = t.gameObject.AddComponent( "BoxCollider" ) as BoxCollider;

                        // Currently just 2 possible ones
                        if ( currentObjendex == 0 || t.name.IndexOf( "metal", 0, StringComparison.CurrentCultureIgnoreCase ) != -1 )
                        {
                            box.material = CMR2Surfaces.getPhysicMaterial( PhysicMaterialType.METAL_TYPE );
                        }
                        else
                        {
                            box.material = CMR2Surfaces.getPhysicMaterial( PhysicMaterialType.WOOD_TYPE );
                        }

                        // Four times the squared extents equals the squared box size. A 1 x 1 x 1
                        // box has extents of 0.5, so 0.75 * 4 = 3. This value is used both as the
                        // size threshold and as the mass.
                        float sumDensityPart = box.extents.sqrMagnitude * 4;
                        // Double the gets so that no object slids too easily on surfaces. Else car would move all the time.
                        box.material.dynamicFriction *= 2;
                        box.material.dynamicFriction2 = box.material.dynamicFriction;
                        box.material.staticFriction *= 2;
                        box.material.staticFriction2 = box.material.staticFriction;

                        // Really big objects should just be destroyed, else they will lead to crazy behaviour
                        if ( sumDensityPart > 100 )
                        {
                            // Props with squared size over 100 (about a 5.8 m cube) are
                            // deactivated rather than simulated.
                            t.gameObject.SetActive( false );
                        }
                        else if ( sumDensityPart > 9 )
                        {
                            // Similar friction then on the body
                            box.material.dynamicFriction = 1;
                            box.material.dynamicFriction2 = 1;
                            box.material.staticFriction = 1;
                            box.material.staticFriction2 = 1;
                            // Because some objects in the world are not even as large as scaling, 
                            // we scale up the density again, which might cause some problems, but as its rarely happening it shouldnt matter
                            sumDensityPart *= 100;
                        }
                        else if ( giveProperRigidbodySizes && t.name.IndexOf( "checkpoint", 0, StringComparison.CurrentCultureIgnoreCase ) != -1 )
                        {
                            // This object always cause issues because its far too small
                            // Shrink the hitbox a bit and 
                            Vector3 sizeM = box.size;
                            // reduce the length
                            sizeM.z *= 0.8f;
                            // little size increase for collisions
                            sizeM.x = Mathf.Max( sizeM.x, extremeHitDistance );
                            // The checkpoint box is 80% as long and at least 0.15 on every axis,
                            // so a very thin prop still gets a collider.
                            sizeM.y = Mathf.Max( sizeM.y, extremeHitDistance );
                            sizeM.z = Mathf.Max( sizeM.z, extremeHitDistance );

                            box.size = sizeM;

                            // This checkpoint should use a more performance expensive but save collision detection
                            ( t.gameObject.rigidbody as Rigidbody ).collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
                        }

                        // This inertia tensor will later calculate several unit vectors for a box
                        // The multiplier is equal to assume that this box has a weight from 9 (one could also say 3x3x3 unit size)
                        // With that assumption its calculated that the mass distribution results relative to the size of the hitbox (!)
                        if ( giveProperRigidbodySizes )
                        {
                            Vector3 inertTensor = Vector3.zero;

                            // Solid-box inertia per unit mass, (b² + c²) / 12. A box sized (1, 2,
                            // 3) gives x = (4 + 9) / 12, about 1.08, before it is scaled by the
                            // mass.
                            inertTensor.x = ( box.size.y * box.size.y + box.size.z * box.size.z ) / 12;
                            inertTensor.y = ( box.size.x * box.size.x + box.size.z * box.size.z ) / 12;
                            inertTensor.z = ( box.size.x * box.size.x + box.size.y * box.size.y ) / 12;

                            inertTensor *= sumDensityPart;

                            t.gameObject.rigidbody.inertiaTensor = inertTensor;
                            // Mass equals sumDensityPart, so a 1 x 1 x 1 prop weighs 3. A prop in
                            // the 9 to 100 band was multiplied by 100 above.
                            box.rigidbody.mass = sumDensityPart;
                        }
                    }

                    break;
                }

                currentObjendex++;

                if ( currentObjendex >= m_dynamicObjectNames.Length )
                {
                    currentObjendex = 0;
                }
            }

            // AUS_6 (Australia) - Sky001 offset (-0.038?, 28.38, -0.1289) Position.
            if ( t.name.IndexOf( "Sky001!", StringComparison.OrdinalIgnoreCase ) != -1 )
            {
                // Use TargetPosition
                m_AmbientColor = new Color(Mathf.Abs(t.transform.position.x), Mathf.Abs(t.transform.position.z), Mathf.Abs(t.transform.position.y));
            }

            // to be imported also in the ornament file,only and only if bakedLighting is enabled
            if (t.name.IndexOf("Direct001", StringComparison.OrdinalIgnoreCase) != -1)
            {
                // Light helper nodes under Direct001: the Target node gives the light target, the
                // !infoNode! node carries the colour in its position (r = |x|, g = |z|, b = |y|),
                // and any other node gives the light position. This step runs before
                // RACE_LOAD_CAR, which reads all three values.
                if (t.name.Contains("Target"))
                    m_DirectLightTarget = t.position;
                else if (t.name.Contains("!infoNode!"))
                    m_DirectLightColor = new Color(Mathf.Abs(t.transform.position.x), Mathf.Abs(t.transform.position.z), Mathf.Abs(t.transform.position.y));
                else
                    m_DirectLightPos = t.position;
            }

            // The shared m_index lets the scan resume on the next frame at the first child not yet
            // visited.
            m_index++;
        }

        return m_index >= numChildren;
    }


    private bool ProcessTrackTreeSheets( GameObject track, bool deepSearch )
    {
        int numChildren = 1;

        // If we only want to search the first few children or go through them all
        if ( deepSearch ) numChildren = track.transform.GetChildCount();

        for ( int i = 0; m_index < numChildren && i < m_iterationCount; i++ )
        {
            Transform t = track.transform.GetChild( m_index );

            // If we want to process a tree...
            if ( t.name.IndexOf( "Sheet", StringComparison.OrdinalIgnoreCase ) != -1 )
            {
                // Set it to the right layer
                t.gameObject.layer = 10;

                // Make sure the tree has a collider; speedtree colliders may be too big with branches
                if (t.collider == null)
                {
                    // Sheet objects go on layer 10 and get a mesh collider only if they have none.
                    MeshCollider worldCollider = t.gameObject.AddComponent("MeshCollider") as MeshCollider;
                    worldCollider.smoothSphereCollisions = true;
                }

                t.gameObject.layer = 10;
            }

            //  Doing material assignments here, as they don't have physics material assigned, and I don't want to touch the ornament system
            if (t.name.IndexOf("tree", 0, StringComparison.CurrentCultureIgnoreCase) != -1)
            {
                // Children whose names contain "tree", "armco" or "stone" must already have a
                // collider here. The first match among the three wins.
                t.collider.material = CMR2Surfaces.getPhysicMaterial(PhysicMaterialType.TREE_TYPE);
            }
            else if (t.name.IndexOf("armco", 0, StringComparison.CurrentCultureIgnoreCase) != -1)
            {
                t.collider.material = CMR2Surfaces.getPhysicMaterial(PhysicMaterialType.METAL_TYPE);
            }
            else if (t.name.IndexOf("stone", 0, StringComparison.CurrentCultureIgnoreCase) != -1)
            {
                t.collider.material = CMR2Surfaces.getPhysicMaterial(PhysicMaterialType.STONE_TYPE);
            }

            m_index++;
        }

        return m_index >= numChildren;
    }

    // Scan track for start position
    private Vector3 GetStartPosition( GameObject track )
    {
        for ( int i = 0; i < track.transform.GetChildCount(); i++ )
        {
            Transform t = track.transform.GetChild( i );
            if ( t.name.Contains( "StartPosition" ) )
            {
                Vector3 position = Vector3.zero;
                // Takes the marker's local x and z, so it matches world space only while the track
                // root sits at the origin unscaled and unrotated.
                position.x = t.localPosition.x;
                position.z = t.localPosition.z;
                position.y += 500.0f; // starting point for raycast so it's high enough up.

                // very cool. Raycast returns a bool if it hits something, how handy.
                RaycastHit hitInfo;

                // The collision track must already be in the scene for this downward ray from y =
                // 500 to hit ground.
                if ( Physics.Raycast( position, Vector3.down, out hitInfo ) )
                {
                    position = hitInfo.point;
                    // The car starts 1 unit above the hit point. With no hit, the start height
                    // stays at 500. With no StartPosition child at all, the origin is returned.
                    position.y = position.y + 1; // To prevent car falling through floor, is that possible?
                }

                return position;
            }
        }

        // no nothing, return origin of scene
        return new Vector3( 0, 0, 0 );
    }

    // Setup race camera and return carfollow script reference
    private CarFollow CreateRaceCamera( GameObject car )
    {
        GameObject raceCamera = CreatePrefab( "Prefabs/Race/RaceCamera" );
        GameObject carCamera = CreatePrefab( "Prefabs/CarCamera/" + GameManager.GetCurrentCarModel() + "BonnetCam" );
        CarFollow carFollow = raceCamera.GetComponent( typeof( CarFollow ) ) as CarFollow;
        carFollow.m_Target = car.transform.FindChild( "TargetPoint" );
        carFollow.m_CarBody = car.rigidbody;

        carFollow.m_LookAtPoint = car.transform.FindChild( "LookAtPoint" );

        m_CarFollow = raceCamera.GetComponent( typeof( Camera ) ) as Camera;
        m_CarFollow.enabled = false;

        Vector3 localPosition = carCamera.transform.localPosition;
        carCamera.transform.parent = car.transform;
        carCamera.transform.localPosition = localPosition;

        
        carFollow.m_BonnetPoint = carCamera.transform;
       

        return carFollow;
    }

    // Create a light for the car
    // Return ref to the instance
    private GameObject CreateLight()
    {
        GameObject light = CreatePrefab( "Prefabs/Race/MainLight" );
        
        Light comlight = light.GetComponent( "Light" ) as Light;
        // Each channel is halfway between the light channel and 0.5, with red taken from the
        // light's blue and blue from its red. A light of (1, 0.5, 0) gives (0.25, 0.5, 0.75).
        RenderSettings.ambientLight = new Color( Mathf.Lerp( comlight.color.b, 0.5f, 0.5f ), Mathf.Lerp( comlight.color.g, 0.5f, 0.5f ), Mathf.Lerp( comlight.color.r, 0.5f, 0.5f ) );

        return light;
    }

    // Callback for OSD events
    private void OnOSDClick( GameObject go )
    {
        // Matches the names given to the buttons in RACE_LOAD_UI.
        switch ( go.name )
        {
            case "pause":
                {
                    AudioController.Play( "select" );

                    m_RaceControl.SwitchReset( false );

                    if ( m_activateDebugPauseMenu && m_DebugPauseMenu != null )
                    {
                        m_DebugPauseMenu.SwitchPause();
                    }
                    else
                    {
                        m_PauseMenu.SwitchPause();

                        // While the game is paused the button shows "play"; otherwise it shows
                        // "pause".
                        if ( m_PauseMenu.IsPauseWaitingForUserInput() == false )
                        {
                            m_btpause.GetSprite().spriteName = "play";
                        }
                        else
                        {
                            m_btpause.GetSprite().spriteName = "pause";
                        }
                    }
                }
                break;

            case "reset":
                {
                    AudioController.Play( "error" );

                    AnalyticsReporter.CountManualReset();
                    m_RaceControl.RequestResetCar();
                }
                break;
        }
    }

    // Load and setup skybox based on track
    private void SetupSkybox( string track )
    {
        // Tracks matching none of the prefixes keep the A1 sky with red fog and the existing fog
        // distances.
        string keyname = "A1";
        Color fogColor = Color.red;

        // we need to re-add those fog settings, since we need a custom fog for the tracks
        RenderSettings.fog = true;
        RenderSettings.fogMode = FogMode.Linear;

        // need to reduce the fog, its massive!
        if ( track.StartsWith( "Aus" ) )
        {
            keyname = "A1";
            fogColor.r = 107f / 255f;
            fogColor.g = 70f / 255f;
            fogColor.b = 55f / 255f;

            // Linear fog starts at 250 and is full at 300.
            RenderSettings.fogStartDistance = 250.0f;
            RenderSettings.fogEndDistance = 300.0f;
        }
        else if ( track.StartsWith( "Gre" ) )
        {
            keyname = "G1";
            fogColor.r = 39f / 255f;
            fogColor.g = 58f / 255f;
            fogColor.b = 73f / 255f;

            RenderSettings.fogStartDistance = 250.0f;
            RenderSettings.fogEndDistance = 300.0f;
        }
        else if ( track.StartsWith( "Ita" ) || track.StartsWith( "Fra" ) )
        {
            keyname = "I1";
            fogColor.r = 72.0f / 255.0f;
            fogColor.g = 83.0f / 255.0f;
            fogColor.b = 73.0f / 255.0f;

            RenderSettings.fogStartDistance = 250.0f;
            RenderSettings.fogEndDistance = 300.0f;
        }

        RenderSettings.skybox = Resources.Load( "Art/Tracks/Sky/sky_" + keyname, typeof( Material ) ) as Material;

        RenderSettings.fogColor = fogColor;
    }


    public static void ApplicationPaused()
    {
        if ( m_activateDebugPauseMenu == true )
        {
            // Acts only once loading is over and the game is not already paused.
            if ( m_DebugPauseMenu != null && !m_keepLoading )
            {
                if ( !m_DebugPauseMenu.GetPaused() )
                {
                    m_DebugPauseMenu.SwitchPause();
                }
            }
        }
        else
        {
            if ( m_PauseMenu != null && !m_keepLoading )
            {
                if ( !m_PauseMenu.IsGamePaused() )
                {
                    if ( m_RaceControl != null )
                    {
                        // Reset is switched off before pausing, the same order the pause button
                        // uses.
                        m_RaceControl.SwitchReset( false );
                    }
                    m_PauseMenu.SwitchPause();
                }
            }
        }
    }
}

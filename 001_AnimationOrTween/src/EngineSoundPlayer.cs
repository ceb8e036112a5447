/*
 * Plays a car engine sound by picking and repitching recorded rising and falling RPM sweep clips
 * so that what is heard tracks the car's revs. Start loads two 1024-entry tables, one per sweep
 * direction, that give the RPM recorded at each point of the clip, works out the redline and
 * tickover regions, and creates the audio sources. Each frame Update reads revs and speed from the
 * bound car, builds a mix gain from category and global volume, tunnel and commentary ducking, and
 * drives wind, damage and detonation sounds. It then calls UpdateSweeps, which repitches the
 * playing voices, steps any crossfade, and decides when to jump to another clip position and
 * crossfade there. SetBinding supplies the car whose revs, load and damage Update reads.
 */
using System;
using System.IO;
using UnityEngine;


/// <summary>
/// Unity calls Start once, then Update and OnGUI every frame; all sweep state lives in the fields
/// below and is shared by those calls.
/// </summary>
public class EngineSoundPlayer : MonoBehaviour {
    
    //
    // Properties ... mainly overridden by Inspector settings.
    //
    
    // Engine sounds typically have bot tests and sweeps ...
    public AudioClip ExhaustSweepUp;
    /// <summary>
    /// Positions in engine sweeps are converted with the exhaust clips' lengths, so each engine
    /// clip is expected to be as long as the exhaust clip of the same direction.
    /// </summary>
    public AudioClip ExhaustSweepDown;
    /// <summary>
    /// The RPM tables are loaded by the names of the engine up and down clips.
    /// </summary>
    public AudioClip EngineSweepUp;
    public AudioClip EngineSweepDown;
    
    // Beyond that range there are no meaningful differences ...
    private const float buffetMinimum = 0.02f;
    /// <summary>
    /// Each table file holds this many 4-byte floats, hence the expected 4096-byte length in Start.
    /// </summary>
    private const int RPMvalues = 1024;
    private const float fRPMvalues = 1024.0f;
    /// <summary>
    /// Equal to 1023/1024: a clip proportion above it would give table index 1023 or 1024, so
    /// Repitch1 uses redline or tickover there instead of reading the table.
    /// </summary>
    private const float fLastRPMprop = 0.999023438f;
    
    // This is the lowest decent engine state ....
    private const float minRPM = 60.0f;
    
    // Temporarily switch to inaudible when con/dying ...
    private const float gainMute = 0.0f;
    private const int minFPS = 15;

    // This is the natural pitch of the sweep samples ...
    private const float naturalPitch = 1.0f;

    /// <summary>
    /// Reused as the shortest tickover loop in seconds, the lower pitch bound before a sweep is
    /// abandoned, a damage loop gain and a damage pitch offset.
    /// </summary>
    private const float tickoverMinimum = 0.75f;

    //
    // Bindings worth setting in the inspector ...
    //
    public float rpmTarget = 1000.0f;
    
    // This is the idle engine speed ...
    public float tickover = 9999.0f;
    
    // AKA master volume, gainMax2 overriding the audio category mix ...
    public float engineGainMax = 0.25f;

    /// <summary>
    /// 0 at the car's idle RPM and 1 at its rev limit; capped at 1 but not clamped below 0.
    /// </summary>
    public float revs;
    /// <summary>
    /// The RPM found in rpmUp at redlineIndex.
    /// </summary>
    public float redline;
    /// <summary>
    /// 1.75 while the tunnel sound plays, otherwise 1; multiplies every sweep gain.
    /// </summary>
    private float powerBoost = 1.00f;
    /// <summary>
    /// Chooses the engine sources over the exhaust ones; Start finally sets it from the bonnet
    /// camera mode.
    /// </summary>
    public  bool engineNotExhaust = true;

    private int DETONATORS = 3;

    private CMR2Car playerCar;
    /// <summary>
    /// Zero arms the next detonation; firing one stores Time.time, and only load or ducking resets
    /// it to zero. The initial 99 keeps detonations off until the first load or duck.
    /// </summary>
    private float idleStartTime = 99.0f;
    /// <summary>
    /// Random-walked wind pitch factor, with buffetRange as its step size.
    /// </summary>
    private float buffetWarp = 1.0f;
    private float buffetRange = 0.02f;
    /// <summary>
    /// Length in frames of the current crossfade; each transition writes its own value.
    /// </summary>
    private uint  crossFadeFrames = 10;
    /// <summary>
    /// While true, Update returns immediately.
    /// </summary>
    private bool  enginesOff = true;

    /// <summary>
    /// Two voices per direction let a sweep crossfade into another position of the same clip while
    /// the old position still plays.
    /// </summary>
    private enum sweepVoiceType { none, upMain, upSpare, downMain, downSpare  }
    /// <summary>
    /// mainVoice/mainSweep is the voice being heard; nextVoice/nextSweep is the one being faded in,
    /// or none/null outside a crossfade.
    /// </summary>
    private sweepVoiceType mainVoice;
    private AudioSource mainSweep;
    private sweepVoiceType nextVoice;
    private AudioSource nextSweep;

    /// <summary>
    /// Crowd category volume saved while the crowd is ducked; NOT_DUCKED marks that nothing is
    /// saved.
    /// </summary>
    private float crowdMix = -1.0f;
    private const float ROOT2 = 1.4142f;
    private const float CROWD_DUCK = 0.25f;
    private const float NOT_DUCKED = -1.0f;
    
    //
    // AudioSources for the sweeps ...
    //
    private AudioSource exhaustUp;
    private AudioSource exhaustUp1;
    private AudioSource exhaustDown;
    private AudioSource exhaustDown1;
    private AudioSource engineUp;
    private AudioSource engineUp1;
    private AudioSource engineDown;
    private AudioSource engineDown1;
    
    //
    // Wind noise ...
    //
    private AudioClip windClip;
    /// <summary>
    /// Looping wind source whose pitch and volume Update sets each frame.
    /// </summary>
    private AudioSource wind;
    
    //
    // Engine damage (wiring hash) ...
    //
    private AudioObject damageLoop;
    
    //
    // Precise sweep control ...
    //
    private AudioCategory engineCategory;
    private float speed;
    /// <summary>
    /// Index i gives the RPM recorded at time length * i / 1024 in the up and down clips.
    /// </summary>
    private float[] rpmUp;
    private float[] rpmDown;
    private int redlineIndex;
    /// <summary>
    /// Seconds of the up clip from redlineIndex to its end, the rev-limiter buzz.
    /// </summary>
    private float redlineDuration;
    /// <summary>
    /// Target RPM when UpdateSweeps last made a decision outside a crossfade.
    /// </summary>
    private float oldRPM;
    /// <summary>
    /// Crossfade steps still to run; zero means no crossfade.
    /// </summary>
    private uint  inCrossFade;
    private bool  inTunnel;
    private bool  ducking;
    private float duckDelay;
    /// <summary>
    /// Table index where the down clip settles into idle; tickoverStart is its time in seconds.
    /// </summary>
    private int   tickoverIndex;
    /// <summary>
    /// 8% above tickover; below it the down clip counts as idling.
    /// </summary>
    private float tickoverMax;
    private float tickoverStart;
    private float tickoverDuration;
    /// <summary>
    /// Random range added to tickoverStart when a tickover loop restarts.
    /// </summary>
    private float tickoverVariation;
    /// <summary>
    /// Down-clip time after which the tickover loop is restarted elsewhere in the idle tail.
    /// </summary>
    private float tickoverStopNext;
    /// <summary>
    /// Voice count for the debug overlay.
    /// </summary>
    private int   playing;
        
    // Cylinder explosion samples ...
    private bool m_stratos;
    private AudioClip[]  m_detonationClip      = null;
    private AudioSource[] m_detonationSource   = null;
    private AudioSource m_currentDetonationSource;

    /// <summary>
    /// Category times global volume plus boosts and ducking, rebuilt by Update every frame.
    /// </summary>
    private float m_mixGain;
    
    /// <summary>
    /// Creates a child object at the car's origin carrying a non-looping source, so a sweep stops
    /// at the clip's end unless replaced; go.audio is the AudioSource just added.
    /// </summary>
    private AudioSource CreateSource(AudioClip sample, float gain, bool play) {
        GameObject go = new GameObject("audio");
        go.transform.parent = transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.AddComponent(typeof(AudioSource));
        go.audio.clip = sample;
        go.audio.loop = false;
        go.audio.volume = gain;
        if (play) {
            go.audio.Play();
        }
        return go.audio;
    }
    
    /// <summary>
    /// Looks up the car component whose revs, load, speed and damage this class reads.
    /// </summary>
    public void SetBinding(GameObject car)
    {
        playerCar = car.GetComponent(typeof(CMR2Car)) as CMR2Car;
    }
    
    /// <summary>
    /// Only stops and drops the damage loop; the sweep, wind and detonation sources are left as
    /// they are.
    /// </summary>
    public void Terminate()
    {
        if (damageLoop != null)
        {
            damageLoop.Stop();
            damageLoop = null;
        }
    }

    /// <summary>
    /// Loads three detonation clips chosen by car name and gives each its own silent, stopped
    /// source; Update later picks one at random.
    /// </summary>
    private void PrimeDetonators() 
    {
        m_detonationClip = new AudioClip[DETONATORS];
        m_detonationSource = new AudioSource[DETONATORS];
        string carName = GameManager.GetCurrentCarName();
        if (carName == "Lancer" || carName == "Impreza")
        {
            m_detonationClip[0] = UnityEngine.Resources.Load("Audio/AudioMechSamples/detloop1") as AudioClip;
            m_detonationSource[0] = CreateSource (m_detonationClip[0], 1.0f, false);

            m_detonationClip[1] = UnityEngine.Resources.Load("Audio/AudioMechSamples/detloop2") as AudioClip;
            m_detonationSource[1] = CreateSource (m_detonationClip[1], 1.0f, false);

            m_detonationClip[2] = UnityEngine.Resources.Load("Audio/AudioMechSamples/detloop3") as AudioClip;
            m_detonationSource[2] = CreateSource (m_detonationClip[2], 1.0f, false);
        }
        else 
        {
            m_detonationClip[0] = UnityEngine.Resources.Load("Audio/AudioMechSamples/Cosworth_det10") as AudioClip;
            m_detonationSource[0] = CreateSource (m_detonationClip[0], 1.0f, false);

            m_detonationClip[1] = UnityEngine.Resources.Load("Audio/AudioMechSamples/Cosworth_det05") as AudioClip;
            m_detonationSource[1] = CreateSource (m_detonationClip[1], 1.0f, false);

            m_detonationClip[2] = UnityEngine.Resources.Load("Audio/AudioMechSamples/Cosworth_det02") as AudioClip;
            m_detonationSource[2] = CreateSource (m_detonationClip[2], 1.0f, false);

        }
        // Load failures are only reported when chatty logging is on; a missing clip skips the
        // source check for that slot.
        for (int i = 0; i < DETONATORS; i++)
        {
            if (m_detonationClip[i] == null && DebugLite.m_chatty)
            {
                DebugLite.LogWarning ("Failed to load audio detonationClip[" + i.ToString() + "] for " + carName);
                continue;
            }
            if (m_detonationSource[i] == null && DebugLite.m_chatty)
            {
                DebugLite.LogWarning ("Failed to create audio detonationSource[" + i.ToString() + "] for " + carName);
            }
        }
    }
    
    void Start () {
        // Detonators are primed before the audio checks, so they exist even when Start returns
        // early; enginesOff stays true then and Update does nothing.
        PrimeDetonators();
        enginesOff = true;
        
        // Figure out which AudioCategory the sample belongs in ...
        if (SingletonMonoBehaviour<AudioController>.Instance == null)
        {
            DebugLite.LogError("Unable to find AudioController, engine sound disabled.");
            return;
        }
        if (SingletonMonoBehaviour<AudioController>.Instance.DisableAudio)
        {
            DebugLite.LogWarning("Engine sound disabled via AudioController.");
            return;
        }
        engineCategory = AudioController.GetCategory("Engine");
        if (engineCategory == null)
        {
            DebugLite.LogError("Unable to find Engine AudioCategory, engine sound disabled.");
            return;
        }

        //
        // I can find no way to decompose the sweep in an adequately accurate
        // or efficient manner.  There is too much noise on the output, and it
        // crosses linear bands in an irregular manner.  Instead, we'll save a
        // pair of RPM tables as explicit files instead.
        //
        // Read in the sweep-up RPM table ...
        //
        redline       = 0.0f;
        redlineIndex  = 0;
        rpmUp         = new float[RPMvalues];
        // The up table is a TextAsset in AudioEngineRPMtables named after the engine up clip.
        TextAsset dataTable = Resources.Load("Audio/AudioEngineRPMtables/" + EngineSweepUp.name) as TextAsset;
        Stream memoryStream = new MemoryStream(dataTable.bytes);
        using (BinaryReader rpmReader = new BinaryReader(memoryStream))
        {
            int ix = 0;
            int length = (int) rpmReader.BaseStream.Length;
            // 4096 bytes is 1024 floats of 4 bytes; the check only logs, and the loop still reads
            // 1024 values, so a shorter file makes ReadSingle throw.
            if (length != 4096 && DebugLite.m_chatty)
            {
                DebugLite.LogError("Unexpected RPM up file length " + length.ToString("F1")); 
            }
            while (ix < RPMvalues) {
                float rpm = rpmReader.ReadSingle();
                if (rpm < minRPM) {
                    if (DebugLite.m_chatty)
                    {
                        DebugLite.LogWarning("Unreasonable RPM in sweep up table: " + rpm.ToString("F1"));
                    }
                    rpm = minRPM;
                }
                rpmUp[ix++] = rpm;
            }      
        }

        // Hand-picked redline indices per up clip; any other clip gets 900.
        if (EngineSweepUp.name == "scoobmix_eng_up_v2_cyanide") {
            // Play to the max, avoiding harsh punctuation ...
            redlineIndex = 915;
        } else if (EngineSweepUp.name == "focus_up_eng_bent_v3a_limiter_made_long") {
            redlineIndex = 847;
        } else if (EngineSweepUp.name == "sierra_eng_up_5.86_pro_v2") {
            redlineIndex = 892;
        } else if (EngineSweepUp.name == "mix_evo_eclipse_eng_up3") {
            redlineIndex = 923;
        } else if (EngineSweepUp.name == "stratos_nsx_eng_up_d3_eq_vol") {
            redlineIndex = 977;
        } else if (EngineSweepUp.name == "DatRoadster_eng_up_extract") {
            redlineIndex = 953;
        } else {
            if (DebugLite.m_chatty)
            {
                DebugLite.LogWarning("No redline index for " + EngineSweepUp.name.ToString());
            }
            redlineIndex = 900;
        }
        
        redline = rpmUp[redlineIndex];
        
        // This is the duration of the redline buzz ...
        redlineDuration = ExhaustSweepUp.length * (RPMvalues - redlineIndex) / fRPMvalues;
        if (redlineDuration < tickoverMinimum && DebugLite.m_chatty) {
            DebugLite.LogWarning("Rev limiter data is only " + redlineDuration + " seconds long");
        }
        
        //
        // Read in the sweep-down RPM table ...
        //
        tickover = 9999.0f;
        rpmDown = new float[RPMvalues];
        dataTable = Resources.Load("Audio/AudioEngineRPMtables/" + EngineSweepDown.name) as TextAsset;
        memoryStream = new MemoryStream(dataTable.bytes);
        using (BinaryReader rpmReader = new BinaryReader(memoryStream))
        {
            int ix = 0;
            int length = (int) rpmReader.BaseStream.Length;
            if (length != 4096 && DebugLite.m_chatty)
            {
                DebugLite.LogError("Unexpected RPM down file length " + length.ToString()); 
            }
            while (ix < RPMvalues) {
                float rpm = rpmReader.ReadSingle();
                if (rpm < minRPM) {
                    if (DebugLite.m_chatty)
                    {
                        DebugLite.LogWarning("Unreasonable RPM in sweep down table: " + rpm.ToString());
                    }
                    rpm = minRPM;
                }
                rpmDown[ix++] = rpm;
                if (rpm < tickover) {
                    tickover = rpm;
                }
            }
            
            // Workout where the tickover ends ...
            tickoverMax = tickover * 1.08f;
            ix = RPMvalues;
            while (--ix > 512) {
                if (rpmDown[ix] > tickoverMax) {
                    break;
                }
            }
            tickoverIndex = ix;
        }
        
        // Find the duration of the tickover part of the sample ...
        if (EngineSweepUp.name == "focus_up_eng_bent_v3a_limiter_made_long") {
            tickoverIndex = 847;
        } else if (EngineSweepUp.name == "sierra_eng_up_5.86_pro_v2") {
            tickoverIndex = 821;
        } else if (EngineSweepUp.name == "mix_evo_eclipse_eng_up3") {
            tickoverIndex = 855;
        } else if (EngineSweepUp.name == "stratos_nsx_eng_up_d3_eq_vol") {
            tickoverIndex = 778;
            m_stratos = true;
        } else if (EngineSweepUp.name == "DatRoadster_eng_up_extract") {
            tickoverIndex = 804;
        }
        // For a 6 s down clip and tickoverIndex 800: start 6 * 800 / 1024 = 4.6875 s, duration
        // 1.3125 s, and variation 1.3125 - 0.75 = 0.5625 s.
        tickoverStart = ExhaustSweepDown.length * tickoverIndex / fRPMvalues;
        tickoverDuration = ExhaustSweepDown.length - tickoverStart;
        tickoverVariation = 0.0f;
        // A tail under half a second gets no variation, and the warning estimates the frame rate
        // needed to catch it before the clip ends.
        if (tickoverDuration < 0.5f) {
            if (tickoverDuration < tickoverMinimum && DebugLite.m_chatty) {
                DebugLite.LogError("Error! Unsafe tickover duration in idle sample.");
            }
            float needFPS;
            if (tickoverDuration < 0.01f) {
                needFPS = 100;
            } else {
                needFPS = 1.0f / tickoverDuration;
            }
            if (DebugLite.m_chatty)
            {
                DebugLite.LogWarning("Short tickover duration requires " + needFPS.ToString("F2") + " FPS update!");
            }
        } else {
            tickoverVariation = tickoverDuration - tickoverMinimum;
        }
        // Start tickover oscillation near the end for symmetric duty cycle ...
        tickoverStopNext = ExhaustSweepDown.length - tickoverMinimum - tickoverVariation * UnityEngine.Random.value;

        //
        // Workout which sweeps we are playing ...
        //
        oldRPM = tickover;
        
        engineNotExhaust = ducking;
        // The engine begins idling on the main down voice from tickoverStart at natural pitch;
        // exhaustDown starts playing silently.
        mainVoice = sweepVoiceType.downMain;
        exhaustUp    = CreateSource(ExhaustSweepUp,  0.0f, false);
        exhaustDown  = CreateSource(ExhaustSweepDown, 0.0f, true);
        if (engineNotExhaust)
        {
            mainSweep = engineDown;
        }
        else 
        {
            mainSweep = exhaustDown;
        }
        mainSweep.time = tickoverStart;
        mainSweep.pitch = naturalPitch;
        
        // No crossfade at start; the spare sources are created stopped and silent.
        nextVoice = sweepVoiceType.none;
        nextSweep = null;
        exhaustUp1   = CreateSource(ExhaustSweepUp,   0.0f, false);
        exhaustDown1 = CreateSource(ExhaustSweepDown, 0.0f, false);

        engineUp     = CreateSource(EngineSweepUp,    0.0f, false);
        engineUp1    = CreateSource(EngineSweepUp,    0.0f, false);
        engineDown   = CreateSource(EngineSweepDown,  0.0f, false);
        engineDown1  = CreateSource(EngineSweepDown,  0.0f, false);

        if (playerCar == null) {
            DebugLite.LogError("Failed to find car component for RPM tracking!");
        }
        
        //
        // Buffet and wind noises ...
        //
        windClip = Resources.Load("Audio/AudioMechSamples/air") as AudioClip;
        wind   = CreateSource(windClip, 0.0f, true);
        wind.loop = true;

        // DisableAudio was found false above, so this clears enginesOff and lets Update run.
        enginesOff = SingletonMonoBehaviour<AudioController>.Instance.DisableAudio;
        engineNotExhaust = CarFollow.GetCamMode() == CarFollow.CamMode.BONNET;
    }
    
    /// <summary>
    /// Equal-power crossfade: the old voice follows cos and the new one sin of theta, which climbs
    /// by per each call to reach PI/2 on the last step. With 4 frames, the first call (inCrossFade
    /// 4) gives theta PI/8, main 0.924 and next 0.383 of gainMax; the fourth gives main 0 and next
    /// full. Callers set inCrossFade and crossFadeFrames together and call this at once, so the
    /// first step lands in the same frame.
    /// </summary>
    private void Crossfade() {
        float per     = Mathf.PI / (2 * crossFadeFrames);
        uint frame    = crossFadeFrames + 1 - inCrossFade;
        float theta   = per * frame;
        float gainMax = m_mixGain * engineGainMax * powerBoost;
        if (mainSweep != null)
        {
            mainSweep.volume = Mathf.Cos(theta) * gainMax;
        }
        else
        {
            DebugLite.LogWarning("Old sweep is not playing in crossfade!");
        }
        if (nextSweep != null)
        {
            nextSweep.volume = Mathf.Sin(theta) * gainMax;
        }
        else
        {
            DebugLite.LogWarning("New sweep is not playing in crossfade!");
        }
        // On the last step the old source stops and the new voice becomes main, which lets
        // UpdateSweeps make a new decision.
        if (--inCrossFade == 0) {
            inCrossFade = 0;
            mainSweep.Stop();
            mainSweep   = nextSweep;
            mainVoice   = nextVoice;
            nextVoice   = sweepVoiceType.none;
            nextSweep   = null;
        }
    }
    
    /// <summary>
    /// Reads the RPM recorded at the voice's current position, via its proportion of the clip
    /// length as a table index, and sets pitch to the wanted RPM over that recorded RPM. With
    /// tickover 900, redline 7000 and revs 0.5 the wanted RPM is 3950; at a recorded 3000 the pitch
    /// is about 1.32.
    /// </summary>
    private void Repitch1(sweepVoiceType voice, AudioSource sweep) {
        float sampleRPM;
        float prop;
        if (voice == sweepVoiceType.upMain || voice == sweepVoiceType.upSpare) {
            prop = sweep.time / ExhaustSweepUp.length;
            if (prop > fLastRPMprop) {
                sampleRPM = redline;
            } else {
                sampleRPM = rpmUp[(uint) (fRPMvalues * prop)];
            }
        } else {
            prop = sweep.time / ExhaustSweepDown.length;
            if (prop > fLastRPMprop) {
                sampleRPM = tickover;
            } else {
                sampleRPM = rpmDown[(uint) (fRPMvalues * prop)];
            }
        }
        float steadyRPM = tickover + (redline - tickover) * revs;
        float pitch;
        if (steadyRPM > redline) {
            pitch = 1.0f;
        } else {
            pitch = steadyRPM / sampleRPM;
            // Ratios above 2.5 are set to 2.0.
            if (pitch > 2.5f) {
                pitch = 2.0f;
            }
        }
        sweep.pitch = pitch;
    }
    
    /// <summary>
    /// Repitching both voices keeps the pitch on target while a crossfade runs; a missing main
    /// voice is only logged.
    /// </summary>
    private void RepitchAll() {
        if (mainSweep != null && mainVoice != sweepVoiceType.none) {
            Repitch1(mainVoice, mainSweep);
        }
        else
        {
            DebugLite.LogWarning("Main sweep is not playing in Repitch!");
        }
        if (nextSweep != null && nextVoice != sweepVoiceType.none) {
            Repitch1(nextVoice, nextSweep);
        }
    }
    
    private float FindRPM(float[] revTable) {
        return 0.0f;
    }
    
    /// <summary>
    /// Alternates between the two up voices so the incoming one is never the main one; from a down
    /// voice it picks upMain.
    /// </summary>
    private void SetNextSweepUp() {
        if (mainVoice == sweepVoiceType.upMain) {
            nextVoice = sweepVoiceType.upSpare;
            if (engineNotExhaust)
            {
                nextSweep = engineUp1;
            }
            else
            {
                nextSweep = exhaustUp1;
            }
        } else {
            nextVoice = sweepVoiceType.upMain;
            if (engineNotExhaust)
            {
                nextSweep = engineUp;
            }
            else
            {
                nextSweep = exhaustUp;
            }
        }
    }
    
    /// <summary>
    /// Same alternation for the two down voices.
    /// </summary>
    private void SetNextSweepDown() {
        if (mainVoice == sweepVoiceType.downMain) {
            nextVoice = sweepVoiceType.downSpare;
            if (engineNotExhaust)
            {
                nextSweep = engineDown1;
            }
            else
            {
                nextSweep = exhaustDown1;
            }
        } else {
            nextVoice = sweepVoiceType.downMain;
            if (engineNotExhaust)
            {
                nextSweep = engineDown;
            }
            else
            {
                nextSweep = exhaustDown;
            }
        }
    }
    
    /// <summary>
    /// Chooses and times transitions between sweeps, each started as a short crossfade of between 3
    /// and 11 frames.
    /// </summary>
    private void UpdateSweeps() {
        rpmTarget = tickover + (redline - tickover) * revs;
        // Repitch pending crossfades ...
        RepitchAll();
        
        // What to do with it ...
        if (inCrossFade > 0) {
            Crossfade();
        }

        if (inCrossFade == 0) {
            if (mainVoice == sweepVoiceType.downMain || mainVoice == sweepVoiceType.downSpare) {
                // Is this quicker or should we stay where we are? ...
                if (rpmTarget * 0.98f > oldRPM || playerCar.engineUnderLoad) {
                    nextVoice = sweepVoiceType.upMain;
                    if (engineNotExhaust)
                    {
                        nextSweep = engineUp;
                    }
                    else
                    {
                        nextSweep = exhaustUp;
                    }
                    inCrossFade = crossFadeFrames = 4;
                    Crossfade();
                    // Find the first up entry reaching the target; since the target is below
                    // redline = rpmUp[redlineIndex], the scan stops by redlineIndex. If rpmUp[512]
                    // is the first entry over a 4000 target at 4010, play from mid-clip at pitch
                    // 4000/4010.
                    int ix = -1;
                    if (rpmTarget >= redline) {
                        ix = redlineIndex;
                    } else {
                        while (rpmUp[++ix] < rpmTarget) { }
                    }
                    nextSweep.time = ExhaustSweepUp.length * ix / fRPMvalues;
                    nextSweep.pitch = rpmTarget / rpmUp[ix];
                    nextSweep.Play();
                }
                // Or commit to tickover if we are ticking over ...
                else if (mainSweep.pitch < tickoverMinimum || mainSweep.pitch > 1.35f) {
                    // We're going to have to crossfade immediately ...
                    SetNextSweepDown();
                    // A target above the first down entry uses index 0; otherwise scan back from
                    // tickoverIndex to the nearest earlier entry above the target.
                    int ix = tickoverIndex;
                    if (rpmTarget > rpmDown[0]) {
                        ix = 0;
                    } else {
                        while (rpmDown[--ix] <= rpmTarget) { }
                    }
                    nextSweep.time = ExhaustSweepDown.length * ix / fRPMvalues;
                    nextSweep.pitch = rpmTarget / rpmDown[ix];
                    inCrossFade = crossFadeFrames = 6;
                    Crossfade();
                    nextSweep.Play();
                }
                // Or initiate tickover oscillations ...
                else if (rpmTarget < tickoverMax && mainSweep.time > tickoverStopNext) {
                    // Sync to no pitch so we can hop to exhaust ...
                    SetNextSweepDown();
                    nextSweep.time = tickoverStart + tickoverVariation * UnityEngine.Random.value;
                    tickoverStopNext = ExhaustSweepDown.length - tickoverMinimum - tickoverVariation * UnityEngine.Random.value;
                    inCrossFade = crossFadeFrames = 11;
                    Crossfade();
                    nextSweep.pitch = naturalPitch;
                    nextSweep.Play();
                }
            }
            // ...Or you can keep going down ...
            else if (!playerCar.engineUnderLoad) {
                nextVoice = sweepVoiceType.downMain;
                if (engineNotExhaust)
                {
                    nextSweep = engineDown;
                }
                else
                {
                    nextSweep = exhaustDown;
                }
                // Below tickover the idle tail is used at natural pitch; otherwise the scan finds
                // the first down entry at or below the target, which stops by the table minimum
                // since that minimum is tickover.
                if (rpmTarget < tickover) {
                    nextSweep.time = tickoverStart + tickoverVariation * UnityEngine.Random.value;
                    nextSweep.pitch = naturalPitch;
                    tickoverStopNext = ExhaustSweepDown.length - tickoverMinimum - tickoverVariation * UnityEngine.Random.value;
                } else {
                    int ix = -1;
                    while (rpmDown[++ix] > rpmTarget) { }
                    nextSweep.time = ExhaustSweepDown.length * ix / fRPMvalues;
                    nextSweep.pitch = rpmTarget / rpmDown[ix];
                }
                inCrossFade = crossFadeFrames = 9;
                Crossfade();
                nextSweep.Play();
            }
            // Or initiate reverse oscillations  ...
            else if (mainSweep.pitch < tickoverMinimum || mainSweep.pitch > 1.35f) {
                // Cross-fade directly to rpmTarget ...
                SetNextSweepUp();
                int ix = -1;
                if (rpmTarget >= redline) {
                    ix = redlineIndex;
                } else {
                    while (rpmUp[++ix] < rpmTarget) { }
                }
                nextSweep.time = ExhaustSweepUp.length * ix / fRPMvalues;
                nextSweep.pitch = rpmTarget / rpmUp[ix];
                inCrossFade = crossFadeFrames = 5;
                Crossfade();
                nextSweep.Play();
            }
            // Rev-limit with buzz when the time comes ...
            // Also avoid the stretched FFT sample for launch ...
            else {
                // Up-table entries per second of the clip, using the rounded clip length: an 8 s
                // clip gives 128.
                int sweepLen = RPMvalues / (int) (ExhaustSweepUp.length + 0.5f);
                // Nearing the limiter region below redline, jump back between half and all of a
                // second's entries before redlineIndex (773 to 836 for 900 and 128), so the sweep
                // keeps rising without reaching the buzz.
                if (rpmTarget < redline && mainSweep.time + 0.2f > ExhaustSweepUp.length - redlineDuration) {
                    int ix = redlineIndex - UnityEngine.Random.Range(sweepLen >> 1, sweepLen);
                    SetNextSweepUp();
                    nextSweep.time = ExhaustSweepUp.length * ix / fRPMvalues;
                    nextSweep.pitch = rpmTarget / rpmUp[ix];
                    inCrossFade = crossFadeFrames = 3;
                    Crossfade();
                    nextSweep.Play();
                // Or we'll allow a lower powered driver to annoy others ...
                } else if (mainSweep.time + 0.2f + UnityEngine.Random.value * 0.2f >= ExhaustSweepUp.length) {
                    SetNextSweepUp();
                    nextSweep.time = (float) redlineIndex / (float) sweepLen + UnityEngine.Random.value * (redlineDuration - 0.2f);
                    nextSweep.pitch = naturalPitch;
                    inCrossFade = crossFadeFrames = 3;
                    Crossfade();
                    nextSweep.Play();
                }
            }
            // Only updated when no crossfade was pending at decision time.
            oldRPM = rpmTarget;
        }
    }    

    void Update () {
        if(enginesOff == true)
        {
            return;
        }

        //
        // Find the engine rpm as a proportion of overall peak rpm ...
        //
        if (playerCar != null) {
            // With idle 800, limit 7000 and 3900 engine RPM, revs is 0.5; below idle it goes
            // negative.
            revs = (playerCar.car.engineRevs - playerCar.car.idleRPM) / (playerCar.car.revLimit - playerCar.car.idleRPM);
            if (revs > 1) {
                revs = 1;
            }
            speed = playerCar.rigidbody.velocity.magnitude;
        }
        
        // Add mix parameters ...
        float catVol = AudioObject.TransformVolume(engineCategory.Volume);
        float globalVol = AudioObject.TransformVolume(AudioController.GetGlobalVolume());

        m_mixGain = catVol * globalVol;

        // Boost anechoic samples to normal levels ...
        if (engineNotExhaust) 
        {
            // Boost for the engine recordings when they are in use.
            m_mixGain *= 1.616f;
        }

        // Anechoic for cobra, bonnet removed ...
        if (m_stratos || playerCar.m_damage.m_VisualDamage.IsBonnetRemoved()) 
        {
            m_mixGain *= ROOT2;
        }
        
         // Engine and air noise ...
        if (AudioController.IsPlaying("Tunnel")) {
            if (!inTunnel) {
                inTunnel = true;
                powerBoost = 1.75f;
            }
        } else if (inTunnel) {
            powerBoost = 1;
            inTunnel = false;
        }
        
        // Speech halves engine gain unless in the tunnel and lowers the crowd category once,
        // saving its volume in crowdMix; duckDelay restarts at 2 each frame speech plays.
        if (AudioController.GetPlayingAudioObjectsInCategory("Speech", true).Length > 0) {
            // Quieten the engine noise when the commentator talks, just a bit ...
            if (!inTunnel) m_mixGain *= 0.5f;
            // Quieten the crowd too ...
            if (!ducking) {
                if (crowdMix != NOT_DUCKED) {
                    DebugLite.LogWarning("Re-entrant attempt to duck crowd volume prevented!");
                } else {
                    crowdMix = AudioController.GetCategoryVolume("Crowd");
                    AudioController.SetCategoryVolume("Crowd", crowdMix - CROWD_DUCK);
                }
            }
            ducking = true;
            duckDelay = 2.0f;
        } else if (duckDelay == 0.0f) {
            if (ducking) {
                ducking = false;
                AudioController.SetCategoryVolume("Crowd", crowdMix);
                crowdMix = NOT_DUCKED;
            }
        } else {
            if (!inTunnel) {
                // Reverb will come back first, direct muffle last ...
                if (duckDelay == 1.0f) {
                    m_mixGain *= 0.707f;
                    AudioController.SetCategoryVolume("Crowd", crowdMix - CROWD_DUCK * 0.5f);
                } else {
                    m_mixGain *= 0.5f;
                }
            }
            --duckDelay;
        }
            
        // These things are handled outside the sweep samples ...
        if(inCrossFade == 0) {
            mainSweep.volume = m_mixGain * engineGainMax * powerBoost;
        }
        // Random walk clamped to 0.8 to 1.25; the step size grows with wind volume below, and the
        // tunnel halves the pitch.
        buffetWarp += (UnityEngine.Random.value - 0.5f) * buffetRange;
        buffetWarp = Mathf.Clamp(buffetWarp, 0.8f, 1.25f); 
        if (inTunnel) {
            wind.pitch = buffetWarp * 0.5f;
        } else {
            wind.pitch = buffetWarp;
        }
        // Speed to the power 1.5, capped at 350 near a speed of 50. The multipliers equal 0.95/350
        // and 0.25/350, so at the cap both branches give a factor of 1.0 from 0.05 or 0.75 at
        // rest.
        float windVol = Mathf.Pow(speed, 1.5f);
        if (windVol > 350f) {
            windVol = 350f;
        }
        if (engineGainMax > 0.01f) {
            if (inTunnel) {
                wind.volume = (0.75f + windVol * 0.0007142857f) * m_mixGain;
            } else {
                wind.volume = (0.05f + windVol * 0.0027142856f) * m_mixGain;
            }
        } else {
            wind.volume = 0.0f;
        }

        buffetRange = buffetMinimum + 0.05f * wind.volume;  
        
        // Squared damage is compared with CROWD_DUCK's value, 0.25, so the loop starts once raw
        // damage exceeds 0.5; it is started or restarted only while the Mechanical category is
        // audible.
        float engineDamage = playerCar.m_damage.GetEngineDamage();
        
        engineDamage *= engineDamage;
        if (engineDamage > CROWD_DUCK) {
            if (damageLoop == null) {
                if (AudioController.GetCategoryVolume("Mechanical") > 0.0)
                {
                    damageLoop = AudioController.Play("Engine Damage Loop", 1.00f, 0.0f, 0.0f);
                    if(damageLoop == null)
                    {
                        DebugLite.LogWarning("Engine damage loop failed to start!");
                    }
                }
            }
            else if(!damageLoop.audio.isPlaying && AudioController.GetCategoryVolume("Mechanical") > 0.0)
            {
                DebugLite.LogWarning("Restarting Engine damage loop");
                damageLoop = AudioController.Play("Engine Damage Loop", 1.00f, 0.0f, 0.0f);
                if(damageLoop == null)
                {
                    DebugLite.LogWarning("Engine damage loop failed to restart!");
                }                
            }
            if (damageLoop != null && damageLoop.audio.isPlaying) {
                if (playerCar.engineUnderLoad) {
                    // Gain is 0.75 of squared damage under load, 0.35 otherwise; pitch is random
                    // between 0.65 and 0.85 below half revs, else 0.75 + revs, reaching 1.75 at
                    // the limiter.
                    damageLoop.volume = engineDamage * tickoverMinimum;
                } else {
                    damageLoop.volume = engineDamage * 0.35f;
                }
                if (revs < 0.5f) {
                    damageLoop.audio.pitch = 0.65f + UnityEngine.Random.value * 0.2f;
                } else {
                    damageLoop.audio.pitch = tickoverMinimum + revs;
                }
            }
        }
        
        // Add engine detonations for flavour ...
        if (playerCar.engineUnderLoad || ducking) {
            idleStartTime = 0.0f;
            if (m_currentDetonationSource != null && m_currentDetonationSource.isPlaying) 
            {
                m_currentDetonationSource.Stop();
                m_currentDetonationSource = null;
            }
        } else if (idleStartTime == 0 && revs > 0.3f && ducking == false && GameState_Race.IsGameStateRacePaused() == false) {
            if (m_currentDetonationSource == null || m_currentDetonationSource.isPlaying == false) 
            {
                idleStartTime = Time.time;
                int index = UnityEngine.Random.Range(0, DETONATORS);
             
                m_currentDetonationSource = m_detonationSource[index];
                // Pitch 0.667 to 1.5 and gain revs times 0.125 to 0.375, doubled in the tunnel or
                // cut to 0.707 for the engine recordings; the car is flagged with the detonation.
                m_currentDetonationSource.audio.pitch = 0.667f + UnityEngine.Random.value * 0.833f;
                float gain = revs * (0.125f + UnityEngine.Random.value * 0.25f);
                if (inTunnel) {
                    gain *= 2.0f;
                } else if (engineNotExhaust) {
                    gain *= .707f;
                }
                m_currentDetonationSource.volume = gain;
                m_currentDetonationSource.Play();
                playerCar.m_secondaryExhaust = m_stratos && UnityEngine.Random.value < 0.5f;
                playerCar.m_exhaustDetonation = true;
            }
        }
        // Debug voice count: AudioController objects, scrape voices, and each source of this class
        // that is playing.
        if (DebugProperties.ShowAudioEngine && !DebugProperties.DisableOverlays) {
            AudioObject[] playingAudioObjects = AudioController.GetPlayingAudioObjects(true);
            
            playing = playingAudioObjects.Length + ScrapeSoundManager.GetVoiceCount();
            if (wind.isPlaying) {
                playing += 1;
            }
            if (m_currentDetonationSource != null && m_currentDetonationSource.isPlaying) {
                playing += 1;
            }
            if (exhaustUp.isPlaying) {
                playing += 1;
            }
            if (exhaustDown.isPlaying) {
                playing += 1;
            }
            if (exhaustUp1.isPlaying) {
                playing += 1;
            }
            if (exhaustDown1.isPlaying) {
                playing += 1;
            }
            if (engineUp.isPlaying) {
                playing += 1;
            }
            if (engineDown.isPlaying) {
                playing += 1;
            }
            if (engineUp1.isPlaying) {
                playing += 1;
            }
            if (engineDown1.isPlaying) {
                playing += 1;
            }
        }
        // Runs last so the sweeps use this frame's revs and mix gain.
        UpdateSweeps();
    }
    
    /// <summary>
    /// Debug overlay showing voice count, the RPM recorded at the main sweep's position, crossfade
    /// voices and ducking state.
    /// </summary>
    void OnGUI () {    
    
        if (DebugProperties.ShowAudioEngine && !DebugProperties.DisableOverlays) {
            if (playing == 1) {
                GUI.Box (new Rect(10,10,220,25), AudioSettings.outputSampleRate.ToString() + 
                    " Hz output of 1 voice");
            } else {
                GUI.Box (new Rect(10,10,220,25), AudioSettings.outputSampleRate.ToString() + " Hz output of " + playing.ToString("D1") + " voices");
            }
            float percentage;
            if (mainVoice == sweepVoiceType.downMain || mainVoice == sweepVoiceType.downSpare) {
                // Converts the play position in samples to a table index with integer arithmetic,
                // using the last entry once the position reaches the clip end.
                if (mainSweep.timeSamples >= ExhaustSweepDown.samples) {
                    percentage = rpmDown[RPMvalues-1];
                } else {
                    percentage = rpmDown[RPMvalues * mainSweep.timeSamples / ExhaustSweepDown.samples];
                }
                GUI.Box (new Rect(10,80,220,25), "IDLE RPM " + percentage.ToString("F1") + " for " + rpmTarget.ToString("F1"));
            } else {
                if (mainSweep.timeSamples >= ExhaustSweepUp.samples) {
                    percentage = rpmUp[RPMvalues-1];
                } else {
                    percentage = rpmUp[RPMvalues * mainSweep.timeSamples / ExhaustSweepUp.samples];
                }
                GUI.Box (new Rect(10,minRPM,220,25), "LOAD RPM " + percentage.ToString("F1") + " for " + rpmTarget.ToString("F1"));
            }
            GUI.Box (new Rect(10,170,320,25), "Main Sweep " + mainSweep.time.ToString("F3") + "s pitch " + 
                mainSweep.pitch.ToString("F3") + " gain " + mainSweep.volume.ToString("F3"));
            if (nextSweep != null) {
                GUI.Box (new Rect(10,200,320,25), "Next Sweep " + 
                    nextSweep.time.ToString("F3") + "s pitch " + nextSweep.pitch.ToString("F3") + " gain " + nextSweep.volume.ToString("F3"));
            }
            if (AudioController.IsPlaying("Tunnel")) {
                GUI.Box (new Rect(10,230,100,25), "IN TUNNEL");
            } else {
                GUI.Box (new Rect(10,230,100,25), "Not in tunnel");
            }
            if (ducking) {
                GUI.Box (new Rect(130,230,80,25), "Ducking " + duckDelay.ToString());
            } else {
                GUI.Box (new Rect(130,230,80,25), "Full on");
            }
            // Labels the region: at or past redlineIndex the up sweep is in the limiter, at or
            // past tickoverIndex the down sweep is idling.
            if (mainVoice == sweepVoiceType.upMain || mainVoice == sweepVoiceType.upSpare) {
                if (RPMvalues * mainSweep.timeSamples / ExhaustSweepUp.samples >= redlineIndex) {
                    GUI.Box (new Rect(230,230,100,25), "REV LIMITER");
                } else {
                    GUI.Box (new Rect(230,230,100,25), "Sweeping up");
                }
            } else {
                if (RPMvalues * mainSweep.timeSamples / ExhaustSweepDown.samples >= tickoverIndex) {
                    GUI.Box (new Rect(230,230,100,25), "Ticking over");
                } else {
                    GUI.Box (new Rect(230,230,100,25), "Sweeping down");
                }
            }
        }
    }
}

using UnityEngine;

/// <summary>
/// Scrape sound voice manager.
/// </summary>
/// <remarks>
/// Initially for Survival, this could be generalised to all game modes
/// and include collision sounds as well.
/// </remarks>
public class ScrapeSoundManager : MonoBehaviour
{
    /// <summary>
    /// One looping voice per material and side. The value is the array index, and COUNT sizes every
    /// array.
    /// </summary>
    private enum scrapeSort
    {
        METAL1, METAL2, STONE1, STONE2, WOOD1, WOOD2, COUNT
    };

    /// <summary>
    /// Left voices pan to -0.6 and right voices to +0.6.
    /// </summary>
    private const float PAN_WIDTH = 0.6f;
    /// <summary>
    /// Smoothed power at or below this stops a playing voice, and power above it starts an idle
    /// one.
    /// </summary>
    private const float THRESHOLD = 0.03f;
    private const float SILENCE = 0.0f;

    private int m_scrapeMax = (int)scrapeSort.COUNT;

    private CMR2Car m_car;
    /// <summary>
    /// These are static so the static scrape entry points can reach them without an instance.
    /// Initialise must run before any scrape call, and a second Initialise replaces them for every
    /// caller.
    /// </summary>
    private static AudioClip[] m_scrapeClip;
    private static AudioSource[] m_scrapeSource;
    private static float[] m_scrapePower;
    private static int m_players;
    private static float m_power;
    private static float m_pitchBend = 1f;

    // A voice whose sample failed to load has no source and never plays.
    static private bool IsVoicePlaying( int voice )
    {
        return m_scrapeSource[voice] != null && m_scrapeSource[voice].isPlaying;
    }

    /// <summary>
    /// Returns null and creates no child when the clip fails to load. The caller stores that null
    /// in the slot.
    /// </summary>
    private AudioSource BindSource( string path,
        scrapeSort kind, bool left )
    {
        int voice = (int)kind;

        // load sample
        m_scrapeClip[voice] = Resources.Load( path ) as AudioClip;
        if ( m_scrapeClip[voice] == null )
        {
            DebugLite.LogError( "Failed to bind scrape " + path );
            return null;
        }

        // create dummy object to hang audio from, with dummy transform
        GameObject child = new GameObject( "audio" );
        child.transform.parent = transform;
        child.transform.localPosition = Vector3.zero;
        child.transform.localRotation = Quaternion.identity;

        // create audio source, always looping
        child.AddComponent( typeof( AudioSource ) );
        child.audio.clip = m_scrapeClip[voice];
        child.audio.loop = true;
        // The voice is started at zero volume. Its power starts at 0, which is at or below
        // THRESHOLD, so the first Update stops it. updateScrape starts it again when power rises.
        child.audio.volume = SILENCE;

        // pan left or right
        if ( left )
        {
            child.audio.pan = -PAN_WIDTH;
        }
        else
        {
            child.audio.pan = PAN_WIDTH;
        }

        // play but shush
        child.audio.Play();

        return child.audio;
    }

    /// <summary>
    /// Initialise all 6 rough samples.
    /// </summary>
    /// <param name="car">The car hung on</param>
    public void Initialise( GameObject car )
    {
        m_car = car.GetComponent( typeof( CMR2Car ) ) as CMR2Car;
        if ( m_car == null )
        {
            DebugLite.LogError( "Unable to find car component, disabling skid pitchbend" );
        }
        m_pitchBend = 1.0f;

        int max = (int)scrapeSort.COUNT;
        // provision for slow platforms in which case no ground scrapes
        m_scrapeMax = max;

        // reset counts
        m_players = 0;

        m_scrapeClip = new AudioClip[m_scrapeMax];
        m_scrapeSource = new AudioSource[m_scrapeMax];
        m_scrapePower = new float[m_scrapeMax];

        // only one per set (for now, but this may change later)
        m_scrapeSource[(int)scrapeSort.METAL1] = BindSource(
            "Audio/AudioCollisionSamples/imp_scr_metal_hard_slow6",
            scrapeSort.METAL1, true );
        m_scrapeSource[(int)scrapeSort.METAL2] = BindSource(
            "Audio/AudioCollisionSamples/imp_scr_metal_hard_slow8",
            scrapeSort.METAL2, false );
        if ( m_scrapeMax == max )
        {
            m_scrapeSource[(int)scrapeSort.STONE1] = BindSource(
                "Audio/AudioCollisionSamples/imp_scr_stone_hard_slow3",
                scrapeSort.STONE1, true );
            m_scrapeSource[(int)scrapeSort.STONE2] = BindSource(
                "Audio/AudioCollisionSamples/imp_scr_stone_hard_slow4",
                scrapeSort.STONE2, false );
            m_scrapeSource[(int)scrapeSort.WOOD1] = BindSource(
                "Audio/AudioCollisionSamples/imp_scr_wood_hard_slow2",
                scrapeSort.WOOD1, true );
            m_scrapeSource[(int)scrapeSort.WOOD2] = BindSource(
                "Audio/AudioCollisionSamples/imp_scr_wood_hard_slow3",
                scrapeSort.WOOD2, false );
        }

        // Power starts silent so that every voice started in BindSource is stopped on the first
        // Update.
        for ( int i = 0; i < m_scrapeMax; i++ )
        {
            m_scrapePower[i] = SILENCE;
        }
    } // Initialise

    /// <summary>
    /// Terminate this instance.
    /// </summary>
    public void Terminate()
    {
        for ( int i = 0; i < m_scrapeMax; i++ )
        {
            // Only voices still playing get their power reset; a stopped voice keeps its last
            // power.
            if ( IsVoicePlaying( i ) )
            {
                m_scrapeSource[i].Stop();
                m_scrapePower[i] = SILENCE;
            }
        }

        m_car = null;
    } // Terminate

    /// <summary>
    /// Get the number of running voices, 
    /// throttled at (scrapeSort.COUNT)
    /// </summary>
    /// <returns>count of running voices</returns>
    public static int GetVoiceCount( )
    {
        // m_players is recounted only in OnGUI, and only when overlays are shown. Otherwise this
        // value is not refreshed.
        return m_players;
    } // GetVoiceCount

    /// <summary>
    /// Reset audio if samples near silent,
    /// otherwise update overall amplitude.
    /// </summary>
    public void Update()
    {
        bool update = false;

        // Voices that no scrape call has pushed above THRESHOLD are stopped here each frame.
        for ( int i = 0; i < m_scrapeMax; i++ )
        {
            if ( IsVoicePlaying( i ) )
            {
                if ( m_scrapePower[i] <= THRESHOLD )
                {
                    m_scrapeSource[i].Stop();
                }
                else
                {
                    update = true;
                }
            }
        }

        // Pitch is recomputed only while at least one voice is above THRESHOLD and a car is known;
        // otherwise it returns to 1.
        if ( update && m_car != null )
        {
            // calculate pitchbend from speed, clamped at X2
            float speed = m_car.rigidbody.velocity.magnitude;

            // use stationary as a magic number, avoids zero power
            if ( speed < 0.1f )
            {
                // Below 0.1 m/s the result is fixed at 0.6, which is the formula's value at zero
                // speed.
                m_pitchBend = 0.6f;
            }
            else
            {
                // Pitch is 0.6 + sqrt(speed)/8. For example, 16 m/s gives 0.6 + 4 * 0.125 = 1.1.
                // The 2.0 cap is reached at sqrt(speed) = 11.2, about 125 m/s.
                m_pitchBend = ( Mathf.Sqrt( speed ) * 0.125f ) + 0.6f;

                // warn if bent > X2
                if ( m_pitchBend > 2.0f )
                {
                    if ( DebugLite.m_chatty )
                    {
                        DebugLite.LogWarning( "Excessive scrape pitch-bend (*"
                                             + m_pitchBend.ToString( )
                                             + ") clamped to +1 octave" );
                    }
                    m_pitchBend = 2.0f; // legal max
                }
            }
        }
        else
        {
            m_pitchBend = 1f;
        }
    } // Update

    /// <summary>
    /// Update given scrape.
    /// </summary>
    /// <param name="voice">The active scrape kind</param>
    /// <param name="intensity">power to give the voice</param>
    /// <remarks>
    /// The power index contains and smoothes the last known input power
    /// allowing a natural decay even once input is reset to zero.
    ///
    /// In particular, on a slow device only 2 scrape sounds will be heard
    /// if a player sits on a metal bumper. Apparently there  are several
    /// game physics inputs per scrape frame (the use of update seems to subvert
    /// the expected "one frame one physics" inference) and the new scrape inputs
    /// arrive at least as often as the samples fininsh, thus never going silent
    /// -- this smoothes that kind of wavering out allowing the secondary voice
    /// to step in
    /// </remarks>
    static private void updateScrape( scrapeSort voice, float intensity )
    {
        int index = (int)voice;
        float intense = SILENCE;
        if ( m_scrapeSource[index] == null )
        {
            return;
        }

        // convert metres/second-squared to relative intensity
        if ( intensity > SILENCE )
        {
            // The square root compresses the input: 0.04 gives 0.2 and 0.25 gives 0.5. Inputs at
            // or below zero count as silence.
            intense = Mathf.Sqrt( intensity );
        }

        // slowly decay old values and recent values
        intense = m_scrapePower[index] = Mathf.Max( intense, m_scrapePower[index] * 0.8f );

        // A playing voice below THRESHOLD is stopped without changing its volume. An idle voice
        // starts only above THRESHOLD.
        if ( m_scrapeSource[index].isPlaying == true )
        {
            if ( intense < THRESHOLD )
            {
                m_scrapeSource[index].Stop( ); // volume is already in range IFF we can hear this
                return;
            }
        }
        else if ( intense > THRESHOLD )
        {
            // volume is implicit
            m_scrapeSource[index].Play( );
        }

        m_scrapeSource[index].volume = intense;
        // Uses the pitch Update computed on its last run.
        m_scrapeSource[index].pitch = m_pitchBend; /* resting pitch */
    }

    // update metal scrape power
    static public void scrapeMetalLeft( float intensity )
    {
        updateScrape( scrapeSort.METAL1, intensity );
    }
    static public void scrapeMetalRight( float intensity )
    {
        updateScrape( scrapeSort.METAL2, intensity );
    }

    // update stone scrape power
    static public void scrapeStoneLeft( float intensity )
    {
        updateScrape( scrapeSort.STONE1, intensity );
    }
    static public void scrapeStoneRight( float intensity )
    {
        updateScrape( scrapeSort.STONE2, intensity );
    }

    // update wood scrape power
    static public void scrapeWoodLeft( float intensity )
    {
        updateScrape( scrapeSort.WOOD1, intensity );
    }
    static public void scrapeWoodRight( float intensity )
    {
        updateScrape( scrapeSort.WOOD2, intensity );
    }

    /// <summary>
    /// Screen information on currently playing collisions
    /// </summary>
    void OnGUI()
    {
        // Voice count and total power are gathered only past this check. With overlays disabled,
        // GetVoiceCount keeps its old value.
        if ( DebugProperties.DisableOverlays )
        {
            return;
        }

        // reset overall power
        m_players = 0;
        m_power = 0f;

        for ( int i = 0; i < m_scrapeMax; i++ )
        {
            if ( IsVoicePlaying( i ) )
            {
                m_players++;
                m_power += m_scrapePower[i];
            }
        }

        string s;
        if ( m_players == 1 )
        {
            s = " scrape: ";
        }
        else
        {
            s = " scrapes: ";
        }

        if ( m_players > 0 )
        {
            if ( IsVoicePlaying( (int)scrapeSort.METAL1 )
            || IsVoicePlaying( (int)scrapeSort.METAL2 ) )
            {
                s += "METAL ";
            }
            // The stone and wood slots are read only when all COUNT slots exist.
            if ( m_scrapeMax == (int)scrapeSort.COUNT )
            {
                if ( IsVoicePlaying( (int)scrapeSort.STONE1 )
                || IsVoicePlaying( (int)scrapeSort.STONE2 ) )
                {
                    s += "STONE ";
                }

                if ( IsVoicePlaying( (int)scrapeSort.WOOD1 )
                || IsVoicePlaying( (int)scrapeSort.WOOD2 ) )
                {
                    s += "WOOD ";
                }
            }
        }

        GUI.Box(
            new Rect( 10, 490, 320, 25 ),
            m_players.ToString( ) + s + m_power.ToString( "F3" )
            );
    } // OnGui
} // class ScrapeSoundManager

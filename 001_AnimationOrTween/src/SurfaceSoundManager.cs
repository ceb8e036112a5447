using UnityEngine;

/// <summary>
/// Class to manage the sounds that the car makes when it runs over various surfaces
/// </summary>
public class SurfaceSoundManager : MonoBehaviour
{
    /// <summary>
    /// Initial boost factor for the surface sound (~percentage volume out of 100)
    /// </summary>
    private const float SURFACE_BOOST_MAX = 0.2f;

    private enum wheelVoiceStates
    {
        // valid but not yet updated
        wheelUnknown = 0,

        // wheel is running along one surface (known voice)
        wheelConsistent = 1,

        // wheel is changing surfaces (unknown voice)
        wheelChanging = 2,
    };

    private enum wheelVoiceType
    {
        currentVoice = 0,
        nextVoice,
        surfaceVoicesPerWheel
    };

    /// <summary>
    /// Stored in m_angle. Sounds play only when the stored value changes, so each flip or landing
    /// sound fires once per transition.
    /// </summary>
    enum flipDirection
    {
        topUp = 0,
        sideways = 1,
        inverted = 2
    }

    public bool frontCamera = false;
    /// <summary>
    /// When true, only two wheels get voices and kickups are skipped.
    /// </summary>
    private bool slowDevice = false;

    private CMR2Car m_car;
    private Surfaces[] m_surface;
    private PoolableReference<AudioObject>[] m_surfaceVoice;
    private PoolableReference<AudioObject>[] m_scrubVoice;
    private PoolableReference<AudioObject>[] m_skidVoice;
    private float m_volume;
    private int m_tick;
    private float m_totalBounce;
    private float m_newBounce;
    private float[] m_oldSuspensionForce;
    private PoolableReference<AudioObject> m_bounceVoice;
    private wheelVoiceStates[] m_wheelVoiceState;
    private bool m_flying;
    private float m_recentSpeed;
    private flipDirection m_angle;
    /// <summary>
    /// -1 means no car. Update does nothing until SetCar finds a CMR2Car.
    /// </summary>
    private int m_carID = -1;
    /// <summary>
    /// Indexed by (int)Surfaces, so the order must match that enum. Each name is joined with "
    /// Roll", " Skid" or " Scrub", or prefixed with "Kickup ", to form an AudioController item
    /// name. Every name used therefore needs all four items.
    /// </summary>
    private readonly string[] SurfaceAudioName = {
        "Grass",    // Surfaces.DEFAULT
        "Grass",    // Surfaces.DIRT_GRASS_TRANSITION
        "Grass",    // Surfaces.GRASSY_GRASS
        "Dirt",     // Surfaces.MUDDY_GRAVEL
        "Gravel",   // Surfaces.MUDDY_STONE
        "Gravel",   // Surfaces.MUDDY_WOOD
        "Dirt",     // Surfaces.OVERGROWN_DIRTY_GRASS_2
        "Gravel",   // Surfaces.OVERGROWN_DIRTY_GRASS_3
        "Gravel",   // Surfaces.OVERGROWN_DIRTY_GRASS_4
        "Mud",      // Surfaces.RUTS_DIRT_LOOSE_GRAVEL_4
        "Mud",      // Surfaces.RUTS_DIRT_LOOSE_GRAVEL_5
        "Mud",      // Surfaces.RUTS_DIRT_LOOSE_GRAVEL_6
        "Grass",    // Surfaces.RUTS_DIRT_LOOSE_GRAVEL
        "Dirt",     // Surfaces.SANDPIT_SAND
        "Tarmac",   // Surfaces.TARMAC
        "Tarmac",   // Surfaces.Tarmac_Brick
        "Mud",      // Surfaces.MUD
        "Gravel",   // Surfaces.GRAVEL
        "Gravel",   // Surfaces.GRAVEL_NO_WHEELS
        "Dirt"      // Surfaces.DIRT_NO_WHEELS
    };

    /// <summary>
    /// The volume of the surface being driven over,
    /// otherwise known as the 'tweak'. This is used to fiddle with the
    /// surfaces that may be too loud etc.
    /// each surface is in the same order/has the same index as the String of
    ///  surfaces
    /// 
    /// Do not change these magic numbers unless you are sure of what you are doing.
    /// If wildly any of these values wildly larger/smaller then the audio may not work properlly
    ///  as the tests have not been done with the values any larger/smaller.
    /// There is also the fact that if the noise is obviusly wrong to use? Unless the surface is about right
    ///  try adding/removing 0.1-0.2 to the surface and carry on from there. Hopefully this should of 
    ///  set the surface to a nice level....
    ///  
    ///  NOTE:
    ///  The sound comonents will more or less go straigt from being dubble as loud to be too quiter.
    ///  Example:
    ///  On a given surface you may have:
    ///   4 wheels at 80% volume = rumble is too loud!
    ///   4 wheels at 70% volume = rumble is a litttle too loud...
    ///   4 wheels at 60% volume = rumble is delightful
    ///   4 wheels at 50% volume = rumble is little too quiet...
    ///   4 wheels at 40% volume = rumble is too quiet!
    ///  This data was collected on 'grass' during development. If more surfaces are added just keep messing with
    ///   a surface until it is just right.
    /// </summary>
    private readonly float[] m_surfaceTweakVolume = {
        0.5f,             // Surfaces.DEFAULT
        0.2f,             // Surfaces.DIRT_GRASS_TRANSITION
        0.2f,             // Surfaces.GRASSY_GRASS
        0.2f,             // Surfaces.MUDDY_GRAVEL
        0.1f,             // Surfaces.MUDDY_STONE
        0.0f,               // Surfaces.MUDDY_WOOD
        0.3f,            // Surfaces.OVERGROWN_DIRTY_GRASS_2
        -0.1f  ,           // Surfaces.OVERGROWN_DIRTY_GRASS_3
        -0.2f,            // Surfaces.OVERGROWN_DIRTY_GRASS_4
        0.3f,             // Surfaces.RUTS_DIRT_LOOSE_GRAVEL_4
        0.2f,             // Surfaces.RUTS_DIRT_LOOSE_GRAVEL_5
        0.4f,             // Surfaces.RUTS_DIRT_LOOSE_GRAVEL_6
        0.6f,             // Surfaces.RUTS_DIRT_LOOSE_GRAVEL
        0.3f,             // Surfaces.SANDPIT_SAND
        0.1f,             // Surfaces.TARMAC
        0.0f,               // Surfaces.Tarmac_Brick
        0.3f,             // Surfaces.MUD
        -0.1f,            // Surfaces.GRAVEL
        0f,                 // Surfaces.GRAVEL_NO_WHEELS
        0f                  // Surfaces.DIRT_NO_WHEELS

    };

    /// <summary>
    /// Stores the effect of the surface normal boost on the resulting
    /// surface sound volume. This is a fall-out boost for effect and
    /// is added to the previous value and decays once the new surface
    /// sound has been achieved to ensure a smooth transition between the
    /// surfaces. This initial boost is responsible for controling the
    /// loud initial surface sound's near-instant fade out over the course
    /// of the SURFACE_BOOST_MAX called volume boost (see SURFACE_BOOST_MAX)
    /// </summary>
    private float m_newSurfaceBoost = SURFACE_BOOST_MAX;
    
    /// <summary>
    /// This is the length of every per-wheel array. slowDevice and the car's wheel count must stay
    /// the same after SetCar, or Update will index outside those arrays.
    /// </summary>
    private int wheelCap()
    {
        if ( slowDevice )
        {
            return 2; // on slow devices, no need for wheel scrubs!
        }
        // default
        return m_car.car.numberOfWheels;
    } // wheelCap



    /// <summary>
    /// Scene initialise, pass over car reference
    /// </summary>
    /// <param name="car">game-world car object</param>
    public void SetCar( GameObject car )
    {
        m_car = car.GetComponent( typeof( CMR2Car ) ) as CMR2Car;
        if ( m_car == null )
        {
            DebugLite
            .LogError( "Unable to find car component, disabling surface updates" );
            m_carID = -1;
        }
        else
        {
            // mark as valid
            m_carID = m_car.GetInstanceID( );

            // arrays of local copies make the code workable
            // our basic operation is to start up samples or leave them,
            // so we need a local knowledge base from which decisions are
            // be made without querying the AudioController
            m_surfaceVoice = new PoolableReference<AudioObject>[wheelCap( )];
            m_skidVoice = new PoolableReference<AudioObject>[wheelCap( )];
            m_scrubVoice = new PoolableReference<AudioObject>[wheelCap( )];
            m_wheelVoiceState = new wheelVoiceStates[wheelCap( )];
            m_surface = new Surfaces[wheelCap( )];
            m_oldSuspensionForce = new float[wheelCap( )];
            for ( uint wheel = 0; wheel < wheelCap( ); wheel++ )
            {
                m_wheelVoiceState[wheel] = wheelVoiceStates.wheelUnknown;
                // Every wheel starts at NO_OF_SURFACES, so the first surface seen is recorded
                // without counting as a change. A roll voice is started only on a later change.
                m_surface[wheel] = Surfaces.NO_OF_SURFACES;
                m_surfaceVoice[wheel] = new PoolableReference<AudioObject>( );
                m_skidVoice[wheel] = new PoolableReference<AudioObject>( );
                m_scrubVoice[wheel] = new PoolableReference<AudioObject>( );
                // Update adds bounce only when the stored force is at least 0, so the first frame
                // adds none.
                m_oldSuspensionForce[wheel] = -1.0f; // invalid marker
            }
            m_bounceVoice = new PoolableReference<AudioObject>( );

            // The camera mode is read once here. Switching camera later does not change the
            // scaling until SetCar runs again.
            frontCamera = ( CarFollow.GetCamMode( ) == CarFollow.CamMode.BONNET );

            // override pool sizes to match engaged components
            AudioController.GetAudioItem( "Dirt Roll" ).MaxInstanceCount = wheelCap();
            AudioController.GetAudioItem( "Dirt Scrub" ).MaxInstanceCount = wheelCap();
            AudioController.GetAudioItem( "Dirt Skid" ).MaxInstanceCount = wheelCap();
            AudioController.GetAudioItem( "Mud Roll" ).MaxInstanceCount = wheelCap();
            AudioController.GetAudioItem( "Mud Skid" ).MaxInstanceCount = wheelCap();
            AudioController.GetAudioItem( "Mud Scrub" ).MaxInstanceCount = wheelCap();
            AudioController.GetAudioItem( "Grass Roll" ).MaxInstanceCount = wheelCap();
            AudioController.GetAudioItem( "Grass Skid" ).MaxInstanceCount = wheelCap();
            AudioController.GetAudioItem( "Grass Scrub" ).MaxInstanceCount = wheelCap();
            AudioController.GetAudioItem( "Gravel Roll" ).MaxInstanceCount = wheelCap();
            AudioController.GetAudioItem( "Gravel Skid" ).MaxInstanceCount = wheelCap();
            AudioController.GetAudioItem( "Gravel Scrub" ).MaxInstanceCount = wheelCap();
            AudioController.GetAudioItem( "Tarmac Roll" ).MaxInstanceCount = wheelCap();
            AudioController.GetAudioItem( "Tarmac Skid" ).MaxInstanceCount = wheelCap();
            AudioController.GetAudioItem( "Tarmac Scrub" ).MaxInstanceCount = wheelCap();
            AudioController.GetAudioItem( "CMR2_Skid" ).MaxInstanceCount = wheelCap();

            // note: likely to collide more than they skid,
            // and cars hit each other
            AudioController.GetAudioItem( "CMR2_collision" ).MaxInstanceCount = (wheelCap() * 2);

        }
    } // SetCar

    /// <summary>
    /// End of life: kill outstanding voices and disable loose references
    /// </summary>
    public void Terminate()
    {
        if ( m_bounceVoice.Get( ) != null )
        {
            m_bounceVoice.Get( ).Stop( );
        }
    } // Terminate

    // Update
    private void Update()
    {
        m_tick++;
        // Returning here skips every voice update, so voices already playing keep their last
        // volume.
        if ( m_carID == -1 || SingletonMonoBehaviour<AudioController>.Instance.DisableAudio )
        {
            return;
        }

        m_newBounce = 0;
        m_flying = true;
        // The boost decays 1% per frame from 0.2 and is halved after about 69 frames. The rate
        // depends on frame rate.
        m_newSurfaceBoost *= 0.99f;

        // find out what state each wheel's voices are in
        for ( uint wheel = 0; wheel < wheelCap( ); wheel++ )
        {
            // get the impulse of the wheels hitting the ground
            if ( m_oldSuspensionForce[wheel] >= 0 )
            { // invalid initial value
                // Bounce is the frame-to-frame change in suspension force times deltaTime, summed
                // over the wheels.
                m_newBounce += Mathf.Abs( m_car.wheels[wheel].suspensionForce - m_oldSuspensionForce[wheel] )
                * Time.deltaTime;
            }
            m_oldSuspensionForce[wheel] = m_car.wheels[wheel].suspensionForce; // next...

            // The value of the surface sound is based upon the speed of the wheel making contact with
            // the ground taking into account any damage inflicted by the crash sequence.
            // The wheel up/down values have to be cooked to account for the spikiness of the bounce/spin
            // of a wheel at speed. m_volume is an absolute value and is clipped at 1
            m_volume = 0;
            if ( m_car.car.boWheelOnGround[wheel] )
            {
                m_flying = false;
                // For example, rotation 50, boost 0.2, spin 0.5 and slide 0.4 give 0.5 + 0.2 +
                // 0.15 + 0.06 = 0.91. Values over 1.12 snap to 1.0, while values between 1.0 and
                // 1.12 pass through unchanged.
                m_volume = Mathf.Abs( m_car.car.wheelRotation[wheel] * 0.01f ) + m_newSurfaceBoost
                    + ( m_car.car.wheelSpinningFactor[wheel] * 0.3f ) + ( m_car.car.wheelSlidingFactor[wheel] * 0.15f );

                if ( m_volume > 1.12f ) // 0.12f overhead for skidding power
                {
                    m_volume = 1.0f; // legal limit
                }
            }

            // changing surfaces are now NEVER allowed to shut down instantly
            // get the count of voices relative to what the state is for that wheel
            // if surfaces are changing add the new volume adjustment
            bool changed = false;
            if ( m_surface[wheel] != m_car.car.surfaceUnderPoint[wheel] )
            {
                // A change counts only once a real surface was known. A change on any wheel resets
                // the shared boost to 0.2 for all wheels.
                if ( m_surface[wheel] != Surfaces.NO_OF_SURFACES )
                {
                    changed = true;
                    m_newSurfaceBoost = SURFACE_BOOST_MAX;
                }

                m_surface[wheel] = m_car.car.surfaceUnderPoint[wheel];
            }

            // make new sound; update action as:
            // 1/- if known surface, alter volume over time according to current change rate
            // or 2/- if surface changed, pass changed flag to wheel data
            // or 3/- if no sound for wheel, start one, throttle non-slipping wheels                
            // scale down skid along with everything else if in front camera mode
            float skad = 1f;
            if ( frontCamera )
            {
                skad = 0.8f;
            }

            // generate skid/slide component
            AudioObject skidder = m_skidVoice[wheel].Get( );

            // restrict skids to the speed level at which an occasional skid is noticeable
            float power = 1.5f; // %age abritarily low skid, to be bumped at speed
            // No skid below 12.5 m/s. Above that speed, power is 1.5 times the spin factor, capped
            // at 1, so a spin factor over 0.1 passes the 0.15 gate.
            if ( m_car.rigidbody.velocity.magnitude < 12.5f )
            {
                power = 0f; // no skid
            }
            // modify power according to rotation rate towards a maximal skid (spin)
            power *= m_car.car.wheelSpinningFactor[wheel];
            if ( power > 1f )
            {
                power = 1f;
            }

            if ( power > 0.15f
                 && m_car.car.boWheelOnGround[wheel] )
            {
                // on unknown surface or early stage, build and play
                if ( skidder == null )
                {
                    // The sample is picked from the surface at the moment the skid starts. A skid
                    // already playing keeps that sample after a surface change.
                    PoolableReference<AudioObject> play = new PoolableReference<AudioObject>( AudioController.Play( SurfaceAudioName[(int)m_surface[wheel]] + " Skid",
                                                          ( ( Component )m_car.wheels[wheel] ).transform, 1.0f, 0.0f, 0 ) );
                    skidder = play.Get();
                    if ( skidder == null && DebugLite.m_chatty )
                    {
                        DebugLite.LogError( m_tick + " Failed to play skid sample for wheel "
                                    + wheel + " on " + SurfaceAudioName[(int)m_surface[wheel]] );
                    }
                    else
                    {
                        m_skidVoice[wheel].Set( skidder, false );
                    }
                }

                if ( skidder != null )
                {
                    skidder.volume = skad * power;
                }
            }
            else
            {
                // turn off
                if ( skidder != null )
                {
                    skidder.Stop( );
                }
            }

            // get slide power
            AudioObject scrubber = m_scrubVoice[wheel].Get( );
            float slider = m_car.car.wheelSlidingFactor[wheel];

            // Scrub needs a slide factor over 0.25 and the wheel on the ground.
            if ( slider > 0.25f
                 && m_car.car.boWheelOnGround[wheel] )
            {
                // on unknown surface or early stage, build and play
                if ( scrubber == null )
                {
                    PoolableReference<AudioObject> play = new PoolableReference<AudioObject>( AudioController.Play( SurfaceAudioName[(int)m_surface[wheel]] + " Scrub",
                                                          ( ( Component )m_car.wheels[wheel] ).transform, 1.0f, 0.0f, 0 ) );
                    scrubber = play.Get();
                    if ( scrubber == null )
                    {
                        if ( DebugLite.m_chatty )
                        {
                            DebugLite.LogError( m_tick + " Failed to play scrub sample for  wheel " + wheel );
                        }
                    }
                    else
                    {
                        m_scrubVoice[wheel].Set( scrubber, false );
                    }
                }

                if ( scrubber != null )
                {
                    // adjust intensity according to incoming intensty and wheel rotation rate
                    // (the latter esp. with suspension may effectively deactivate scrubbing)
                    float scrub = slider;
                    float wheelrpm = Mathf.Abs( m_car.car.wheelRotation[wheel] );
                    // Below 40 the scrub is scaled by wheelrpm/40: at 20 it is halved and at 0 it
                    // is silent. At 40 and above it stays at the slide factor.
                    if ( wheelrpm < 40 )  // when it's also spinning, skidding may displace scrub
                    {
                        scrub = scrub * 0.025f * wheelrpm;
                    }

                    if ( scrub > 1f )
                    {
                        scrub = 1f;
                    }

                    // throttle with start-time and join-up with slider
                    float delay = ( float )AudioSettings.dspTime - ( float )scrubber.startedPlayingAtTime;
                    float lift;
                    if ( frontCamera )
                    {
                        lift = 1.5f * delay; // adjust for both speed and frame cull
                    }
                    else
                    {
                        lift = 4f * delay; // adjust for both speed and frame cull
                    }

                    if ( lift < 1.0f )
                    {
                        scrub *= lift; // only on soft start
                    }

                    float val = skad * scrub;
                    scrubber.volume = ( val >= 0f ) ? val : 0f;
                }
            }
            else
            {
                // turn off
                if ( scrubber != null )
                {
                    scrubber.Stop( );
                }
            }

            // generate surface component
            AudioObject surfacer = m_surfaceVoice[wheel].Get( );

            // do not exceed across original range; tuned ratio reused for kickup
            float tweaked = m_volume + SURFACE_BOOST_MAX;

            // Reduce the 'tweak' of the sound depending on what surface the wheel is on
            if ( m_volume > 0.01f )
            {
                // Indexed by (int)surface, so the tweak table needs an entry for every surface the
                // car reports. Example: volume 0.6 on TARMAC gives 0.6 + 0.2 + 0.1 = 0.9, or 0.513
                // with the bonnet camera.
                tweaked += m_surfaceTweakVolume[(int)m_surface[wheel]];
                if ( frontCamera )
                {
                    tweaked *= 0.57f; // chosen value to hear under music at >50mph
                }

                tweaked = Mathf.Clamp01( tweaked );
            }

            // Only a surface change restarts the roll voice; otherwise the existing voice just
            // gets a new volume.
            if ( changed )
            {
                if ( surfacer != null )
                {
                    surfacer.Stop( );
                }

                PoolableReference<AudioObject> play = new PoolableReference<AudioObject>( AudioController.Play( SurfaceAudioName[(int)m_surface[wheel]] + " Roll",
                                                      ( ( Component )m_car.wheels[wheel] ).transform, 1.0f, 0.0f, 0 ) );
                surfacer = play.Get();
                if ( surfacer == null )
                {
                    if ( DebugLite.m_chatty )
                    {
                        DebugLite.LogError( m_tick + " Failed to play surface sample for wheel " + wheel
                            + " on " + SurfaceAudioName[(int)m_surface[wheel]] );
                    }
                }
                else
                {
                    // record the Surface first
                    // move around to reduce number of simultaneous samples
                    surfacer.audio.time = ( float )( ( wheel + 2 ) & ( uint )0x03 );

                    m_surfaceVoice[wheel].Set( surfacer, false ); // record Surface sample first (not GC'ing Surfaces)
                }
            }

            if ( surfacer != null )
            {
                // The roll plays 0.1 below tweaked; kickups below use tweaked unreduced.
                surfacer.volume = tweaked - 0.1f;
            }

            // 
            // Pot a sound effect depending on what the wheel is driving over
            // On a given set of tires the number of occurrences is calibrated such that
            // at a given speed the resulting sound from each wheel will be louder than
            // the sound from the car speed signal (CMR2_Down_Loop) PLUS the expected number
            // of collisions due to terrain
            // 
            // CAUTION: chances are inverted so smaller divisor=more likely
            //
            if ( m_volume > 0 && !slowDevice ) // avoid on slow devices
            {
                // roughly twice as likely when buzzing (due to landing)
                float divisor = tweaked * 1.5f;
                if ( changed )
                {
                    divisor = 15f; // near-certain to land on bumps sometimes!
                }

                if ( ( UnityEngine.Random.value / divisor ) < Time.deltaTime )
                {
                    PoolableReference<AudioObject> play = new PoolableReference<AudioObject>( AudioController.Play( "Kickup " + SurfaceAudioName[(int)m_surface[wheel]],
                                                          ( ( Component )m_car.wheels[wheel] ).transform, tweaked, 0.0f, 0 ) );
                    AudioObject o = play.Get();
                    if ( o == null )
                    {
                        if ( DebugLite.m_chatty )
                        {
                            DebugLite.LogWarning( m_tick + " Failed to play kickup " + SurfaceAudioName[(int)m_surface[wheel]]
                                        + " for wheel " + wheel );
                        }
                    }
                }
            }
        } // for wheels

        // long running recent speed, so landings are not too sharp
        m_recentSpeed = ( m_recentSpeed * 0.98f )
                        + ( m_car.rigidbody.velocity.magnitude * 0.02f );

        // generate whopper Up, whoomp Down sounds
        if ( m_flying )
        {
            // up.y below 0.5 means tilted past 60 degrees, and below -0.5 past 120 degrees. These
            // checks run only while every wheel is off the ground.
            if ( ( ( Component )m_car ).transform.up.y < 0.5f )
            {
                // started flipping...
                // small speed factor, test expects values into the 40s mph to be late 0.4
                float lift = 0.3f + 0.7f * ( m_recentSpeed * 0.03f );
                if ( lift > 1f )
                {
                    lift = 1f;
                }

                if ( ( ( Component )m_car ).transform.up.y < -0.5f )
                {
                    // Inversion sounds play once on entry. Hit Metal plays only when going
                    // straight from upright to inverted.
                    if ( m_angle != flipDirection.inverted )
                    {
                        // smaller push to this one at distance because of alpha roll shadow
                        if ( m_angle == flipDirection.topUp )
                        {
                            AudioController.Play( "Hit Metal", ( ( Component )m_car ).transform, lift, 0.0f, 0 );
                        }

                        AudioController.Play( "CMR2_collision",
                                              ( ( Component )m_car ).transform, lift, 0.0f, 0 );
                    }
                    m_angle = flipDirection.inverted;
                }
                else
                {
                    if ( m_angle != flipDirection.sideways )
                    { // sideways swipe only for that
                        AudioController.Play( "CMR2_swipe",
                                              ( ( Component )m_car ).transform, 1f, 0.0f, 0 );
                    }

                    m_angle = flipDirection.sideways;
                }
            }
            // ...or carry on flipping
        }
        else
        {
            // Plays once on touchdown after a sideways or inverted state. Ordinary jumps keep up.y
            // at 0.5 or above, leave m_angle at topUp, and make no landing sound.
            if ( m_angle != flipDirection.topUp )
            {
                // 0.25 + 0.75 * speed/20: 10 m/s gives 0.625, and the cap of 1 is reached at 20
                // m/s.
                float lift = 0.25f + 0.75f * ( m_recentSpeed * 0.05f );

                if ( lift > 1f )
                {
                    lift = 1f;
                }

                AudioController.Play( "Suspension Creak",
                                      ( ( Component )m_car ).transform, lift, 0.0f, 0 );
                AudioController.Play( "CMR2_landing",
                                      ( ( Component )m_car ).transform, lift, 0.0f, 0 );
            }
            m_angle = flipDirection.topUp;
        }

        // bounce bounce bounce bounce... fade out quickly
        m_totalBounce = ( m_totalBounce * ( 1f - ( 12f * Time.deltaTime ) ) ) + m_newBounce;

        // The bounce voice starts when total bounce times (2 + damage) exceeds the mass. For
        // example, a mass of 1200 with no damage needs a total over 600. It only starts while no
        // bounce voice is held.
        float minimumBounce = ( ( Component )m_car ).rigidbody.mass; // standardise value on vehicle mass

        AudioObject bouncer = m_bounceVoice.Get();
        if ( ( m_totalBounce * ( 2.0f + m_car.m_damage.GetSuspensionDamage( ) ) > minimumBounce ) && bouncer == null )
        {
            // don't always play suspension damage... just when bouncing noticeably
            // "song and dance" about what to play; not too often, but strong effect
            if ( UnityEngine.Random.value < 0.7f )
            {
                m_bounceVoice = new PoolableReference<AudioObject>( AudioController.Play( "Suspension Creak", 1f, 0.0f, 0 ) );
            }
            else if ( m_car.m_damage.GetSuspensionDamage( ) > SURFACE_BOOST_MAX ) // fairly bad...
            {
                // perform suspension leak sound instead
                m_bounceVoice = new PoolableReference<AudioObject>( AudioController.Play( "Suspension Damage", 1f, 0.0f, 0 ) );
            }
            // else nothing

            // get the new reference
            bouncer = m_bounceVoice.Get();
        }

        if ( bouncer != null )
        {
            // check order of magnitude
            if ( m_totalBounce * 4f < minimumBounce )
            {
                bouncer.Stop( );
            }
            else
            {
                // seems best to match bounce volume to tire volume average
                // much like a tire snag (see special scrub case, above)
                bouncer.volume = m_volume; // no adjustment!

                // add pitch according to speed (originally from Down Loop,
                // now plays constantly)
                float speed = ( ( Component )m_car ).rigidbody.velocity.magnitude;
                // Pitch is 0.5 + 0.05 * speed, with speed capped at 30 m/s, giving a range of 0.5
                // to 2.0. For example, 10 m/s gives 1.0.
                if ( speed > 30f )
                {
                    speed = 30f; // ~70mph
                }

                bouncer.audio.pitch = 0.5f + ( speed * 0.05f ); // some bounounG!
            }
        }
    } // Update

    void OnGUI( )
    {
        if ( DebugProperties.ShowAudioSurface
             && !DebugProperties.DisableOverlays )
        {
            // Shows wheel 0 only.
            if ( m_car.car.boWheelOnGround[0] )
            {
                GUI.Box(
                    new Rect( 10, 430, 320, 25 ),
                    "On " + m_car.car.surfaceUnderPoint[0].ToString( ) + " Vol " + m_volume.ToString( "F3" )
                    );
            }
            else
            {
                GUI.Box( new Rect( 10, 430, 320, 25 ), "FLYING" );
            }

            GUI.Box(
                new Rect( 10, 460, 320, 25 ),
                            "Skid " + m_car.car.wheelSpinningFactor[0].ToString( "F5" )
                            + "  Scrub " + m_car.car.wheelSlidingFactor[0].ToString( "F5" )
                );
        }
    } // OnGUI
} // class SurfaceSoundManager

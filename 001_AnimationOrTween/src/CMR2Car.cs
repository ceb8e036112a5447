/*
 * Simulates a car on a Unity Rigidbody in fixed steps, computing its own gravity, drag, downforce,
 * suspension, tyre friction, engine revs and gear changes. Gravity is added here as a force
 * because Unity's own gravity is turned off. Most per-car state lives in the shared CMR2CarData
 * instance `car`. FixedUpdate runs the stages in a fixed order, and each stage reads what earlier
 * stages left in `car`, so reordering calls changes results. Collision and trigger callbacks
 * accumulate damage, scrape intensities, impact effects and queued sounds, which Update and
 * LateUpdate later play and decay. initialise must run before the first physics step, and
 * initialiseParticleEffects before per-surface particle values are read.
 */
using UnityEngine;

/* CMR2Car Notes:
 * 
 * The CMR2Car class has been split into CMR2Car and CMR2CarData.  CMR2Car is now the source
 * CMR code, with Unity specific code in, and CMR2CarData is the abstracted data for someone else
 * to write on top of
 * 
 */

/// <summary>
/// CMR2. The main body of the car, this does all of the magic for applying forces, drag etc.
/// </summary>
public class CMR2Car : MonoBehaviour {

	#region Public constant values

	/// <summary>
	/// Scales how fast revs rise from engine torque when no gear is engaged, in FeedbackOnEngine's
	/// neutral branch; at 0.5 the revs climb at half the in-gear free-rev rate.
	/// </summary>
	public float m_inNeutralRPMIncreaseScale = 0.5f;

	/// <summary>
	/// Quadratic drag coefficient: applyGravityAndDrag builds a force of -velocity * coeff * speed
	/// * damage factor, so at 20 m/s with coeff 1 and no damage it opposes motion with 400 units.
	/// </summary>
	public float cmvAirResistanceCoeff = 1f;

    /// <summary>
    /// Extra gravity multiplier added while no wheel touches the ground, ramped in linearly over
    /// inAirGravityIncreaseTime seconds; a value of zero or less for that time applies the full
    /// extra at once.
    /// </summary>
    public float inAirGravityFactor;
    public float inAirGravityIncreaseTime = 1f;
    /// <summary>
    /// Seconds spent airborne, capped at inAirGravityIncreaseTime and reset to zero on the first
    /// step with any wheel on the ground.
    /// </summary>
    private float inAirTime;

	/// <summary>
	/// Base strength of the sideways push PowerSlide adds to both front wheels while steering,
	/// multiplied by speed and the wheel turn counter.
	/// </summary>
	public float MAX_EXTRA_TURN_FORCE = 30f;
	/// <summary>
	/// Only read as a ratio to MAX_EXTRA_TURN_FORCE; with the defaults 60 / 30 = 2, so the
	/// handbrake makes the extra turn push three times as large.
	/// </summary>
	public float MAX_HANDBRAKE_EXTRA_TURN_FORCE = 60f;
	/// <summary>
	/// Seconds of held analogue steering before wheelTurnCounter reaches its full value in
	/// GetInput; digital input sets the counter to 1 at once.
	/// </summary>
	public float MAX_EXTRA_TURN_TIME  = 1f;
	
	/// <summary>
	/// Fraction of a wheel's forward friction component kept as the minimum forward push in
	/// NewWheelFriction, before speed fade, power cap and engine damage are applied.
	/// </summary>
	public float MIN_LINEAR_FORCE_FACTOR = 0.5f;
	public float MAX_ENGINE_POWER_FOR_LINEAR_FORCE_BOOST = 0.75f;
	public float MAX_SPEED_FOR_LINEAR_FORCE_BOOST = 20f;
	/// <summary>
	/// PowerSlide scales the front-wheel heading vector by speed * this * deltaTime before adding
	/// it to the car's forward axis, so higher values steer the slide heading further per step.
	/// </summary>
	public float SLIDE_SPEED_MULTIPLIER = 0.1485f;
	/// <summary>
	/// Fraction of yaw rate removed per step by PowerSlide, scaled by deltaTime / 0.04; at 50 Hz
	/// the default removes 0.124 * 0.5 = 6.2 percent of the yaw each step.
	/// </summary>
	public float ANGULAR_VEL_REDUCTION = 0.124f;
	/// <summary>
	/// Largest heading correction angle in radians that PowerSlide applies per step, after the same
	/// deltaTime / 0.04 scaling; 0.006 radians at 50 Hz.
	/// </summary>
	public float SLIDE_MOVE_DAMPING    = 0.012f;
	
	/// <summary>
	/// Multiplies only the kinetic grip limit LimitK in NormalForces; the static limit LimitS is
	/// left unscaled.
	/// </summary>
	public float GROUND_FRICTION_MODIFIER = 1f;
	
	/// <summary>
	/// Gain of the airborne roll-levelling torque in ControlAirRotation, multiplied by body mass
	/// and deltaTime.
	/// </summary>
	public float IN_AIR_LEVELING_FORCE = 100f;
	
	/// <summary>
	/// Steering lock starts shrinking above this speed in mph and reaches its full reduction at
	/// m_speedToEndLockReduction; the two must differ or the reduction divides by zero. Example:
	/// begin 0, end 100, at 50 mph with rate 1 the fraction is 0.5, times the 0.7 maximum gives
	/// 0.35, so the lock becomes 65 percent.
	/// </summary>
	public float m_speedToBeginLockReduction;
	public float m_speedToEndLockReduction = 100.0f;
	public float m_maximumAmountOfLockReduction = 0.7f;
	public float m_lockReductionRate = 1.0f;
	
	/// <summary>
	/// Base seconds of cChangeDelay after a shift; gear damage adds to it and downshifts use half
	/// of the total.
	/// </summary>
	public float gearChangeDuration = 0.1f;
	/// <summary>
	/// SimpleGear blocks upshifts while any wheel's spin factor is above this value; spin factors
	/// are clamped to 0..1, so the default of 1 never blocks.
	/// </summary>
	public float maxWheelSpinFactorForGearChange = 1f;
	/// <summary>
	/// Reverse and first can only be toggled while wheel 0's local forward speed is under these
	/// limits in m/s.
	/// </summary>
	public float m_maximumSpeedToToggleReverse = 0.5f;
	public float m_maximumSpeedToToggleFirst = 0.5f;
	
    /// <summary>
    /// When a wheel exceeds its slide limit, its kinetic friction is raised by up to this fraction
    /// according to wheel spin and slide factors; zero turns the increase off.
    /// </summary>
    public float MAX_FRICTION_INCREASE;
    public float WHEEL_SPIN_FOR_FULL_FRICTION_INCREASE;
    public float SLIDE_FACTOR_FOR_FULL_FRICTION_INCREASE;
    /// <summary>
    /// Constant sideways force added against the wheel's sliding direction, reaching full strength
    /// at SLIDE_SPEED_FOR_FULL_FORCE; zero turns it off.
    /// </summary>
    public float EXTRA_SIDE_FORCE;
    public float EXTRA_SIDE_FORCE_INCREASE_FACTOR;
    /// <summary>
    /// Sliding speed in m/s at which the extra side force terms reach full strength; the ratio is
    /// clamped to -1..1.
    /// </summary>
    public float SLIDE_SPEED_FOR_FULL_FORCE;
	/// <summary>
	/// Fraction of the velocity component along Cross(forward, up) removed per step by PowerSlide
	/// when that component exceeds MINIMUM_SLIDE_SPEED_FOR_DAMPING.
	/// </summary>
	public float LATERAL_SLIDE_DAMPING;
	public float MINIMUM_SLIDE_SPEED_FOR_DAMPING;
	
	/// <summary>
	/// Surface override passed to each wheel's suspension sampling; NO_OF_SURFACES means no
	/// override, and initialise clamps larger values back to it.
	/// </summary>
	public Surfaces debugSurfaceType = Surfaces.NO_OF_SURFACES;
	private Surfaces prevDebugSurfaceType = Surfaces.NO_OF_SURFACES;
	
	
	#region Audio Values

	/// <summary>
	/// While brakeCounter is below this many seconds' worth of brake ramp, a braking wheel's lost
	/// force is cancelled, so wheels cannot lock during the first part of a brake press.
	/// </summary>
	public float m_lockWheelsDelay;
	public bool m_AudioOutputDebug;
	/// <summary>
	/// Collision impacts below this force queue no sound; above it, volume is force *
	/// m_AudioCollisionForceVolumeModifier capped at 1, so a force of 10 plays at 0.7.
	/// </summary>
	public float m_AudioMinCollisionForceForImpact = 2.0f;
	public float m_AudioCollisionForceVolumeModifier = 0.07f;
	/// <summary>
	/// A collision whose contact normal has a dot product with the car's up above this value plays
	/// the landing sound instead of the crash sound; 0.7 is roughly within 45 degrees of up.
	/// </summary>
	public float m_AudioMinimumDotForLanding = 0.7f;
	
	/// <summary>
	/// Sound events queued by OnCollisionEnter and played by the next Update at this position, then
	/// cleared.
	/// </summary>
	private Vector3 m_AudioCollisionEventPosition;
	private float m_AudioCollisionForce;
	private string[] m_AudioCollisionEventName;
	private float[] m_AudioCollisionEventVolume;
	private float[] m_AudioCollisionEventDelay;
	/// <summary>
	/// Capacity of the sound queue; the loudest crash path queues three crash sounds plus one
	/// material sound, which exactly fills these four slots.
	/// </summary>
	private int m_AudioMaxNumOfEvents = 4;
	private int m_AudioNumberOfEvents;
	
	/// <summary>
	/// A contact counts as a scrape only when the absolute dot product of the car's direction of
	/// travel and the contact normal is below this, meaning the car moves nearly along the surface.
	/// </summary>
	public float m_AudioMaximumDotForScrape = 0.25f;
	public float m_AudioScrapeForceMax = 5f;
	/// <summary>
	/// Compared with the squared speed, so the default of 1 means a speed above 1 m/s.
	/// </summary>
	public float m_AudioMinVelocityForScrape = 1f;
	
	/// <summary>
	/// Scrape intensities in 0..1 per material and side, raised by collision callbacks and lowered
	/// by 1 every LateUpdate, so a scrape only persists while contacts keep refilling it.
	/// </summary>
	private float m_ScrapeMetalRightIntensity;
	private float m_ScrapeMetalLeftIntensity;
	private float m_ScrapeStoneRightIntensity;
	private float m_ScrapeStoneLeftIntensity;
	private float m_ScrapeWoodRightIntensity;
	private float m_ScrapeWoodLeftIntensity;
	
	/// <summary>
	/// Car-local point of the most recent scrape on each side; the scrape emitter is moved there
	/// when it starts playing.
	/// </summary>
	private Vector3 m_ScrapeLeftLocalPosition;
	private Vector3 m_ScrapeRightLocalPosition;

	#endregion

	
	/// <summary>
	/// The minimum speed for bush impact.
	/// </summary>
	private float m_minSpeedForBushImpact = 5f;
	
	/// <summary>
	/// Caps how much wheel-spin momentum can be taken off a driven wheel's torque, as a fraction of
	/// that torque's magnitude.
	/// </summary>
	public float MAX_WHEEL_SPIN_TORQUE_REDUCTION = 0.5f;
	/// <summary>
	/// Wheels 0 and 1 are the front axle and wheels 2 and 3 the rear; every per-wheel branch in
	/// this class relies on that order.
	/// </summary>
	private int NO_OF_FRONT_WHEELS = 2;
	/// <summary>
	/// initialise overwrites WHEEL_INERTIA and its inverse from this mass and the wheel radius, so
	/// only WHEEL_MASS is effective as an inspector value.
	/// </summary>
	public float WHEEL_MASS  = 30f;
	public float WHEEL_INERTIA = 0.9375f;
	public float WHEEL_INERTIA_INV = 1.0667f;
	
	/// <summary>
	/// initialise overwrites this with 100; FeedbackOnEngine multiplies engine torque by it and by
	/// deltaTime to get the change in revs.
	/// </summary>
	public float ENGINE_INERTIA_INV = 10f;   
	/// <summary>
	/// Blend factor used when revs are coupled to wheel-derived revs; 1 jumps straight to the wheel
	/// value.
	/// </summary>
	public float ENGINE_COUPLE = 1f;
	
	/// <summary>
	/// Added to the rear wheels' lateral friction coefficients when moving faster than 1 m/s; the
	/// handbrake variant replaces it while the handbrake is held.
	/// </summary>
	public float INIT_REAR_LOSS = -0.3f;
	public float INIT_HANDBRAKE_REAR_LOSS = -0.3f;
	/// <summary>
	/// Speed in m/s below which a wheel's contact is treated as static, so slope holding forces
	/// apply instead of sliding forces.
	/// </summary>
	public float STATIC_TOLERANCE = 1f;             
	
	/// <summary>
	/// Airborne wheel inertia and its inverse, both recomputed in initialise as ten times the
	/// ground wheel inertia.
	/// </summary>
	public float WHEEL_INERTIA_AIR = 0.1f * 1f;
	public float WHEEL_INERTIA_AIR_INV = 1f / (0.1f * 1f);
	
	/// <summary>
	/// Revs must exceed revLimit by more than this before the rev limiter starts a slowdown period.
	/// </summary>
	public float REV_TOL = 0.8f;
	public float MAX_REV_DIFF_INV = 1f;
	public float MAX_SLOW_DOWN = 0.32f; 
	
	/// <summary>
	/// Tangents used by the upright test in FixedUpdate: the ground normal in car space may lean
	/// sideways up to 30 degrees and fore or aft up to 45 degrees.
	/// </summary>
	private float TAN_45 = 1.0f;
	private float TAN_30 = 0.57735f;
	/// <summary>
	/// Rates per second of the sine-eased pedal counters; values under 0.1 are reset to 1.25 in
	/// initialise, which makes the pedal reach full travel in 0.8 seconds.
	/// </summary>
	public float DROP_OFF_TIME_BASE = 1.25f;
	public float BRAKE_ON_TIME_BASE = 1.25f;
	/// <summary>
	/// Below this speed in m/s the front wheel angle is ignored by PowerSlide and
	/// DetermineFrictionDirections.
	/// </summary>
	public float MIN_SPEED_FOR_NO_TURN = 0.01f;
	
	/// <summary>
	/// Longest clutch slip period in seconds; SimpleGear sets m_clutchDelay to fractions of it on
	/// each shift.
	/// </summary>
	private const float m_clutchDelayMax = 2.5f;
	
	/// <summary>
	/// Per-wheel scratch data rebuilt at the start of every NewWheelFriction call: driven and
	/// friction flags plus unit drive and side directions in car space.
	/// </summary>
	private Vector3[] DriveDirection = new Vector3[4];
	private Vector3[] FricDirection = new Vector3[4];
	private float[] WheelVelocity = new float[4];
	private bool[] isDrive = new bool[4];
	private bool[] isFriction = new bool[4];
	/// <summary>
	/// Filled by GetSurfaceInfoAtCar every step: the raw suspension force used for damage, and the
	/// force, adjusted by hydro-elastic links and anti-roll bars, that is applied as an impulse.
	/// </summary>
	private float[] suspensionForces = new float[4];
	private float[] rumbleForces = new float[4];
	
	/// <summary>
	/// Seconds of being airborne, or of pressing the pedal while nearly stationary, before m_stuck
	/// is set.
	/// </summary>
	public float m_stuckTimeBeforeReset = 3f;
	

	/// <summary>
	/// Per-wheel extra side force and extra kinetic friction from the last step, kept for
	/// DisplaySurfaceDebug.
	/// </summary>
	private float[] m_extraSideForce = new float[4];
	private float[] m_extraWheelFriction = new float[4];

	#endregion
	
	#region Private constant vars
	
	/// <summary>
	/// When false, no suspension or collision damage is applied, and OnCollisionEnter also skips
	/// its scrape, sound and impact-effect work.
	/// </summary>
	public bool canTakeDamage = true;

	// Public so that each car option can have its own setting
	public bool m_dampLinearVelocityInCollisions = true;
	public bool m_dampAngularVelocityInCollisions = true;
	
	/// <summary>
	/// Velocities captured at the end of each FixedUpdate; the speed clamp at the start of the next
	/// step uses them to rebuild a replacement velocity.
	/// </summary>
	private Vector3 previousLinearVelocity = Vector3.zero;
	private Vector3 previousAngularVelocity = Vector3.zero;

	/// <summary>
	/// One-shot requests consumed by LateUpdate: the first plays exhaust effect 0, or effect 1 when
	/// the second is also set, and both are cleared afterwards.
	/// </summary>
	public bool m_exhaustDetonation = false;
	public bool m_secondaryExhaust = false;
	/// <summary>
	/// One particle system per exhaust position, created and parented to the car in
	/// initialiseParticleEffects.
	/// </summary>
	private ParticleSystem[] m_exhaustDetonationVFX;
	
	#endregion
	
	#region VFX Variable Declarations
	
	/// <summary>
	/// Collision force range over which the impact effect factor rises from 0 to 1 in
	/// OnCollisionEnter; if the maximum is not above the minimum, any force over the minimum counts
	/// as full.
	/// </summary>
	public float ImpactVfxMinForceForEmission;
	public float ImpactVfxMaxForceForFullEmission;
	private float ImpactVfxFactor = 0.0f;
	
	/// <summary>
	/// Per-surface emission tuning, copied in from m_perSurfaceParticleEmissionModifiers by
	/// getParticleAttributes for each wheel's surface during FixedUpdate, so inspector edits to
	/// these fields are overwritten.
	/// </summary>
	public float VfxParentMinSpeedForEmission;
	public float VfxParentSpeedForFullEmission;
	public float VfxParentScaleAtFullSpeed = 1.0f;
	
	public float VfxParentMinSpinSpeedForEmission;
	public float VfxParentSpinSpeedForFullEmission;
	public float VfxParentScaleAtFullSpin = 1.0f;
	
	public float VfxParentMinSlideSpeedForEmission;
	public float VfxParentSlideSpeedForFullEmission;
	public float VfxParentScaleAtFullSlide = 1.0f;
	
	public float VfxChildMinSpeedForEmission;
	public float VfxChildSpeedForFullEmission;
	public float VfxChildScaleAtFullSpeed = 1.0f;
	
	public float VfxChildMinSpinSpeedForEmission;
	public float VfxChildSpinSpeedForFullEmission;
	public float VfxChildScaleAtFullSpin = 1.0f;
	
	public float VfxChildMinSlideSpeedForEmission;
	public float VfxChildSlideSpeedForFullEmission;
	public float VfxChildScaleAtFullSlide = 1.0f;
	
	/// <summary>
	/// Target blend amounts and the mph at which they are fully reached; LateUpdate writes the
	/// speed-scaled results into the two VfxCurrent fields.
	/// </summary>
	public float VfxParentLocalSpaceVelocityBlend;
	public float VfxChildLocalSpaceVelocityBlend;
	
	public float VfxParentLocalSpaceVelocityBlendSpeed;
	public float VfxChildLocalSpaceVelocityBlendSpeed;
	
	/// <summary>
	/// Recomputed every LateUpdate as the blend amount scaled by min(1, speedMPH / blend speed); 30
	/// mph with a blend speed of 60 gives half the blend.
	/// </summary>
	public float VfxCurrentParentLocalSpaceVelocityBlend;
	public float VfxCurrentChildLocalSpaceVelocityBlend;
	
	//
	// Private VFX variables
	
	private int numberOfParticleParameters = 22;
	/// <summary>
	/// Flat table of 22 values per surface, in the field order read by getParticleAttributes;
	/// surface s occupies indices 22*s to 22*s+21.
	/// </summary>
	public float[] m_perSurfaceParticleEmissionModifiers;
	
	#endregion
	
	/// <summary>
	/// True for a step when throttle is positive, not lower than the previous step's, and no gear
	/// change delay is running; WheelForces clears it during a rev-limiter slowdown.
	/// </summary>
	public bool engineUnderLoad;
	
	/// <summary>
	/// Exponent applied to |steer| for digital input in PowerSlide; with 2, half steer gives a
	/// quarter of the extra turn force.
	/// </summary>
	public static float steeringPOW = 2.0f;
	
	/// <summary>
	/// Four wheel components in front-left, front-right, rear-left, rear-right order, matching the
	/// car data arrays.
	/// </summary>
	public CMWheel[] wheels;
	/// <summary>
	/// When set, GetInput forces handbrake on and neutral, and power and slide handling are
	/// skipped.
	/// </summary>
	public bool idle;
	
	/// <summary>
	/// Shared simulation state; every stage reads and writes it, so values written late in one step
	/// become inputs early in the next.
	/// </summary>
	public CMR2CarData car;
	
	/// <summary>
	/// Static, so one value is shared by every car; it is zeroed at the start of each FixedUpdate
	/// and rebuilt in NewWheelFriction before being read there.
	/// </summary>
	private static Vector3 cmv3GSlopeForce = Vector3.zero;
	/// <summary>
	/// Steering wobble angles per wheel: the current offset moves toward a target at a speed-based
	/// rate, and a new target is chosen on arrival.
	/// </summary>
	private float[] m_CurrentWheelOffset;
	private float[] m_TargetWheelOffset;
	private Vector3[] m_suspensionForceVectors;
	
	/// <summary>
	/// Downforce and spoiler-loss downforce from the last applyGravityAndDrag, also shared out a
	/// quarter per wheel into the grip limits by NormalForces.
	/// </summary>
	private float m_CurrentDownForce;
	private float m_SpoilerLossDownForce;
	private bool m_SpoilerRemoved = false;
	/// <summary>
	/// Shift applied once to the centre of mass when the spoiler first loses downforce; initialise
	/// sets it to 0.25 forward.
	/// </summary>
	private Vector3 m_CentreOfMassOffsetForDamagedSpoiler = Vector3.zero;
	/// <summary>
	/// First collider found under a child whose name contains "collision"; its bounds give the
	/// extents used to classify collision faces.
	/// </summary>
	private Collider m_carCollider;

	public bool m_debugSaveCarData = false;
	
	/// <summary>
	/// Car type passed to the car data's initialisation.
	/// </summary>
	private CarManager.car_type m_carType;
	
	/// <summary>
	/// Step length and its inverse, refreshed by FixTimeScale during each FixedUpdate; the speed
	/// clamp at the top of FixedUpdate still sees the previous step's value.
	/// </summary>
	private float deltaTime;
	private float invDeltaTime;
	
	/// <summary>
	/// Steering input in -1..1, written by GetInput unless auto-drive input is on.
	/// </summary>
	public float steer;
	private float previousSteer;
	/// <summary>
	/// Throttle in -1..1, where negative values mean braking; ApplyControls flips the sign while
	/// reverse is engaged.
	/// </summary>
	public float throttle;
	/// <summary>
	/// Read by friction and gear code; ApplyControls also forces it on when nearly stopped with no
	/// throttle or in neutral.
	/// </summary>
	public bool handbrake;
	
	/// <summary>
	/// Stops the handbrake sound repeating while the handbrake stays held.
	/// </summary>
	private bool handbrakePlayed;
	
	/// <summary>
	/// Highest wheel revolutions per second allowed by the current gear, set on each gear change as
	/// maxRevs / 60 * inverse gear ratio; 6000 / 60 * 0.25 gives 25.
	/// </summary>
	private float m_maxWheelRPM;
	/// <summary>
	/// Stored squared so it can be compared with sqrMagnitude: 150 * 150 = 22500, meaning a speed
	/// limit of 150 m/s.
	/// </summary>
	private static float m_maxVelocity = 150.0f * 150.0f;
	/// <summary>
	/// The Rigidbody found on this object or its nearest ancestor in initialise.
	/// </summary>
	private Rigidbody body;
	/// <summary>
	/// Position at the end of the last FixedUpdate; used for distance driven and for snapping back
	/// when the speed clamp fires.
	/// </summary>
	private Vector3 m_previousPosition;
	/// <summary>
	/// Car-local point of the strongest contact in the last collision, where the impact effect is
	/// placed.
	/// </summary>
	private Vector3 m_localCollisionPosiion;
	/// <summary>
	/// Accumulates while airborne or while pushing the pedal below 1 m/s; ResetCar clears it and
	/// m_stuck.
	/// </summary>
	private float m_stuckTimer;
	public bool m_stuck;
	/// <summary>
	/// True while the last computed speed is under 5 mph.
	/// </summary>
	public bool m_slow;
	
	/// <summary>
	/// Damage model consulted for power, grip, drag, downforce, brakes, gear delay and wobble, and
	/// updated from suspension, slip, distance and collisions.
	/// </summary>
	public Damage m_damage;
	
	/// <summary>
	/// When true, GetInput leaves steer, throttle and handbrake as they are instead of reading the
	/// input system.
	/// </summary>
	private bool m_useAutoDriveInput;
	
	/// <summary>
	/// Remaining and starting clutch slip time; their ratio, raised to the power 0.25, sets how
	/// much of the gap between engine revs and wheel revs is kept while slipping.
	/// </summary>
	private float m_clutchDelay;
	private float m_initialClutchDelay;
	/// <summary>
	/// Set during FeedbackOnEngine and read by DetermineEnginePower in the next step to trim power
	/// while slipping; it is reset to zero at the start of every FeedbackOnEngine.
	/// </summary>
	private float m_clutchSlipFactor;
	/// <summary>
	/// Direction of the last shift; an upshift slips while wheel revs are below engine revs, and a
	/// downshift while they are above.
	/// </summary>
	private bool m_lastGearChangeUp;
	
	/// <summary>
	/// Material of the last loud impact, used by LateUpdate to pick the impact effect.
	/// </summary>
	private PhysicMaterialType impactMaterialType;
	/// <summary>
	/// Half-size of the car's collision bounds, read once in initialise; CalculateCollisionFace
	/// divides by each component, so they must be non-zero.
	/// </summary>
	private Vector3 extents;
	
	/// <summary>
	/// When true with a non-digital input profile, GetInput squares the analogue steering input
	/// while keeping its sign.
	/// </summary>
	public bool m_SolroniaEnableProportionalSteering;
	
	// Delegates for trigger
	public delegate void OnTrigger(Collider other);
	/// <summary>
	/// Called from OnTriggerEnter for triggers that are not on the Triggers layer.
	/// </summary>
	public OnTrigger m_OnTrigger;
	
	/// <summary>
	/// Initialise the specified car.
	/// </summary>
	/// <param name='carType'>
	/// Car type.
	/// </param>
	public void initialise( CarManager.car_type carType )
	{
	    // This game has no snow tracks, so the range is empty and the reduction never applies.
	    if( (GameManager.GetGlobalTrackId() > TrackManager.track_type.TRACK_INVALID ) && ( GameManager.GetGlobalTrackId() <= TrackManager.track_type.TRACK_INVALID ) )
	    {
	        ANGULAR_VEL_REDUCTION = 0.16f;
	    }
	
	    // Must be called before the first FixedUpdate; it sets up the rigidbody, car data,
	    // suspension and collider extents in an order where later steps read the results of
	    // earlier ones.
	    m_carType = carType;
		// Walks up the hierarchy from this object until a Rigidbody is found; if no ancestor has
		// one, body ends up null.
		Transform bodyTransform = this.transform;
		body = bodyTransform.rigidbody;
		while( bodyTransform != null && bodyTransform.rigidbody == null)
		{
			bodyTransform = bodyTransform.parent;
			if(bodyTransform!= null)
			{
				body = bodyTransform.rigidbody;
			}
		}
		
		engineUnderLoad = false;
		
        // Gravity is turned off because applyGravityAndDrag adds it as a force scaled by
        // car.gravityFactor and by the extra in-air factor.
        body.useGravity = false;

        body.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
        
        // Setup the car variables
        car.InitialiseCar( m_carType, transform.position );
		
		// Setup the rigidbody with the relevant cars
		body.centerOfMass = car.centreOfMass;
		// Mass and centre of mass must be set before the inertia fallback and
		// initialiseSuspensionStrengths, which both read them.
		body.mass = car.bodyMass;
		
		// A configured tensor with magnitude under 1 is treated as unset and rebuilt from the
		// collider bounds as |mass * gravityFactor| / 12 times sums of squared sizes. Example:
		// mass 1000, factor 1 and bounds 2 x 1.5 x 4 give 83.33 per unit, so x = 83.33 * (4 +
		// 2.25) = 520.8.
		if(car.inertiaTensor.magnitude < 1f)
		{
			car.inertiaTensor = Vector3.zero;
			float testingValue = Mathf.Abs( body.mass * car.gravityFactor );
			testingValue /= 12f;
			
			car.inertiaTensor.x = testingValue * (body.collider.bounds.size.x * body.collider.bounds.size.x + 
				body.collider.bounds.size.y * body.collider.bounds.size.y);
				
			car.inertiaTensor.y = testingValue * (body.collider.bounds.size.x * body.collider.bounds.size.x + 
				body.collider.bounds.size.z * body.collider.bounds.size.z);
				
			car.inertiaTensor.z = testingValue * (body.collider.bounds.size.z * body.collider.bounds.size.z + 
				body.collider.bounds.size.y * body.collider.bounds.size.y);
		}
		
		// FixedUpdate writes this tensor back whenever the body's tensor differs, so changes
		// belong in car.inertiaTensor.
		body.inertiaTensor = car.inertiaTensor;
		
		// Needs the body's mass, centre of mass and inertia tensor already set, because the
		// suspension strengths are derived from them.
		initialiseSuspensionStrengths();
		
		m_CurrentWheelOffset = new float[car.numberOfWheels];
		m_TargetWheelOffset = new float[car.numberOfWheels];
		
		// Only the z offset is set, so losing the spoiler later moves the centre of mass 0.25
		// units forward in local space.
		m_CentreOfMassOffsetForDamagedSpoiler.z = 0.25f;

		m_AudioCollisionEventName = new string[m_AudioMaxNumOfEvents];
		m_AudioCollisionEventVolume = new float[m_AudioMaxNumOfEvents];
		m_AudioCollisionEventDelay = new float[m_AudioMaxNumOfEvents];
		
		m_suspensionForceVectors = new Vector3[car.numberOfWheels];
		
		// Takes the first collider whose GameObject name contains "collision", then the first
		// collider on or under that object; the car's hierarchy must contain such an object for
		// the extents read below.
		foreach(Component possibleCollision in GetComponentsInChildren(typeof(Collider), true))
		{
			GameObject possibleCollisionGameObject = possibleCollision.gameObject;
			if(possibleCollisionGameObject.name.Contains("collision"))
			{
				m_carCollider = (Collider)possibleCollisionGameObject.GetComponentsInChildren(typeof(Collider), true)[0];
				break;
			}
			
		}
		
		// The bounds are read while the object is active; the object is always left inactive
		// afterwards, whatever state it was in before.
		gameObject.SetActive(true);
		extents = m_carCollider.bounds.extents;
		gameObject.SetActive(false);
		
		// These things are calculated once and don't need to be done relative to framerate each time.
		WHEEL_INERTIA = 0.5f * WHEEL_MASS * car.wheelRadius * car.wheelRadius * 2f;
		WHEEL_INERTIA_INV = 1.0f / WHEEL_INERTIA;

		// Airborne wheels use ten times the ground inertia, so free-spinning wheels change speed
		// ten times more slowly per unit of torque.
		WHEEL_INERTIA_AIR = WHEEL_INERTIA * 10.0f;
		WHEEL_INERTIA_AIR_INV = 1.0f / WHEEL_INERTIA_AIR;

		ENGINE_INERTIA_INV = 100.0f;

		// Scales MAX_SLOW_DOWN in place, so each call to initialise multiplies it by
		// maximumEnginePower again.
		MAX_SLOW_DOWN *= car.maximumEnginePower;
		
		// Guards against tiny or zero rates, which would make the pedal counters in ApplyControls
		// take far too long to move.
		if( DROP_OFF_TIME_BASE < 0.1f )
		{
			DROP_OFF_TIME_BASE = 1.25f;
		}

		if( BRAKE_ON_TIME_BASE < 0.1f )
		{
			BRAKE_ON_TIME_BASE = 1.25f;
		}
		
		handbrakePlayed = false;
		
		if ( debugSurfaceType > Surfaces.NO_OF_SURFACES )
		{
			debugSurfaceType = Surfaces.NO_OF_SURFACES;
		}
	}
	
	/// <summary>
	/// Resizes the stored per-surface table when its length no longer matches 22 values times the
	/// current surface count, carrying old values across, then sets up particle systems and
	/// per-wheel emitter positions.
	/// </summary>
	public void initialiseParticleEffects(ref ParticleEffectManager particleEffectsManager)
	{
		// For example, 10 surfaces would need 220 entries.
		int totalParticleEmissionModifiers = numberOfParticleParameters * (int)Surfaces.NO_OF_SURFACES;
		
		if ( m_perSurfaceParticleEmissionModifiers == null || m_perSurfaceParticleEmissionModifiers.Length != totalParticleEmissionModifiers )
		{
			float[] oldParticleEmissionModifiers = null;
			// Keeps a copy of the old values so they can be remapped into the resized table.
			if ( m_perSurfaceParticleEmissionModifiers != null && m_perSurfaceParticleEmissionModifiers.Length != 0 )
			{
				oldParticleEmissionModifiers = new float[m_perSurfaceParticleEmissionModifiers.Length];
				for ( int i=0; i<m_perSurfaceParticleEmissionModifiers.Length; ++i)
				{
					oldParticleEmissionModifiers[i] = m_perSurfaceParticleEmissionModifiers[i];
				}
			}
			
			// Overwrite the variable with the new values
			m_perSurfaceParticleEmissionModifiers = new float[totalParticleEmissionModifiers];

			// Two migrations: a table sized for the old surface enum is remapped by matching enum
			// names, and any other length is copied block by block with zero padding.
			if ( oldParticleEmissionModifiers != null )
			{
				int numParameters = m_perSurfaceParticleEmissionModifiers.Length / (int)Surfaces.NO_OF_SURFACES;
				// Each old surface's 22-value block is copied to the slot of the new surface whose
				// enum name is the same string, so surfaces whose names match keep their tuning
				// when the enum is reordered.
				if ( oldParticleEmissionModifiers.Length / numParameters == (int)OldSurfaces.NO_OF_SURFACES )
				{

					for ( int o=0; o<(int)OldSurfaces.NO_OF_SURFACES; ++o )
					{
						for ( int n=0; n<numParameters; ++n )
						{
							if (((OldSurfaces)o).ToString() == ((Surfaces)n).ToString())
							{
								for ( int p=0; p<numParameters; ++p )
								{
									int newCar = (n*numParameters) + p;
									int oldCar = (o*numParameters) + p;
									m_perSurfaceParticleEmissionModifiers[newCar] = oldParticleEmissionModifiers[oldCar];
								}
								break;
							}
						}
					}
				}
				else
				{
					// Treats the old table as having the current surface count and fewer values
					// per surface; each new 22-value block takes the old block in order and the
					// rest stay zero. Example: with 20 old values per surface, entries 20 and 21
					// of every block become 0.
					int numberInOldSurface = oldParticleEmissionModifiers.Length / (int)Surfaces.NO_OF_SURFACES;
					
					int newModifierIndex = 0;
					int oldModifierIndex = 0;
					for ( int n=0; n<(int)Surfaces.NO_OF_SURFACES; ++n )
					{
						for ( int p=0; p<numParameters; ++p )
						{
							if ( p < numberInOldSurface )
							{
								m_perSurfaceParticleEmissionModifiers[newModifierIndex] = oldParticleEmissionModifiers[oldModifierIndex];
								++oldModifierIndex;
							}
							++newModifierIndex;
						}
					}
				}
			}
		}
		
		// The car data sets up its own particle effects before emitter positions are attached to
		// each wheel's transform.
		car.initialiseParticleEffects(ref particleEffectsManager);
		
		for( int wheel=0; wheel<car.numberOfWheels; wheel++)
		{
			car.initialiseParticlePosition(wheel, wheels[wheel].transform);
		}
		
		// Loads surface 0's values so the VFX fields hold valid numbers before the first physics
		// step.
		getParticleAttributes(0);
		
		// One detonation effect per exhaust position, loaded from Resources and parented to the
		// car at that local position; LateUpdate plays index 1 for the secondary exhaust, so that
		// needs at least two positions.
		m_exhaustDetonationVFX = new ParticleSystem[car.exhaustPositionsLS.Length];
		for(int exhaust=0; exhaust<m_exhaustDetonationVFX.Length; exhaust++)
		{
			GameObject exhaustExplosionParticle = Instantiate(Resources.Load("Prefabs/Race/ParticleData/Exhaust_Detonation")) as GameObject;
			m_exhaustDetonationVFX[exhaust] = exhaustExplosionParticle.GetComponent(typeof(ParticleSystem)) as ParticleSystem;
			m_exhaustDetonationVFX[exhaust].transform.parent = transform;
			m_exhaustDetonationVFX[exhaust].transform.localPosition = car.exhaustPositionsLS[exhaust];
		}
	}
	
	/// <summary>
	/// Copies the 22-value block for one surface into the VFX fields, in the same order
	/// setParticleAttributes writes them.
	/// </summary>
	private void getParticleAttributes( int surfaceType )
	{
		// Out-of-range indices, such as NO_OF_SURFACES for a wheel with no surface, fall back to
		// surface 0.
		if ( surfaceType >= (int)Surfaces.NO_OF_SURFACES )
		{
			surfaceType = 0;
		}
		
		// Always reloads when no debug surface is selected; with one selected, reloads only when
		// it differs from prevDebugSurfaceType.
		if( (debugSurfaceType == Surfaces.NO_OF_SURFACES) || (debugSurfaceType != prevDebugSurfaceType) )
		{
			// Block start is 22 * surface; surface 3 reads entries 66 to 87.
			int particleSurfaceOffset = numberOfParticleParameters * surfaceType;

			VfxParentMinSpeedForEmission 			= m_perSurfaceParticleEmissionModifiers[particleSurfaceOffset];
			particleSurfaceOffset++;
			
			VfxParentSpeedForFullEmission 			= m_perSurfaceParticleEmissionModifiers[particleSurfaceOffset];
			particleSurfaceOffset++;
			
			VfxParentScaleAtFullSpeed				= m_perSurfaceParticleEmissionModifiers[particleSurfaceOffset];
			particleSurfaceOffset++;
			
			VfxParentMinSpinSpeedForEmission		= m_perSurfaceParticleEmissionModifiers[particleSurfaceOffset];
			particleSurfaceOffset++;
			
			VfxParentSpinSpeedForFullEmission		= m_perSurfaceParticleEmissionModifiers[particleSurfaceOffset];
			particleSurfaceOffset++;
			
			VfxParentScaleAtFullSpin				= m_perSurfaceParticleEmissionModifiers[particleSurfaceOffset];
			particleSurfaceOffset++;
			
			VfxParentMinSlideSpeedForEmission	 	= m_perSurfaceParticleEmissionModifiers[particleSurfaceOffset];
			particleSurfaceOffset++;
			
			VfxParentSlideSpeedForFullEmission		= m_perSurfaceParticleEmissionModifiers[particleSurfaceOffset];
			particleSurfaceOffset++;
			
			VfxParentScaleAtFullSlide				= m_perSurfaceParticleEmissionModifiers[particleSurfaceOffset];
			particleSurfaceOffset++;
			
			VfxChildMinSpeedForEmission 			= m_perSurfaceParticleEmissionModifiers[particleSurfaceOffset];
			particleSurfaceOffset++;
			
			VfxChildSpeedForFullEmission 			= m_perSurfaceParticleEmissionModifiers[particleSurfaceOffset];
			particleSurfaceOffset++;
			
			VfxChildScaleAtFullSpeed				= m_perSurfaceParticleEmissionModifiers[particleSurfaceOffset];
			particleSurfaceOffset++;
			
			VfxChildMinSpinSpeedForEmission			= m_perSurfaceParticleEmissionModifiers[particleSurfaceOffset];
			particleSurfaceOffset++;
			
			VfxChildSpinSpeedForFullEmission		= m_perSurfaceParticleEmissionModifiers[particleSurfaceOffset];
			particleSurfaceOffset++;
			
			VfxChildScaleAtFullSpin					= m_perSurfaceParticleEmissionModifiers[particleSurfaceOffset];
			particleSurfaceOffset++;
			
			VfxChildMinSlideSpeedForEmission	 	= m_perSurfaceParticleEmissionModifiers[particleSurfaceOffset];
			particleSurfaceOffset++;
			
			VfxChildSlideSpeedForFullEmission		= m_perSurfaceParticleEmissionModifiers[particleSurfaceOffset];
			particleSurfaceOffset++;
			
			VfxChildScaleAtFullSlide				= m_perSurfaceParticleEmissionModifiers[particleSurfaceOffset];
			particleSurfaceOffset++;
			
			VfxParentLocalSpaceVelocityBlend		= m_perSurfaceParticleEmissionModifiers[particleSurfaceOffset];
			particleSurfaceOffset++;
			
			VfxChildLocalSpaceVelocityBlend			= m_perSurfaceParticleEmissionModifiers[particleSurfaceOffset];
			particleSurfaceOffset++;
		
			VfxParentLocalSpaceVelocityBlendSpeed	= m_perSurfaceParticleEmissionModifiers[particleSurfaceOffset];
			particleSurfaceOffset++;
			
			VfxChildLocalSpaceVelocityBlendSpeed	= m_perSurfaceParticleEmissionModifiers[particleSurfaceOffset];
		}
		
		
	}
	
	/// <summary>
	/// Writes the current VFX fields back into the surface's block, the inverse of
	/// getParticleAttributes; indices at or beyond NO_OF_SURFACES are ignored.
	/// </summary>
	private void setParticleAttributes( int surfaceType )
	{
		int particleSurfaceOffset = numberOfParticleParameters * surfaceType;
		
		if ( surfaceType >= (int)Surfaces.NO_OF_SURFACES )
		{
			return;
		}
			
		m_perSurfaceParticleEmissionModifiers[particleSurfaceOffset] 		= VfxParentMinSpeedForEmission;
		particleSurfaceOffset++;
		
		m_perSurfaceParticleEmissionModifiers[particleSurfaceOffset] 		= VfxParentSpeedForFullEmission;
		particleSurfaceOffset++;
		
		m_perSurfaceParticleEmissionModifiers[particleSurfaceOffset] 		= VfxParentScaleAtFullSpeed;
		particleSurfaceOffset++;
		
		m_perSurfaceParticleEmissionModifiers[particleSurfaceOffset]		= VfxParentMinSpinSpeedForEmission;
		particleSurfaceOffset++;
		
		m_perSurfaceParticleEmissionModifiers[particleSurfaceOffset]		= VfxParentSpinSpeedForFullEmission;
		particleSurfaceOffset++;
		
		m_perSurfaceParticleEmissionModifiers[particleSurfaceOffset]		= VfxParentScaleAtFullSpin;
		particleSurfaceOffset++;
		
		m_perSurfaceParticleEmissionModifiers[particleSurfaceOffset] 		= VfxParentMinSlideSpeedForEmission;
		particleSurfaceOffset++;
		
		m_perSurfaceParticleEmissionModifiers[particleSurfaceOffset] 		= VfxParentSlideSpeedForFullEmission;
		particleSurfaceOffset++;
		
		m_perSurfaceParticleEmissionModifiers[particleSurfaceOffset] 		= VfxParentScaleAtFullSlide;
		particleSurfaceOffset++;
		
		m_perSurfaceParticleEmissionModifiers[particleSurfaceOffset] 		= VfxChildMinSpeedForEmission;
		particleSurfaceOffset++;
		
		m_perSurfaceParticleEmissionModifiers[particleSurfaceOffset] 		= VfxChildSpeedForFullEmission;
		particleSurfaceOffset++;
		
		m_perSurfaceParticleEmissionModifiers[particleSurfaceOffset] 		= VfxChildScaleAtFullSpeed;
		particleSurfaceOffset++;
		
		m_perSurfaceParticleEmissionModifiers[particleSurfaceOffset]		= VfxChildMinSpinSpeedForEmission;
		particleSurfaceOffset++;
		
		m_perSurfaceParticleEmissionModifiers[particleSurfaceOffset]		= VfxChildSpinSpeedForFullEmission;
		particleSurfaceOffset++;
		
		m_perSurfaceParticleEmissionModifiers[particleSurfaceOffset]		= VfxChildScaleAtFullSpin;
		particleSurfaceOffset++;
		
		m_perSurfaceParticleEmissionModifiers[particleSurfaceOffset] 		= VfxChildMinSlideSpeedForEmission;
		particleSurfaceOffset++;
		
		m_perSurfaceParticleEmissionModifiers[particleSurfaceOffset] 		= VfxChildSlideSpeedForFullEmission;
		particleSurfaceOffset++;
		
		m_perSurfaceParticleEmissionModifiers[particleSurfaceOffset] 		= VfxChildScaleAtFullSlide;
		particleSurfaceOffset++;
		
		m_perSurfaceParticleEmissionModifiers[particleSurfaceOffset]		= VfxParentLocalSpaceVelocityBlend;
		particleSurfaceOffset++;
		
		m_perSurfaceParticleEmissionModifiers[particleSurfaceOffset]		= VfxChildLocalSpaceVelocityBlend;
		particleSurfaceOffset++;
		
		m_perSurfaceParticleEmissionModifiers[particleSurfaceOffset]		= VfxParentLocalSpaceVelocityBlendSpeed;
		particleSurfaceOffset++;
		
		m_perSurfaceParticleEmissionModifiers[particleSurfaceOffset]		= VfxChildLocalSpaceVelocityBlendSpeed;
	}
	

    /// <summary>
    /// Thin arithmetic wrappers; none of them guards against division by zero.
    /// </summary>
    private float CMDIV_CONST(float param1, float param2)
    {
        return param1 / param2;
    }

    private float CMDIV(float param1, float param2)
    {
        return param1 / param2;
    }

    private float CMMUL(float param1, float param2)
    {
        return param1 * param2;
    }

    private float CMSUB(float param1, float param2)
    {
        return (param1 - param2);
    }

    private float CMADD(float param1, float param2)
    {
        return (param1 + param2);
    }

	// Functions from Copra.cpp
    private void CmVector3Set(ref Vector3 vector, float x, float y, float z)
    {
        vector.Set(x, y, z);
    }

    private float CmVector3Dot(Vector3 vec1, Vector3 vec2)
    {
        return (Vector3.Dot(vec1, vec2));
    }

    private float CmVector3Dot(ref Vector3 vec1, ref Vector3 vec2)
    {
        return (Vector3.Dot(vec1, vec2));
    }

    private void CmVector3Scale(ref Vector3 result, Vector3 vector, float scale)
    {
        result = vector * scale;
    }

    private void CmVector3Scale(ref Vector3 result, ref Vector3 vector, float scale)
    {
        result = vector * scale;
    }

    private void CmVector3Add(ref Vector3 result, ref Vector3 vector1, ref Vector3 vector2)
    {
        result = (vector1 + vector2);
    }

    /// <summary>
    /// Returns the length before normalising, so callers can use zero as a sign of a degenerate
    /// direction.
    /// </summary>
    private float CmVector3Normalise(ref Vector3 result, ref Vector3 vector)
    {
    	float norm = vector.magnitude;
        result = vector;
        result.Normalize();
        return (norm);
    }

    /// <summary>
    /// Multiplies by the transpose of the 3x3 part (reading down columns); with CmAxisRotateMatrix
    /// about up, forward (0,0,1) becomes (sin a, 0, cos a), so a = 0.2 rad gives about (0.199, 0,
    /// 0.980).
    /// </summary>
    private bool CmApplyMatrixToVector(ref Vector3 dest, ref Vector3 source, ref Matrix4x4 transMatrix)
    {
        dest.x = (transMatrix.m00 * source.x) + (transMatrix.m10 * source.y) + (transMatrix.m20 * source.z);
        dest.y = (transMatrix.m01 * source.x) + (transMatrix.m11 * source.y) + (transMatrix.m21 * source.z);
        dest.z = (transMatrix.m02 * source.x) + (transMatrix.m12 * source.y) + (transMatrix.m22 * source.z);
        return (true);
    }

    private void CmVector3Scale(ref Vector3 result, ref Vector3 vector1, ref Vector3 vector2)
    {
        result = vector1 + vector2;
    }

    private void CmVector3InvScale(ref Vector3 result, ref Vector3 vector, float scale)
    {
        result = vector / scale;
    }

    private void CmVector3Sub(ref Vector3 result, ref Vector3 vector1, ref Vector3 vector2)
    {
        result = vector1 - vector2;
    }

    private void CmVector3Cross(ref Vector3 result, ref Vector3 vector1, ref Vector3 vector2)
    {
        result = Vector3.Cross(vector1, vector2);
    }

    private float CmVector3Magnitude(ref Vector3 vector)
    {
        return vector.magnitude;
    }

    private void CmVector3Neg(ref Vector3 result, ref Vector3 vector)
    {
        result = -vector;
    }

    /// <summary>
    /// Multiplies by the 3x3 part row by row and ignores translation.
    /// </summary>
    private void CmApplyTransMatrixToVector(ref Vector3 dest, ref Vector3 source, Matrix4x4 transMatrix)
    {
        dest.x = (transMatrix.m00 * source.x) + (transMatrix.m01 * source.y) + (transMatrix.m02 * source.z);
        dest.y = (transMatrix.m10 * source.x) + (transMatrix.m11 * source.y) + (transMatrix.m12 * source.z);
        dest.z = (transMatrix.m20 * source.x) + (transMatrix.m21 * source.y) + (transMatrix.m22 * source.z);
    }

    /// <summary>
    /// Builds an axis-angle rotation for the negated angle; the axis is expected to be unit length.
    /// </summary>
    private void CmAxisRotateMatrix(ref Matrix4x4 m, Vector3 axis, float angle)
    {
        angle = -angle;
        float siA = Mathf.Sin(angle);
        float coA = Mathf.Cos(angle);
        float t = 1 - coA;
        float tXX = axis.x * axis.x;
        float tYY = axis.y * axis.y;
        float tZZ = axis.z * axis.z;

        float tXY = axis.x * axis.y * t;
        float tXZ = axis.x * axis.z * t;
        float tYZ = axis.z * axis.y * t;

        m.m00 = tXX + coA * (1 - tXX);
        m.m01 = tXY - axis.z * siA;
        m.m02 = tXZ + axis.y * siA;
        m.m03 = 0f;

        m.m10 = tXY + axis.z * siA;
        m.m11 = tYY + coA * (1 - tYY);
        m.m12 = tYZ - axis.x * siA;
        m.m13 = 0f;

        m.m20 = tXZ - axis.y * siA;
        m.m21 = tXZ + axis.x * siA;
        m.m22 = tZZ + coA * (1 - tZZ);
        m.m23 = 0f;

        m.m30 = 0f;
        m.m31 = 0f;
        m.m32 = 0f;
        m.m33 = 1f;
    }

    private void CmCopyVectorToMatrixVector(ref Vector3 dest, ref Vector3 source)
    {
        dest = source;
    }

    /// <summary>
    /// 57.29578 is 180 / pi, converting radians to degrees.
    /// </summary>
    private float CMRAD2ANGLE(float rad)
    {
        return rad * 57.29578f;
    }

    private float CMSQRT(float value)
    {
        return Mathf.Sqrt(value);
    }

    private float CMSQR(float value)
    {
        return value * value;
    }
    // end Copra.cpp functions
    
    private float DetermineEnginePower()
    {
		// Above 90 percent of the rev limit, power tapers by 2 percent per percent of revs: at 95
		// percent, (0.05 * 10 * 0.2) = 0.1 gives 0.9, and at 100 percent it gives 0.8.
		float powerDiff = car.engineRevs * car.revLimitInv;
		float brakingBasedOnRevLimit;
		if ( powerDiff > 0.9f )
		{
			powerDiff -= 0.9f;
			powerDiff *= 10f;
			powerDiff *= 0.2f;
			
			brakingBasedOnRevLimit = 1f - powerDiff;
		}
		else
		{
			brakingBasedOnRevLimit = 1f;
		}
		
		// While the clutch slips, power falls to between 75 and 100 percent; a slip factor of 0.4
		// gives 0.75 + 0.6 * 0.25 = 0.9, and a slip of 1 or more gives 0.75.
		if (m_clutchSlipFactor > 0f && !idle )
		{
			float amountOfClutch = m_clutchSlipFactor;
			amountOfClutch = 0.75f + Mathf.Max( 0f, 1f - amountOfClutch ) * 0.25f;
			
			brakingBasedOnRevLimit *= amountOfClutch;
		}

        return (car.acceleratorPedal * brakingBasedOnRevLimit * ( 1f - m_damage.GetEnginePowerLossReductionFactor() ));
        
    }

    /// <summary>
    /// Maps a strength of 0..1 onto brake shoes from 0.2 to 1.4.
    /// </summary>
    private void SetBrakeStrength(float cmvStrength)
    {
        car.brakeshoes = 0.2f + 1.2f * cmvStrength;
    }

    private void SetPowerRatio(float cmvRatio)
    {
        car.frontRearPowerRatio = cmvRatio;
    }

    /// <summary>
    /// Maps a magnitude onto steering sensitivities; 1 gives 1.4 digital and 0.09 and 0.3 analogue.
    /// </summary>
    private void SetSteeringSensitivity(float cmvMag)
    {
        car.cmvDigitalSteerSens = 0.8f * cmvMag + 0.6f;
        car.cmvAnalogueSteerSens[0] = 0.04f * cmvMag + 0.05f;
        car.cmvAnalogueSteerSens[1] = 0.2f * cmvMag + 0.1f;
    }
    
    /// <summary>
    /// Adds yaw damping, heading-following torque and a sideways push on the front wheels while
    /// grounded, upright and moving faster than 1 m/s; its torque goes into car.extraTorque and its
    /// push into the front friction forces, both consumed by UpdatePositionAndRotation.
    /// </summary>
    private void PowerSlide()
    {
        float speedmag, reactTime, diff, speedmg;
        Vector3 velDir = Vector3.zero;
        Vector3 slideDir = Vector3.zero;
        Vector3 cross = Vector3.zero;
        Vector3 speedvec;

		// Below 0.02 m/s the body's velocity is snapped to zero so the car does not creep.
		if( Mathf.Abs(car.cmvSpeed) < 0.02f )
		{
			body.velocity = Vector3.zero;
		}
		
        if (!idle && (car.nWheelsOnGround > 0) && car.boWheelOrBody && Mathf.Abs(car.cmvSpeed) > 1)
        {
		
            if (LATERAL_SLIDE_DAMPING > 0f)
            {
                // Cross(forward, up) points to the car's left, so only velocity along that side
                // above the threshold is reduced, by LATERAL_SLIDE_DAMPING of it.
                Vector3 right = Vector3.Cross(transform.forward,Vector3.up);
                float check = Vector3.Dot(body.velocity,right);
                if (check > MINIMUM_SLIDE_SPEED_FOR_DAMPING)
                {
                    check *= LATERAL_SLIDE_DAMPING;
                    right *= check;
                    body.velocity -= right;
                }
            }

            // 1 / (invDeltaTime * 0.04) is deltaTime / 0.04, which scales the per-step constants
            // to the step length; at 0.02 s it is 0.5.
            float calcThing = 1f / (invDeltaTime * 0.04f);
            float angAmt = CMMUL(ANGULAR_VEL_REDUCTION, calcThing);

            float mvAmt = CMMUL(SLIDE_MOVE_DAMPING, calcThing);

            // Local yaw rate times 1000, times the damping fraction, gives the yaw to remove; the
            // angular impulse is that amount / 1000 times the yaw inertia per step. Example: 1
            // rad/s with angAmt 0.062 gives 0.062 * inertia.y / deltaTime.
            Vector3 computedAngle = transform.InverseTransformDirection( body.angularVelocity );            
            cross.y = computedAngle.y * 1000f;
            speedmag = cross.y * angAmt;
            cross.y = cross.y - speedmag;
            Vector3 angImp = Vector3.zero;
            angImp.y = Mathf.Abs(speedmag * 0.001f * body.inertiaTensor.y);
            angImp.y *= invDeltaTime;

			// With digital input, yaw damping doubles while steering is being released, so the car
			// straightens faster.
			if( InputSystem.GetOptionsInputProfile() == OptionsInputProfile.Digital && Mathf.Abs( steer ) < Mathf.Abs( previousSteer ) )
			{
				angImp *= 2f;
			}			

            // Flips the impulse to oppose the current world yaw direction.
            if (body.angularVelocity.y > 0f)
            {
                angImp *= -1f;
            }

            Vector3 finAngImp = angImp;

            // The target heading is the front wheel direction (sin angle, 0, cos angle) in car
            // space, or zero when nearly stopped.
            if (Mathf.Abs( car.cmvSpeed) < MIN_SPEED_FOR_NO_TURN)
            {
                CmVector3Set(ref slideDir, 0f, 0f, 0f);
            }
            else
            {
                CmVector3Set(ref slideDir, Mathf.Sin(car.frontWheelAngle), 0f, Mathf.Cos(car.frontWheelAngle));
            }
            velDir = transform.TransformDirection(slideDir);        

            // When moving backwards the wheel heading is subtracted, so the target heading follows
            // the direction of travel.
            diff = CmVector3Dot( body.velocity, transform.forward );

            if ( diff >= 0 )
            {
                CmVector3Scale(ref velDir, velDir, CMMUL(car.cmvSpeed, SLIDE_SPEED_MULTIPLIER * deltaTime));
            }
            else
            {
                CmVector3Scale(ref velDir, velDir, -CMMUL(car.cmvSpeed, SLIDE_SPEED_MULTIPLIER * deltaTime));
            }           
		    // Adds the scaled wheel heading to the forward axis; the horizontal difference from
		    // forward is the heading error to correct.
		    slideDir = transform.forward + velDir;
			slideDir.Normalize();
    
			cross = slideDir - transform.forward;
			cross.y = 0f;
			reactTime = 0f;

            // The correction angle atan(x / z) is clamped to plus or minus mvAmt radians per step.
            if (cross.magnitude > 0.001f)
            {
                cross = transform.InverseTransformDirection( cross );
                reactTime = Mathf.Atan( cross.x / cross.z );
                reactTime = Mathf.Clamp( reactTime, -mvAmt, mvAmt );
            }

            // Converts the correction angle into a yaw impulse about up by dividing by the step
            // and multiplying by yaw inertia.
            Vector3 turnDir = Vector3.up;

            if (cross.x > 0f)
            {
                turnDir *= Mathf.Abs(reactTime);
            }
            else
            {
                turnDir *= -Mathf.Abs(reactTime);
            }
            turnDir *= invDeltaTime;
			turnDir *= body.inertiaTensor.y;

            // When damping and correction point the same way, the correction replaces the damping
            // if it is larger; otherwise the two are added.
            if (finAngImp.y * turnDir.y > 0f)
            {
                if (turnDir.y > finAngImp.y)
                {
                    finAngImp = turnDir;
                }
            }
            else
            {
                finAngImp += turnDir;
            }
            
            // Accumulated here and applied, then cleared, later in the same FixedUpdate.
            car.extraTorque += finAngImp;
	
            // Removes the vertical part of the velocity; only horizontal speed enables the
            // sideways push below.
            speedmg = CmVector3Dot( body.velocity, transform.up );
            velDir = transform.up * speedmg;
            velDir = body.velocity - velDir;
            speedmg = CmVector3Magnitude(ref velDir);

            if (speedmg > 0f)
            {
                // Push = MAX_EXTRA_TURN_FORCE * speed * wheelTurnCounter; 30 * 10 m/s * 1 = 300,
                // and with digital input at half steer it becomes 75.
                speedmg = CMMUL(CMMUL(MAX_EXTRA_TURN_FORCE, car.cmvSpeed),car.wheelTurnCounter);

				float calcValue = 1f;
				if( InputSystem.GetOptionsInputProfile() == OptionsInputProfile.Digital )
				{
					calcValue = Mathf.Pow( Mathf.Abs( steer ), steeringPOW );
				}

                speedmg *= calcValue;
                // The push is non-negative here, so it is zero whenever wheelTurnCounter is zero,
                // that is when not steering.
                if ( speedmg > 0)
                {
                    // Takes the sign of the front wheel angle, so the push follows the steering
                    // side.
                    if ( car.frontWheelAngle < 0)
                    {
                        speedmg = -speedmg;
                    }

					if( handbrake == true )
					{
						float turnAmount = MAX_HANDBRAKE_EXTRA_TURN_FORCE / MAX_EXTRA_TURN_FORCE;
						speedmg += speedmg * turnAmount;
					}

					// -Cross(forward, up) is local +x; the push is added to both front wheels'
					// friction forces before they are summed into the body force.
					speedvec = Vector3.Cross( Vector3.forward, Vector3.up );
					speedvec *= speedmg;
					speedvec = -speedvec;

                    CmVector3Add( ref car.frictionForce[0], ref car.frictionForce[0], ref speedvec );
                    CmVector3Add( ref car.frictionForce[1], ref car.frictionForce[1], ref speedvec );               
				}
            }
        }
    }

    /// <summary>
    /// Counts down nIntoFirst, which PutCarIntoFirst sets to 10; the count ends early once a driven
    /// wheel's rotation is no more than 0.1 above four times the car speed.
    /// </summary>
    private void WheelSpin()
    {
        float modif;

        // While nonzero, NewWheelFriction cuts wheel-spin torque reduction to 10 percent.
        if ( car.nIntoFirst != 0 )
        {
            if ( car.frontRearPowerRatio == (float)0)
            {
                modif = CMSUB( CMMUL((float)car.cmvSpeed, (float)4), (float)car.wheelRotation[2]);
            }
            else
            {
                modif = (float)car.cmvSpeed * 4f - (float)car.wheelRotation[0];
            }

            if ( modif > -0.1 )
            {
                car.nIntoFirst = (char)0;
            }
            else
            {
                car.nIntoFirst--;
            }
        }
    }

    /// <summary>
    /// Sets the front drive direction from steering plus the average front wobble offset, and the
    /// front side direction perpendicular to it, both in car space.
    /// </summary>
    private void DetermineFrictionDirections()
    {
        float wheelAngle;
        float wheelOffsetAngle;
        Vector3 angleRadToV = Vector3.zero;
        Matrix4x4 angleMat = Matrix4x4.identity;

		// Below MIN_SPEED_FOR_NO_TURN the wheels are treated as straight.
		if( Mathf.Abs( car.cmvSpeed ) < MIN_SPEED_FOR_NO_TURN )
		{
			wheelAngle = 0;
		}
		else
		{
			wheelAngle = car.frontWheelAngle;
			
			wheelOffsetAngle = ((m_CurrentWheelOffset[0] + m_CurrentWheelOffset[1]) * 0.5f);
			
			wheelAngle = wheelAngle + wheelOffsetAngle;
		}
		
        car.cmv3Direction = Vector3.forward;

        if (wheelAngle == 0f)
        {
            car.DriveFront = car.cmv3Direction;
        }
        else
        {
            // Rotates forward about up; an angle of 0.3 rad gives DriveFront of about (0.296, 0,
            // 0.955).
            CmAxisRotateMatrix(ref angleMat, Vector3.up, wheelAngle);
            CmApplyMatrixToVector(ref angleRadToV, ref car.cmv3Direction, ref angleMat);
            CmVector3Normalise(ref car.DriveFront, ref angleRadToV);
        }
        
        // Cross(DriveFront, up) points to the left of the drive direction, which is (-1, 0, 0) for
        // straight wheels.
        car.FricFront = Vector3.Cross( car.DriveFront, Vector3.up );

    }

	// Function derived from Sim.cpp 
    private void CalculateCentralNormal()
    {
        Vector3 frontLeftPoint = Vector3.zero;
        Vector3 frontRightPoint = Vector3.zero;
        Vector3 rearLeftPoint = Vector3.zero;
        Vector3 rearRightPoint = Vector3.zero;
        Vector3 firstEdge = Vector3.zero;
        Vector3 secondEdge = Vector3.zero;
        Vector3 thirdEdge = Vector3.zero;
        Vector3 fourthEdge = Vector3.zero;
        Vector3 normal = Vector3.zero;
        
        frontLeftPoint.x = wheels[0].lsHardPointPosition.x;
        frontRightPoint.x = wheels[1].lsHardPointPosition.x;
        rearLeftPoint.x = wheels[2].lsHardPointPosition.x;
        rearRightPoint.x = wheels[3].lsHardPointPosition.x;

        frontLeftPoint.y = car.surfaceHeight[0];
        frontRightPoint.y = car.surfaceHeight[1];
        rearLeftPoint.y = car.surfaceHeight[2];
        rearRightPoint.y = car.surfaceHeight[3];

        frontLeftPoint.z = wheels[0].lsHardPointPosition.z;
        frontRightPoint.z = wheels[1].lsHardPointPosition.z;
        rearLeftPoint.z = wheels[2].lsHardPointPosition.z;
        rearRightPoint.z = wheels[3].lsHardPointPosition.z;
		
        CmVector3Sub( ref firstEdge, ref frontRightPoint, ref frontLeftPoint );
        CmVector3Sub( ref secondEdge, ref rearLeftPoint, ref frontLeftPoint );
        CmVector3Cross( ref normal, ref secondEdge, ref firstEdge );
        // Cross-product order can give a downward normal, so each triangle's normal is flipped to
        // point upward before use.
        if ( normal.y < 0.0f )
        {
            CmVector3Neg( ref normal, ref normal );
        }
        
        // On level ground all heights are equal, both triangle normals are (0, 1, 0), and so is
        // the average.
        CmVector3Normalise( ref car.SurfaceNormal, ref normal );

        CmVector3Sub( ref thirdEdge, ref frontRightPoint, ref rearRightPoint );
        CmVector3Sub( ref fourthEdge, ref rearLeftPoint, ref rearRightPoint );
        CmVector3Cross( ref normal, ref fourthEdge, ref thirdEdge );
        if ( normal.y < 0.0f )
        {   
            CmVector3Neg( ref normal, ref normal );
        }
        
        CmVector3Normalise( ref normal, ref normal );
        CmVector3Add( ref normal, ref normal, ref car.SurfaceNormal );
        CmVector3Normalise( ref car.SurfaceNormal, ref normal );
	}

    /// <summary>
    /// Computes per-wheel kinetic and static grip limits from load, downforce, surface and tyre
    /// coefficients and modifiers, then raises any wheel below the mean up to the mean.
    /// </summary>
    private void NormalForces()
    {
        // Shares body mass among the touching points; 3 points on a 1200 kg car gives 400 each.
        int pointsTouching = car.nPointsTouching;

        if ( pointsTouching == 0 )
        {
            car.bodySectionMass = 0.0f;
        }
        else if ( pointsTouching == 4 )
        {
            car.bodySectionMass = CMDIV_CONST(body.mass, 4.0f);
        }
        else if ( pointsTouching == 2 )
        {
            car.bodySectionMass = CMDIV_CONST(body.mass, 2.0f);
        }
        else if ( pointsTouching == 1 )
        {
            car.bodySectionMass = body.mass;
        }
        else
        {
            car.bodySectionMass = CMDIV_CONST(body.mass, pointsTouching);
        }

        float fltA = 0;
        float fltB = 0.0f;
		float tyreDamage = 0f;

        for ( int i = 0; i < car.numberOfWheels; i++ )
        {
			tyreDamage = 1f - m_damage.GetTyreDamage( i );
            // Load is (wheel mass + mass at point) times the normal's upward part times gravity,
            // plus a quarter of the downforce; the rear wheels also take a quarter of the
            // spoiler-loss downforce.
            fltA = car.cmv3Normals[i].y * -Physics.gravity.y;

            fltB = (WHEEL_MASS + car.MassAtPoint[i]) * fltA;

            fltB += m_CurrentDownForce * 0.25f;

            if( i > 1 )
            {
				fltB += m_SpoilerLossDownForce * 0.25f;
            }

            // Load times (surface kinetic coefficient + tyre along coefficient), then times
            // invDeltaTime / 10, which is 5 at 50 Hz. Example: 330 kg * 9.81 * 1.0 * 5 gives about
            // 16187.
            car.LimitK[i] = fltB * (car.FrictionPointInfo[i].cmvFricKTable1 + car.FrictionWheelInfo[i].cmvTyreAlong);

            car.LimitK[i] *= invDeltaTime / 25f * 2.5f;

            car.LimitK[i] *= GROUND_FRICTION_MODIFIER;
            car.LimitK[i] *= car.absoluteGripModifier;
			// The flag chooses whether axle grip modifiers are applied before the mean
			// equalisation (here) or after it (in the second loop).
			if( car.m_TestOldForceEqualising )
			{
				if( i < NO_OF_FRONT_WHEELS )
				{
					car.LimitK[i] *= car.frontAxleGripModifier;
				}
				else
				{
					car.LimitK[i] *= car.rearAxleGripModifier;				
				}
			}
			
			// Tyre damage scales grip down, and negative limits are clamped to zero.
			car.LimitK[i] *= tyreDamage;
			
            car.LimitK[i] = Mathf.Max( 0, car.LimitK[i] );

            // The static limit uses the static coefficient and skips the ground, absolute and axle
            // modifiers.
            car.LimitS[i] = fltB * (car.FrictionPointInfo[i].cmvFricSTable1 + car.FrictionWheelInfo[i].cmvTyreAlong);
            car.LimitS[i] *= invDeltaTime / 25f * 2.5f;

            car.LimitS[i] *= tyreDamage;
            car.LimitS[i] = Mathf.Max( 0, car.LimitS[i] );
        }

        float fricReplace = 1f;
        float meanLimitK = 0f;
        float meanLimitS = 0f;

        for ( int i = 0; i < car.numberOfWheels; i++ )
        {
            meanLimitS += car.LimitS[i];
            meanLimitK += car.LimitK[i];
        }
        
        meanLimitK = meanLimitK / (float)car.numberOfWheels;
        meanLimitS = meanLimitS / (float)car.numberOfWheels;

        // Equalisation only raises limits: values 100, 200, 300 and 400 have mean 250 and become
        // 250, 250, 300 and 400.
        for ( int i = 0; i < car.numberOfWheels; i++ )
        {
            float gripK = meanLimitK - car.LimitK[i];
            float gripS = meanLimitS - car.LimitS[i];

            gripK *= fricReplace;
            gripS *= fricReplace;

            if ( gripK > 0 )
            {
                car.LimitK[i] += gripK;
            }

            if ( gripS > 0 )
            {
                car.LimitS[i] += gripS;
            }
			
			if ( !car.m_TestOldForceEqualising )
			{
				if( i < NO_OF_FRONT_WHEELS )
				{
					car.LimitK[i] *= car.frontAxleGripModifier;
				}
				else
				{
					car.LimitK[i] *= car.rearAxleGripModifier;				
				}
			}
        }
    }

    /// <summary>
    /// Samples the body's velocity at each wheel's world position and stores it in car space, where
    /// the friction code works.
    /// </summary>
    private void CalculatePointVelocities()
    {
        for (int i = 0; i < car.numberOfWheels; i++)
        {
            car.VelocityAtPoint[i] = body.GetPointVelocity(wheels[i].transform.position);
            car.VelocityAtPoint[i] = transform.InverseTransformDirection(car.VelocityAtPoint[i]);
        }
    }

    /// <summary>
    /// While airborne and upright enough, revs changes pitch the car and a roll torque levels it.
    /// </summary>
    private void ControlAirRotation()
    {
        if (car.nWheelsOnGround == 0 && car.boWheelOrBody)
        {
            // Rising revs pitch the car one way and falling revs the other: an increase of 100
            // subtracts 10 from the x torque.
            float deltaRevs = CMSUB(car.engineRevs, car.prevEngineRevs);
            car.extraTorque.x = car.extraTorque.x - 0.1f * (deltaRevs);
          
            // Levelling works only while the up axis leans between roughly 18 and 72 degrees from
            // vertical (up.y between 0.3 and 0.95).
            if (transform.up.y > 0.3f)
            {
                if (transform.up.y < 0.95f)
                {
                    Vector3 localRight = transform.right;
                    localRight.y = 0;
                    localRight.Normalize();
            
                    // The dot product of the horizontal right axis with up measures roll; the
                    // torque is that times mass * deltaTime * IN_AIR_LEVELING_FORCE.
                    deltaRevs = Vector3.Dot(localRight, transform.up);
					        
			        float diff = deltaRevs * body.mass * deltaTime * IN_AIR_LEVELING_FORCE;

                    car.extraTorque.z += diff;
                }
            }
        }
    }

    /// <summary>
    /// Sums the grounded wheels' friction forces and their torques about the centre of mass,
    /// applies the suspension impulses, then applies the total force and torque plus the extra
    /// terms as impulses over one step.
    /// </summary>
    private void UpdatePositionAndRotation()
    {
        Vector3 totalForce = Vector3.zero;
        Vector3 totalTorque = Vector3.zero;
        Vector3 wheelTorque = Vector3.zero;
        Vector3 wheelForce = Vector3.zero;
        
        // Must run before the wheel loop because both add to the friction forces and extraTorque
        // used below.
        PowerSlide();
        ControlAirRotation();

        CmVector3Set(ref totalTorque, 0.0f, 0.0f, 0.0f);
            
        int wheelIndex = car.numberOfWheels;

        // Friction acts at the contact patch, one wheel radius below the wheel centre, relative to
        // the centre of mass.
        Vector3 forceOffset = Vector3.up;
        forceOffset *= -car.wheelRadius;

        while (--wheelIndex >= 0)
        {
            if (car.boWheelOnGround[wheelIndex])
            {
                wheelForce = car.frictionForce[wheelIndex];
                CmVector3Add(ref totalForce, ref totalForce, ref wheelForce);
                
                Vector3 positionOffset = wheels[wheelIndex].transform.localPosition;
				positionOffset += forceOffset;
				positionOffset -= body.centerOfMass;

                wheelTorque = Vector3.Cross(positionOffset, wheelForce);
                CmVector3Add(ref totalTorque, ref totalTorque, ref wheelTorque);
            }

            // Suspension impulses are applied for every wheel, grounded or not, at the world
            // hardpoint.
            body.AddForceAtPosition( m_suspensionForceVectors[wheelIndex], wheels[wheelIndex].getHardpointPosition(), ForceMode.Impulse);
        }

        // Pitch and roll torque from tyre forces are cut to 45 percent, and yaw torque is scaled
        // by yaw inertia over mass.
        totalTorque.x *= 0.45f;
        totalTorque.z *= 0.45f;
        totalTorque.y *= body.inertiaTensor.y / body.mass;

        // Caps yaw torque at 200 * deltaTime * yaw inertia; at 0.02 s with yaw inertia 1500 the
        // cap is 6000.
        const float temp = 200f;
        float limitOnTorque = temp * deltaTime * body.inertiaTensor.y;
        
        if ( totalTorque.y > limitOnTorque )
        {
            totalTorque.y = Mathf.Clamp( totalTorque.y, -limitOnTorque, limitOnTorque );
        }
        else if ( totalTorque.y < -limitOnTorque )
        {
            totalTorque.y = Mathf.Clamp( totalTorque.y, -limitOnTorque, limitOnTorque );
        }
    
        // Forces are accumulated in car space, then turned into world space and multiplied by
        // deltaTime to give one step's impulse.
        Vector3 outForceVector = totalForce;
        CmVector3Add(ref outForceVector, ref outForceVector, ref car.extraForce);
        outForceVector = transform.TransformDirection(outForceVector);
        outForceVector *= deltaTime;
        body.AddForce( outForceVector, ForceMode.Impulse );

        // extraTorque is added after the scaling and cap, so PowerSlide and air-control torque are
        // applied in full.
        totalTorque += car.extraTorque;
        totalTorque = transform.TransformDirection( totalTorque );
        totalTorque *= deltaTime;
        body.AddTorque( totalTorque, ForceMode.Impulse );
    }

    /// <summary>
    /// Decides engine torque for the step, splits it across the wheels by gear and drive ratio,
    /// then runs tyre friction and loose-surface updates.
    /// </summary>
    private void WheelForces()
    {
        float floater, finvalue;

        // During a rev-limiter slowdown the engine gives no torque, and at maxRevs it adds engine
        // braking and over-revving damage.
        if (car.m_slowDownTime > 0)
        {
            car.m_slowDownTime -= deltaTime;
            engineUnderLoad = false;
            car.engineTorque = 0;

            if (car.engineRevs >= car.maxRevs)
            {
                m_damage.IncrementOverrevvingDamage(deltaTime);
                car.engineTorque += -car.engineBrakingValue;
            }
        }
        else if (car.gear != 0 && car.change)
        {
            // While a gear change is in progress, torque comes only from engine braking scaled by
            // revs squared.
            car.engineTorque = CMMUL((float)car.engineBrakingValue, CMMUL((float)car.engineRevs, (float)car.engineRevs));            
        }
        else
        {
            // Normally torque = power - braking * (revs / maxRevs)^2; at 0.8 of 200 power and half
            // of max revs with braking 40, that is 160 - 10 = 150.
            float enginePower = DetermineEnginePower();

            enginePower = CMMUL(enginePower, car.maximumEnginePower);
            float f0, f1;
            
            f0 = CMMUL(car.maxRevs, car.maxRevs);
            floater = CMMUL(car.engineRevs, car.engineRevs) / (float)f0;

            f1 = CMMUL((float)car.engineBrakingValue, floater);
            car.engineTorque = CMSUB(enginePower, f1);
        }

        if (car.gear != 0 && !car.change && !idle)
        {
            // Axle torque = engine torque * gear ratio * wheel radius * 20; each front wheel gets
            // half of that times the front ratio and each rear wheel half the rest. Example: 1000
            // with ratio 0.4 gives 200 per front wheel and 300 per rear wheel.
            floater = CMMUL(car.engineTorque, car.gearRatio[car.gear]);
            floater = CMMUL(floater, car.wheelRadius);
            floater = CMMUL(floater, 20.0f);
            finvalue = CMMUL(floater, car.frontRearPowerRatio) / 2.0f;

            car.wheelTorque[0] = finvalue;
            car.wheelTorque[1] = finvalue;

            finvalue = CMSUB((floater / 2.0f), finvalue);
            
            car.wheelTorque[2] = finvalue;
            car.wheelTorque[3] = finvalue;
        }
        else
        {
            car.wheelTorque[0] = 0f;
            car.wheelTorque[1] = 0f;
            car.wheelTorque[2] = 0f;
            car.wheelTorque[3] = 0f;        
        }

        // Friction needs the wheel torques set above, and the loose-surface update reads the
        // contact speeds friction just wrote.
        NewWheelFriction();
        UpdateLooseSurfaceForCar();
    }

    /// <summary>
    /// Tracks per-wheel loose-surface factors that follow contact speed: they drop at once when
    /// speed falls and ramp up by cmvLooseRamp of the gap when it rises.
    /// </summary>
    private void UpdateLooseSurfaceForCar()
    {
        for (int p = 0; p < car.numberOfWheels; p++)
        {
            // A surface change, an airborne wheel or a car that is not upright resets both factors
            // to zero.
            if ( (car.prevSurfaceUnderPoint[p] != car.surfaceUnderPoint[p]) || !car.boWheelOnGround[p] || !car.boWheelOrBody )
            {
                car.cmvLooseFacAlong[p] = car.cmvLooseFacPerp[p] = 0;
            }
            else
            {
                float absVelocity = Mathf.Abs(car.CPSpeedAlong[p]);
                // Example: factor 2, speed 6 and ramp 0.25 give 2 + 4 * 0.25 = 3.
                float fltB = CMSUB(absVelocity, car.cmvLooseFacAlong[p]);

                if (fltB < 0)
                {
                    car.cmvLooseFacAlong[p] = absVelocity;
                }
                else
                {
                    fltB = CMMUL(fltB, car.FrictionPointInfo[p].cmvLooseRamp);
                    car.cmvLooseFacAlong[p] = CMADD(car.cmvLooseFacAlong[p], fltB);
                }

                absVelocity = Mathf.Abs(car.CPSpeedPerp[p]);
                fltB = CMSUB(absVelocity, car.cmvLooseFacPerp[p]);
                if (fltB < 0)
                {
                    car.cmvLooseFacPerp[p] = absVelocity;
                }
                else
                {
                    fltB = CMMUL(fltB, car.FrictionPointInfo[p].cmvLooseRamp);
                    car.cmvLooseFacPerp[p] = CMADD(car.cmvLooseFacPerp[p], fltB);
                }
            }
        }
    }

    /// <summary>
    /// Updates engine revs from torque, or couples them to wheel-derived revs, with handbrake and
    /// clutch-slip rules, then enforces the idle floor and the rev limiter.
    /// </summary>
    private void FeedbackOnEngine()
    {
        float floater, floater2, floater3;

		// Reset every step; only the clutch branch below sets it, and DetermineEnginePower reads
		// it in the next step.
		m_clutchSlipFactor = 0f;

        if (car.gear != 0 && !car.change)
        {
            // Axle revs are the average wheel rotation times the gear ratio times 60; the rear
            // uses the front value when the handbrake is held and the front is driven.
            floater = CMMUL(car.wheelRotation[0], car.gearRatio[car.gear]);
            floater += CMMUL(car.wheelRotation[1], car.gearRatio[car.gear]);
            floater *= 60.0f;

            if ( handbrake && car.frontRearPowerRatio != 0 )
            {
                floater2 = floater;
            }
            else
            {
                floater2 = CMMUL((float)car.wheelRotation[2], (float)car.gearRatio[car.gear]);
                floater2 += CMMUL(car.wheelRotation[3], car.gearRatio[car.gear]);
                floater2 *= 60.0f;            
            }

            floater = CMDIV_CONST(floater, 2.0f);
            
            floater2 = CMDIV_CONST(floater2, 2.0f);
            
            // Blends rear and front by the power ratio: rear 1200 and front 1000 with ratio 0.25
            // give 1200 - 50 = 1150.
            floater3 = CMADD(floater2, CMMUL(CMSUB(floater, floater2), car.frontRearPowerRatio));
            
            floater3 = Mathf.Max((float)car.idleRPM, floater3);

			// With the handbrake on, wheel-derived revs may fall at most m_maxRPMDropDelta below
			// the engine per step.
			if( !idle && handbrake && floater3 < car.engineRevs )
			{
				floater3 = Mathf.Max( floater3, car.engineRevs - car.m_maxRPMDropDelta );
			}
			else if( !idle && m_clutchDelay > 0f )
			{
				// Slip happens only while revs move the way the last shift implies: wheel revs
				// below engine revs after an upshift, above after a downshift.
				if( ( m_lastGearChangeUp && floater3 < car.engineRevs ) || ( !m_lastGearChangeUp && floater3 > car.engineRevs ) )
				{
					// Slip is the rev gap as a fraction of max revs; over 0.1 it is randomly
					// scaled by 0.8 to 1.2 and keeps a share (remaining delay / starting
					// delay)^0.25 of the gap, so halfway through about 84 percent remains.
					m_clutchSlipFactor = Mathf.Abs( car.engineRevs - floater3 ) * car.maxRevsInv;
					if( m_clutchSlipFactor > 0.1f )
					{
						float randomChance = Random.Range( 0.8f, 1.2f );
						m_clutchSlipFactor *= randomChance;
						float amountOfClutch = m_clutchDelay / m_initialClutchDelay;
						amountOfClutch = Mathf.Pow( amountOfClutch, 0.25f );
						floater3 += ( car.engineRevs - floater3 ) * amountOfClutch * randomChance;
						if( floater3 < car.idleRPM )
						{
							car.engineRevs = car.idleRPM;
							car.m_slowDownTime = 0f;
						}
						// The clutch timer only counts down while slipping noticeably; a small gap
						// or the wrong direction ends slip at once.
						m_clutchDelay = Mathf.Max( 0f, m_clutchDelay - deltaTime );
					}
					else
					{
						m_clutchDelay = 0f;
					}
				}
				else
				{
					m_clutchDelay = 0f;
				}
			}

            // Only an exact zero slowdown time integrates revs from torque; any other value,
            // including the small negative left after WheelForces counts it down, couples revs to
            // wheel-derived revs.
            if (car.m_slowDownTime == 0)
            {
                // Small negative torque is pushed to half of max power negative, so revs fall at a
                // set minimum rate.
                if (car.engineTorque <= 0 && car.engineTorque > -(float)car.maximumEnginePower * 0.5f)
                {
                    car.engineTorque = -(float)car.maximumEnginePower * 0.5f;
                }

                car.engineRevs = (float)car.engineRevs + CMMUL(car.engineTorque, ENGINE_INERTIA_INV * deltaTime);
            }
            else
            {                
                car.engineRevs = (float)CMADD(car.engineRevs, CMMUL(CMSUB(floater3, car.engineRevs), ENGINE_COUPLE));
            }
        }
        else if (car.nEngineCounter == 0)
        {
            if (car.engineTorque <= 0 && car.engineTorque > -(float)car.maximumEnginePower * 0.5f)
            {
                car.engineTorque = -(float)car.maximumEnginePower * 0.5f;
            }

            floater3 = CMMUL(car.engineTorque, ENGINE_INERTIA_INV * deltaTime);
            floater3 *= m_inNeutralRPMIncreaseScale;
            car.engineRevs = CMADD(car.engineRevs, floater3);
        }

        // Hitting the idle floor also ends any slowdown.
        if ((float)car.engineRevs < (float)car.idleRPM)
        {
            car.engineRevs = car.idleRPM;
            car.m_slowDownTime = 0;
        }
        else if ((float)car.engineRevs > (float)car.revLimit)
        {
            // Once more than REV_TOL over the limit, a slowdown of the drop-off time plus or minus
            // 20 percent random starts unless one is already running.
            floater = CMSUB((float)car.engineRevs, (float)car.revLimit);
            if (floater > REV_TOL)
            {
                floater2 = CMSUB((float)car.maxRevs, (float)car.revLimit);
                floater /= floater2;

                if (floater > 1)
                {
                    floater = 1;
                }

                if (car.m_slowDownTime <= 0)
                {
                    car.m_slowDownTime = car.c_engineDropOffTime;
                    car.m_slowDownTime += UnityEngine.Random.Range(-0.2f,0.2f) * car.c_engineDropOffTime;
                }
            }


            // Revs never stay above maxRevs.
            if ((float)car.engineRevs > (float)car.maxRevs)
            {
                car.engineRevs = car.maxRevs;
            }
        }
    }
    
	/// <summary>
	/// Counts grounded wheels, lists their indices in nPoints, and shares body mass among them.
	/// </summary>
	private void DetermineWheelsOnGround()
	{
		car.nPointsTouching = (char)0;
		car.nWheelsOnGround = (char)0;
		
	    for (int i = 0; i < car.numberOfWheels; i++)
	    {
	        if (car.boWheelOnGround[i])
	        {
	            car.nPoints[car.nPointsTouching++] = (char)i;
	            car.nWheelsOnGround++;
	        }
	    }
	
	    if ( car.nWheelsOnGround == 0 )
	    {
	        car.WSectionMass = 0.0f;
	    }
	    else if ( car.nWheelsOnGround == 4 )
	    {
	        // One quarter each on four wheels, half each on two, everything on one, and mass /
	        // count otherwise.
	        car.WSectionMass = body.mass * 0.25f;
	    }
	    else if ( car.nWheelsOnGround == 2 )
	    {
	        car.WSectionMass = body.mass * 0.5f;
	    }
	    else if ( car.nWheelsOnGround == 1 )
	    {
	        car.WSectionMass = body.mass;
	    }
	    else 
	    {
	        car.WSectionMass = CMDIV_CONST(body.mass, car.nWheelsOnGround);
	    }
	}
    
    /// <summary>
    /// Whenever the two wheels on an axle differ in rotation by more than 0.5, both take the
    /// average, and so do their spin deltas: 10 and 11 become 10.5 and 10.5.
    /// </summary>
    private void LimitedSlipDifferential()
    {
        float frontDiff = 0;
        float rearDiff = 0;
        float fltA = 0;
        float fltB = 0;
        
        frontDiff = CMSUB((float)car.wheelRotation[0], (float)car.wheelRotation[1]);
        if ( Mathf.Abs(frontDiff) > 0.5f )
        {
            fltA = ((float)car.wheelRotation[0] + (float)car.wheelRotation[1]) * 0.5f;
            car.wheelRotation[0] = car.wheelRotation[1] = fltA;

            fltB = (car.wheelRotationDelta[0] + car.wheelRotationDelta[1]) * 0.5f;
            car.wheelRotationDelta[0] = car.wheelRotationDelta[1] = fltB;
        }

        rearDiff = (float)car.wheelRotation[2] - (float)car.wheelRotation[3];
        if ( Mathf.Abs(rearDiff) > 0.5f )
        {
            fltA = ((float)car.wheelRotation[2] + (float)car.wheelRotation[3]) * 0.5f;
            car.wheelRotation[2] = car.wheelRotation[3] = fltA;

            fltB = (car.wheelRotationDelta[2] + car.wheelRotationDelta[3]) * 0.5f;
            car.wheelRotationDelta[2] = car.wheelRotationDelta[3] = fltB;
        }
    }

    /// <summary>
    /// Computes each wheel's friction force, spin and rotation from wheel torque, brakes, grip
    /// limits and contact velocities; it also updates speed readouts, the spin and slide factors,
    /// and slip damage.
    /// </summary>
    private void NewWheelFriction()
    {
    	Vector3 tempDirection = Vector3.zero;
        Vector3 tempDirection2 = Vector3.zero;
        Vector3 frictionForceDirection = Vector3.zero;
        Vector3 slopeForceDirection = Vector3.zero;
        Vector3 surfaceNormal = car.SurfaceNormal;
        
        float brakeOn, valueHolder = 0;
        float frontBrakeOn = 0f;
        float rearBrakeOn = 0f;
        float lateralForce = 0f;
        float normalColly = 0f;
        float sideDir = 0f;
        float wheelGripScale;
        float dirMag = 0;
        float wheelInertia;
        float velocityOnDriveFriction, limitingForce, extraLoss;
        float procValue;
        float dirValue, dirValue2, angle;
        float previousRotation;
        
        int i;
        float gripValue, slideLimit;
        float gripPerp, limitSlideFactor;
        float chck, tVal, skid2;

		car.speedMPH = 0;
		car.speedKPH = 0;
		
		int drivenWheels = 0;

        // Front wheels are driven unless the power ratio is 0, rear wheels unless it is 1; every
        // wheel starts with friction enabled.
        for ( i = 0; i < 4; i++ )
        {
            isDrive[i] = false;
            isFriction[i] = false;
            DriveDirection[i] = Vector3.zero;
            FricDirection[i] = Vector3.zero;
            WheelVelocity[i] = 0f;
            
            if ( i < NO_OF_FRONT_WHEELS )
            {
                if ( car.frontRearPowerRatio != (float)0)
                {
                    car.speedMPH += car.VelocityAtPoint[i].z;
                    drivenWheels++;
                    isDrive[i] = true;
                }
		    }
		    else
            {
                if ( car.frontRearPowerRatio != (float)1)
                {
		            car.speedMPH += car.VelocityAtPoint[i].z;
		            drivenWheels++;
                    isDrive[i] = true;
                }
            }
            isFriction[i] = true;
        }
        
        // Prevents division by zero when no axle is driven.
        if ( drivenWheels == 0 )
        {
        	drivenWheels = 1;
        }
        
		// Averages the driven wheels' forward speed in m/s, then converts it to mph (* 2.2369363)
		// and km/h (* 3.6).
		car.speedMPH /= drivenWheels;
		car.speedMPH = Mathf.Abs( car.speedMPH );
		
		car.speedKPH = car.speedMPH;
		
        car.speedMPH = ( car.speedMPH * 2.2369363f );
        car.speedKPH = ( car.speedKPH * 3.6f );

        // With no throttle in gear, only a light 10 percent brake is applied under 0.1 m/s;
        // otherwise braking is split by frontRearBrakingRatio.
        if ( ( throttle == (float)0 ) && ( car.gear != 0 ) )
        {
            if( car.cmvSpeed < 0.1f )
            {
				frontBrakeOn = 0.1f * car.frontRearBrakingRatio * car.braking;
                rearBrakeOn = 0.1f * ( 1f - car.frontRearBrakingRatio ) * car.braking;
            }
            else
            {
				frontBrakeOn = 0f;
                rearBrakeOn = 0f;
            }
        }
        else
        {
            gripValue = car.braking;
            frontBrakeOn = gripValue * car.frontRearBrakingRatio;
            gripValue = car.braking;
            rearBrakeOn = gripValue * (1f - car.frontRearBrakingRatio);
        }

        // The handbrake adds rear shoe force, and also brakes the front when almost stopped with
        // no throttle.
        if ( handbrake == true )
        {
            rearBrakeOn += car.handBrakeShoes;
            if ( (car.cmvSpeed < 1f) && (throttle == (float)0) )
            {
                frontBrakeOn = rearBrakeOn;
            }
        }

        // Airborne or not upright: wheels spin freely with the air inertia, slowed by brakes and
        // by drag of 0.1 * w * |w|, and the rest of the friction model is skipped.
        if ( (car.nWheelsOnGround == 0 ) || !car.boWheelOrBody )
        {
            
            valueHolder = CMMUL(deltaTime, WHEEL_INERTIA_AIR_INV);

            for ( i = car.numberOfWheels; --i >=0; )
            {
                chck = 0f;

                if((float)car.wheelRotation[i] > 0 )
                {
                    car.wheelTorque[i] -= (i < NO_OF_FRONT_WHEELS) ? frontBrakeOn : rearBrakeOn;
                    car.wheelTorque[i] -= chck;
                }
                else if((float)car.wheelRotation[i] < 0 )
                {
                    car.wheelTorque[i] += (i < NO_OF_FRONT_WHEELS) ? frontBrakeOn : rearBrakeOn;
                    car.wheelTorque[i] += chck;
                }

                previousRotation = car.wheelRotation[i];
                
                skid2 = car.wheelTorque[i];
                float rotationDrag = Mathf.Abs( 0.1f * car.wheelRotation[i] );
                rotationDrag *= car.wheelRotation[i];
                skid2 -= rotationDrag;
                // Example: torque 100 at rotation 20 gives 100 - 40 = 60, divided by max power,
                // then times deltaTime / air inertia.
                skid2 /= car.maximumEnginePower;

                car.wheelRotation[i] = CMADD(car.wheelRotation[i], CMMUL(skid2, valueHolder));

                float axleRatio = (i < NO_OF_FRONT_WHEELS) ? 0 : 1;
                // Driven wheels cannot spin against the gear direction, and undriven wheels stop
                // at zero instead of reversing under brakes.
                if ( (car.gear != 0) && (!car.change) && (car.frontRearPowerRatio != axleRatio) )
                {
                    if ( ((car.gearRatio[car.gear] > 0) && ((float)car.wheelRotation[i] < 0)) || ((float)car.gearRatio[car.gear] < 0 && (float)car.wheelRotation[i] > 0) )
                    {
                        car.wheelRotation[i] = 0f;
                    }
                }
                else if ( (previousRotation > 0 && (float)car.wheelRotation[i] < 0) || (previousRotation < 0 && (float)car.wheelRotation[i] > 0) )
                {
                    car.wheelRotation[i] = 0f;
                }
            }
            LimitedSlipDifferential();
            return;
        }
        // The stored surface normal is turned into car space before the drive and side directions
        // are built.
        surfaceNormal = transform.InverseTransformDirection( surfaceNormal );

        dirMag = CmVector3Dot(ref surfaceNormal, ref car.DriveFront);

        CmVector3Scale(ref frictionForceDirection, ref surfaceNormal, -dirMag);

        // Front directions follow the steered DriveFront and FricFront; a zero-length direction
        // disables driving or friction for that axle.
        tempDirection = car.DriveFront;
        dirMag = CmVector3Normalise(ref DriveDirection[0], ref tempDirection);
        DriveDirection[1] = DriveDirection[0];
        if ( dirMag == 0 )
        {
            isDrive[0] = isDrive[1] = false;
        }

        dirMag = CmVector3Dot(ref surfaceNormal, ref car.FricFront);
        CmVector3Scale(ref frictionForceDirection, ref surfaceNormal, -dirMag);

        tempDirection = car.FricFront;
        dirMag = CmVector3Normalise(ref FricDirection[0], ref tempDirection);
        FricDirection[1] = FricDirection[0];
        if ( dirMag == 0 )
        {
            isFriction[0] = isFriction[1] = false;
        }

        dirMag = Vector3.Dot( surfaceNormal, Vector3.forward );
        CmVector3Scale( ref frictionForceDirection, surfaceNormal, -dirMag );

        // Rear directions are fixed: forward and Cross(forward, up), which is local -x.
        tempDirection = Vector3.forward;
        dirMag = CmVector3Normalise( ref DriveDirection[2], ref tempDirection );
        DriveDirection[3] = DriveDirection[2];
        if ( dirMag == 0 )
        {
            isDrive[2] = isDrive[3] = false;
        }

        tempDirection2 = Vector3.Cross( Vector3.forward, Vector3.up );
        dirMag = CmVector3Dot( ref surfaceNormal, ref tempDirection2 );
        CmVector3Scale( ref frictionForceDirection, ref surfaceNormal, -dirMag );

        tempDirection = tempDirection2;
        dirMag = CmVector3Normalise( ref FricDirection[2], ref tempDirection );
        FricDirection[3] = FricDirection[2];
        if ( dirMag == 0 )
        {
            isFriction[2] = isFriction[3] = false;
        }

        car.cmv3FrontAlong = DriveDirection[0];
        car.cmv3RearAlong = DriveDirection[2];
        car.cmv3FrontPerp = FricDirection[0];
        car.cmv3RearPerp = FricDirection[2];

        // Mass per grounded wheel, used to turn velocities into forces.
        limitingForce = car.WSectionMass;

        wheelInertia = WHEEL_INERTIA;

        Vector3 localVelocity = body.velocity;
        localVelocity = transform.InverseTransformDirection( localVelocity );
        velocityOnDriveFriction = localVelocity.z;
       
        // Half the force that would stop the car's forward motion in one step: 10 m/s * 1000 kg *
        // 50 / 2 = 250000 at 50 Hz; brake force per wheel is clamped to this.
        float wheelForceValue = Mathf.Abs(velocityOnDriveFriction * body.mass * invDeltaTime) * 0.5f;

        for ( i = car.numberOfWheels; --i >= 0; )
        {
            if ( !car.boWheelOnGround[i] )
            {
                continue;
            }
            else
            {
                float forceAmount = 0;
                // Brake force opposes forward motion; when it is below the cap, the unused part
                // times 0.001 is added to the body force, signed the same way.
                if( velocityOnDriveFriction > 0.0f )
                {
                    forceAmount = -( i < NO_OF_FRONT_WHEELS ? frontBrakeOn : rearBrakeOn );
                }
                else if( velocityOnDriveFriction < 0.0f )
                {
                    forceAmount = ( i < NO_OF_FRONT_WHEELS ? frontBrakeOn : rearBrakeOn );
                }

			    forceAmount = Mathf.Clamp( forceAmount, -wheelForceValue, wheelForceValue );
			    
				if( Mathf.Abs( forceAmount ) > 0f && Mathf.Abs( forceAmount ) < wheelForceValue)
            	{
            	    float remainder = wheelForceValue;
            	    if( forceAmount > 0f )
            	    {
            	    	remainder -= forceAmount;
            	    }
					else
					{
						remainder = -wheelForceValue - forceAmount;
					}
            	    car.extraForce.z += remainder * 0.001f;
            	}
            	
			    car.wheelTorque[i] += forceAmount;
			    
				// With the pedal released, torque opposing motion is clamped to this axle's share
				// of the cap.
				float maximumBrakingForce = wheelForceValue;
				if( i < NO_OF_FRONT_WHEELS )
				{
					maximumBrakingForce *= car.frontRearBrakingRatio;
				}
				else
				{
				    maximumBrakingForce *= ( 1f - car.frontRearBrakingRatio );
				}

				if( car.acceleratorPedal <= 0f && car.wheelTorque[i] * velocityOnDriveFriction < 0f )
				{
					car.wheelTorque[i] = Mathf.Clamp( car.wheelTorque[i], -maximumBrakingForce, maximumBrakingForce );
				}
            
				// For driven wheels the spin delta's momentum per step reduces drive torque, at
				// most MAX_WHEEL_SPIN_TORQUE_REDUCTION of it: torque 400, momentum 300 and cap 200
				// leave 200.
				if (isDrive[i])
				{
                    WheelVelocity[i] = CmVector3Dot(ref car.VelocityAtPoint[i], ref DriveDirection[i]);

                    chck = car.wheelRotationDelta[i];

                    skid2 = CMMUL(chck, wheelInertia) * invDeltaTime;

                    tVal = skid2 / car.wheelRadius;

                    if ((float)car.wheelRotationDelta[i] > 0f && (float)car.wheelTorque[i] > 0f && tVal > 0f)
                    {
                        tVal *= (float)-1;
                    }
                    else if ((float)car.wheelRotationDelta[i] < 0f && (float)car.wheelTorque[i] < 0f && (float)tVal < 0f)
                    {
                        tVal *= (float)-1;
                    }

					if( throttle == 0f )
					{                    
	                    brakeOn = car.LimitK[i];
					}
					else
					{
						wheelGripScale = Mathf.Abs( chck ) * car.wheelRadius;
						wheelGripScale -= Mathf.Abs( CmVector3Dot( ref car.VelocityAtPoint[i], ref FricDirection[i] ) );
						if( wheelGripScale < 0f )
						{
							wheelGripScale = 0f;
						}
						wheelGripScale = 0.2f + ( wheelGripScale * 0.5f );
						if( car.FrictionPointInfo[i].cmvSlowDown != 0 )
						{
							wheelGripScale = ( 0.9f * car.FrictionPointInfo[i].cmvSlowDown ) + wheelGripScale;
						}

						brakeOn = CMMUL( car.LimitK[i], wheelGripScale );
		            }
                    
                    if (tVal > brakeOn )
                    {
                        tVal = brakeOn;
                    }
                    else if (tVal < -brakeOn)
                    {
                        tVal = -brakeOn;
                    }
                    
                    // While PutCarIntoFirst's countdown runs, the spin reduction is cut to 10
                    // percent.
                    if ((float)car.nIntoFirst != 0)
                    {
                        skid2 *= (float)0.1;
                    }
                    
                    extraLoss = Mathf.Abs(car.wheelTorque[i]) * MAX_WHEEL_SPIN_TORQUE_REDUCTION;
                    skid2 = Mathf.Abs(skid2);
                    if ((float)skid2 > (float)extraLoss)
                    {
                        skid2 = extraLoss;
                    }

                    // The reduction always moves torque toward zero and cannot pass it, because it
                    // is capped at a fraction of |torque|.
                    if ((float)car.wheelTorque[i] > 0f )
                    {
                        car.wheelTorque[i] -= skid2;
                    }
                    else
                    {
                        car.wheelTorque[i] += skid2;
                    }
				}
            }
        }

		// Axle rotations are equalised after brake and spin adjustments, before forces are
		// resolved.
		LimitedSlipDifferential();

        // Slope force is body up times -WSectionMass, stored for the static-hold checks below.
        slopeForceDirection = transform.up;
        CmVector3Scale(ref slopeForceDirection, ref slopeForceDirection, -limitingForce);
        CmVector3Set(ref cmv3GSlopeForce, slopeForceDirection.x, slopeForceDirection.y, slopeForceDirection.z);

        for ( i = car.numberOfWheels; --i >= 0; )
        {
            if ( !car.boWheelOnGround[i] )
            {
                continue;
            }

            // Longitudinal force starts as the wheel torque, then gains any slope term.
            brakeOn = car.wheelTorque[i];

            if (isDrive[i])
            {
                chck = CmVector3Dot( ref car.VelocityAtPoint[i], ref DriveDirection[i]);
                car.CPSpeedAlong[i] = chck;

                // Near-static along the drive direction: the slope push, reduced by a
                // half-momentum term, holds the wheel; it is cleared when it opposes the gear's
                // direction or in neutral, unless throttle is negative.
                if (Mathf.Abs(chck) < STATIC_TOLERANCE) // Fix For Skimming Effect
                {
                    normalColly = -CmVector3Dot( ref cmv3GSlopeForce, ref DriveDirection[i]);
                    procValue = Mathf.Abs(0.5f * body.mass * chck);
                    procValue *= chck;

                    if ( (normalColly > 0) && (procValue > 0) || (normalColly < 0) && (procValue < 0) )
                    {
                        if ( Mathf.Abs(normalColly) > Mathf.Abs(procValue) )
                        {
                            normalColly = CMSUB(normalColly, procValue);
                        }
                        else
                        {
                            normalColly = 0;
                        }
                    }

                    if ( car.gearRatio[car.gear] > 0 && normalColly < 0 || (car.gearRatio[car.gear] < 0 && normalColly > 0 ) || car.gearRatio[car.gear] == 0 )
                    {
                        if (throttle >= 0)
                        {
                            normalColly = 0;
                        }
                    }
                }
                else
                {
                    normalColly = 0;
                }
            }

            car.wheelSlidingFactor[i] = 0;
            car.wheelSlidingSpeed[i] = 0;
            sideDir = 0;
            if (isFriction[i])
            {
                // Lateral force is the force that cancels the side velocity in one step: 0.5 m/s *
                // 300 kg * 50 = 7500 at 50 Hz; near-static wheels use the slope's side component
                // instead.
                chck = -CmVector3Dot(ref car.VelocityAtPoint[i], ref FricDirection[i]);
                car.CPSpeedPerp[i] = chck;
                if (Mathf.Abs(chck) < STATIC_TOLERANCE)
                {
                    sideDir = CmVector3Dot(ref cmv3GSlopeForce, ref FricDirection[i]);
                }
                else
                {
                    car.wheelSlidingSpeed[i] = (float)chck;
					// Slide factor is |side speed| / 10 clamped to 0.01..1, so 4 m/s gives 0.4.
					car.wheelSlidingFactor[i] = Mathf.Clamp( Mathf.Abs( chck ) / 10, 0.01f, 1f );
                }
                lateralForce = CMMUL(chck, limitingForce) * invDeltaTime;
            }
            brakeOn = CMADD(brakeOn, normalColly);
            lateralForce = CMADD(lateralForce, sideDir);
            

            Vector3 desiredForce = Vector3.zero;
            desiredForce.x = lateralForce;
            desiredForce.z = brakeOn;

            CmVector3Scale(ref tempDirection, ref DriveDirection[i], brakeOn);
            CmVector3Scale(ref tempDirection2, ref FricDirection[i], lateralForce);
            CmVector3Add(ref frictionForceDirection, ref tempDirection, ref tempDirection2);

            // The combined longitudinal and lateral demand is normalised into frictionForce, and
            // its magnitude is kept in dirMag.
            dirMag = CmVector3Normalise(ref car.frictionForce[i], ref frictionForceDirection);
            
            // Minimum forward push: half of the forward demand, fading linearly to zero at
            // MAX_SPEED_FOR_LINEAR_FORCE_BOOST (5 m/s of 20 keeps 75 percent), capped at 0.75 of
            // max power and reduced by engine damage.
            procValue = Mathf.Max(frictionForceDirection.z * MIN_LINEAR_FORCE_FACTOR, 0f);
            float engineMaxPowerForTest = MAX_ENGINE_POWER_FOR_LINEAR_FORCE_BOOST * car.maximumEnginePower;

            // Reduce the linear force boost based on the current speed
            float speedPercent = Mathf.Abs( car.VelocityAtPoint[i].z ) / MAX_SPEED_FOR_LINEAR_FORCE_BOOST;
            speedPercent = Mathf.Min( speedPercent, 1f );
            speedPercent = 1f - speedPercent;
            procValue *= speedPercent;
            
            procValue = Mathf.Min(procValue, engineMaxPowerForTest);
			procValue *= 1f - m_damage.GetEngineDamage();

            // Keeps the signed longitudinal demand for later clamping and for the lost-drive
            // calculation.
            float flop = brakeOn;

            dirMag = CMSQR(dirMag);
                        
            brakeOn = Mathf.Abs(brakeOn);
            lateralForce = Mathf.Abs(lateralForce);

            float scale = 1f;

            // Front wheels, and all wheels below 1 m/s, use the surface and tyre lateral
            // coefficients; faster rear wheels add INIT_REAR_LOSS or its handbrake variant, and
            // scale records the ratio (0.9 / 1.2 = 0.75 with a -0.3 loss).
            if( i < NO_OF_FRONT_WHEELS || Mathf.Abs( car.cmvSpeed ) < 1f )
            {
                limitSlideFactor = CMADD( car.FrictionPointInfo[i].cmvFricSTable2, car.FrictionWheelInfo[i].cmvTyrePerp );
                gripPerp = CMADD( car.FrictionPointInfo[i].cmvFricKTable2, car.FrictionWheelInfo[i].cmvTyrePerp );
            }
            else
            {
                float unmodifiedGripPerp = CMADD( car.FrictionPointInfo[i].cmvFricKTable2, car.FrictionWheelInfo[i].cmvTyrePerp );

				if( handbrake == true )
				{
	                limitSlideFactor = CMADD( car.FrictionPointInfo[i].cmvFricSTable2 , CMADD( car.FrictionWheelInfo[i].cmvTyrePerp, INIT_HANDBRAKE_REAR_LOSS ) );
	                gripPerp = CMADD( car.FrictionPointInfo[i].cmvFricKTable2, CMADD( car.FrictionWheelInfo[i].cmvTyrePerp, INIT_HANDBRAKE_REAR_LOSS ) );
	            }
	            else
	            {
	                limitSlideFactor = CMADD( car.FrictionPointInfo[i].cmvFricSTable2, CMADD( car.FrictionWheelInfo[i].cmvTyrePerp, INIT_REAR_LOSS ) );
	                gripPerp = CMADD( car.FrictionPointInfo[i].cmvFricKTable2, CMADD( car.FrictionWheelInfo[i].cmvTyrePerp, INIT_REAR_LOSS ) );
	            }
				scale = ( gripPerp / unmodifiedGripPerp );
            }
                        
            // Friction ellipse: mostly lateral demand uses the lateral coefficient, mostly
            // longitudinal uses the full limit, and mixed demand uses the ellipse radius sqrt((f
            // cos a)^2 + sin^2 a). Example: f = 0.5 with equal demands gives about 0.632 of the
            // limit.
            if ((float)brakeOn < 0.4f)
            {
                gripValue = CMMUL(car.LimitK[i], gripPerp);
                slideLimit = CMMUL(car.LimitS[i], limitSlideFactor);
            }
            else if (lateralForce < 0.4f)
            {
                gripValue = car.LimitK[i];
                slideLimit = car.LimitS[i];
            }
            else
            {
            		angle = Mathf.Atan2(CMMUL(brakeOn, limitSlideFactor), lateralForce);
                    
                    dirValue = CMMUL(limitSlideFactor, Mathf.Cos(angle));
                    dirValue2 = Mathf.Sin(angle);
                    slideLimit = CMSQRT(CMADD(CMSQR(dirValue), CMSQR(dirValue2)));
                    slideLimit = CMMUL(slideLimit, car.LimitS[i]);

                    angle = Mathf.Atan2(CMMUL(brakeOn, gripPerp), lateralForce);
                    dirValue = CMMUL(gripPerp, Mathf.Cos(angle));
                    dirValue2 = Mathf.Sin(angle);
                    gripValue = CMSQRT(CMADD(CMSQR(dirValue), CMSQR(dirValue2)));
                    gripValue = CMMUL(gripValue, car.LimitK[i]);
            }


            // Beyond the static slide limit the force drops to kinetic grip, optionally raised by
            // spin and slide factors: spin 0.3 of 0.6 plus slide 0.2 of 0.4 gives 1, the full
            // MAX_FRICTION_INCREASE.
            if ( (float)dirMag > (float)slideLimit)
            {
                dirMag = gripValue;
                
                if (MAX_FRICTION_INCREASE != 0.0f)
                {
                    float newFrictionMag = 0.0f;
                    
                    if (WHEEL_SPIN_FOR_FULL_FRICTION_INCREASE > 0f)
                    {
                        newFrictionMag += car.wheelSpinningFactor[i] / WHEEL_SPIN_FOR_FULL_FRICTION_INCREASE;
                        newFrictionMag = Mathf.Min( newFrictionMag, 1f);
                    }

                    if (SLIDE_FACTOR_FOR_FULL_FRICTION_INCREASE > 0f)
                    {
                        newFrictionMag += car.wheelSlidingFactor[i] / SLIDE_FACTOR_FOR_FULL_FRICTION_INCREASE;
                        newFrictionMag = Mathf.Min(newFrictionMag, 1f);
                    }
                  
                    if (newFrictionMag > 0f)
                    {
                        dirMag += dirMag * (newFrictionMag * MAX_FRICTION_INCREASE);
                    }
                }
                
                m_extraWheelFriction[i] = dirMag - gripValue;
            }

            CmVector3Scale(ref car.frictionForce[i], ref car.frictionForce[i], dirMag);

            // A small positive forward force is lifted to at least the minimum push, or to kinetic
            // grip if that is larger.
            if (car.frictionForce[i].z > 0f && car.frictionForce[i].z < procValue)
            {
                car.frictionForce[i].z = Mathf.Max(procValue, gripValue);
            }

            // Lateral force may not exceed what cancels the side velocity in one step; when
            // trimmed, forward force is divided by the same ratio (800 limited to 400 doubles it)
            // and clamped to the original demand.
            chck = CmVector3Dot(ref car.VelocityAtPoint[i], ref FricDirection[i] );
            float maximumLateralForce = Mathf.Abs(limitingForce * chck * invDeltaTime);

            if (Mathf.Abs(desiredForce.x) > maximumLateralForce)
            {
                desiredForce.x = Mathf.Clamp(desiredForce.x, -maximumLateralForce, maximumLateralForce);
            }

            if (Mathf.Abs(car.frictionForce[i].x) > Mathf.Abs( desiredForce.x))
            {
                dirValue = Mathf.Abs(desiredForce.x / car.frictionForce[i].x);
                if (dirValue > 0f)
                {
                    car.frictionForce[i].x *= dirValue;
                    car.frictionForce[i].z /= dirValue;
                    car.frictionForce[i].z = Mathf.Clamp(car.frictionForce[i].z, -Mathf.Abs(flop), Mathf.Abs(flop));
                }
            }
            
			// Extra side force opposes the sliding direction in proportion to slide speed over the
			// full-force speed, clamped to plus or minus EXTRA_SIDE_FORCE.
			m_extraSideForce[i] = 0f;
            if( EXTRA_SIDE_FORCE > 0f )
            {
            	dirValue = car.wheelSlidingSpeed[i] / SLIDE_SPEED_FOR_FULL_FORCE;
				dirValue = Mathf.Clamp( dirValue, -1f, 1f );
				dirValue *= -EXTRA_SIDE_FORCE;
				car.frictionForce[i].x += dirValue;
				m_extraSideForce[i] = dirValue;
            }
            
            // Scales the side force up by |clamped slide ratio| * the increase factor, so half the
            // full slide speed with factor 0.4 adds 20 percent.
            if( EXTRA_SIDE_FORCE_INCREASE_FACTOR > 0f )
            {
            	dirValue = car.wheelSlidingSpeed[i] / SLIDE_SPEED_FOR_FULL_FORCE;
				dirValue = Mathf.Clamp( dirValue, -1f, 1f );
				dirValue *= EXTRA_SIDE_FORCE_INCREASE_FACTOR;
				dirValue = Mathf.Abs( dirValue ) * car.frictionForce[i].x;
				car.frictionForce[i].x += dirValue;
				m_extraSideForce[i] += dirValue;
            }

            previousRotation = car.wheelRotation[i];

			// Forward contact speed divided by wheel circumference gives revolutions per second:
			// 10 m/s with radius 0.35 (2.2 m) is about 4.55.
			velocityOnDriveFriction = CmVector3Dot( ref car.VelocityAtPoint[i], ref DriveDirection[i] ) / ( car.wheelRadius * 2f * 3.1415927f ) ;
			
			// Lost drive is the scaled demand minus the force the tyre actually delivers, never
			// negative; it spins the wheel up or locks it.
			flop *= scale;
			float wheelLossForceMagnitude = Mathf.Abs( flop ) - Mathf.Abs( car.frictionForce[i].z );
			wheelLossForceMagnitude = Mathf.Max( wheelLossForceMagnitude, 0f );
			
            if ( wheelLossForceMagnitude > 0.1f || (float)car.wheelRotationDelta[i] != 0.0f )
            {
                // Full traction control (factor 1 or more) keeps the wheel rolling with the
                // ground, so lost force never becomes spin.
                if ( car.m_tractionControlFactor < 1f )
                {
	                if ( flop < 0f )
	                {
	                    wheelLossForceMagnitude *= -1f;
	                }

					float loseForceTotal = wheelLossForceMagnitude;
	                // During the brake lock delay, braking loss is cancelled completely.
	                if ( flop < 0f && car.brakeCounter < m_lockWheelsDelay)
	                {
	                    wheelLossForceMagnitude -= wheelLossForceMagnitude * 1f;
	                }
	                else
	                {
						// Traction control removes a share of the loss that grows 10 percent per
						// gear above first: factor 0.5 in third gives 0.6, leaving 40 percent of
						// the loss.
						float tractionControlScale = car.m_tractionControlFactor;
						tractionControlScale += car.m_tractionControlFactor * 0.1f * (car.gear - 1);
						tractionControlScale = Mathf.Clamp( tractionControlScale, 0f, 1f );
						wheelLossForceMagnitude -= wheelLossForceMagnitude * tractionControlScale;
	                }
					
					float maximumWheelForce = 0.166667f;
					// With almost no loss, the step limit rises from 1/6 to 10, the forward force
					// is set from the spin delta's energy, and a still-gripping wheel is pulled
					// back toward the slide limit.
					if ( Mathf.Abs( loseForceTotal ) < 0.1f )
					{
						maximumWheelForce *= 60f;

						car.frictionForce[i].z = WHEEL_INERTIA * car.wheelRotationDelta[i] * car.wheelRotationDelta[i];
						if( car.wheelRotationDelta[i] < 0f )
						{
							car.frictionForce[i].z *= -1f;
						}
						
						if( Mathf.Abs( car.wheelRotationDelta[i] ) > 0f && Mathf.Abs( flop ) < gripValue )
						{
							wheelLossForceMagnitude = slideLimit - Mathf.Abs( flop );
						}
						else
						{
							wheelLossForceMagnitude = 0;
						}
						
						if( car.wheelRotationDelta[i] > 0f )
						{
							wheelLossForceMagnitude *= -1f;
						}
					}
					
					// Convert desired force into angular velocity
					// To do that we use the formula m a = force
					// to find angular acceration
					float acceleration = wheelLossForceMagnitude / ( WHEEL_MASS + ( WHEEL_INERTIA * car.wheelRotation[i] * car.wheelRotation[i] ) );
					// Acceleration per step is clamped to the step limit, and a delta that would
					// change sign becomes zero.
					acceleration *= deltaTime;
					acceleration = Mathf.Clamp( acceleration, -maximumWheelForce, maximumWheelForce );
					
					float wheelChange = car.wheelRotationDelta[i] + acceleration;
					if( car.wheelRotationDelta[i] * wheelChange < 0f )
					{
						wheelChange = 0f;
					}
					car.wheelRotationDelta[i] = wheelChange;
					
					float motionRotation = velocityOnDriveFriction;
					// Wheel rotation is the road-matching rate plus the spin delta; beyond
					// m_maxWheelRPM the delta is trimmed, or zeroed when the excess is larger than
					// the delta.
					car.wheelRotation[i] = motionRotation + car.wheelRotationDelta[i];
					if( Mathf.Abs( car.wheelRotation[i] ) > m_maxWheelRPM )
					{
						float rpmOffset = Mathf.Abs( car.wheelRotation[i] ) - m_maxWheelRPM;
						if( rpmOffset > Mathf.Abs( car.wheelRotationDelta[i] ) )
						{
							car.wheelRotationDelta[i] = 0f;
						}
						else
						{
							if( car.wheelRotationDelta[i] > 0f )
							{
								car.wheelRotationDelta[i] -= rpmOffset;
							}
							else
							{
								car.wheelRotationDelta[i] += rpmOffset;
							}
						}
					}
                }
                else
                {
                	// Just follow the velocity since the wheel is rotating at roughly the same rate as the wheels
					car.wheelRotationDelta[i] = 0f;
					car.wheelRotation[i] = velocityOnDriveFriction;
                }
            }
            else
            {
                // Just follow the velocity since the wheel is rotating at roughly the same rate as the wheels
				car.wheelRotationDelta[i] = 0f;
				car.wheelRotation[i] = velocityOnDriveFriction;
            }


            // Drag surfaces add a force against motion of (speed / 4) * mass * slowDown: 8 m/s,
            // 300 kg and 0.5 give -300 along the drive direction.
            if (car.FrictionPointInfo[i].cmvSlowDown != 0)
            {
                chck = CmVector3Dot(ref DriveDirection[i], ref car.VelocityAtPoint[i]);
                if (chck != 0)
                {
                    brakeOn = CMMUL((chck / 4), CMMUL(car.WSectionMass, car.FrictionPointInfo[i].cmvSlowDown));
                    brakeOn = -brakeOn;
                    CmVector3Scale(ref tempDirection, ref DriveDirection[i], brakeOn);
                    CmVector3Add(ref car.frictionForce[i], ref car.frictionForce[i], ref tempDirection);
                }
            }
			
			// The handbrake locks the rear wheels (indices 2 and 3) every step.
			if( handbrake == true && i > 1 )
			{
				car.wheelRotationDelta[i] = 0f;
				car.wheelRotation[i] = 0f;
			}
			
			// When spin opposes the forward force, the force is reduced by delta * |delta *
			// inertia| * 10 without crossing zero.
			if( car.wheelRotationDelta[i] * car.frictionForce[i].z < 0f )
			{
				float rotationAlign = car.wheelRotationDelta[i] * Mathf.Abs( car.wheelRotationDelta[i] * WHEEL_INERTIA ) * 10f;
				if( car.frictionForce[i].z > 0f )
				{
					car.frictionForce[i].z = Mathf.Max( 0, car.frictionForce[i].z - rotationAlign );
				}
				else
				{
					car.frictionForce[i].z = Mathf.Min( 0, car.frictionForce[i].z + rotationAlign );
				}
			}
			
			// With the pedal pressed, a backward force is limited to the magnitude of the
			// contact's momentum; signs are flipped in reverse so the same rule holds.
			if( car.acceleratorPedal > 0f )
			{
				float velocityInDriveDirection = CmVector3Dot( ref car.VelocityAtPoint[i], ref DriveDirection[i] ); 
				float momentum = -velocityInDriveDirection * body.mass;
				float tractionLoss = car.frictionForce[i].z;
				if( car.gear == car.reverseGear )
				{
					tractionLoss *= -1f;
				}
				
				if( tractionLoss < 0f && ( tractionLoss * momentum ) > 0f && tractionLoss < momentum )
				{
					tractionLoss = momentum;
				}
				
				if( car.gear == car.reverseGear )
				{
					tractionLoss *= -1f;
				}
				
				car.frictionForce[i].z = tractionLoss;
			}

            // A driven wheel turning against the gear direction is stopped and pushes against
            // travel with at most min(half-momentum * 0.5 * deltaTime, grip); undriven wheels just
            // stop when they reverse.
            if (car.gear != 0 && car.change == false && car.frontRearPowerRatio != ( i < NO_OF_FRONT_WHEELS ? 0 : 1 ) )
            {
                if (((float)car.gearRatio[car.gear] > 0f && (float)car.wheelRotation[i] < 0f ) || ((float)car.gearRatio[car.gear] < 0f && (float)car.wheelRotation[i] > 0f) )
                {
                    valueHolder = Mathf.Abs( wheelForceValue * 0.5f * deltaTime );
                    valueHolder = Mathf.Min( valueHolder, gripValue );
                    
                    if( car.VelocityAtPoint[i].z > 0f )
                    {
                    	car.frictionForce[i].z = -valueHolder;
                    }
                    else
                    {
                    	car.frictionForce[i].z = valueHolder;
                    }

                    car.wheelRotation[i] = 0;
                }

            }
            else if ((previousRotation > 0 && (float)car.wheelRotation[i] < 0) || (previousRotation < 0 && (float)car.wheelRotation[i] > 0))
            {
                car.wheelRotation[i] = 0;
            }

            // Spin factor is |delta / rotation| clamped to 0..1; for a nearly stationary wheel it
            // is the road rate / 5, so a wheel locked at 2.5 rev/s counts as 0.5.
            car.wheelSpinningFactor[i] = 0f;
            if ( Mathf.Abs( car.wheelRotation[i] ) > 0.1f )
            {
				// Determine how much the wheel is spinning relative to its velocity
				car.wheelSpinningFactor[i] = Mathf.Abs( (float)car.wheelRotationDelta[i] / (float)car.wheelRotation[i] );
				
				// Clamp it just in case!
				car.wheelSpinningFactor[i] = Mathf.Clamp( (float)car.wheelSpinningFactor[i], 0f, 1f );
            }
            else
            {
            	velocityOnDriveFriction = Mathf.Abs(velocityOnDriveFriction);
				if( velocityOnDriveFriction > 0.1f )
				{
					car.wheelSpinningFactor[i] = Mathf.Min( velocityOnDriveFriction / 5f, 1f );
				}
            }
        }

        float friction_multiplier = 1.0f;
        float averageAlong = 0.0f;
        float averageSide = 0.0f;

        // For each axle the two wheels' forces are summed and divided by car.numberOfWheels; a
        // wheel whose component is smaller in magnitude than that value is moved to it.
        for ( i = 0; i < 2; i++ )
        {
            averageAlong += (float)car.frictionForce[i].z;
            averageSide += (float)car.frictionForce[i].x;
        }
        
        averageAlong /= (float)car.numberOfWheels;
        averageSide /= (float)car.numberOfWheels;
        
        for ( i = 0; i < 2; i++)
        {
            normalColly = (float)averageAlong - (float)car.frictionForce[i].z;
            sideDir = (float)averageSide - (float)car.frictionForce[i].x;

            normalColly *= friction_multiplier;
            sideDir *= friction_multiplier;
            
            if ( Mathf.Abs((float)car.frictionForce[i].z) < Mathf.Abs((float)averageAlong))
            {
                car.frictionForce[i].z += normalColly;
            }

            if ( Mathf.Abs((float)car.frictionForce[i].x) < Mathf.Abs((float)averageSide))
            {
                car.frictionForce[i].x += sideDir;
            }
        }

        averageAlong = 0;
        averageSide = 0;

        for ( i = 2; i < car.numberOfWheels; i++ )
        {
            averageAlong += car.frictionForce[i].z;
            averageSide += car.frictionForce[i].x;
        }
        
        averageAlong /= car.numberOfWheels;
        averageSide /= car.numberOfWheels;
        
        for ( i = 2; i < car.numberOfWheels; i++ )
        {
            normalColly = averageAlong - car.frictionForce[i].z;
            sideDir = averageSide - car.frictionForce[i].x;

            normalColly *= friction_multiplier;
            sideDir *= friction_multiplier;

            if ( Mathf.Abs((float)car.frictionForce[i].z) < Mathf.Abs((float)averageAlong))
            {
                car.frictionForce[i].z += normalColly;
            }

            if ( Mathf.Abs((float)car.frictionForce[i].x) < Mathf.Abs((float)averageSide))
            {
                car.frictionForce[i].x += sideDir;
            }
        }

       	// The mean slide factor over all wheels drives slip damage.
       	float totalWheelSpinFactor = car.wheelSlidingFactor[0];
        for( i = 1; i < car.numberOfWheels; i++ )
        {
        	totalWheelSpinFactor += car.wheelSlidingFactor[i];
        }
        totalWheelSpinFactor /= car.numberOfWheels;
		m_damage.UpdateSlipDamage( totalWheelSpinFactor );
    }

    /// <summary>
    /// Masses at the wheel points come from weight shift when all four wheels touch; otherwise each
    /// wheel gets the shared WSectionMass.
    /// </summary>
    private void Suspension()
    {
        if (car.nWheelsOnGround == 4)
        {
            WeightShift();
        }
        else
        {
            for(int i = car.numberOfWheels; --i >= 0; )
            {
                car.MassAtPoint[i] = car.WSectionMass;
            }
        }
    }

    /// <summary>
    /// Shifts load away from wheels whose suspension reading is high, then rescales so the four
    /// masses sum to the body mass.
    /// </summary>
    private void WeightShift()
    {
		float avgMass = CMDIV_CONST((float)body.mass, 4f );
		
		float maxHeight = 0;
		for( int wheel=0; wheel<4; wheel++ )
		{
			if( wheels[wheel].currentSuspensionLength > maxHeight )
			{
				maxHeight = Mathf.Abs( wheels[wheel].currentSuspensionLength );
			}
		}

        // Largest shift is mass / 16 per unit of normalised suspension length plus the wheel's
        // deviation.
        car.cmvMaxShift = CMDIV_CONST((float)body.mass, 16f);

        for (int i = 0; i < 4; i++)
        {
			float suspensionTotal = car.suspensionReboundLength + car.suspensionCompressionLength;
			float suspensionTotalInv = 1 / suspensionTotal;
            float height = CMMUL(wheels[i].currentSuspensionLength, suspensionTotalInv);
            height += car.cmvWheelDeviation[i];
            
            // Example: 1600 kg gives 400 average and 100 shift; heights 0.2, 0.2, 0.8 and 0.8 give
            // 380, 380, 320 and 320, which the renormalisation below scales by 1600 / 1400 to 434,
            // 434, 366 and 366.
            car.MassAtPoint[i] = CMSUB(avgMass, CMMUL(car.cmvMaxShift, height));
        }

        float test = 0.0f;
        
        for(int i=0; i<4; i++)
        {
            test += car.MassAtPoint[i];
        }
        
        if (test != body.mass)  
        {
            float testValue = body.mass / test;
            for(int i=0; i<4; i++)
            {   
                car.MassAtPoint[i] *= testValue;
            }
        }
    }

    /// <summary>
    /// Stores this step's normals so the next step can compare against them.
    /// </summary>
    private void PostCarUpdateCorrection()
    {
        for (int i = 0; i < car.numberOfWheels; i++)
        {
			car.cmv3OldNormals[i] = car.cmv3Normals[i];
        }
    }
    
    /// <summary>
    /// Called inside FixedUpdate, where Unity's Time.deltaTime returns the fixed step.
    /// </summary>
    private void FixTimeScale(float cmvFPS)
    {
        deltaTime = (float)Time.deltaTime;
        invDeltaTime = 1f / deltaTime;
    }

	/// <summary>
	/// One physics step; the stages below run in an order where each reads what the previous ones
	/// wrote into car.
	/// </summary>
	private void FixedUpdate()
	{
		Vector3 velocity = rigidbody.velocity;
		// Above 150 m/s the velocity is replaced: 10 m/s along its direction if last step's speed
		// was over 20, otherwise half of that speed; spin is halved and the car is moved back from
		// its previous position, with no upward travel while falling.
		if( velocity.sqrMagnitude > m_maxVelocity )
		{
			Vector3 velocityDir = rigidbody.velocity;
			velocityDir.Normalize();
			if( previousLinearVelocity.magnitude > 20f )
			{
				velocityDir *= 10f;
			}
			else
			{
				velocityDir *= ( previousLinearVelocity.magnitude * 0.5f );
			}
			
			Vector3 angularVelocity = rigidbody.angularVelocity;
			angularVelocity.Normalize();
			angularVelocity *= ( previousAngularVelocity.magnitude * 0.5f );
			rigidbody.angularVelocity = angularVelocity;
			
			Vector3 currentPosition = transform.position;
			if( currentPosition.y < m_previousPosition.y )
			{
				velocityDir.y = 0;
			}
			
			currentPosition = m_previousPosition + velocityDir * deltaTime;
			transform.position = currentPosition;
			rigidbody.velocity = velocityDir;
			rigidbody.angularVelocity = angularVelocity;
		}
		
		Vector3 testingDebugDrawLine = Vector3.zero;

		// The centre of mass is restored each step from car data until the spoiler is lost, after
		// which the shifted value is kept.
		if( m_SpoilerRemoved == false )
		{
			if( body.centerOfMass != car.centreOfMass )
			{
				body.centerOfMass = car.centreOfMass;
			}
		}

		if( body.inertiaTensor != car.inertiaTensor )
		{
			body.inertiaTensor = car.inertiaTensor;
		}		

		if( !idle )
		{			
			// Distance since the last step feeds damage weighted by wheel 0's surface rumble; it
			// is skipped when that wheel has no surface.
			if( car.speedMPH > 0.1f )
			{
				Vector3 distanceMoved = transform.position - m_previousPosition;
				if( car.surfaceUnderPoint[0] != Surfaces.NO_OF_SURFACES )
				{
					m_damage.UpdateDistanceDriven( distanceMoved.magnitude, CMR2Surfaces.cmvRumblyMag[ (int)car.surfaceUnderPoint[ 0 ] ] );
				}
			}
		}
		
		if( !idle )
		{
			// Airborne, or pushing the pedal below 1 m/s, counts toward stuck time; any other step
			// resets the timer, but m_stuck stays set until ResetCar.
			if( car.nWheelsOnGround == 0 || ( car.acceleratorPedal != 0f && Mathf.Abs( car.cmvSpeed ) < 1f ) )
			{
				m_stuckTimer += deltaTime;
				if( m_stuckTimer > m_stuckTimeBeforeReset )
				{
					m_stuck = true;
				}
			}
			else
			{
				m_stuckTimer = 0f;
			}
			
			m_slow = false;
			
			// Uses the mph figure computed by the previous step's friction pass.
			if( Mathf.Abs( car.speedMPH ) < 5f )
			{
				m_slow = true;
			}
		}
		
		// Saved before this step's forces so the next step can measure how far the car moved.
		m_previousPosition = transform.position;
		FixTimeScale(Time.deltaTime);
		car.cmvSpeed = body.velocity.magnitude;
		
		// Input, gravity and drag, surface sampling and the ground normal come first, because
		// controls, friction and grip all read them.
		GetInput();
		CmVector3Set(ref cmv3GSlopeForce, 0.0f, 0.0f, 0.0f);
		
		applyGravityAndDrag();
		GetSurfaceInfoAtCar();
		CalculateCentralNormal();
		
		WheelSpin();
		ApplyControls();
		
		// Contact speeds are cleared so wheels skipped by friction this step report zero.
		for (int i = car.numberOfWheels; --i >= 0;)
		{
			car.CPSpeedPerp[i] = car.CPSpeedAlong[i] = 0;
		}
		
		// The car counts as upright unless the ground normal in car space is at or below 0.004 up,
		// leans sideways more than 30 degrees, or leans fore or aft more than 45 degrees; (0.6,
		// 0.8, 0) fails because 0.6 > 0.8 * 0.577.
		car.boWheelOrBody = true;

		testingDebugDrawLine = transform.InverseTransformDirection( car.SurfaceNormal );
		if( testingDebugDrawLine.y <= 0.004f || 
		    Mathf.Abs( testingDebugDrawLine.x ) > Mathf.Abs( testingDebugDrawLine.y ) * TAN_30 ||
		    Mathf.Abs( testingDebugDrawLine.z ) > Mathf.Abs( testingDebugDrawLine.y ) * TAN_45 )
		{
			car.boWheelOrBody = false;
		}
		
		CalculatePointVelocities();
		
		// Friction forces are cleared before friction runs; PowerSlide adds to them later, inside
		// UpdatePositionAndRotation.
		for (int i = 0; i < car.numberOfWheels; i++)
		{
			car.frictionForce[i] = Vector3.zero;
		}
		
		DetermineWheelsOnGround();
		Suspension();
		NormalForces();
		
		DetermineFrictionDirections();
		WheelForces();
		
		UpdatePositionAndRotation();
		// Saved before FeedbackOnEngine, so next step's air control sees this step's rev change.
		car.prevEngineRevs = car.engineRevs;
		FeedbackOnEngine();
		
		SimpleGear();
		
		// Extra force and torque are applied once per step and cleared here, so anything added
		// between steps takes effect in the next step.
		CmVector3Set(ref car.extraForce, 0.0f, 0.0f, 0.0f);
		CmVector3Set(ref car.extraTorque, 0.0f, 0.0f, 0.0f);
		
		car.oldVelocity = body.velocity;
		PostCarUpdateCorrection();

		// Sets each wheel's particle emission, scale and alpha from forward speed, slide speed and
		// spin, using that wheel's surface tuning.
		for (int i = 0; i < car.numberOfWheels; i++)
		{
			float velocityInDriveDirection = Mathf.Abs( CmVector3Dot( ref car.VelocityAtPoint[i], ref car.DriveFront ) );
			float lateralVelocity = Mathf.Abs( car.wheelSlidingSpeed[i] );
			float spinFactor = 0f;
			if( car.wheelRotation[i] > 0.1f )
			{
				spinFactor = Mathf.Abs( car.wheelRotationDelta[i] / car.wheelRotation[i] );
				spinFactor = Mathf.Clamp( car.wheelSpinningFactor[i], 0f, 1f );
			}
			
			float parentEmissionScale = 1f;
			float childEmissionScale = 1f;
			
			getParticleAttributes((int)car.surfaceUnderPoint[i]);
			
			car.parentEmissionRate[i] = 0f;
			car.childEmissionRate[i] = 0f;
			car.particleAlpha[i] = 0f;
			car.childAlpha[i] = 0f;			
			// If the full-emission value is not above the minimum, emission is forced to full;
			// otherwise amount = (speed - min) / full, so min 2, full 10 and speed 7 give 0.5,
			// scale 1 + 0.5 * scaleAtFull - 1, and alpha 0.15.
			if( VfxParentSpeedForFullEmission <= VfxParentMinSpeedForEmission )
			{
				car.parentEmissionRate[i] = 1f;
			}
			else if( velocityInDriveDirection > VfxParentMinSpeedForEmission )
			{
				float parentEmissionAmount = ( velocityInDriveDirection - VfxParentMinSpeedForEmission ) / VfxParentSpeedForFullEmission;
				car.parentEmissionRate[i] += parentEmissionAmount;
				parentEmissionAmount = Mathf.Min( parentEmissionAmount, 1f );
				parentEmissionScale += ( parentEmissionAmount * VfxParentScaleAtFullSpeed - 1f );
				car.particleAlpha[i] = parentEmissionAmount * 0.3f;
			}
			
			if( VfxChildSpeedForFullEmission <= VfxChildMinSpeedForEmission )
			{
				car.childEmissionRate[i] = 1f;
			}
			else if( velocityInDriveDirection > VfxChildMinSpeedForEmission )
			{
				float childEmissionAmount = ( velocityInDriveDirection - VfxChildMinSpeedForEmission ) / VfxChildSpeedForFullEmission;
				car.childEmissionRate[i] += childEmissionAmount;
				childEmissionAmount = Mathf.Min( childEmissionAmount, 1f );
				childEmissionScale += ( childEmissionAmount * VfxChildScaleAtFullSpeed - 1f );
				car.childAlpha[i] = childEmissionAmount * 0.3f;
			}
			
			if( VfxParentSlideSpeedForFullEmission <= VfxParentMinSlideSpeedForEmission )
			{
				car.parentEmissionRate[i] = 1f;
			}
			else if( lateralVelocity > VfxParentMinSlideSpeedForEmission )
			{
				float parentEmissionAmount = ( velocityInDriveDirection - VfxParentMinSlideSpeedForEmission ) / VfxParentSlideSpeedForFullEmission;
				car.parentEmissionRate[i] += parentEmissionAmount;
				parentEmissionAmount = Mathf.Min( parentEmissionAmount, 1f );
				parentEmissionScale += ( parentEmissionAmount * VfxParentScaleAtFullSlide - 1f );
				car.particleAlpha[i] += parentEmissionAmount * 0.5f;
			}
			
			if( VfxChildSlideSpeedForFullEmission <= VfxChildMinSlideSpeedForEmission )
			{
				car.childEmissionRate[i] = 1f;
			}
			else if( lateralVelocity > VfxChildMinSlideSpeedForEmission )
			{
				float childEmissionAmount = ( velocityInDriveDirection - VfxChildMinSlideSpeedForEmission ) / VfxChildSlideSpeedForFullEmission;
				car.childEmissionRate[i] += childEmissionAmount;
				childEmissionAmount = Mathf.Min( childEmissionAmount, 1f );
				childEmissionScale += ( childEmissionAmount * VfxChildScaleAtFullSlide - 1f );
				car.childAlpha[i] += childEmissionAmount * 0.5f;				
			}
			
			if( VfxParentSpinSpeedForFullEmission <= VfxParentMinSpinSpeedForEmission )
			{
				car.parentEmissionRate[i] = 1f;
			}
			else if( spinFactor > VfxParentMinSpinSpeedForEmission )
			{
				float parentEmissionAmount = ( velocityInDriveDirection - VfxParentMinSpinSpeedForEmission ) / VfxParentSpinSpeedForFullEmission;
				car.parentEmissionRate[i] += parentEmissionAmount;
				parentEmissionAmount = Mathf.Min( parentEmissionAmount, 1f );
				parentEmissionScale += ( parentEmissionAmount * VfxParentScaleAtFullSpin - 1f );
				car.particleAlpha[i] += parentEmissionAmount * 0.2f;
			}
			
			if( VfxChildSpinSpeedForFullEmission <= VfxChildMinSpinSpeedForEmission )
			{
				car.childEmissionRate[i] = 1f;
			}
			else if( spinFactor > VfxChildMinSlideSpeedForEmission )
			{
				float childEmissionAmount = ( velocityInDriveDirection - VfxChildMinSpinSpeedForEmission ) / VfxChildSpinSpeedForFullEmission;
				car.childEmissionRate[i] += childEmissionAmount;
				childEmissionAmount = Mathf.Min( childEmissionAmount, 1f );
				childEmissionScale += ( childEmissionAmount * VfxChildScaleAtFullSpeed - 1f );
				car.childAlpha[i] += childEmissionAmount * 0.2f;
			}
			
			// Zero alpha, meaning no term applied, falls back to fully opaque.
			if( car.particleAlpha[i] == 0f )
			{
				car.particleAlpha[i] = 1f;
			}
			
			if( car.childAlpha[i] == 0f )
			{
				car.childAlpha[i] = 1f;
			}
						
			// Rates are capped at 1, then scale the per-wheel maximums, with three child systems
			// per wheel.
			car.childEmissionRate[i] = Mathf.Min( car.childEmissionRate[i], 1f );
			car.parentEmissionRate[i] = Mathf.Min( car.parentEmissionRate[i], 1f );
			
			car.particleEmissionRate[i] = car.parentEmissionRate[i] * car.particleEmissionRateMax[i];
			
			for (int j = 0; j < 3; j++)
			{
				car.childParticleEmissionRate[i,j] = car.childEmissionRate[i] * car.childParticleEmissionRateMax[i,j];
			}	
			
			car.particleEmissionScale[i] = parentEmissionScale;
			car.childParticleEmissionScale[i] = childEmissionScale;
		}
		
		car.oldRestFrame[2] = transform.forward;
		car.oldRestFrame[0] = Vector3.Cross(transform.forward, transform.up);
    	
		Debug.DrawLine( body.worldCenterOfMass, body.worldCenterOfMass + body.transform.forward, Color.red, 0f, false );
		Debug.DrawLine( body.worldCenterOfMass, body.worldCenterOfMass + body.transform.right, Color.red, 0f, false );
		Debug.DrawLine( body.worldCenterOfMass, body.worldCenterOfMass + body.transform.up, Color.red, 0f, false );

    	// Captured after all forces for the next step's speed clamp.
    	previousLinearVelocity = body.velocity;
    	previousAngularVelocity = body.angularVelocity;
    	
    	
    	for( int i=0; i<car.exhaustPositionsLS.Length; ++i )
    	{
    		Vector3 exhaustPosition = car.exhaustPositionsLS[i];
    		Vector3 debugLine = exhaustPosition;
    		debugLine.x += 0.1f;
    		exhaustPosition = transform.TransformPoint(exhaustPosition);
    		debugLine = transform.TransformPoint( debugLine );
    		Debug.DrawLine(exhaustPosition,debugLine, Color.cyan, 0.0f, false );
    		exhaustPosition = car.exhaustPositionsLS[i];
    		debugLine = exhaustPosition;
    		debugLine.y += 0.1f;
    		exhaustPosition = transform.TransformPoint(exhaustPosition);
    		debugLine = transform.TransformPoint( debugLine );
    		Debug.DrawLine(exhaustPosition,debugLine, Color.cyan, 0.0f, false );
    	}
    	
    	// PowerSlide compares against this to detect steering being released.
    	previousSteer = steer;
	}

    /// <summary>
    /// Plays the sounds queued by the last collision at its contact point, then empties the queue,
    /// and sends the scrape intensities to the sound manager every frame.
    /// </summary>
    private void Update()
    {
		for( int audioEventIndex=0; audioEventIndex < m_AudioNumberOfEvents; audioEventIndex++ )
		{
			AudioController.Play( m_AudioCollisionEventName[audioEventIndex], m_AudioCollisionEventPosition, transform.parent, m_AudioCollisionEventVolume[audioEventIndex], m_AudioCollisionEventDelay[audioEventIndex], 0f );
		}
		
		m_AudioNumberOfEvents = 0;
		
		ScrapeSoundManager.scrapeMetalRight(m_ScrapeMetalRightIntensity);
		ScrapeSoundManager.scrapeMetalLeft(m_ScrapeMetalLeftIntensity);
		ScrapeSoundManager.scrapeStoneRight(m_ScrapeStoneRightIntensity);
		ScrapeSoundManager.scrapeStoneLeft(m_ScrapeStoneLeftIntensity);
		ScrapeSoundManager.scrapeWoodRight(m_ScrapeWoodRightIntensity);
		ScrapeSoundManager.scrapeWoodLeft(m_ScrapeWoodLeftIntensity);
    }

	/// <summary>
	/// Re-enables collisions after ResetCar, updates speed-based blends, drives scrape and impact
	/// emitters, decays scrape intensities, and plays any requested exhaust effect.
	/// </summary>
	private void LateUpdate()
	{
		body.detectCollisions = true;
		
		VfxCurrentParentLocalSpaceVelocityBlend = 0f;
		if( VfxParentLocalSpaceVelocityBlendSpeed > 0f )
		{
			float blendScale = Mathf.Min( 1f, car.speedMPH / VfxParentLocalSpaceVelocityBlendSpeed );
			VfxCurrentParentLocalSpaceVelocityBlend = VfxParentLocalSpaceVelocityBlend * blendScale;
		}
		
		VfxCurrentChildLocalSpaceVelocityBlend = 0f;
		if( VfxChildLocalSpaceVelocityBlendSpeed > 0f )
		{
			float blendScale = Mathf.Min( 1f, car.speedMPH / VfxChildLocalSpaceVelocityBlendSpeed );
			VfxCurrentChildLocalSpaceVelocityBlend = VfxChildLocalSpaceVelocityBlend * blendScale;
		}

		// Emission is 20 times the summed intensities on each side, up to 60 with all three
		// materials at 1.
		float scaleLeftWheelFrictionletter = ( m_ScrapeMetalLeftIntensity + m_ScrapeStoneLeftIntensity + m_ScrapeWoodLeftIntensity ) * 20f;
		float scaleRightWheelFrictionletter = ( m_ScrapeMetalRightIntensity + m_ScrapeStoneRightIntensity + m_ScrapeWoodRightIntensity ) * 20f;
		
		car.scrapeLeftEmitter.emissionRate = scaleLeftWheelFrictionletter;
		if( scaleLeftWheelFrictionletter != 0f )
		{
			// A stopped emitter is moved to the latest scrape point plus its offset before it
			// starts.
			if( car.scrapeLeftEmitter.isPlaying == false )
			{
				car.scrapeLeftEmitter.transform.localPosition = m_ScrapeLeftLocalPosition + car.scrapeLeftEmitterOffset;
				car.scrapeLeftEmitter.gameObject.SetActive( true );
				car.scrapeLeftEmitter.Play();
			}
		}
		else if( car.scrapeLeftEmitter.isPlaying == true )
		{
			car.scrapeLeftEmitter.Stop();
		}
		
		car.scrapeRightEmitter.emissionRate = scaleRightWheelFrictionletter;
		if( scaleRightWheelFrictionletter != 0f )
		{
			if( car.scrapeRightEmitter.isPlaying == false )
			{
				car.scrapeRightEmitter.transform.localPosition = m_ScrapeRightLocalPosition + car.scrapeRightEmitterOffset;
				car.scrapeRightEmitter.gameObject.SetActive( true );
				car.scrapeRightEmitter.Play();
			}
		}
		else if( car.scrapeRightEmitter.isPlaying == true )
		{
			car.scrapeRightEmitter.Stop();
		}
		
		// A pending impact picks the effect for the last impact material and places it at the
		// strongest contact point, reparenting it to the car's parent first.
		if( ImpactVfxFactor > 0f)
		{
			car.impactEmitter = car.particleManager.getImpactEffect((int) impactMaterialType);
			
			if(car.impactEmitter.transform.parent != car.transform.parent)
			{
				car.impactEmitter.transform.position = car.transform.position;
				car.impactEmitter.transform.parent = car.transform.parent;
			}
			
			car.impactEmitter.transform.localPosition = m_localCollisionPosiion;
			car.impactEmitter.gameObject.SetActive( true );
			
			car.impactEmitter.Play();
			ImpactVfxFactor = 0f;
		}
		
		// Intensities never exceed 1, so subtracting 1 zeroes them every frame and only contacts
		// reported again keep scrapes going.
		float valueToRemove = 1f;

		m_ScrapeMetalRightIntensity = Mathf.Max( 0f, m_ScrapeMetalRightIntensity - valueToRemove );
		m_ScrapeMetalLeftIntensity = Mathf.Max( 0f, m_ScrapeMetalLeftIntensity - valueToRemove );
		m_ScrapeStoneRightIntensity = Mathf.Max( 0f, m_ScrapeStoneRightIntensity - valueToRemove );
		m_ScrapeStoneLeftIntensity = Mathf.Max( 0f, m_ScrapeStoneLeftIntensity - valueToRemove );
		m_ScrapeWoodRightIntensity = Mathf.Max( 0f, m_ScrapeWoodRightIntensity - valueToRemove );
		m_ScrapeWoodLeftIntensity = Mathf.Max( 0f, m_ScrapeWoodLeftIntensity - valueToRemove );
		
		// World exhaust positions are refreshed every frame from their local positions.
		for( int i=0; i<car.exhaustPositionsLS.Length; i++ )
		{
			car.exhaustPositionsWS[i] = transform.TransformPoint( car.exhaustPositionsLS[i] );
		}
		
		if (m_exhaustDetonation)
		{
			int exhaustSystemUsed = 0;
			if (m_secondaryExhaust)
			{
				exhaustSystemUsed = 1;
	    		m_secondaryExhaust = false;
	    	}
			
			m_exhaustDetonationVFX[exhaustSystemUsed].Play(true);	
			m_exhaustDetonation = false;
		}
	}

    /// <summary>
    /// Engages first gear and sets the driven wheels' rotation to revs times the inverse first-gear
    /// ratio, then starts a 10-step countdown that softens spin reduction.
    /// </summary>
    private void PutCarIntoFirst()
    {
        car.gear = (char)1;
        if (car.frontRearPowerRatio == (float)0)
        {
            car.wheelRotation[2] = car.wheelRotation[3] = CMMUL(car.engineRevs, car.gearRatioInv[car.gear]);
        }
        else if (car.frontRearPowerRatio == (float)1)
        {
            car.wheelRotation[0] = car.wheelRotation[1] = CMMUL(car.engineRevs, car.gearRatioInv[car.gear]);
        }
        else
        {
            car.wheelRotation[0] = car.wheelRotation[1] = car.wheelRotation[2] = car.wheelRotation[3] = CMMUL(car.engineRevs, car.gearRatioInv[car.gear]);
        }
        car.nIntoFirst = (char)10;
        car.cmvDispRevs = (float)car.engineRevs;
    }
	
	/// <summary>
	/// Reads steering, throttle and handbrake unless auto-drive input is on, then updates the turn
	/// counter, the engine-load flag and idle overrides.
	/// </summary>
	private void GetInput()
	{
		float oldThrottle = throttle;
		if( !m_useAutoDriveInput )
		{
			bool gotInputFromController = true;
			if( m_SolroniaEnableProportionalSteering == true && InputSystem.GetOptionsInputProfile() != OptionsInputProfile.Digital )
			{
				gotInputFromController = false;
			}
			
			if( gotInputFromController )
			{
				// Only 1 percent of the previous steer carries over, so a previous 0.8 plus input
				// 0.5 gives 0.508.
				steer = steer * 0.01f;
				throttle = (float) InputSystem.getAction( g_action_id_type.ACTION_THROTTLE );
				steer = Mathf.Clamp( steer + InputSystem.getAction( g_action_id_type.ACTION_STEER ), -1f, 1f );
				// Handbrake changes
				handbrake = InputSystem.getAction( g_action_id_type.ACTION_HBRAKE ) > 0f ? true : false;
			}
			else
			{
				throttle = (float) InputSystem.getAction( g_action_id_type.ACTION_THROTTLE );
				
				// Squares analogue input and keeps its sign, so half stick gives 0.25 and low
				// input gives fine control.
				float analoguePadInput = Mathf.Clamp( InputSystem.getAction( g_action_id_type.ACTION_STEER ), -1f, 1f );
				float sign = 1f;
				if( analoguePadInput < 0f )
				{
					sign = -1f;
				}
				
				steer = Mathf.Clamp( steer + ( analoguePadInput * analoguePadInput * sign ), -1f, 1f );
				// Handbrake changes
				handbrake = InputSystem.getAction( g_action_id_type.ACTION_HBRAKE ) > 0f ? true : false;
			}	
			
			// The handbrake cancels throttle, and its sound plays once per press.
			if( handbrake == true )
			{
				throttle = 0f;
				if( handbrakePlayed == false && !AudioController.IsPlaying("handbrake") )
				{
					AudioController.Play( "handbrake", 1f, 0f, 0f );
					handbrakePlayed = true;
				}
			}
			else
			{
				handbrakePlayed = false;
			}
			
		}
		if( steer != 0f )
		{
			if( InputSystem.GetOptionsInputProfile() == OptionsInputProfile.Digital )
			{
				car.wheelTurnCounter = 1f;
			}
			else
			{
				// Analogue steering ramps the counter over MAX_EXTRA_TURN_TIME seconds; at 0.02 s
				// steps with a time of 1 it takes 50 steps to reach 1.
				car.wheelTurnCounter = Mathf.Min( car.wheelTurnCounter + deltaTime, MAX_EXTRA_TURN_TIME ) / MAX_EXTRA_TURN_TIME;
			}
		}
		else
		{
			car.wheelTurnCounter = 0f;
		}
		
		engineUnderLoad = false;
		
		// Load needs positive throttle that is not falling and no pending gear change.
		if (throttle > 0f && throttle >= oldThrottle && car.cChangeDelay == 0f)
		{
			engineUnderLoad = true;
		}
		// Idle forces handbrake and neutral every step.
		if (idle)
		{
			handbrake = true;
			car.gear = (char)0;
		}
	}



    /// <summary>
    /// Turns raw throttle into eased accelerator and brake pedals, reduces steering lock with
    /// speed, sets the wheel angle, moves wheel wobble, and updates the visual wheels.
    /// </summary>
    private void ApplyControls()
    {
		// In reverse the throttle sign is flipped, so the brake input drives backward and the
		// throttle input brakes.
		float throttleValue = throttle;
		if( car.boBrakeReverseOn )
		{
			throttleValue *= -1f;
		}
		
		// Forward drive
		if( throttleValue > 0f)
		{
		    // The accelerator follows sin(counter * 90 degrees): the counter rises at
		    // DROP_OFF_TIME_BASE per second and falls twice as fast, so 0.5 gives 0.707, and a
		    // full counter passes the raw value through.
		    car.dropOffCounter += DROP_OFF_TIME_BASE * deltaTime;
			if( car.dropOffCounter > 1f)
			{
				car.dropOffCounter = 1f;
				car.acceleratorPedal = throttleValue;
			}
			else
			{
				float calculatedAngle = car.dropOffCounter * 90f * Mathf.Deg2Rad;
 				car.acceleratorPedal = Mathf.Sin(calculatedAngle);
			}
		}
		else if( throttleValue <= 0f)
		{
            car.dropOffCounter -= DROP_OFF_TIME_BASE * deltaTime * 2f;
            if (car.dropOffCounter < 0)
            {
				car.dropOffCounter = 0f;
				car.acceleratorPedal = 0f;
            }
            else
            {
				float calculatedAngle = car.dropOffCounter * 90f * Mathf.Deg2Rad;
 				car.acceleratorPedal = Mathf.Sin(calculatedAngle);
		    }
		}
		
        // Braking
        if ( throttleValue < 0 )
        {
            float brakeVal;
            float brakeDecrement;
            // The brake ramps the same way toward brakeshoes, and the mean of two brake damage
            // values reduces it.
            brakeVal = BRAKE_ON_TIME_BASE * deltaTime;
            car.brakeCounter += brakeVal;

            if ( car.brakeCounter > 1f)
            {
                car.brakePedal = 1f;
                car.brakeCounter = 1f;
                car.braking = car.brakeshoes * -throttleValue;
            }
            else
            {
                brakeDecrement = car.brakeCounter * 90f * Mathf.Deg2Rad;
                
                car.brakePedal  = Mathf.Sin(brakeDecrement);
                car.braking = car.brakeshoes * car.brakePedal;
            }
            car.braking *= 1f - ( ( m_damage.GetBrakingDamage(0) + m_damage.GetBrakingDamage(1) ) * 0.5f );           
        }
        else
        {
            car.brakeCounter = 0f;
            car.braking = 0f;
            car.brakePedal = 0f;
        }
        
        float wheelAngle = car.frontWheelAngle * Mathf.Rad2Deg;
        float lockToLock = car.wheelLock * Mathf.Rad2Deg;
        
        if( car.speedMPH > m_speedToBeginLockReduction )
        {
			float reductionAmount = ( car.speedMPH - m_speedToBeginLockReduction ) / ( m_speedToEndLockReduction - m_speedToBeginLockReduction );
			reductionAmount = Mathf.Clamp( reductionAmount, 0f, 1f );
			if( m_lockReductionRate != 1f )
			{
				reductionAmount = Mathf.Pow( reductionAmount, m_lockReductionRate );
			}
			reductionAmount *= m_maximumAmountOfLockReduction;
			reductionAmount = 1f - reductionAmount; 
			lockToLock *= reductionAmount;
        }
        
        // Steering angle is steer times the speed-reduced lock, converted to radians.
        float heading = steer * lockToLock * Mathf.Deg2Rad;
        car.frontWheelAngle = heading;
		wheelAngle = heading;

        if ( Mathf.Abs(wheelAngle) > lockToLock)
        {
            if ( wheelAngle > 0 )
            {
                wheelAngle = lockToLock;
            }
            else
            {
                wheelAngle = -lockToLock;
            }
        }
        car.dispWheelAngle = wheelAngle;
        
        float wheelWobbleFrequency = m_damage.GetWheelWobbleFrequencyMax();
        
        // Each wheel's wobble offset moves toward its target at up to speed * 0.04 (capped at 1),
        // times deltaTime and the damage wobble frequency, and only above 5 percent of that cap.
        for ( int i = 0; i < car.numberOfWheels; i++ )
        {
			float amountToShake = Mathf.Min( car.VelocityAtPoint[i].magnitude * 0.04f, 1f );
			if( amountToShake > 0.05f )
			{
				amountToShake *= deltaTime;
				amountToShake *= wheelWobbleFrequency;
				if( m_CurrentWheelOffset[i] > m_TargetWheelOffset[i] )
				{
				    m_CurrentWheelOffset[i] -= amountToShake;
				    if ( m_CurrentWheelOffset[i] < m_TargetWheelOffset[i] )
				    {
				        m_CurrentWheelOffset[i] = m_TargetWheelOffset[i];
				    }
				}
				else
				{
				    m_CurrentWheelOffset[i] += amountToShake;
				    if ( m_CurrentWheelOffset[i] > m_TargetWheelOffset[i] )
				    {
				        m_CurrentWheelOffset[i] = m_TargetWheelOffset[i];
				    }
				}
				
				// On arrival, a non-zero target goes back to zero and a zero target picks a new
				// random one within 0.65 of a damage-scaled range, which steering widens for the
				// front wheels.
				if ( m_CurrentWheelOffset[i] == m_TargetWheelOffset[i] )
				{
					if( m_TargetWheelOffset[i] != 0 )
					{
						m_TargetWheelOffset[i] = 0;
					}
					else
					{
						float range = 0.2f;
						if( i < 2 )
						{
							range += 0.8f * steer;	
						}
						range *= m_damage.GetWheelOffset(0);
						m_TargetWheelOffset[i] = Random.Range( -range * 0.65f, range * 0.65f );			
					}
		        }
			}
        }

        // Front wheels show the steering angle plus wobble; rear wheels show only wobble.
        wheels[0].setWheelAngle( car.dispWheelAngle + m_CurrentWheelOffset[0], car.wheelRotation[0] );
        wheels[1].setWheelAngle( car.dispWheelAngle + m_CurrentWheelOffset[1], car.wheelRotation[1] );
        
        wheels[2].setWheelAngle( m_CurrentWheelOffset[2], car.wheelRotation[2] );
        wheels[3].setWheelAngle( m_CurrentWheelOffset[3], car.wheelRotation[3] );
        
        // Stop the user from being able to drive in reverse on the spot.
        if( car.speedMPH < 1)
        {
            // Below 1 mph with no throttle or in neutral the handbrake is forced on.
            if( throttle == 0 || car.gear == 0)
            {
                handbrake = true;
            }
        }
	}

    /// <summary>
    /// Adds drag, gravity with in-air boost, and downforce to car.extraForce in car space, and
    /// records the downforce values for the grip limits.
    /// </summary>
    private void applyGravityAndDrag()
    {
        // Downforce uses squared speed, so it grows four times when speed doubles.
        float bodyResDrag = body.velocity.sqrMagnitude;
        Vector3 bodyResVec = -body.velocity * cmvAirResistanceCoeff * ( m_damage.GetDragIncreaseFactor() );
        bodyResVec *= body.velocity.magnitude;
        
        float gravityAmt = car.gravityFactor;
        
        // Airborne gravity ramps up: factor 1, extra 0.5, ramp 1 s, after 0.5 s gives 1.25.
        if( car.nWheelsOnGround == 0 )
        {
	        if( inAirGravityIncreaseTime > 0f )
	        {
				inAirTime = Mathf.Min( inAirGravityIncreaseTime, inAirTime + deltaTime );
				gravityAmt += inAirGravityFactor * ( inAirTime / inAirGravityIncreaseTime );
			}
			else
			{
				gravityAmt += inAirGravityFactor;
			}
		}
		else
		{
			inAirTime = 0f;
		}
		
        bodyResVec += Physics.gravity * body.mass * gravityAmt;
        // Converted to car space because extraForce is stored in car space and turned to world
        // space when applied.
        bodyResVec = transform.InverseTransformDirection( bodyResVec );

		// Downforce per squared speed is the default plus the factor reduced by damage.
		float downForceToAdd = car.m_defaultDownForce + car.m_downForceFactor * ( 1f - m_damage.GetDownForceLoss() );
		Vector3 downForceDirection = Vector3.down;
		
		m_CurrentDownForce = bodyResDrag * downForceToAdd;
		m_SpoilerLossDownForce = bodyResDrag * m_damage.GetDownForceLossForBrokenSpoiler();
		
		// The first time the spoiler loses downforce, the centre of mass shifts once and stops
		// being restored each step.
		if( m_SpoilerRemoved == false && m_SpoilerLossDownForce > 0f )
		{
			m_SpoilerRemoved = true;
			body.centerOfMass += m_CentreOfMassOffsetForDamagedSpoiler;
		}
		
		// Vector3.down is added to a car-space vector, so downforce pushes along the car's own
		// down axis.
		downForceDirection *= m_CurrentDownForce + m_SpoilerLossDownForce;
		bodyResVec += downForceDirection;
		car.extraForce += bodyResVec;
    }

    /// <summary>
    /// Samples each wheel's suspension and surface, applies suspension damage, links front and rear
    /// on each side for hydro-elastic cars, applies the anti-roll bars, and stores the per-step
    /// suspension impulses.
    /// </summary>
    private void GetSurfaceInfoAtCar()
    {
        for (int i = 0; i < car.numberOfWheels; i++)
        {
			suspensionForces[i] = wheels[i].calculateSuspensionForce(ref car, i, debugSurfaceType, ref m_damage, ref rumbleForces[i]);
			
            if (canTakeDamage)
			{
	            m_damage.UpdateSuspensionDamage(suspensionForces[i], i);
			}
        }
        
        float damageVal = m_damage.GetSuspensionDamage();
        float health = 1f - damageVal;

		// Hydro-elastic: when a wheel is compressed past its compression length, the wheel on the
		// other axle of the same side gains a negative force of its strength * overshoot * health.
		if( car.m_useHydroElasticSuspension )
		{
			float length;
			
			length = wheels[0].currentSuspensionLength - car.suspensionCompressionLength;
			if( length < 0f )
			{
				float suspensionCheck = wheels[2].requiredStrength * length * health;
				rumbleForces[2] += suspensionCheck;
			}
			
			length = wheels[1].currentSuspensionLength - car.suspensionCompressionLength;
			if( length < 0f )
			{
				float suspensionCheck = wheels[3].requiredStrength * length * health;
				rumbleForces[3] += suspensionCheck;
			}
			
			length = wheels[2].currentSuspensionLength - car.suspensionCompressionLength;
			if( length < 0f )
			{
				float suspensionCheck = wheels[0].requiredStrength * length * health;
				rumbleForces[0] += suspensionCheck;
			}
			
			length = wheels[3].currentSuspensionLength - car.suspensionCompressionLength;
			if( length < 0f )
			{
				float suspensionCheck = wheels[1].requiredStrength * length * health;
				rumbleForces[1] += suspensionCheck;
			}
		}

        // Anti-roll: difference * strength * health, clamped to [-left, right], is added to the
        // left wheel and subtracted from the right; 100 and 60 with strength 0.5 become 120 and
        // 40.
        if ( car.frontAntiRollBarStrength > 0 )
        {
            float value = rumbleForces[0] - rumbleForces[1];
            value *= car.frontAntiRollBarStrength * health;
            value = Mathf.Clamp(value, -rumbleForces[0], rumbleForces[1]);
            
            rumbleForces[0] += value;
            rumbleForces[1] -= value;
        }

        if ( car.rearAntiRollBarStrength > 0 )
        {            
            float value = rumbleForces[2] - rumbleForces[3];
            
            health = 1f - damageVal;
            
            value *= car.rearAntiRollBarStrength * health;
            value = Mathf.Clamp(value, -rumbleForces[2], rumbleForces[3]);
            
            rumbleForces[2] += value;
            rumbleForces[3] -= value;
        }
        
        // Forces become impulses for one step along the body's up axis.
        for (int i = 0; i < car.numberOfWheels; i++ )
        {
            suspensionForces[i] *= deltaTime;
			rumbleForces[i] *= deltaTime;
			
			m_suspensionForceVectors[i] = body.transform.up * rumbleForces[i];
        }
    }

	/// <summary>
	/// Applies the suspension setup to ride height, travel and damping, then sets wheel strengths
	/// so that together they carry the car's weight over the travel ratio.
	/// </summary>
	private void initialiseSuspensionStrengths()
	{
		float setupValue = CarSetup.GetSuspensionSetupAsFloat();
		float averagedwheelBodyDistanceRelative = 0.0f;

		// Setup is centred on 0.5: setup 1 lowers ride heights by 0.075, adds 0.09 rebound and
		// 0.075 compression travel, and halves damping; values are changed in place, so repeated
		// calls compound.
		car.frontRideHeightOffset -= 0.15f * ( setupValue - 0.5f );
		car.rearRideHeightOffset -= 0.15f * ( setupValue - 0.5f );
		
		car.suspensionReboundLength += 0.18f * ( setupValue - 0.5f );
		car.suspensionCompressionLength += 0.15f * ( setupValue - 0.5f );
		
		car.suspensionReboundDampingFront -= car.suspensionReboundDampingFront * ( setupValue - 0.5f );
		car.suspensionReboundDampingRear -= car.suspensionReboundDampingRear * ( setupValue - 0.5f );
		car.suspensionCompressionDampingFront -= car.suspensionCompressionDampingFront * ( setupValue - 0.5f );
		car.suspensionCompressionDampingRear -= car.suspensionCompressionDampingRear * ( setupValue - 0.5f );
		
		for( int wheel=0; wheel<wheels.Length; wheel++ )
		{
			Vector3 wheelLocalPosition = wheels[wheel].transform.localPosition;
			wheelLocalPosition -= body.centerOfMass;
			// The inertia magnitude is a common factor and cancels in the ratio below, so each
			// wheel's weight is the average distance over its own distance: 1.5 and 2.5 around an
			// average of 2 give 1.333 and 0.8.
			averagedwheelBodyDistanceRelative += wheelLocalPosition.magnitude * body.inertiaTensor.sqrMagnitude;
		}
		
		averagedwheelBodyDistanceRelative /= wheels.Length;
		
		float totalStrength = 0f;
		for( int wheel=0; wheel<wheels.Length; wheel++ )
		{
			Vector3 wheelLocalPosition = wheels[wheel].transform.localPosition;
			wheelLocalPosition -= body.centerOfMass;
			
			float wheelBodyDistanceRelative = wheelLocalPosition.magnitude * body.inertiaTensor.sqrMagnitude;
			wheelBodyDistanceRelative /= averagedwheelBodyDistanceRelative;
			wheelBodyDistanceRelative = 1f / wheelBodyDistanceRelative;
			
			wheels[wheel].setupSuspensionStrength( wheelBodyDistanceRelative, body, wheels.Length, car );
			totalStrength += wheels[wheel].requiredStrength;
		}
		
		// Target total is |mass * g * gravityFactor| * (rebound + compression) / rebound; 1000 kg
		// with travel 0.1 and 0.2 gives 9810 * 3 = 29430.
		float massVal = Mathf.Abs( body.mass * Physics.gravity.y * car.gravityFactor ); 
		float summedSuspensionLength = ( car.suspensionReboundLength + car.suspensionCompressionLength ) / car.suspensionReboundLength;
		massVal *= summedSuspensionLength;
		
		float requiredScale = massVal / totalStrength;
		
		for(int wheel=0; wheel<wheels.Length; wheel++)
		{
			wheels[wheel].requiredStrength *= requiredScale;
		}
	}

	void OnGUI()
	{

	}

	/// <summary>
	/// Counts down the gear change delay and picks gears by speed thresholds, with reverse and
	/// first chosen from the throttle sign near standstill; each shift sets wheel speed limits and
	/// clutch slip times.
	/// </summary>
	private void SimpleGear()
	{
		bool onGround = false;
		
		if( car.cChangeDelay > 0f )
		{
			car.cChangeDelay = Mathf.Max( 0.0f, car.cChangeDelay - deltaTime );
		}
		
		for( int i=0; i<car.numberOfWheels; i++ )
		{
			if( car.boWheelOnGround[i] )
			{
				onGround = true;
				break;
			}
		}
		
		// Set when any wheel's spin factor exceeds the threshold, and it blocks upshifts.
		bool grippedWheels = false;
		for( int i=0; i<car.numberOfWheels; i++ )
		{
			if( car.wheelSpinningFactor[i] > maxWheelSpinFactorForGearChange )
			{
				grippedWheels = true;
			}
		}
		
		
		if( onGround && car.gear != car.reverseGear )
		{
			// Upshift needs ground contact, a forward gear below the top, speed over that gear's
			// upshift speed, enough revs, no pending delay, and no spinning wheels.
			if( car.gear < car.numberOfForwardGears && car.speedMPH > car.gearUpShiftSpeed[(int)car.gear] && car.engineRevs > car.minimumRPMForUpShift )
			{
				if( car.cChangeDelay == 0f && grippedWheels == false )
				{
					car.cChangeDelay = gearChangeDuration + m_damage.GetGearChangeIncrease();
					car.gear++;
					m_lastGearChangeUp = true;
					
					m_maxWheelRPM = car.maxRevs / 60f * car.gearRatioInv[ (int)car.gear ];
					
					// Clutch slip lasts 2.5 s when shifting into first, and 0.375 s for other
					// upshifts.
					if( car.gear == 1 )
					{
						m_clutchDelay = m_clutchDelayMax;
						m_initialClutchDelay = m_clutchDelay;
					}
					else
					{
						m_clutchDelay = m_clutchDelayMax * 0.15f;
						m_initialClutchDelay = m_clutchDelay;
					}
				}
			}
			else if( car.gear > 1 && car.speedMPH < car.gearDownShiftSpeed[(int)car.gear] && car.cChangeDelay <= gearChangeDuration * 0.1f )
			{
				car.cChangeDelay = ( gearChangeDuration + m_damage.GetGearChangeIncrease() ) * 0.5f;
				AudioController.Play( "GearDownClunk", 1.0f, 0.0f, 0.0f ); 
				car.gear--;
				m_lastGearChangeUp = false;
				
				m_maxWheelRPM = car.maxRevs / 60f * car.gearRatioInv[ (int)car.gear ];
				m_clutchDelay = m_clutchDelayMax;
				if( car.gear == 1 )
				{
					m_clutchDelay = m_clutchDelayMax * 0.5f;
					m_initialClutchDelay = m_clutchDelay;
				}
				else
				{
					m_clutchDelay = m_clutchDelayMax * 0.075f;
					m_initialClutchDelay = m_clutchDelay;
				}
			}
		}
		
		if( car.cChangeDelay == 0.0f )
		{
			// Reverse is chosen by braking in first or lower at revs under 1.5 times idle (800
			// idle means below 1200) while nearly stopped, which also sets the flag that flips
			// throttle in ApplyControls.
			float minRevValueToChangeGear  = car.idleRPM * 1.5f;
			if( throttle < 0.0f && car.gear <= 1 && car.engineRevs < minRevValueToChangeGear && Mathf.Abs( car.VelocityAtPoint[0].z ) < m_maximumSpeedToToggleReverse )
			{
				car.gear = (char)car.reverseGear;
				m_lastGearChangeUp = true;
				car.boBrakeReverseOn = true;
				car.cChangeDelay = gearChangeDuration + m_damage.GetGearChangeIncrease();
				
				m_maxWheelRPM = Mathf.Abs( car.maxRevs / 60f * car.gearRatioInv[ (int)car.gear ] );
				m_clutchDelay = m_clutchDelayMax;
				m_initialClutchDelay = m_clutchDelay;
			}
			else if( throttle >= 0.0f && car.gear == car.reverseGear && Mathf.Abs( car.VelocityAtPoint[0].z ) < m_maximumSpeedToToggleFirst )
			{
				car.gear = (char)1;
				m_lastGearChangeUp = true;
				car.boBrakeReverseOn = false;
				car.cChangeDelay = gearChangeDuration + m_damage.GetGearChangeIncrease();

				m_maxWheelRPM = car.maxRevs / 60f * car.gearRatioInv[ (int)car.gear ];
				m_clutchDelay = m_clutchDelayMax;
				m_initialClutchDelay = m_clutchDelay;
			}
		}
		if( idle )
		{
			car.boBrakeReverseOn = false;
		}
	}
	
	/// <summary>
	/// Teleports and stops the car; collisions stay off until the next LateUpdate turns them back
	/// on.
	/// </summary>
	public void ResetCar( Vector3 position, Quaternion rotation )
	{
		body.detectCollisions = false;
		transform.position = position;
		transform.rotation = rotation;
		body.velocity = Vector3.zero;
		body.angularVelocity = Vector3.zero;
		m_stuckTimer = 0f;
		m_stuck = false;
	}
	
	/// <summary>
	/// Index 0..3 in wheel order.
	/// </summary>
	public Vector3 GetGroundPositionUnderWheel( int wheelIndex )
	{
		return wheels[wheelIndex].GetGroundPosition();
	}


	/// <summary>
	/// Trigger objects on the Triggers layer are treated as bushes, with sound and effect above the
	/// minimum speed; any other trigger is passed to m_OnTrigger if set.
	/// </summary>
	private void OnTriggerEnter(Collider other)
	{
		if(other.gameObject.layer == (int)Layers.Triggers)
		{
			if(car.speedMPH > m_minSpeedForBushImpact)
			{
				float speedScale = (car.speedMPH - m_minSpeedForBushImpact) / 45f;
				speedScale = Mathf.Clamp( speedScale, 0f, 2f );
				
				Vector3 collisionPosition = other.transform.position;
				// The effect is placed at the bush's position but at the car's height.
				collisionPosition.y = rigidbody.position.y;
				
				AudioController.Play("Rustle", other.transform, 1f, 0f, 0f);
				
				car.particleManager.playBushEffect( collisionPosition );
			}
		}
		else if( m_OnTrigger != null )
		{
			m_OnTrigger( other );	
		}
	}


	/// <summary>
	/// Raises scrape intensities for contacts that are not on the car's bottom face and whose
	/// normal is nearly perpendicular to travel, by side and material.
	/// </summary>
	private void OnCollisionStay( Collision current )
	{
		float force;
		
		for( int collisionContactIndex=0; collisionContactIndex < current.contacts.Length; collisionContactIndex++ )
		{
			if( body.velocity.sqrMagnitude > m_AudioMinVelocityForScrape )
			{
				float testDot = Vector3.Dot( body.velocity.normalized, current.contacts[collisionContactIndex].normal );
				Damage.CollisionFace collisionFace = CalculateCollisionFace( current.contacts[collisionContactIndex].point ); 
				
				if( collisionFace != Damage.CollisionFace.BOTTOM && Mathf.Abs( testDot ) < m_AudioMaximumDotForScrape )
				{
					// Scrape strength is the impact force along the contact normal divided by
					// m_AudioScrapeForceMax; 2.5 out of 5 adds 0.5, capped at 1.
					force = Vector3.Dot( current.impactForceSum, current.contacts[collisionContactIndex].normal );
					float scrapeScale = force / m_AudioScrapeForceMax;
					
					Vector3 localScrapePosition = transform.InverseTransformPoint( current.contacts[collisionContactIndex].point );
					bool leftSide = false;
					if( localScrapePosition.x < 0f )
					{
						leftSide = true;
					}
					
					// Upside down, local left and right swap.
					if( transform.up.y < 0f )
					{
						leftSide = !leftSide;
					}

					if( leftSide )
					{
						m_ScrapeLeftLocalPosition = localScrapePosition;
					}
					else
					{
						m_ScrapeRightLocalPosition = localScrapePosition;
					}
					
					// Contacts without a material count as stone; unlisted types count as metal,
					// and trees count as wood here.
					PhysicMaterialType physicMaterialUsed = PhysicMaterialType.STONE_TYPE;
					if( current.contacts[collisionContactIndex].otherCollider.material != null )
					{
						physicMaterialUsed = CMR2Surfaces.getPhysicMaterialType( current.contacts[collisionContactIndex].otherCollider.material.name );
					}

					switch ( physicMaterialUsed )
					{
						case PhysicMaterialType.STONE_TYPE:
							if( leftSide )
							{
								m_ScrapeStoneLeftIntensity = Mathf.Min( 1f, m_ScrapeStoneLeftIntensity + scrapeScale );
							}
							else
							{
								m_ScrapeStoneRightIntensity = Mathf.Min( 1f, m_ScrapeStoneRightIntensity + scrapeScale );
							}
							break;
							
						case PhysicMaterialType.METAL_TYPE:
							if( leftSide )
							{
								m_ScrapeMetalLeftIntensity = Mathf.Min( 1f, m_ScrapeMetalLeftIntensity + scrapeScale );
							}
							else
							{
								m_ScrapeMetalRightIntensity = Mathf.Min( 1f, m_ScrapeMetalRightIntensity + scrapeScale );
							}
							break;
							
						case PhysicMaterialType.WOOD_TYPE:
						case PhysicMaterialType.TREE_TYPE:
							if( leftSide )
							{
								m_ScrapeWoodLeftIntensity = Mathf.Min( 1f, m_ScrapeWoodLeftIntensity + scrapeScale );
							}
							else
							{
								m_ScrapeWoodRightIntensity = Mathf.Min( 1f, m_ScrapeWoodRightIntensity + scrapeScale );
							}
							break;
							
						default:
							if( leftSide )
							{
								m_ScrapeMetalLeftIntensity = Mathf.Min( 1f, m_ScrapeMetalLeftIntensity + scrapeScale );
							}
							else
							{
								m_ScrapeMetalRightIntensity = Mathf.Min( 1f, m_ScrapeMetalRightIntensity + scrapeScale );
							}
							break;
					}
				}
			}
		}
	}

	/// <summary>
	/// When damage is on, finds the strongest contact, applies damage there, sets scrape
	/// intensities, sets the impact effect strength, and queues impact sounds for Update.
	/// </summary>
	private void OnCollisionEnter( Collision current )
	{
		if ( canTakeDamage )
		{
			int largestCollisionPoint = 0;
			float highestCollisionValue = 0.0f;
			float force = 0.0f;
			float rotationalShiftOnCollision = 0.1f;
			for ( int i=0; i<current.contacts.Length; i++ )
			{
				// Each contact's force is the impact along its normal, reduced by up to 10 percent
				// when the normal matches the car's up; a flat landing keeps 90 percent.
				force = Vector3.Dot( current.impactForceSum, current.contacts[i].normal );
				float alignment = Vector3.Dot( transform.up, current.contacts[i].normal );
				alignment = Mathf.Max( 0f, alignment );
				alignment *= rotationalShiftOnCollision;
				force = force - ( force * alignment );

				if( force > highestCollisionValue )
				{
					highestCollisionValue = force;
					largestCollisionPoint = i;
				}
				
				if( body.velocity.sqrMagnitude > m_AudioMinVelocityForScrape )
				{
					float testDot = Vector3.Dot( body.velocity.normalized, current.contacts[i].normal );
					Damage.CollisionFace collisionFace = CalculateCollisionFace( current.contacts[i].point );
					
					if( collisionFace != Damage.CollisionFace.BOTTOM && Mathf.Abs( testDot ) < m_AudioMaximumDotForScrape )
					{
						force = Vector3.Dot( current.impactForceSum, current.contacts[i].normal );
						float scrapeScale = force / m_AudioScrapeForceMax;
						
						Vector3 localScrapePosition = transform.InverseTransformPoint( current.contacts[i].point );
						bool leftSide = false;
						if( localScrapePosition.x < 0f )
						{
							leftSide = true;
						}
						
						if( transform.up.y < 0f )
						{
							leftSide = !leftSide;
						}

						if( leftSide )
						{
							m_ScrapeLeftLocalPosition = localScrapePosition;
						}
						else
						{
							m_ScrapeRightLocalPosition = localScrapePosition;
						}
						
						PhysicMaterialType physicMaterialUsed = PhysicMaterialType.STONE_TYPE;
						if( current.contacts[i].otherCollider.material != null )
						{
							physicMaterialUsed = CMR2Surfaces.getPhysicMaterialType( current.contacts[i].otherCollider.material.name );
						}

						// In this handler TREE_TYPE falls to the default case and counts as metal
						// scrape.
						switch ( physicMaterialUsed )
						{
							case PhysicMaterialType.STONE_TYPE:
								if( leftSide )
								{
									m_ScrapeStoneLeftIntensity = Mathf.Min( 1f, m_ScrapeStoneLeftIntensity + scrapeScale );
								}
								else
								{
									m_ScrapeStoneRightIntensity = Mathf.Min( 1f, m_ScrapeStoneRightIntensity + scrapeScale );
								}
								break;
								
							case PhysicMaterialType.METAL_TYPE:
								if( leftSide )
								{
									m_ScrapeMetalLeftIntensity = Mathf.Min( 1f, m_ScrapeMetalLeftIntensity + scrapeScale );
								}
								else
								{
									m_ScrapeMetalRightIntensity = Mathf.Min( 1f, m_ScrapeMetalRightIntensity + scrapeScale );
								}
								break;
								
							case PhysicMaterialType.WOOD_TYPE:
								if( leftSide )
								{
									m_ScrapeWoodLeftIntensity = Mathf.Min( 1f, m_ScrapeWoodLeftIntensity + scrapeScale );
								}
								else
								{
									m_ScrapeWoodRightIntensity = Mathf.Min( 1f, m_ScrapeWoodRightIntensity + scrapeScale );
								}
								break;
								
							default:
								if( leftSide )
								{
									m_ScrapeMetalLeftIntensity = Mathf.Min( 1f, m_ScrapeMetalLeftIntensity + scrapeScale );
								}
								else
								{
									m_ScrapeMetalRightIntensity = Mathf.Min( 1f, m_ScrapeMetalRightIntensity + scrapeScale );
								}
								break;
						}
					}
				}
			}
			
			// The damage centre is moved inward from the contact by the other collider's extent
			// magnitude, and that magnitude is also the radius.
			float impactRadius = current.contacts[largestCollisionPoint].otherCollider.bounds.extents.magnitude;
			float impactRadiusSqr = impactRadius;
			Vector3 myPosition = current.contacts[largestCollisionPoint].point - current.contacts[largestCollisionPoint].normal * impactRadiusSqr;
			Damage.CollisionFace impactFace = CalculateCollisionFace( current.contacts[largestCollisionPoint].point );
			m_damage.ApplyCollisionDamage( myPosition, impactRadiusSqr, highestCollisionValue, impactFace, current.contacts[0].point );
			m_AudioCollisionEventPosition = current.contacts[largestCollisionPoint].point;
			// The queue is emptied before filling, so only the latest collision's sounds play.
			m_AudioNumberOfEvents = 0;
			
			// Impact effect strength is the force's position between the min and max, never below
			// the pending value, capped at 1.
			if( highestCollisionValue > ImpactVfxMinForceForEmission )
			{
				float newVal = ImpactVfxFactor;
				ImpactVfxFactor = 1f;
				if ( ImpactVfxMaxForceForFullEmission > ImpactVfxMinForceForEmission )
				{ 
					ImpactVfxFactor = ( highestCollisionValue - ImpactVfxMinForceForEmission ) / ( ImpactVfxMaxForceForFullEmission - ImpactVfxMinForceForEmission );
				}
				ImpactVfxFactor = Mathf.Clamp( ImpactVfxFactor, newVal, 1f );
			}
			
			m_localCollisionPosiion = transform.InverseTransformPoint( m_AudioCollisionEventPosition );
			
			if ( highestCollisionValue > m_AudioMinCollisionForceForImpact )
			{
				if( m_AudioNumberOfEvents == 0 || highestCollisionValue > m_AudioCollisionForce )
				{
					m_AudioCollisionForce = highestCollisionValue;
					float volume = highestCollisionValue * m_AudioCollisionForceVolumeModifier;
					float crashDot = Vector3.Dot( transform.up, current.contacts[largestCollisionPoint].normal );
					
					if( volume > 1f )
					{
						if( m_AudioOutputDebug && DebugLite.m_chatty )
						{
							DebugLite.Log( "Big Bang! " + highestCollisionValue.ToString( "F3" ) + " of which Y = " + Mathf.Abs( crashDot ) );
						}
						volume = 1f;
					}
						
					if( crashDot > m_AudioMinimumDotForLanding )
					{
						if( m_AudioOutputDebug && DebugLite.m_chatty )
						{
							DebugLite.Log( "LANDED!" );
						}
						// Landings queue one sound, plus a second full-volume one when loud.
						m_AudioCollisionEventName[m_AudioNumberOfEvents] = "CMR2_landing";
						m_AudioCollisionEventVolume[m_AudioNumberOfEvents] = volume;
						m_AudioCollisionEventDelay[m_AudioNumberOfEvents] = 0.0f;
						++m_AudioNumberOfEvents;
						
						if( volume >= 1.0f )
						{
							m_AudioCollisionEventName[m_AudioNumberOfEvents] = "CMR2_landing";
							m_AudioCollisionEventVolume[m_AudioNumberOfEvents] = 1.0f;
							m_AudioCollisionEventDelay[m_AudioNumberOfEvents] = 0.0f;
							++m_AudioNumberOfEvents;
						}						
					}
					else
					{
						// Crashes queue one sound, plus two full-volume ones when loud, the last
						// delayed by 0.3 to 0.8 s.
						m_AudioCollisionEventName[m_AudioNumberOfEvents] = "CMR2_collision";
						m_AudioCollisionEventVolume[m_AudioNumberOfEvents] = volume;
						m_AudioCollisionEventDelay[m_AudioNumberOfEvents] = 0.0f;
						++m_AudioNumberOfEvents;
						if( volume >= 1.0f )
						{
							m_AudioCollisionEventName[m_AudioNumberOfEvents] = "CMR2_collision";
							m_AudioCollisionEventVolume[m_AudioNumberOfEvents] = 1.0f;
							m_AudioCollisionEventDelay[m_AudioNumberOfEvents] = 0.0f;
							++m_AudioNumberOfEvents;
							m_AudioCollisionEventName[m_AudioNumberOfEvents] = "CMR2_collision";
							m_AudioCollisionEventVolume[m_AudioNumberOfEvents] = 1.0f;
							m_AudioCollisionEventDelay[m_AudioNumberOfEvents] = 0.5f * Random.value + 0.3f;
							++m_AudioNumberOfEvents;
						}
					}
			
					// Material sounds for tree, wood and metal add at most one more event, so the
					// queue never needs more than four slots.
					if( current.contacts[largestCollisionPoint].otherCollider.material != null )
					{
						impactMaterialType = CMR2Surfaces.getPhysicMaterialType( current.contacts[largestCollisionPoint].otherCollider.material.name );
						
						if( impactMaterialType == PhysicMaterialType.TREE_TYPE )
						{
							m_AudioCollisionEventName[m_AudioNumberOfEvents] = "Hit Tree";
							m_AudioCollisionEventVolume[m_AudioNumberOfEvents] = 1.0f;
							m_AudioCollisionEventDelay[m_AudioNumberOfEvents] = 0.0f;
							++m_AudioNumberOfEvents;								
						}
						else if( impactMaterialType == PhysicMaterialType.WOOD_TYPE )
						{
							m_AudioCollisionEventName[m_AudioNumberOfEvents] = "Hit Wood";
							m_AudioCollisionEventVolume[m_AudioNumberOfEvents] = 1.0f;
							m_AudioCollisionEventDelay[m_AudioNumberOfEvents] = 0.0f;
							++m_AudioNumberOfEvents;
						}
						else if( impactMaterialType ==  PhysicMaterialType.METAL_TYPE )
						{
							m_AudioCollisionEventName[m_AudioNumberOfEvents] = "Hit Metal";
							m_AudioCollisionEventVolume[m_AudioNumberOfEvents] = 1.0f;
							m_AudioCollisionEventDelay[m_AudioNumberOfEvents] = 0.0f;
							++m_AudioNumberOfEvents;
						}
					}
				}
			}			
		}
	}

	/// <summary>
	/// Limits each axis change to half of the previous velocity component: previous x 10 with a new
	/// value of 2 becomes 10 - 5 = 5.
	/// </summary>
	private void DampLinearVelocityFromCollision()
	{
		Vector3 velocityDelta = body.velocity - previousLinearVelocity;
		Vector3 modifiedPreviousVelocity = previousLinearVelocity * 0.5f;
		Vector3 newVelocity = body.velocity;

		if( System.Math.Abs( velocityDelta.x ) > System.Math.Abs( modifiedPreviousVelocity.x ) )
		{
			if( body.velocity.x > Mathf.Abs( previousLinearVelocity.x ) )
			{
				newVelocity.x = previousLinearVelocity.x + System.Math.Abs( modifiedPreviousVelocity.x );
			}
			else
			{
				newVelocity.x = previousLinearVelocity.x - System.Math.Abs( modifiedPreviousVelocity.x );
			}
		}	
		
		if( System.Math.Abs( velocityDelta.y ) > System.Math.Abs( modifiedPreviousVelocity.y ) )
		{
			if( body.velocity.y > Mathf.Abs( previousLinearVelocity.y ) )
			{
				newVelocity.y = previousLinearVelocity.y + System.Math.Abs( modifiedPreviousVelocity.y );
			}
			else
			{
				newVelocity.y = previousLinearVelocity.y - System.Math.Abs( modifiedPreviousVelocity.y );
			}
		}	
		
		if( System.Math.Abs( velocityDelta.z ) > System.Math.Abs( modifiedPreviousVelocity.z ) )
		{
			if( body.velocity.z > Mathf.Abs( previousLinearVelocity.z ) )
			{
				newVelocity.z = previousLinearVelocity.z + System.Math.Abs( modifiedPreviousVelocity.z );
			}
			else
			{
				newVelocity.z = previousLinearVelocity.z - System.Math.Abs( modifiedPreviousVelocity.z );
			}
		}
		
		body.velocity = newVelocity;
	}
	
	/// <summary>
	/// Each axis whose change exceeds a quarter of the previous angular component is set to the
	/// previous value plus or minus that quarter.
	/// </summary>
	private void DampAngularVelocityFromCollision()
	{
		Vector3 velocityDelta = body.angularVelocity - previousAngularVelocity;
		Vector3 modifiedPreviousVelocity = previousAngularVelocity * 0.25f;
		Vector3 newVelocity = body.angularVelocity;
		
		if( System.Math.Abs( velocityDelta.x ) > System.Math.Abs( modifiedPreviousVelocity.x ) )
		{
			if( body.velocity.x > Mathf.Abs( previousAngularVelocity.x ) )
			{
				newVelocity.x = previousAngularVelocity.x + System.Math.Abs( modifiedPreviousVelocity.x );
			}
			else
			{
				newVelocity.x = previousAngularVelocity.x - System.Math.Abs( modifiedPreviousVelocity.x );
			}
		}	
		
		if( System.Math.Abs( velocityDelta.y ) > System.Math.Abs( modifiedPreviousVelocity.y ) )
		{
			if( body.velocity.y > Mathf.Abs( previousLinearVelocity.y ) )
			{
				newVelocity.y = previousAngularVelocity.y + System.Math.Abs( modifiedPreviousVelocity.y );
			}
			else
			{
				newVelocity.y = previousAngularVelocity.y - System.Math.Abs( modifiedPreviousVelocity.y );
			}
		}	
		
		if( System.Math.Abs( velocityDelta.z ) > System.Math.Abs( modifiedPreviousVelocity.z ) )
		{
			if( body.velocity.z > Mathf.Abs( previousAngularVelocity.z ) )
			{
				newVelocity.z = previousAngularVelocity.z + System.Math.Abs( modifiedPreviousVelocity.z );
			}
			else
			{
				newVelocity.z = previousAngularVelocity.z - System.Math.Abs( modifiedPreviousVelocity.z );
			}
		}
		
		body.angularVelocity = newVelocity;
	}
	
	/// <summary>
	/// Divides the car-local contact by the collider extents and picks the dominant axis; a
	/// negative side takes the next enum value, so each face's opposite must follow it in
	/// Damage.CollisionFace.
	/// </summary>
	private Damage.CollisionFace CalculateCollisionFace( Vector3 contactPoint )
	{
		Damage.CollisionFace desiredSide = Damage.CollisionFace.COLLISION_FACE_MAX;
		Vector3 carSpaceContactPoint = transform.InverseTransformPoint( contactPoint );
		Vector3 normalisedSpaceContactPoint = carSpaceContactPoint;
		normalisedSpaceContactPoint.x /= extents.x;
		normalisedSpaceContactPoint.y /= extents.y;
		normalisedSpaceContactPoint.z /= extents.z;
		
		normalisedSpaceContactPoint.x = Mathf.Abs( normalisedSpaceContactPoint.x );
		normalisedSpaceContactPoint.y = Mathf.Abs( normalisedSpaceContactPoint.y );
		normalisedSpaceContactPoint.z = Mathf.Abs( normalisedSpaceContactPoint.z );

		// Ties between axes leave COLLISION_FACE_MAX; (0.9, 0.1, -1.5) with extents (1, 0.7, 2.2)
		// normalises to (0.9, 0.14, 0.68), giving RIGHT.
		if( normalisedSpaceContactPoint.x > normalisedSpaceContactPoint.y && normalisedSpaceContactPoint.x > normalisedSpaceContactPoint.z )
		{
			desiredSide = Damage.CollisionFace.RIGHT;
		}
		else if( normalisedSpaceContactPoint.y > normalisedSpaceContactPoint.x && normalisedSpaceContactPoint.y > normalisedSpaceContactPoint.z )
		{
			desiredSide = Damage.CollisionFace.TOP;
		}
		else if( normalisedSpaceContactPoint.z > normalisedSpaceContactPoint.x && normalisedSpaceContactPoint.z > normalisedSpaceContactPoint.y )
		{
			desiredSide = Damage.CollisionFace.FRONT;
		}
		
		if( ( desiredSide == Damage.CollisionFace.RIGHT && carSpaceContactPoint.x < 0f ) || ( desiredSide == Damage.CollisionFace.TOP && carSpaceContactPoint.y < 0f ) || ( desiredSide == Damage.CollisionFace.FRONT && carSpaceContactPoint.z < 0f ) )
		{
			desiredSide += 1;
		}
		
		return desiredSide;
	}

	/// <summary>
	/// Clears visual damage when the car is destroyed.
	/// </summary>
	private void OnDestroy()
	{
		m_damage.ResetVisualDamage();
		m_damage.ClearVisualDamage();
	}

	/// <summary>
	/// Names the surface under a wheel for the debug box.
	/// </summary>
	private string StuffUnderWheel( int wheel )
	{
		if( car.boWheelOnGround[wheel] )
		{
			return car.surfaceUnderPoint[wheel].ToString();
		}
		
		return "OFF GROUND";
	}
	
	/// <summary>
	/// Draws surface, friction and force values for all four wheels; it uses GUI.Box, so it must be
	/// called during a GUI pass.
	/// </summary>
	public void DisplaySurfaceDebug()
	{
		if( DebugLite.m_chatty )
		{		
			GUI.Box(
			new Rect(10,264,300,160),
			"Surface Types/Linear Friction/Lateral Friction"
			+ "\n"
			+ StuffUnderWheel(0) + "\t"
			+ car.FrictionPointInfo[0].cmvFricKTable1.ToString("F2") + "\t"
			+ car.FrictionPointInfo[0].cmvFricKTable2.ToString("F2")
			+ "\n"
			+ StuffUnderWheel(1) + "\t"
			+ car.FrictionPointInfo[1].cmvFricKTable1.ToString("F2") + "\t"
			+ car.FrictionPointInfo[1].cmvFricKTable2.ToString("F2")
			+ "\n"
			+ StuffUnderWheel(2) + "\t"
			+ car.FrictionPointInfo[2].cmvFricKTable1.ToString("F2") + "\t"
			+ car.FrictionPointInfo[2].cmvFricKTable2.ToString("F2")
			+ "\n"
			+ StuffUnderWheel(3) + "\t"
			+ car.FrictionPointInfo[3].cmvFricKTable1.ToString("F2") + "\t"
			+ car.FrictionPointInfo[3].cmvFricKTable2.ToString("F2")
			+ "\n"
			+ "Wheel Force/extra force/extra friction"
			+ "\n"
			+ car.frictionForce[0].magnitude.ToString("F2") + "\t"
			+ m_extraSideForce[0].ToString("F2") + "\t"
			+ m_extraWheelFriction[0].ToString("F2")
			+ "\n"
			+ car.frictionForce[1].magnitude.ToString("F2") + "\t"
			+ m_extraSideForce[1].ToString("F2") + "\t"
			+ m_extraWheelFriction[1].ToString("F2")
			+ "\n"
			+ car.frictionForce[2].magnitude.ToString("F2") + "\t"
			+ m_extraSideForce[2].ToString("F2") + "\t"
			+ m_extraWheelFriction[2].ToString("F2")
			+ "\n"
			+ car.frictionForce[3].magnitude.ToString("F2") + "\t"
			+ m_extraSideForce[3].ToString("F2") + "\t"
			+ m_extraWheelFriction[3].ToString("F2")
			);
		}
	}

	/// <summary>
	/// Switches GetInput between reading the input system and keeping the current public control
	/// values.
	/// </summary>
	public void useAutoDriveInput( bool useAutoDrive )
	{
		m_useAutoDriveInput = useAutoDrive;
	}
}

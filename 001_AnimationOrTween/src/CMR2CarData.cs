/*
 * Holds one car's tuning values and per-frame simulation state, builds its gearbox tables, and
 * drives the particle emitters at each wheel. InitialiseCar must run first: it sizes the per-wheel
 * arrays, fills any tuning field left at zero with a default, applies brake bias and tyre choice
 * from CarSetup, and then calls SetGearRatio. SetGearRatio either takes the authored gear speeds
 * or builds defaults, then scales them for the chosen gear setup. initialiseParticleEffects stores
 * the ParticleEffectManager that initialiseParticlePosition and updateSurfaceType take emitters
 * from. Each frame, LateUpdate pushes emission rates and alpha that other code writes into these
 * arrays onto the emitters, and plays or stops them by ground contact.
 */
using UnityEngine;

public class CMR2CarData : MonoBehaviour
{
	//Index constant
	public const int maximumNumberOfWheels = 4;
	/// <summary>
	/// Emitter slots per wheel: slot 0 is the surface's main emitter and slots 1 to 3 hold its
	/// child systems.
	/// </summary>
	public const int maxNumberOfParticleSystems = 4;


	public bool m_TestOldForceEqualising = false;
	//Modular values
	public float minimumRPMForUpShift;
	/// <summary>
	/// Top speed in mph at revLimit for each gear. Index 0 is skipped by every loop, indices 1 to
	/// Length-2 are the forward gears and the last index is reverse. When empty,
	/// CalculateDefaultGearRatios fills it.
	/// </summary>
	public float[] gearSpeeds;
	/// <summary>
	/// When empty, SetGearRatio fills it with 80% of each gear's speed.
	/// </summary>
	public float[] gearUpShiftSpeed;
	/// <summary>
	/// When empty, every entry defaults to 0.8. Each entry scales the previous gear's upshift speed
	/// to give that gear's downshift speed.
	/// </summary>
	public float[] gearDownShiftFactors;

	/// <summary>
	/// Selects the multiplier table in modifyGearRatiosFromSetup. PLUS_TWO is overwritten with
	/// MINUS_ONE on two tracks.
	/// </summary>
	public CarSetup.gear_ratio_setup_type m_gearRatioSetup = CarSetup.gear_ratio_setup_type.GEAR_RATIO_SETUP_PLUS_TWO;
	public float m_maxRPMDropDelta = 100.0f;
	public Vector3 centreOfMass;
	public float bodyMass;
	public Vector3 inertiaTensor;
	public float maximumEnginePower;
	public float frontRearPowerRatio = 0.0f;
	public float maximumBrakingForce;
	public float handBrakeShoes;
	public float frontRearBrakingRatio;
	public bool boHasTurbo = false;
	public bool boHasDifferential = false;
	public float frontAntiRollBarStrength = 0.0f;
	public float rearAntiRollBarStrength = 0.0f;
	public float wheelRadius;

	public float absoluteGripModifier = 1.0f;
	public float frontAxleGripModifier = 1.0f;
	public float rearAxleGripModifier = 1.0f;
	public float m_surfaceRumbleStrength = 1.0f;
	public float frontRideHeightOffset = -0.025f;
	public float rearRideHeightOffset = -0.025f;
	public float suspensionCompressionLength = 0.15f;
	public float suspensionReboundLength = 0.18f;
	public float suspensionStiffnessIncreaseFactorFront = 1.0f;
	public float suspensionStiffnessIncreaseFactorRear = 1.0f;
	public float suspensionCompressionDampingFront = 1.5f;
	public float suspensionCompressionDampingRear = 1.5f;
	public float suspensionReboundDampingFront = 1.8f;
	public float suspensionReboundDampingRear = 1.8f;
	public float suspensionCompressionPositionInsetFront;
	public float suspensionCompressionPositionInsetRear;
	/// <summary>
	/// Its negation is copied into m_defaultDownForce at the end of InitialiseCar.
	/// </summary>
	public float m_downForceFactor = 1.0f;
	/// <summary>
	/// Scales the CarSetup brake bias offset. For example, a setup value of 1.0 gives (1.0 - 0.5) *
	/// 0.5 = +0.25, which moves a 0.5 braking ratio to 0.75.
	/// </summary>
	private float m_maxBrakeBiasChange = 0.5f;
	public float m_defaultDownForce;
	public float m_tractionControlFactor = 0.0f;

	//Fixed values - immutable within the game
	public float gravityFactor = 1.0f;
	public int tyresUsed;
	//Data (not actual world data) which doesn't change
	public float maxSpeed;
	public int numberOfWheels;
	public int numberOfForwardGears;
	public int reverseGear;
	/// <summary>
	/// Reciprocal of gearRatioInv for each gear. Index 0 stays 0.
	/// </summary>
	public float[] gearRatio;
	/// <summary>
	/// Entry i is gearUpShiftSpeed[i-1] * gearDownShiftFactors[i]. Index 0 stays 0.
	/// </summary>
	public float[] gearDownShiftSpeed;
	public float finalDrive;
	/// <summary>
	/// Wheel revolutions per engine revolution, final drive included, so revLimit times this value
	/// gives wheel rpm. Reverse is negative.
	/// </summary>
	public float[] gearRatioInv;
	/// <summary>
	/// Set to the highest forward gear's entry in gearSpeeds. CalculateDefaultGearRatios also uses
	/// it as scratch space.
	/// </summary>
	public float theoreticalTopSpeed;

	public PointInfo[] FrictionPointInfo;
	public WheelInfo[] FrictionWheelInfo;
	public bool m_useHydroElasticSuspension;
	public Vector3 FricFront;
	public Vector3 DriveFront;
	public Vector3 cmv3Direction;
	public Vector3 oldVelocity;
	public Vector3[] VelocityAtPoint;
	public Vector3[] oldRestFrame;
	public Vector3 SurfaceNormal;
	public Vector3 oldSurfaceNormal;
	public Vector3[] cmv3Normals;
	public Vector3[] cmv3OldNormals;
	public Vector3[] cmv3WobblyNormal;
	public Vector3 extraForce;
	public Vector3 extraTorque;
	public Vector3 CollisionPoint;

	public Vector3[] frictionForce;
	public Vector3 cmv3FrontAlong;
	public Vector3 cmv3RearAlong;
	public Vector3 cmv3FrontPerp;
	public Vector3 cmv3RearPerp;
	public Vector3 cmv3BaseOffset;
	public Vector3 cmv3BaseOffsetDisp;
	public Vector2[] cmv2WheelPos;
	public float cmvSpeed;
	public float cmvTiltOffset;
	public float engineTorque;
	public float engineBrakingValue;
	public float maxRevs;
	public float maxRevsInv;
	public float revLimit;
	public float revLimitInv;
	public float idleRPM;
	public float acceleratorPedal;
	public float brakePedal;
	public float dropOffCounter;
	/// <summary>
	/// InitialiseCar halves this on every call, so the default 0.15 becomes 0.075 after one call.
	/// </summary>
	public float c_engineDropOffTime = 0.15f;
	public float engineRevs;
	public float prevEngineRevs;
	public float cmvDispRevs;
	public float cmvOrigPowerRatio;
	public float[] cmvAnalogueSteerSens;
	public float cmvDigitalSteerSens;

	public float[] cmvWheelDeviation;
	public float cmvTurnCount = 0.0f;
	public float wheelTurnCounter;
	/// <summary>
	/// Set to 0.2 + 1.2 * maximumBrakingForce. The default force of 4000 gives 4800.2.
	/// </summary>
	public float brakeshoes;
	public float braking;
	public float brakeCounter;
	public float hBraking;
	public float hBrakeCounter;
	public float[] wheelTorque;
	public float[] wheelRotation;
	public float[] wheelRotationDelta;
	public float[] CPSpeedAlong;
	public float[] CPSpeedPerp;
	public float bodySectionMass;
	public float WSectionMass;
	public float[] MassAtPoint;
	public float[] cmvLooseFacAlong;
	public float[] cmvLooseFacPerp;
	public float cmvMaxShift;
	public float[] surfaceHeight;
	public float XDiff;
	public float YDiff;
	public float ZDiff;
	public float[] cmvWheelHeight;
	public float[] cmvRumblyHeight;
	public float[] cmvTargetRumblyHeight;
	public float[] cmvVisualHeight;
	public float[] cmvTargetVisualHeight;
	public float[] cmvRumblyDelay;
	public float[] cmvInitialRumblyDelay;
	
	public float[] cmvRumbleMod;
	public float cmvNormDiffInv;
	public float[] LimitS;
	public float[] LimitK;
	public float cmvTimeOffWorld;

	public Surfaces[] surfaceUnderPoint;
	public Surfaces[] prevSurfaceUnderPoint;
	public short nEngineCounter;

	public float[] cmangWAngles;
	public float frontWheelAngle;
	public float realWheelAngle;
	public float dispWheelAngle;
	public float wheelLock;
	public float cmangTilt;
	public char steeringState;
	public char cRevLimiter;
	/// <summary>
	/// Starts at 1, the first forward gear, and indexes the per-gear tables.
	/// </summary>
	public char gear;
	public char nIntoFirst;
	public char newGear;

	public float cChangeDelay;
	public char cChangeState = (char)0;
	public char cChangeTimes;
	public char cCurrentDamChangeDelay;
	public char nWheelsOnGround;
	public char cGroundLockState;

	public char nPointsTouching;
	public char[] nPoints;
	public bool boWheelOrBody;

	//Deceleration Value Calc
	public float m_slowDownTime;

	public bool change;

	public bool boBrakeReverseOn;

	public bool[] boWheelOnGround;
	public float[] wheelSpinningFactor;
	public float[] wheelSlidingFactor;
	public float[] wheelSlidingSpeed;
	public float speedMPH;
	public float speedKPH;
	//Effect related
	public ParticleEffectManager particleManager;
	/// <summary>
	/// Per-wheel main emitter rate, written elsewhere and applied in LateUpdate when neither
	/// hideParticles nor testFullParticleEmissionRate is set.
	/// </summary>
	public float[] particleEmissionRate;
	public float[] particleAlpha;

	public float[] particleEmissionScale;
	/// <summary>
	/// The emitter's authored rate times particleEmissionFactor, captured when the emitter is
	/// assigned. It is used for the full-rate test mode and to restore the rate before the emitter
	/// is swapped.
	/// </summary>
	public float[] particleEmissionRateMax;
	public float[] particleInitialSize;
	public float particleEmissionFactor = 1.0f;
	public float[] parentEmissionRate;
	public float[] childEmissionRate;
	/// <summary>
	/// Rates for slots 1 to 3, indexed [wheel, slot - 1].
	/// </summary>
	public float[,] childParticleEmissionRate;
	public float[] childAlpha;
	public float[] childParticleEmissionScale;
	public float[,] childParticleEmissionRateMax;
	/// <summary>
	/// Indexed [wheel, slot]. Slots are null where a surface effect has fewer child systems.
	/// </summary>
	public ParticleSystem[,] particleEmitters;
	public ParticleSystem scrapeLeftEmitter ;
	public ParticleSystem scrapeRightEmitter;
	public ParticleSystem impactEmitter;
	/// <summary>
	/// Both offsets are captured from the scrape effects' authored local positions. The right
	/// offset is mirrored in x.
	/// </summary>
	public Vector3 scrapeRightEmitterOffset = Vector3.zero;
	public Vector3 scrapeLeftEmitterOffset = Vector3.zero;
	public bool testFullParticleEmissionRate = false;
	/// <summary>
	/// Takes priority over testFullParticleEmissionRate in LateUpdate.
	/// </summary>
	public bool hideParticles = false;
	
	public Vector3[] exhaustPositionsLS;
	/// <summary>
	/// Sized in allocateArrays to match exhaustPositionsLS, so the local list must be assigned
	/// before InitialiseCar.
	/// </summary>
	public Vector3[] exhaustPositionsWS;

	void SetGearRatio ()
	{
		// With no authored speeds, defaults are built from revLimit and wheelRadius. Otherwise the
		// inverse ratios are derived from the speeds.
		if (gearSpeeds.Length == 0) {
			CalculateDefaultGearRatios();
		} else {
			// Index 0 is unused and the last entry is reverse, so an 8-entry array gives 6 forward
			// gears with reverse at index 7.
			numberOfForwardGears = gearSpeeds.Length - 2;
			reverseGear = gearSpeeds.Length - 1;

			// The authored speeds already include all gearing, so the derived inverse ratios carry
			// the final drive and it is kept at 1.
			finalDrive = 1;

			//Calculate the rest from available info
			gearRatioInv = new float[gearSpeeds.Length];

			float tempMultiplier = 0;
			// This reverses CalculateDefaultGearRatios. For example, 60 mph at revLimit 6650 with
			// radius 0.31 gives 60/6650 = 0.0090226, then /1.94779 = 0.0046322, then *60 =
			// 0.27793, then /2.2369363 = 0.124 wheel turns per engine turn.
			for (int i = 1; i < gearRatioInv.Length; i++) {
				tempMultiplier = gearSpeeds [i] / revLimit;         //Distance per revolution of the wheel
				tempMultiplier /= (wheelRadius * 2f * Mathf.PI);    //Div by circumference for revolutions per second
				tempMultiplier *= 60;                               //Per mile
				tempMultiplier /= 2.2369363f;                     //Per hour (converting mph)

				gearRatioInv [i] = tempMultiplier;
			}
		}

        // Applied on both paths before the reciprocals and shift speeds, so everything derived
        // below uses the corrected values.
        modifyGearRatiosFromSetup();

		gearRatio = new float[gearSpeeds.Length];

		// Starting at 1 skips the zero ratio at index 0, which would otherwise give 1/0.
		for (int i = 1; i < gearRatioInv.Length; i++) {
			gearRatio [i] = 1 / gearRatioInv [i];
		}

		//If no shift speeds are provided, then calculate them:
		if (gearUpShiftSpeed.Length == 0) {
			gearUpShiftSpeed = new float[gearSpeeds.Length];
			for (int i = 0; i < gearUpShiftSpeed.Length; i++) {
				gearUpShiftSpeed [i] = gearSpeeds [i] * 0.8f;
			}
		}
		if (gearDownShiftFactors.Length == 0) {
			gearDownShiftFactors = new float[gearRatio.Length];
			for (int i = 0; i < gearUpShiftSpeed.Length; i++) {
				gearDownShiftFactors [i] = 0.8f;
			}
		}

		// For example, an upshift at 48 mph from gear 2 with factor 0.8 gives a downshift speed of
		// 38.4 mph for gear 3.
		gearDownShiftSpeed = new float[gearRatioInv.Length];
		for (int i = 1; i < gearDownShiftSpeed.Length; i++) {
			gearDownShiftSpeed [i] = gearUpShiftSpeed [i - 1] * gearDownShiftFactors [i];
		}

		// numberOfForwardGears is also the index of the top forward gear.
		theoreticalTopSpeed = gearSpeeds[numberOfForwardGears];

		// With the default revLimit of 6650, the minimum upshift rpm becomes 6317.5.
		if (minimumRPMForUpShift == 0) {
			//By default, force minimally optimal gear shifting
			minimumRPMForUpShift = revLimit*.95f;
		}
	}

	/// <summary>
	/// Builds the inverse ratio and speed tables from a fixed ratio list, with index 0 at zero, six
	/// forward gears and a negative reverse. revLimit and wheelRadius must already be set.
	/// </summary>
	void CalculateDefaultGearRatios()
	{
		//Find Gear Ratios
		if (finalDrive == 0)
			finalDrive = 4f;
		//Gear Ratios are:
		gearRatioInv = new float[]{0f, .318f, .433f, .551f, .654f, .750f, .851f, -.318f};
		numberOfForwardGears = gearRatioInv.Length -2;
		reverseGear = gearRatioInv.Length -1;
		for (int i = 0; i < gearRatioInv.Length; i++)
		{
			// The default final drive of 4 turns first gear's .318 into 0.0795.
			gearRatioInv[i] = gearRatioInv[i] / finalDrive;
		}

		//So now calculate the theoretical max speeds:
		gearSpeeds = new float[gearRatioInv.Length];

		for (int i = 1; i < gearSpeeds.Length; i++)
		{
			// Example with revLimit 6650, radius 0.31 and first gear 0.0795: 528.675 wheel rpm,
			// times a 1.94779 m circumference, is 1029.75 m/min. Divided by 60 that is 17.16 m/s,
			// which is about 38.4 mph. Reverse comes out negative.
			theoreticalTopSpeed = revLimit * gearRatioInv[i];				//Revolutions of the engine
			theoreticalTopSpeed *= wheelRadius * 2f * Mathf.PI;			//Distance per revolution of the wheel
			theoreticalTopSpeed /= 60;                          //Per second
			theoreticalTopSpeed *= 2.2369363f;                  //Per hour (mph)
			gearSpeeds[i] = theoreticalTopSpeed;
		}
	}

    /// <summary>
    /// Multiplies each gear's inverse ratio and speed by a per-setup factor. Factors above 1 (MINUS
    /// settings) raise each gear's speed and factors below 1 (PLUS settings) lower it. Index 0
    /// always keeps factor 1, and index 7 repeats index 1's factor.
    /// </summary>
    private void modifyGearRatiosFromSetup()
    {
        //The plus two gear ratio setup is suboptimal on these tracks. Overriding to -1, which is only a minor inconvenience.
        if (m_gearRatioSetup == CarSetup.gear_ratio_setup_type.GEAR_RATIO_SETUP_PLUS_TWO)
        {
            // The field itself is overwritten, so later reads of m_gearRatioSetup see MINUS_ONE on
            // these tracks.
            if (GameManager.GetGlobalTrackId() == TrackManager.track_type.TRACK_AUS_05 ||
				GameManager.GetGlobalTrackId() == TrackManager.track_type.TRACK_AUS_08)
            {
                m_gearRatioSetup = CarSetup.gear_ratio_setup_type.GEAR_RATIO_SETUP_MINUS_ONE;
            }
        }

        // Gears beyond index 7 get no correction, because the loop stops at the shorter of this
        // table and gearRatioInv.
        const int nGearRatiosForGearRatioCorrection = 8;
        float[] gearRatioCorrection = new float[nGearRatiosForGearRatioCorrection];

        switch(m_gearRatioSetup)
        {
            case CarSetup.gear_ratio_setup_type.GEAR_RATIO_SETUP_MINUS_FIVE:
                gearRatioCorrection[0] = 1.000f;
                gearRatioCorrection[1] = 1.0660378f;
                gearRatioCorrection[2] = 1.1339492f;
                gearRatioCorrection[3] = 1.1724138f;
                gearRatioCorrection[4] = 1.2431194f;
                gearRatioCorrection[5] = 1.288f;
                gearRatioCorrection[6] = 1.3360752f;
                gearRatioCorrection[7] = 1.0660378f;
                break;

            case CarSetup.gear_ratio_setup_type.GEAR_RATIO_SETUP_MINUS_FOUR:
                gearRatioCorrection[0] = 1.000f;
                gearRatioCorrection[1] = 1.0471698f;
                gearRatioCorrection[2] = 1.0877597f;
                gearRatioCorrection[3] = 1.1270417f;
                gearRatioCorrection[4] = 1.1620796f;
                gearRatioCorrection[5] = 1.192f;
                gearRatioCorrection[6] = 1.2244419f;
                gearRatioCorrection[7] = 1.0471698f;
                break;

            case CarSetup.gear_ratio_setup_type.GEAR_RATIO_SETUP_MINUS_THREE:
                gearRatioCorrection[0] = 1.000f;
                gearRatioCorrection[1] = 1.0361636f;
                gearRatioCorrection[2] = 1.0658199f;
                gearRatioCorrection[3] = 1.0952814f;
                gearRatioCorrection[4] = 1.1215596f;
                gearRatioCorrection[5] = 1.144f;
                gearRatioCorrection[6] = 1.1686252f;
                gearRatioCorrection[7] = 1.0361636f;
                break;

            case CarSetup.gear_ratio_setup_type.GEAR_RATIO_SETUP_MINUS_TWO:
                gearRatioCorrection[0] = 1.000f;
                gearRatioCorrection[1] = 1.0251573f;
                gearRatioCorrection[2] = 1.0438799f;
                gearRatioCorrection[3] = 1.0635209f;
                gearRatioCorrection[4] = 1.0810398f;
                gearRatioCorrection[5] = 1.0960001f;
                gearRatioCorrection[6] = 1.1128085f;
                gearRatioCorrection[7] = 1.0251573f;
                break;

            case CarSetup.gear_ratio_setup_type.GEAR_RATIO_SETUP_MINUS_ONE:
                gearRatioCorrection[0] = 1.000f;
                gearRatioCorrection[1] = 1.0125786f;
                gearRatioCorrection[2] = 1.02194f;
                gearRatioCorrection[3] = 1.0317605f;
                gearRatioCorrection[4] = 1.04052f;
                gearRatioCorrection[5] = 1.048f;
                gearRatioCorrection[6] = 1.0564042f;
                gearRatioCorrection[7] = 1.0125786f;
                break;

            case CarSetup.gear_ratio_setup_type.GEAR_RATIO_SETUP_ZERO:
                for (int i = 0; i < nGearRatiosForGearRatioCorrection; i++)
                {
                    gearRatioCorrection[i] = 1.000f;
                }
                break;

            case CarSetup.gear_ratio_setup_type.GEAR_RATIO_SETUP_PLUS_ONE:
                gearRatioCorrection[0] = 1.000f;
                gearRatioCorrection[1] = 0.98899364f;
                gearRatioCorrection[2] = 0.97806007f;
                gearRatioCorrection[3] = 0.9673321f;
                gearRatioCorrection[4] = 0.95871556f;
                gearRatioCorrection[5] = 0.95133334f;
                gearRatioCorrection[6] = 0.9441833f;
                gearRatioCorrection[7] = 0.98899364f;
                break;

            case CarSetup.gear_ratio_setup_type.GEAR_RATIO_SETUP_PLUS_TWO:
                gearRatioCorrection[0] = 1.000f;
                gearRatioCorrection[1] = 0.9779874f;
                gearRatioCorrection[2] = 0.95612013f;
                gearRatioCorrection[3] = 0.93466425f;
                gearRatioCorrection[4] = 0.91743124f;
                gearRatioCorrection[5] = 0.9026666f;
                gearRatioCorrection[6] = 0.8883666f;
                gearRatioCorrection[7] = 0.9779874f;
                break;

            case CarSetup.gear_ratio_setup_type.GEAR_RATIO_SETUP_PLUS_THREE:
                gearRatioCorrection[0] = 1.000f;
                gearRatioCorrection[1] = 0.9654088f;
                gearRatioCorrection[2] = 0.93418014f;
                gearRatioCorrection[3] = 0.9029038f;
                gearRatioCorrection[4] = 0.8769114f;
                gearRatioCorrection[5] = 0.8546667f;
                gearRatioCorrection[6] = 0.8319624f;
                gearRatioCorrection[7] = 0.9654088f;
                break;

            case CarSetup.gear_ratio_setup_type.GEAR_RATIO_SETUP_PLUS_FOUR:
                gearRatioCorrection[0] = 1.000f;
                gearRatioCorrection[1] = 0.95283026f;
                gearRatioCorrection[2] = 0.9122402f;
                gearRatioCorrection[3] = 0.87114334f;
                gearRatioCorrection[4] = 0.83639145f;
                gearRatioCorrection[5] = 0.8066667f;
                gearRatioCorrection[6] = 0.7755582f;
                gearRatioCorrection[7] = 0.95283026f;
                break;

            case CarSetup.gear_ratio_setup_type.GEAR_RATIO_SETUP_PLUS_FIVE:
                gearRatioCorrection[0] = 1.000f;
                gearRatioCorrection[1] = 0.9276729f;
                gearRatioCorrection[2] = 0.8683602f;
                gearRatioCorrection[3] = 0.8076225f;
                gearRatioCorrection[4] = 0.75535166f;
                gearRatioCorrection[5] = 0.71066666f;
                gearRatioCorrection[6] = 0.6627497f;
                gearRatioCorrection[7] = 0.9276729f;
                break;

            // Unlisted setups leave every gear unchanged, as ZERO does.
            default:
                for (int i = 0; i < nGearRatiosForGearRatioCorrection; i++)
                {
                    gearRatioCorrection[i] = 1.000f;
                }
                break;
        }

        // For example, PLUS_TWO scales a 38.4 mph first gear by 0.9779874 to about 37.55 mph.
        for (int i = 0; i < nGearRatiosForGearRatioCorrection && i < gearRatioInv.Length; i++)
        {
            gearRatioInv[i] *= gearRatioCorrection[i];
            // The matching speed is scaled too, so speeds stay consistent with the ratios.
            if (gearSpeeds != null && gearSpeeds.Length > i)
            {
                gearSpeeds[i] *= gearRatioCorrection[i];
            }
        }
    }

	/// <summary>
	/// Zero-valued tuning fields are treated as unset and receive defaults. carType only affects
	/// the default wheel radius. The order matters: wheelRadius and revLimit must be set before
	/// SetGearRatio reads them.
	/// </summary>
	public void InitialiseCar (CarManager.car_type carType, Vector3 Position)
	{
		//Allocate memory for arrays
		allocateArrays();

		float fTemp;

		if (maxSpeed == 0)
			maxSpeed = 120f;
		
		gear = (char)1;

		if (wheelRadius == 0)
		{
			if(carType == CarManager.car_type.CAR_STRATOS1)
			{
				wheelRadius = 0.26f;
			}
			else
				wheelRadius = 0.31f;
		}
		
		// Only records whether maxRevs was authored. If it was not, maxRevs defaults to 7000.
		bool boRevMultiply = false;
		if (maxRevs != 0)
			boRevMultiply = true;
		
		c_engineDropOffTime *= 0.5f;
		if (!boRevMultiply)
			maxRevs = 7000f;
		
		// With the default maxRevs this gives 6650.
		if (revLimit == 0)
		revLimit = maxRevs * 0.95f;
		
		revLimitInv = 1 / revLimit;
		
		bool boInvertBrakeBias = false;
		
		fTemp = 0.5f;
        fTemp = 0.5f;

        // Centres the setup value on zero before scaling by m_maxBrakeBiasChange.
        float brakeBiasSetup = CarSetup.GetBrakeBiasSetupAsFloat() - 0.5f;
        brakeBiasSetup *= m_maxBrakeBiasChange;
		// The 0.5 default applies only when the ratio is unset, but the setup offset is then added
		// to either value.
		if (frontRearBrakingRatio == 0)
			frontRearBrakingRatio = fTemp;

		frontRearBrakingRatio += brakeBiasSetup;

		// Stores the tyre setup enum as its integer value.
		tyresUsed = (int)CarSetup.GetTyreSetup();
		
		if (frontRearPowerRatio == 0)
		{
			fTemp = 0.5f;
			frontRearPowerRatio = fTemp;
		}
		
		if (maximumBrakingForce == 0)
			maximumBrakingForce = 4000f;
		
		if (maximumEnginePower == 0)
            maximumEnginePower = 400f;		//Owww. This is hard.
		
		fTemp = maximumBrakingForce;
		brakeshoes = 0.2f + 1.2f * fTemp;
		
		// Runs after wheelRadius and revLimit are final, because both feed the gear tables.
		SetGearRatio ();
		
		fTemp = 0.01f;
		
		
		if (boInvertBrakeBias)
			frontRearPowerRatio = 0.5f;
		
		if (engineBrakingValue == 0)
			engineBrakingValue = 50;
		maxRevsInv = 1f / maxRevs;
		
		// Defaults to half the foot brake value. With the default force that is 2400.1.
		if (handBrakeShoes == 0)
			handBrakeShoes = brakeshoes * 0.5f;
		
		steeringState = (char)3;
		
		// 45 degrees is about 0.785 radians.
		if (wheelLock == 0)
			wheelLock = 45f * Mathf.Deg2Rad;				//Convert from degrees to radians
		
		// Snapshot of the front/rear power split taken after its default is applied.
		cmvOrigPowerRatio = frontRearPowerRatio;
		
		//For camera stabilisation
		XDiff = 0;
		YDiff = 1f;
		ZDiff = 0;
		
		nEngineCounter = 0;			//Used to compensate for any loading delays

		m_defaultDownForce = -m_downForceFactor;
	}

	/// <summary>
	/// Every call replaces all per-wheel arrays, discarding any state they held. All per-wheel
	/// arrays share numberOfWheels as their length.
	/// </summary>
	private void allocateArrays ()
	{
		if (numberOfWheels == 0) {
			numberOfWheels = maximumNumberOfWheels;
		}

		//Build arrays
		FrictionPointInfo = new PointInfo[numberOfWheels];
		FrictionWheelInfo = new WheelInfo[numberOfWheels];
		//For the hydro-speed based stuff:
		oldRestFrame = new Vector3[3];
		VelocityAtPoint = new Vector3[numberOfWheels];
		cmv3Normals = new Vector3[numberOfWheels];
		cmv3OldNormals = new Vector3[numberOfWheels];
		cmv3WobblyNormal = new Vector3[numberOfWheels];
		frictionForce = new Vector3[numberOfWheels];
		cmv2WheelPos = new Vector2[numberOfWheels];
		// Fixed at two entries whatever the wheel count.
		cmvAnalogueSteerSens = new float[2];
		cmvWheelDeviation = new float[numberOfWheels];
		wheelTorque = new float[numberOfWheels];
		wheelRotation = new float[numberOfWheels];
		wheelRotationDelta = new float[numberOfWheels];
		
		CPSpeedAlong = new float[numberOfWheels];
		CPSpeedPerp = new float[numberOfWheels];
		cmvLooseFacAlong = new float[numberOfWheels];
		cmvLooseFacPerp = new float[numberOfWheels];
		
		MassAtPoint = new float[numberOfWheels];
		surfaceHeight = new float[numberOfWheels];
		
		cmvWheelHeight = new float[numberOfWheels];
		cmvRumblyHeight = new float[numberOfWheels];
		cmvVisualHeight = new float[numberOfWheels];
		cmvTargetRumblyHeight = new float[numberOfWheels];
		cmvTargetVisualHeight = new float[numberOfWheels];
		cmvRumblyDelay = new float[numberOfWheels];
		cmvInitialRumblyDelay = new float[numberOfWheels];
		cmvRumbleMod = new float[numberOfWheels];
		LimitS = new float[numberOfWheels];
		LimitK = new float[numberOfWheels];
		
		surfaceUnderPoint = new Surfaces[numberOfWheels];
		prevSurfaceUnderPoint = new Surfaces[numberOfWheels];
		
		//Angle at which the wheels are deviated (wibbling the steering wheel):
		cmangWAngles = new float[numberOfWheels];
		
		nPoints = new char[numberOfWheels];
		
		boWheelOnGround = new bool[numberOfWheels];
		
		wheelSpinningFactor = new float[numberOfWheels];
		wheelSlidingFactor = new float[numberOfWheels];
		wheelSlidingSpeed = new float[numberOfWheels];
		
		//Particle effect lists for each wheel: main, and three children.
		childEmissionRate = new float[numberOfWheels];
		parentEmissionRate = new float[numberOfWheels];

		// One row per wheel with maxNumberOfParticleSystems slots, matching the slot layout used
		// by LateUpdate.
		particleEmitters = new ParticleSystem[numberOfWheels, maxNumberOfParticleSystems];
		particleEmissionRate = new float[numberOfWheels];
		particleAlpha = new float[numberOfWheels];
		particleEmissionScale = new float[numberOfWheels];
		particleEmissionRateMax = new float[numberOfWheels];

		// Three columns for the child slots 1 to 3, indexed as slot - 1.
		childParticleEmissionRate = new float[numberOfWheels, 3];
		childAlpha = new float[numberOfWheels];
		childParticleEmissionScale = new float[numberOfWheels];
		childParticleEmissionRateMax = new float[numberOfWheels, 3];
		particleInitialSize = new float[numberOfWheels];
		
		exhaustPositionsWS = new Vector3[ exhaustPositionsLS.Length ];
	}
	
	/// <summary>
	/// Takes left and right scrape effects and an impact effect from the manager. Each emitter's
	/// authored local position is captured as an offset before it is moved to the car's position
	/// and reparented to the car's parent, so it no longer follows the car's own transform.
	/// </summary>
	public void initialiseParticleEffects (ref ParticleEffectManager effectManager)
	{
		particleManager = effectManager;
		scrapeLeftEmitter = particleManager.getScrapeEffect (0, 0);
		scrapeLeftEmitterOffset = scrapeLeftEmitter.transform.localPosition;
		scrapeLeftEmitter.transform.parent = transform.parent;
		scrapeLeftEmitter.transform.position = transform.position;
		scrapeLeftEmitter.transform.parent = transform.parent;

		scrapeRightEmitter = particleManager.getScrapeEffect (0, 1);
		scrapeRightEmitterOffset = scrapeRightEmitter.transform.localPosition;
		// The right emitter's offset is mirrored across the car's x axis.
		scrapeRightEmitterOffset.x *= -1.0f;
		scrapeRightEmitter.transform.parent = transform.parent;
		scrapeRightEmitter.transform.position = transform.position;
		scrapeRightEmitter.transform.parent = transform.parent;
		
		impactEmitter = particleManager.getImpactEffect (0);
		impactEmitter.transform.position = transform.position;
		impactEmitter.transform.parent = transform.parent;
	}
	
	/// <summary>
	/// The transform parameter hides this component's own transform, so everything here refers to
	/// the wheel passed in. The wheel's default effect goes into slot 0, and its rate, size and
	/// children are recorded for later swaps.
	/// </summary>
	public void initialiseParticlePosition (int i, Transform transform)
	{
		Vector3 scale = Vector3.zero;
		scale.Set (1, 0, 0);
		// A factor of 1 makes the stored maximum equal the emitter's authored rate.
		particleEmissionFactor = 1.0f;
		
		particleEmitters[i, 0] = particleManager.getDefaultEffect (i);
		
		if (particleEmitters[i, 0])
		{
			Vector3 scale2 = Vector3.one;
			transform.localScale = scale2;
			
			Vector3 localPos = particleEmitters[i, 0].transform.localPosition;
			// TransformDirection rotates the emitter's authored local offset into world space
			// around the wheel, so it keeps its place relative to the wheel after reparenting.
			localPos = transform.TransformDirection(localPos);
			Quaternion rot = particleEmitters[i, 0].transform.localRotation;
			
			particleEmitters[i, 0].transform.position = transform.position + localPos;
			particleEmitters[i, 0].transform.parent = transform.parent;
			particleEmitters[i, 0].transform.localRotation = rot;
			
			// Stopped until LateUpdate sees the wheel on the ground.
			particleEmitters[i, 0].Stop();
			particleEmissionRateMax[i] = particleEmitters[i, 0].emissionRate * particleEmissionFactor;
			particleInitialSize[i] = particleEmitters[i, 0].startSize;
			
			// GetComponentsInChildren also returns the root emitter itself, which is why copying
			// starts at index 1.
			ParticleSystem[] childSystems = particleEmitters[i, 0].gameObject.GetComponentsInChildren<ParticleSystem>(true);
			
			//Iterate over found children, limited to 3
			if(childSystems != null)
			{
				for (int children = 1; children < maxNumberOfParticleSystems && children < childSystems.Length; children++)
				{
					particleEmitters[i, children] = childSystems[children];
					childParticleEmissionRateMax[i, children - 1] = childSystems[children].emissionRate * particleEmissionFactor;
				}
			}
		}
	}
	
	/// <summary>
	/// Does nothing unless wheel i's surface has changed. It restores and stops the outgoing
	/// emitters, takes the new surface's effect from the manager, records its rates and children,
	/// and moves it to the wheel if needed.
	/// </summary>
	public void updateSurfaceType (Surfaces newSurface, Transform wheelTransform, int i)
	{
		//Check for changes in the surface under the current wheel point:
		if (newSurface != surfaceUnderPoint[i])
		{
			//Stop all those already trying to stop themselves
			Vector3 localPos;
			Quaternion rot;
			Vector3 scale;

			// The original rates and size are restored before stopping, so the emitters start from
			// their authored values when reused.
			particleEmitters[i, 0].emissionRate = particleEmissionRateMax[i] / particleEmissionFactor;
			particleEmitters[i, 0].startSize = particleInitialSize[i];
			for (int children = 0; children < maxNumberOfParticleSystems; children++)
			{
				if (particleEmitters[i, children])
				{
					if (children > 0)
					{
						particleEmitters[i, children].emissionRate = childParticleEmissionRateMax[i, children - 1] / particleEmissionFactor;
					}
					particleEmitters[i, children].Stop();
				}
			}
			//Obtain a reference to the new effect:
			particleEmitters[i, 0] = particleManager.getEffect (newSurface, i);
			particleEmissionRateMax[i] = particleEmitters[i, 0].emissionRate * particleEmissionFactor;
			particleInitialSize[i] = particleEmitters[i, 0].startSize;
			particleEmitters[i, 0].gameObject.SetActive (true);
			
			//Obtain a reference to its children, if they exist:
			ParticleSystem[] childSystems = particleEmitters[i, 0].gameObject.GetComponentsInChildren<ParticleSystem>(true);
			
			if (childSystems != null)
			{
				int children = 1;
				//Iterate over found children, limited to 3
				for (; children < childSystems.Length && children < maxNumberOfParticleSystems; children++)
				{
					particleEmitters[i, children] = childSystems[children];
					childParticleEmissionRateMax[i, children - 1] = childSystems[children].emissionRate * particleEmissionFactor;
				}

				// Clears leftover slots from the previous surface, so LateUpdate does not keep
				// driving children that belong to another effect.
				for (; children < maxNumberOfParticleSystems; children++)
				{
					particleEmitters[i, children] = null;
				}
			}
			else
			{
				for (int children = 1; children < maxNumberOfParticleSystems; children++)
				{
					particleEmitters[i, children] = null;
				}
			}

			// Repositioning is skipped when the effect already shares the wheel's parent.
			if (wheelTransform.parent != particleEmitters[i, 0].transform.parent)
			{
				localPos = particleEmitters[i, 0].transform.localPosition;
				rot = particleEmitters[i, 0].transform.localRotation;
				scale = Vector3.one;
				// Unlike initialiseParticlePosition, this resets and uses the car component's own
				// transform, not the wheel's.
				transform.localScale = scale;
				localPos = transform.TransformDirection(localPos);
				//showroomWheels need this in because transform.localScale is odd
				particleEmitters[i, 0].transform.position = wheelTransform.position + localPos;
				particleEmitters[i, 0].transform.parent = wheelTransform.parent;
				particleEmitters[i, 0].transform.localRotation = rot;
			}
			// The previous surface is kept before the new one is recorded.
			prevSurfaceUnderPoint[i] = surfaceUnderPoint[i];
			surfaceUnderPoint[i] = newSurface;
		}
	}

	/// <summary>
	/// For each wheel, rates and alpha are pushed onto its emitters, then the emitters are played
	/// or stopped by ground contact.
	/// </summary>
	private void LateUpdate ()
	{
		for (int i = 0; i < numberOfWheels; i++)
		{
			if (particleEmitters[i, 0])
			{
				// Hidden beats full-rate testing. The main emitter's alpha is only applied in the
				// normal mode.
				if (hideParticles)
				{
					particleEmitters[i, 0].emissionRate = 0.0f;
				}
				else if (testFullParticleEmissionRate)
				{
					particleEmitters[i, 0].emissionRate = particleEmissionRateMax[i];
				}
				else
				{
					particleEmitters[i, 0].emissionRate = particleEmissionRate[i];

					Color colorTemp = particleEmitters[i, 0].startColor;
					colorTemp.a = particleAlpha[i];
					particleEmitters[i, 0].startColor = colorTemp;

				}

				for (int children = 1; children < maxNumberOfParticleSystems; children++)
				{
					if (particleEmitters[i, children])
					{
						// The stored child rate is written first and then overridden by the hide
						// or test modes. Child alpha is applied in every mode.
						particleEmitters[i, children].emissionRate = childParticleEmissionRate[i, children - 1];
						if (hideParticles)
						{
							particleEmitters[i, children].emissionRate = 0.0f;
						}
						else if (testFullParticleEmissionRate)
						{
							particleEmitters[i, children].emissionRate = childParticleEmissionRateMax[i, children - 1];
						}
						Color colorTemp = particleEmitters[i, children].startColor;
						colorTemp.a = childAlpha[i];
						particleEmitters[i, children].startColor = colorTemp;
					}
				}
			}

			// Each slot is checked on its own, so child emitters are controlled even when slot 0
			// is empty.
			if (boWheelOnGround[i])
			{
				for (int children = 0; children < maxNumberOfParticleSystems; children++)
				{
					// The GameObject is activated before Play, and already-playing emitters are
					// left alone so their particles are not restarted.
					if (particleEmitters[i, children] && !particleEmitters[i, children].isPlaying)
					{
						particleEmitters[i, children].gameObject.SetActive (true);
						particleEmitters[i, children].Play ();
					}
				}
			}
			else if (!boWheelOnGround[i])
			{
				// Only emitters that are playing get Stop, so airborne wheels stop emitting.
				for (int children = 0; children < maxNumberOfParticleSystems; children++)
				{
					if (particleEmitters[i, children] && particleEmitters[i, children].isPlaying)
					{
						particleEmitters[i, children].Stop ();
					}
				}
			}
		}
	}
}

/*
 * Tracks a car's mechanical wear as values from 0 to 1 for engine, transmission and bodywork, and
 * per wheel for suspension, wheel and tyre. Collisions, distance driven, overrevving time,
 * suspension force and tyre slip feed these values; most sources map input beyond a Min threshold
 * linearly across a Min–Max range and clamp at 1. Getters scale the values by configured maximum
 * losses for the physics, while the rounded getters and Repair methods work in whole tenths.
 * InitDamageArrays must run before InitDamageVisual and before any per-wheel update. Save and
 * restore go through DamageStruct.
 */
using UnityEngine;

public class Damage : MonoBehaviour {
	
	#region Collision
	/// <summary>
	/// Collision thresholds: damage starts above Min, and a single hit at Max adds a full 1. When
	/// Max is not above Min, that component takes no collision damage.
	/// </summary>
	public float m_CollisionForceForEngineDamageMin;
	public float m_CollisionForceForEngineDamageMax;
	public float m_CollisionForceForTransmissionDamageMin;
	public float m_CollisionForceForTransmissionDamageMax;
	public float m_CollisionForceForSuspensionDamageMin;
	public float m_CollisionForceForSuspensionDamageMax;
	public float m_CollisionForceForWheelDamageMin;
	public float m_CollisionForceForWheelDamageMax;
	public float m_CollisionForceForTyreDamageMin;
	public float m_CollisionForceForTyreDamageMax;
	public float m_CollisionForceForBodyDamageMin = 10f;
	public float m_CollisionForceForBodyVisualDamageMax = 10f;
	public float m_CollisionForceForBodyDamageMax = 100000f; 
	#endregion
	#region Distance
	/// <summary>
	/// Compared against the surface-modified m_DistanceDriven, not raw distance.
	/// </summary>
	public float m_DrivingDistanceForEngineDamageMin;
	public float m_DrivingDistanceForEngineDamageMax;
	public float m_DrivingDistanceForSuspensionDamageMin;
	public float m_DrivingDistanceForSuspensionDamageMax;
	public float m_DrivingDistanceForTyreDamageMin;
	public float m_DrivingDistanceForTyreDamageMax;
	public float m_DrivingDistanceBaseDistanceModifier;
	public float m_DrivingDistanceSurfaceRumblinessModifier;
	#endregion
	#region Slip
	/// <summary>
	/// Slip above the minimum builds up in m_TotalSlipFactor. Reaching the cumulative value adds a
	/// full 1 to every tyre in GetTyreDamage.
	/// </summary>
	public float m_MinSlipFactorForTyreDamage;
	public float m_CumulativeSlipFactorForMaxTyreDamage;
	#endregion
	#region Overrevving
	/// <summary>
	/// Compared against the total overrevving time accumulated in m_OverrevvingTime.
	/// </summary>
	public float m_OverRevvingDurationForEngineDamageMin; // threshold time
	public float m_OverRevvingDurationForEngineDamageMax; // max allows time for max damage
	#endregion
	#region Suspension
	/// <summary>
	/// Each Max-per-frame value caps the force excess above Min before it is divided by the range.
	/// </summary>
	public float m_SuspensionForceForSuspensionDamageMin;
	public float m_SuspensionForceForSuspensionDamageMax;
	public float m_SuspensionForceMaxPerFrameSuspensionDamage; // 3000 0r 0 to disable
	public float m_SuspensionForceForTyreDamageMin;
	public float m_SuspensionForceForTyreDamageMax;
	public float m_SuspensionForceMaxPerFrameTyreDamage; // 3000 0r 0 to disable
	public float m_SuspensionForceForWheelDamageMin;
	public float m_SuspensionForceForWheelDamageMax;
	public float m_SuspensionForceMaxPerFrameWheelDamage; // 3000 0r 0 to disable
	public float m_SuspensionForceToBreakSpring;
	#endregion
	#region Performance Degrade
	/// <summary>
	/// Maximum losses. The getters multiply them by the matching 0..1 damage, so zero damage gives
	/// zero loss.
	/// </summary>
	public float m_EnginePowerLossMax;
	public float m_MaximumGearChangeIncrease;
	public float m_BodyDragIncreaseMax;
	public float m_BodyDownForceLossMax;
	public float m_SpoilerRemovedDownForceLoss;
	public float m_SuspensionForceLossMax;
	public float m_SuspensionDampingLossMax;
	public float m_GlassResistance = 15f;
	public float m_TyreGripReductionMax;
	public float m_WheelAlignmentLossMax;
	public float m_WheelWobbleFrequencyMax;
	public float m_WheelBrakingLossMax;
	#endregion
	public int m_UnitRepairAmount = 1; //   m_UnitRepairAmount/10ths will be repaired from component damage
	
	/// <summary>
	/// When true, the Apply, Update and Increment methods change nothing. Getters and Repair
	/// methods still work.
	/// </summary>
	public bool m_disableDamage;
	#region privates
	/// <summary>
	/// Damage values stay between 0 and 1, because every accumulator clamps with Mathf.Min(1f,
	/// ...).
	/// </summary>
	private float m_EngineDamage;
	private float m_TransmissionDamage;
	/// <summary>
	/// Per-wheel arrays of four, indexed by wheelIndex 0..3 and allocated by InitDamageArrays or
	/// SetSavedProfileDamageValues.
	/// </summary>
	private float[] m_SuspensionDamage;
	private float m_BodyworkDamage;
	private float[] m_WheelDamage;
	private float[] m_TyreDamage;
	/// <summary>
	/// Surface-modified distance that drives distance wear and dust. Every Repair method except
	/// RepairSuspension's spring reset also sets it back to zero, so distance wear restarts from
	/// nothing after a repair.
	/// </summary>
	public float m_DistanceDriven;
	private float m_OverrevvingTime;
	private float m_TotalSlipFactor;
	/// <summary>
	/// Per-wheel spring state. RepairSuspension clears it.
	/// </summary>
	private bool[] m_BrokenSprings;
	
	private Vector3 m_contactPoint;
	
	/// <summary>
	/// The last collision and suspension inputs, kept only for DisplayDebug.
	/// </summary>
	private float m_LastCollisionForce = 0f;
	private CollisionFace m_LastCollisionFace; 
	private float m_LastSuspensionForce = 0f;
	#endregion
	
	public VisualDamage m_VisualDamage;
	
	/// <summary>
	/// Allocates an array only when it is null or empty, so values already restored by
	/// SetSavedProfileDamageValues are kept.
	/// </summary>
	public void InitDamageArrays ()
	{
		if(m_BrokenSprings == null || m_BrokenSprings.Length == 0)
		{
			m_BrokenSprings = new bool[4];
		}
		if(m_SuspensionDamage == null || m_SuspensionDamage.Length == 0)
		{
			m_SuspensionDamage = new float[4];
		}
		if(m_TyreDamage == null || m_TyreDamage.Length == 0)
		{
			m_TyreDamage = new float[4];
		}
		if(m_WheelDamage == null || m_WheelDamage.Length == 0)
		{
			m_WheelDamage = new float[4];
		}
	}
	
	/// <summary>
	/// If the arrays are missing, this only logs and carries on. The new VisualDamage starts from
	/// the bodywork damage rounded to tenths.
	/// </summary>
	public void InitDamageVisual ( GameObject car)
	{
		if(m_BrokenSprings == null || m_BrokenSprings.Length == 0)
		{
			DebugLite.LogError("Damage: Error initialising Damage in the wrong order. InitDamageArrays() should have been calle dbefore this method)");	
		}
			
		m_VisualDamage = new VisualDamage(this, car);
		m_VisualDamage.SetCarBodyDamage ( GetBodyWorkDamage() );
	}
	
	public void ResetVisualDamage ()
	{
		if(m_VisualDamage != null)
		{
			m_VisualDamage.ResetVisualDamage();
		}
	}
	
	/// <summary>
	/// Unlike ResetVisualDamage, this drops the object. ApplyCollisionDamage and
	/// GetDownForceLossForBrokenSpoiler use m_VisualDamage without a null check, so
	/// InitDamageVisual must run again before either is called.
	/// </summary>
	public void ClearVisualDamage()
	{
		if(m_VisualDamage != null)
		{
			m_VisualDamage.Clear();
			m_VisualDamage = null;
		}
	}
	
	
	
	/// <summary>
	/// Mechanical damage depends only on the force. The contact data and face go to the visual
	/// damage.
	/// </summary>
	public void ApplyCollisionDamage ( Vector3 contactPoint, float collisionRadius, float collisionForce, CollisionFace collisionFace, Vector3 ContactPos)
	{
		if(m_disableDamage == false)
		{
			UpdateMechanicalDamage (collisionForce);
			m_LastCollisionFace = collisionFace;
			m_LastCollisionForce = collisionForce;
			m_VisualDamage.ApplyCollisionDamage ( contactPoint, collisionRadius, collisionForce, collisionFace, ContactPos);
		}
	}
		
	public void UpdateDistanceDriven ( float distance, float surfaceRumble )
	{
		if(m_disableDamage == false)
		{
			// Example: distance 10, base modifier 5, rumble 0.2, rumble modifier 2 gives 10*0.5 +
			// 10*0.2*2 = 9 added.
			m_DistanceDriven += distance * (m_DrivingDistanceBaseDistanceModifier*0.1f) + distance * surfaceRumble * m_DrivingDistanceSurfaceRumblinessModifier;
			
			// Past the Min, wear uses the raw distance, not the modified one. Example: Min 1000
			// and Max 6000 make each 50 m add 0.01.
			if ( m_DistanceDriven > m_DrivingDistanceForEngineDamageMin &&
			    m_DrivingDistanceForEngineDamageMax > m_DrivingDistanceForEngineDamageMin)
			{
				m_EngineDamage += distance / (m_DrivingDistanceForEngineDamageMax - m_DrivingDistanceForEngineDamageMin);
				m_EngineDamage = Mathf.Min (1f, m_EngineDamage);
			}
			
			if ( m_DistanceDriven > m_DrivingDistanceForSuspensionDamageMin &&
			    m_DrivingDistanceForSuspensionDamageMax > m_DrivingDistanceForSuspensionDamageMin)
			{
				float suspensionDamageChange = distance / ( m_DrivingDistanceForSuspensionDamageMax - m_DrivingDistanceForSuspensionDamageMin);
				// Distance wear is the same on all four wheels, so this needs the arrays
				// initialised.
				for ( int i = 0; i < 4; ++ i)
				{
					m_SuspensionDamage [i] += suspensionDamageChange;
					m_SuspensionDamage [i] = Mathf.Min (1f, m_SuspensionDamage [i]);
				} 
			}
			
			if ( m_DistanceDriven > m_DrivingDistanceForTyreDamageMin &&
			    m_DrivingDistanceForTyreDamageMax > m_DrivingDistanceForTyreDamageMin)
			{
				float tyreDamageChange = distance / ( m_DrivingDistanceForTyreDamageMax - m_DrivingDistanceForTyreDamageMin);
				for ( int i = 0; i < 4; ++ i)
				{
					m_TyreDamage [i] += tyreDamageChange;
					m_TyreDamage [i] = Mathf.Min (1f, m_TyreDamage [i]);
				} 
			}
		}
	}

    public float getDustBuildUpAmount()
    {
        // Example: 1250 m of modified distance gives 0.5 dust.
        float dustBuildUp = Mathf.Min(1.0f, m_DistanceDriven / 2500f); //2500 meters equals maximium dust
        return dustBuildUp;
    }
	
	public void IncrementOverrevvingDamage ( float overrevvingTime )
	{
		if(m_disableDamage == false)
		{
			// The total is always accumulated, but only calls made after it passes Min add damage.
			// Example: Min 2 and Max 12 make 0.5 s add 0.05.
			m_OverrevvingTime += overrevvingTime;
			if ( m_OverrevvingTime > m_OverRevvingDurationForEngineDamageMin &&
			    m_OverRevvingDurationForEngineDamageMax > m_OverRevvingDurationForEngineDamageMin)
			{
				//mechanical damage
				m_EngineDamage += overrevvingTime / (m_OverRevvingDurationForEngineDamageMax - m_OverRevvingDurationForEngineDamageMin);
				m_EngineDamage = Mathf.Min (1f, m_EngineDamage);
			}
		}
	}
	
	public void UpdateSuspensionDamage ( float suspensionForce, int wheelIndex)
	{
		if(m_disableDamage == false)
		{
			m_LastSuspensionForce = suspensionForce;
			
			if ( suspensionForce > m_SuspensionForceForSuspensionDamageMin &&
			    m_SuspensionForceForSuspensionDamageMax > m_SuspensionForceForSuspensionDamageMin)
			{
				// Example: Min 1000, Max 21000, cap 3000, force 5000. The excess of 4000 is capped
				// to 3000, and 3000/20000 adds 0.15 to this wheel only.
				float changeInDamage = suspensionForce - m_SuspensionForceForSuspensionDamageMin;
				if(m_SuspensionForceMaxPerFrameSuspensionDamage > 0f)
				{
					changeInDamage = Mathf.Min (changeInDamage, m_SuspensionForceMaxPerFrameSuspensionDamage);
				}
				changeInDamage /= (m_SuspensionForceForSuspensionDamageMax - m_SuspensionForceForSuspensionDamageMin);
				m_SuspensionDamage [wheelIndex] += changeInDamage;
				m_SuspensionDamage [wheelIndex] = Mathf.Min (1f, m_SuspensionDamage [wheelIndex]);
			}
			
			if ( suspensionForce > m_SuspensionForceForWheelDamageMin &&
			    m_SuspensionForceForWheelDamageMax > m_SuspensionForceForWheelDamageMin)
			{
				float changeInDamage = suspensionForce - m_SuspensionForceForWheelDamageMin;
				if(m_SuspensionForceMaxPerFrameWheelDamage > 0f)
				{
					changeInDamage = Mathf.Min (changeInDamage, m_SuspensionForceMaxPerFrameWheelDamage);
				}
				changeInDamage /= (m_SuspensionForceForWheelDamageMax - m_SuspensionForceForWheelDamageMin);
				m_WheelDamage [wheelIndex] += changeInDamage;
				m_WheelDamage [wheelIndex] = Mathf.Min (1f, m_WheelDamage [wheelIndex]);
			}
			
			if ( suspensionForce > m_SuspensionForceForTyreDamageMin &&
			    m_SuspensionForceForTyreDamageMax > m_SuspensionForceForTyreDamageMin)
			{
				float changeInDamage = suspensionForce - m_SuspensionForceForTyreDamageMin;
				if(m_SuspensionForceMaxPerFrameTyreDamage > 0f)
				{
					changeInDamage = Mathf.Min (changeInDamage, m_SuspensionForceMaxPerFrameTyreDamage);
				}
				changeInDamage /= (m_SuspensionForceForTyreDamageMax - m_SuspensionForceForTyreDamageMin);
				m_TyreDamage [wheelIndex] += changeInDamage;
				m_TyreDamage [wheelIndex] = Mathf.Min (1f, m_TyreDamage [wheelIndex]);
			}
		}
	}
	
	public void UpdateSlipDamage ( float slipFactor )
	{
		if(m_disableDamage == false)
		{
			if ( slipFactor > m_MinSlipFactorForTyreDamage &&
			    m_CumulativeSlipFactorForMaxTyreDamage > m_MinSlipFactorForTyreDamage )
			{
				// Multiplying by Time.deltaTime makes the build-up a rate per second. The total is
				// capped at the cumulative value, not at 1.
				float damageForFrame = ( (slipFactor - m_MinSlipFactorForTyreDamage) * Time.deltaTime);
				m_TotalSlipFactor = Mathf.Min ( m_CumulativeSlipFactorForMaxTyreDamage, m_TotalSlipFactor + damageForFrame);
			}
		}
	}
	
	public float GetEngineDamage ()
	{
		return m_EngineDamage;
	}
	
	public float GetTransmissionDamage ()
	{
		return m_TransmissionDamage;
	}
	
	public float GetSuspensionDampingDamage ( int wheelIndex)
	{
		// Both suspension getters scale the same per-wheel damage by different maximum losses.
		return m_SuspensionDamage [wheelIndex] * m_SuspensionDampingLossMax;
	}

    public float GetSuspensionForceLoss(int wheelIndex)
    {
        return m_SuspensionDamage[wheelIndex] * m_SuspensionForceLossMax;
    }
	
	public bool GetIsSpringBroken ( int wheelIndex)
	{
		return m_BrokenSprings [wheelIndex];
	}
	
	public float GetWheelDamage ( int wheelIndex)
	{
		return m_WheelDamage [wheelIndex];
	}
	
	public float GetWheelOffset ( int wheelIndex)
	{
		// 0.017453292 converts degrees to radians, so m_WheelAlignmentLossMax is given in degrees.
		return  0.017453292f * m_WheelDamage [wheelIndex] * m_WheelAlignmentLossMax;
	}
	
	public float GetTyreDamage ( int tyreIndex)
	{
		// Combines per-wheel tyre damage with the shared slip build-up. Example: tyre 0.3 and slip
		// 2 of 5 give 0.7, which is then scaled by the grip reduction.
		float tyreDamage = m_TyreDamage [tyreIndex];
		if (m_CumulativeSlipFactorForMaxTyreDamage > 0f) {
			tyreDamage += m_TotalSlipFactor / m_CumulativeSlipFactorForMaxTyreDamage;
		}
		tyreDamage = Mathf.Min (1f, tyreDamage);
		return tyreDamage * m_TyreGripReductionMax;
	}
	
	public float GetDragIncreaseFactor ()
	{
		// drag is the kind of performance loss that gets worse at higher velocities
		float dragIncrease = 1.0f + m_BodyDragIncreaseMax * m_BodyworkDamage;
		// Equals 1 at no damage and 1 + m_BodyDragIncreaseMax at full damage.
		return dragIncrease;
	}
	
	public float GetEnginePowerLossReductionFactor ()
	{
		return m_EnginePowerLossMax * m_EngineDamage;
	}
	
	public float GetBrakingDamage ( int wheelIndex)
	{
		return m_WheelBrakingLossMax * m_WheelDamage [wheelIndex];
	}

    
	public float GetGearChangeIncrease ()
	{
		return m_MaximumGearChangeIncrease * m_TransmissionDamage;
	}

    public float GetWheelWobbleFrequencyMax()
    {
        return m_WheelWobbleFrequencyMax;
    }

    public float GetDownForceLoss()
    {
        return m_BodyDownForceLossMax * m_BodyworkDamage;
    }
	
	public float GetDownForceLossForBrokenSpoiler ()
	{
		// Needs m_VisualDamage to exist.
		if (m_VisualDamage.IsSpoilerRemoved () == true) {
			return m_SpoilerRemovedDownForceLoss;
		} else {
			return 0f;
		}
	}
	
	public float GetEngineTransmissionDamage()
	{
		// Adding 0.05 and truncating rounds to the nearest tenth. The integer average then floors.
		// Example: engine 0.34 gives 3, transmission 0.36 gives 4, and (3+4)/2 = 3 returns 0.3.
		int intTransmissionDamage = (int)((m_TransmissionDamage + 0.05f) * 10);
		int intEngineDamage = (int)((m_EngineDamage + 0.05f) * 10);

        int totalDamage = (intEngineDamage + intTransmissionDamage)/2;
		return totalDamage/10f;
	}
	
	
	// getting damage values. They get rounded to 10ths for the front end
	public float GetBodyWorkDamage()
	{
		// Example: 0.47 becomes 0.52*10, truncated to 5, so 0.5.
		int intBodyworkDamage = (int)((m_BodyworkDamage + 0.05f) * 10);
		float result = intBodyworkDamage*0.1f;
		return result;
	}
	public float GetSuspensionDamage()
	{
		int totalIntSuspensionDamage = 0;
		
		// Each wheel is rounded first and the average floors. Example: 0.2, 0.3, 0.3, 0.4 gives
		// 12/4 = 3, so 0.3.
		for(int index = 0; index < m_SuspensionDamage.Length; ++index)
		{
			int intSuspensionDamageComponent = (int)((m_SuspensionDamage[index] + 0.05f) * 10);
			totalIntSuspensionDamage += intSuspensionDamageComponent;
		}
		
		// get the average
		totalIntSuspensionDamage /= m_SuspensionDamage.Length;
		
		return totalIntSuspensionDamage/10f;
	}
	public float GetWheelsTyresDamage()
	{
		// Averages eight rounded values: four wheels and four tyres.
		int totalSuspensionValue = 0;
		int intDamage = 0;
		for(int index = 0; index < m_WheelDamage.Length; ++index)
		{
			intDamage = (int)((m_WheelDamage[index] + 0.05f) * 10);
			totalSuspensionValue += intDamage;
			
			intDamage = (int)((m_TyreDamage[index] + 0.05f) * 10);
			totalSuspensionValue += intDamage;
		}
		
		// get the average
		totalSuspensionValue /= (m_WheelDamage.Length * 2);
		
		return totalSuspensionValue/10f;
	}
	
	
	/// <summary>
	/// The budget is two shares of m_UnitRepairAmount tenths. amount is the engine share and
	/// amountLeft the transmission share. If the combined rounded damage fits the budget, both are
	/// zeroed. Otherwise, whichever is lower gives its unused share to the other. Example: unit 1,
	/// engine 0, transmission 5 gives engine 0 and transmission 5 - 2 = 3. Example: unit 2, engine
	/// 6, transmission 1 gives engine 3 and transmission 0.
	/// </summary>
	public void RepairEngineTransmission()
	{
		m_DistanceDriven = 0f;
		
		
		int amount = m_UnitRepairAmount;
		int amountLeft = m_UnitRepairAmount;
		int intEngineDamage = (int)((m_EngineDamage + 0.05f) * 10);
		int intTransmissionDamage = (int)((m_TransmissionDamage + 0.05f) * 10);
	
        if (intTransmissionDamage + intEngineDamage <= m_UnitRepairAmount * 2)
        {
            m_EngineDamage = 0;
            m_TransmissionDamage = 0;
            return;
        }
        else if (intEngineDamage < intTransmissionDamage)
        {
            if (intEngineDamage < amount)
            {
                amountLeft += amount - intEngineDamage;
                amount = intEngineDamage;
            }
        }
        else
        {
            if (intTransmissionDamage < amountLeft)
            {
                amount += amountLeft - intTransmissionDamage;
                amountLeft = intTransmissionDamage;
            }
        }
		
		
		
		intEngineDamage -= amount;
		// Results are stored as whole tenths, so any fraction below a tenth is lost.
		m_EngineDamage = Mathf.Max( 0f, intEngineDamage/10f );
		intTransmissionDamage -= amountLeft;
		m_TransmissionDamage = Mathf.Max( 0f, intTransmissionDamage/10f );
		
	}
	
	public void RepairBodyWork()
	{
		m_DistanceDriven = 0f;
		// Example: unit 1 and damage 0.47 round to 5 and become 0.4.
		int intBodyworkDamage = (int)((m_BodyworkDamage + 0.05f) * 10);
		intBodyworkDamage -= m_UnitRepairAmount;
		m_BodyworkDamage = Mathf.Max( 0f, intBodyworkDamage/10f );
	}
	
	public void RepairSuspension()
	{
		// Springs are always mended, even when no suspension damage is repaired.
		for(int index = 0; index < m_BrokenSprings.Length; ++index)
			m_BrokenSprings[index] = false;
		
		m_DistanceDriven = 0f;
		
		//can we perfectly repair in m_UnitRepairAmount/10 shots?
		if(GetSuspensionDamage() * 10f <= m_UnitRepairAmount )
		{
			for(int index = 0; index < m_SuspensionDamage.Length; ++index)
				m_SuspensionDamage[index] = 0;
			return;
		}
			
		
		//we want to make this even so we don't prioritize repairing wheel#1 over any other wheel
		int repairLeft = m_UnitRepairAmount*m_SuspensionDamage.Length;
		
		int wheelIndex = 0;
		while(repairLeft > 0)
		{
			if(wheelIndex >= m_SuspensionDamage.Length)
			{
				wheelIndex = 0;	
			}
			
			
			int repairThisWheel = m_UnitRepairAmount;
			int intDamage = (int)((m_SuspensionDamage[wheelIndex] + 0.05f) * 10);
			
			if(intDamage < repairThisWheel)
			{
				repairThisWheel = intDamage;
			}
			
			repairLeft -= repairThisWheel;
			intDamage -= repairThisWheel;
			m_SuspensionDamage[wheelIndex] = intDamage/10f;	
			++wheelIndex;
		} 
	}
	
	public void RepairWheelsTyres()
	{
		// cumulative slip resets
		m_TotalSlipFactor = 0f;
		m_DistanceDriven = 0f;
		
		//can we perfectly repair in m_UnitRepairAmount/10 shots?
		if(GetWheelsTyresDamage() * 10f <= m_UnitRepairAmount )
		{
			for(int index = 0; index < m_WheelDamage.Length; ++index)
			{
				m_TyreDamage[index] = 0;
				m_WheelDamage[index] = 0;
			}
			return;
		}

		
		//we want to make this even so we don't prioritize repairing wheel#1 over any other wheel
		float repairLeft = m_UnitRepairAmount * m_TyreDamage.Length;
		repairLeft += m_UnitRepairAmount * m_WheelDamage.Length;
		
		int wheelIndex = 0;
		
		float cutOffFactor = m_UnitRepairAmount * 0.1f;
		//this thing is counting in floats we stop at a lower level than zero
		while(repairLeft > cutOffFactor)
		{
			if(wheelIndex >= m_WheelDamage.Length)
			{
				wheelIndex = 0;	
			}
			
			int repairThisWheel = m_UnitRepairAmount;
			int intDamage = (int)((m_WheelDamage[wheelIndex] + 0.05f) * 10);
			
			if(intDamage < repairThisWheel)
			{
				repairThisWheel = intDamage;
			}
			
			repairLeft -= repairThisWheel;
			intDamage -= repairThisWheel;
			m_WheelDamage[wheelIndex] = intDamage/10f;	
			
			// tyres
			repairThisWheel = m_UnitRepairAmount;
			intDamage = (int)((m_TyreDamage[wheelIndex] + 0.05f) * 10);
			if(intDamage < repairThisWheel)
			{
				repairThisWheel = intDamage;
			}
			
			repairLeft -= repairThisWheel;
			intDamage -= repairThisWheel;
			m_TyreDamage[wheelIndex] = intDamage/10f;
			
			++wheelIndex;
		} 
	}
	
	
	/// <summary>
	/// Uses GUI.Box, so it must be called from OnGUI. Values show as truncated whole percentages,
	/// and only when DebugLite.m_chatty is set.
	/// </summary>
	public void DisplayDebug()
	{
		if(DebugLite.m_chatty)
		{
			int intEngineDamage = (int)( m_EngineDamage * 100 );
			int intBodyworkDamage = (int)( m_BodyworkDamage * 100 );
			int intTransmissionDamage = (int)( m_TransmissionDamage * 100 );
			
			GUI.Box ( new Rect( Screen.width/2 -60, Screen.height*0.55f, 200, 210),
	         		"Engine:\t"+intEngineDamage
					+"\nTransmission:\t"+intTransmissionDamage
					+"\nBodywork:\t"+intBodyworkDamage
					+"\nSUSPENSION:\n"+((int)( m_SuspensionDamage[0] * 100 )).ToString()+"\t"
						+((int)( m_SuspensionDamage[1] * 100 )).ToString()+"\t"
						+((int)( m_SuspensionDamage[2] * 100 )).ToString()+"\t"
						+((int)( m_SuspensionDamage[3] * 100 )).ToString()
					+"\nWHEELS:\n"+((int)( m_WheelDamage[0] * 100 )).ToString()+"\t"
						+((int)( m_WheelDamage[1] * 100 )).ToString()+"\t"
						+((int)( m_WheelDamage[2] * 100 )).ToString()+"\t"
						+((int)( m_WheelDamage[3] * 100 )).ToString()
					+"\nTYRES:\n"+((int)( m_TyreDamage[0] * 100 )).ToString()+"\t"
						+((int)( m_TyreDamage[1] * 100 )).ToString()+"\t"
						+((int)( m_TyreDamage[2] * 100 )).ToString()+"\t"
						+((int)( m_TyreDamage[3] * 100 )).ToString()
					+"\nSurface-modified dist:\t" + m_DistanceDriven
					+"\nLast Collision:\t" + m_LastCollisionForce.ToString("F1")
					+"\nLast Coll Face:\t" + m_LastCollisionFace.ToString()
					+"\nLast Sus Force:\t" + m_LastSuspensionForce.ToString("F1"));
		}
	}
	
	#region private functions
	
	/// <summary>
	/// Each collision adds (force - Min)/(Max - Min) to each component whose range is valid.
	/// Wheels, tyres and suspension get the same amount on all four corners, whatever the face.
	/// Example: body defaults of 10 and 100000 make a force of 5010 add about 0.05.
	/// </summary>
	private void UpdateMechanicalDamage ( float collisionForce)
	{
		if (collisionForce > m_CollisionForceForBodyDamageMin &&
		    m_CollisionForceForBodyDamageMax > m_CollisionForceForBodyDamageMin) {
			
			float changeInDamage = (collisionForce - m_CollisionForceForBodyDamageMin)/(m_CollisionForceForBodyDamageMax - m_CollisionForceForBodyDamageMin); 
			m_BodyworkDamage = Mathf.Min (1f, m_BodyworkDamage + changeInDamage);
		}

		if ( collisionForce > m_CollisionForceForEngineDamageMin &&
		    m_CollisionForceForEngineDamageMax > m_CollisionForceForEngineDamageMin)
		{
			float changeInDamage = (collisionForce - m_CollisionForceForEngineDamageMin)/(m_CollisionForceForEngineDamageMax - m_CollisionForceForEngineDamageMin); 
			m_EngineDamage = Mathf.Min (1f, m_EngineDamage + changeInDamage);
		}
		
		if ( collisionForce > m_CollisionForceForTransmissionDamageMin &&
		    m_CollisionForceForTransmissionDamageMax > m_CollisionForceForTransmissionDamageMin)
		{
			float changeInDamage = (collisionForce - m_CollisionForceForTransmissionDamageMin)/(m_CollisionForceForTransmissionDamageMax - m_CollisionForceForTransmissionDamageMin); 
			m_TransmissionDamage = Mathf.Min (1f, m_TransmissionDamage + changeInDamage);
		}
		
		if ( collisionForce > m_CollisionForceForWheelDamageMin &&
		    m_CollisionForceForWheelDamageMax > m_CollisionForceForWheelDamageMin)
		{
			float changeInDamage = (collisionForce - m_CollisionForceForWheelDamageMin)/(m_CollisionForceForWheelDamageMax - m_CollisionForceForWheelDamageMin); 
			for(int index = 0; index < 4; ++index)
			{
				m_WheelDamage[index] += changeInDamage;
				m_WheelDamage[index] = Mathf.Min (1f, m_WheelDamage[index]);
			}
		}
		
		if ( collisionForce > m_CollisionForceForTyreDamageMin &&
		    m_CollisionForceForTyreDamageMax > m_CollisionForceForTyreDamageMin)
		{
			float changeInDamage = (collisionForce - m_CollisionForceForTyreDamageMin)/(m_CollisionForceForTyreDamageMax - m_CollisionForceForTyreDamageMin); 
			for(int index = 0; index < 4; ++index)
			{
				m_TyreDamage[index] += changeInDamage;
				m_TyreDamage[index] = Mathf.Min (1f, m_TyreDamage[index]);
			}
		}
		
		if ( collisionForce > m_CollisionForceForSuspensionDamageMin &&
		    m_CollisionForceForSuspensionDamageMax > m_CollisionForceForSuspensionDamageMin)
		{
			float changeInDamage = (collisionForce - m_CollisionForceForSuspensionDamageMin)/(m_CollisionForceForSuspensionDamageMax - m_CollisionForceForSuspensionDamageMin); 
			for(int index = 0; index < 4; ++index)
			{
				m_SuspensionDamage[index] += changeInDamage;
				m_SuspensionDamage[index] = Mathf.Min (1f, m_SuspensionDamage[index]);
			}
		}
		

	}
	#endregion
	
	/// <summary>
	/// Copies the elements, so this component never shares the struct's arrays. The struct's arrays
	/// must hold at least four entries, for example after Init. Broken springs and visual parts are
	/// not restored here.
	/// </summary>
	public void SetSavedProfileDamageValues ( DamageStruct damageStruct)
	{
		m_EngineDamage = damageStruct.m_EngineDamage;
		m_TransmissionDamage = damageStruct.m_TransmissionDamage;
		m_BodyworkDamage = damageStruct.m_BodyworkDamage;
		
		m_DistanceDriven = damageStruct.m_DistanceDriven;
		m_OverrevvingTime = damageStruct.m_OverrevvingTime;
		m_TotalSlipFactor = damageStruct.m_TotalSlipFactor;
		
		
		//init arrays if necessary
		if(m_SuspensionDamage == null || m_WheelDamage == null || m_TyreDamage == null ||
			m_SuspensionDamage.Length != 4 || m_WheelDamage.Length != 4 || m_TyreDamage.Length != 4  )
		{
			m_SuspensionDamage = new float[4];
			m_WheelDamage = new float[4];
			m_TyreDamage = new float[4];
		}
		
		for(int i = 0; i < 4; ++i)
		{
			m_SuspensionDamage[i] = damageStruct.m_SuspensionDamage[i];
			m_WheelDamage[i] = damageStruct.m_WheelDamage[i];
			m_TyreDamage[i] = damageStruct.m_TyreDamage[i];
			
		}
	}
	
	/// <summary>
	/// Fresh arrays keep the saved struct independent of later damage.
	/// </summary>
	public DamageStruct GetSavedProfileDamageValues ()
	{
		DamageStruct damageStruct;
		damageStruct.m_EngineDamage = m_EngineDamage;
		damageStruct.m_TransmissionDamage = m_TransmissionDamage;
		damageStruct.m_BodyworkDamage = m_BodyworkDamage;

		damageStruct.m_DistanceDriven = m_DistanceDriven;
		damageStruct.m_OverrevvingTime = m_OverrevvingTime;
		damageStruct.m_TotalSlipFactor = m_TotalSlipFactor;
		
		damageStruct.m_SuspensionDamage = new float[4];
		damageStruct.m_WheelDamage = new float[4];
		damageStruct.m_TyreDamage = new float[4];
		
		// The visual part state is read from static members of VisualDamage, not from
		// m_VisualDamage.
		damageStruct.BonnetInfo = VisualDamage.BonnetInfo;
		damageStruct.SpoilerInfo = VisualDamage.SpoilerInfo;
		damageStruct.BumperInfo = VisualDamage.BumperInfo;
		
		// if damage arrays are not ready, just save zero damage for this part
		if (m_SuspensionDamage == null ||
			m_WheelDamage == null || m_TyreDamage == null
			|| m_SuspensionDamage.Length != 4 || m_WheelDamage.Length != 4 || m_TyreDamage.Length != 4) {
			m_SuspensionDamage = new float[4];
			m_WheelDamage = new float[4];
			m_TyreDamage = new float[4];
			
			for (int i = 0; i < 4; ++i) {
				damageStruct.m_SuspensionDamage [i] = 0f;
				damageStruct.m_WheelDamage [i] = 0f;
				damageStruct.m_TyreDamage [i] = 0f;
			} 
		} else {		
			for (int i = 0; i < 4; ++i) {
				damageStruct.m_SuspensionDamage [i] = m_SuspensionDamage [i];
				damageStruct.m_WheelDamage [i] = m_WheelDamage [i];
				damageStruct.m_TyreDamage [i] = m_TyreDamage [i];
			}
		}

		return damageStruct;
	}
	
	/// <summary>
	/// COLLISION_FACE_MAX comes last, so its value equals the number of faces before it.
	/// </summary>
	public enum CollisionFace { TOP, BOTTOM, FRONT, BACK, RIGHT, LEFT, COLLISION_FACE_MAX };
	
	/// <summary>
	/// Copying this struct copies the array references, not their contents. A default instance has
	/// null arrays, so call Init before use.
	/// </summary>
	public struct DamageStruct{
		public float m_EngineDamage;
		public float m_TransmissionDamage;
		public float[] m_SuspensionDamage;
		public float m_BodyworkDamage;
		public float[] m_WheelDamage;
		public float[] m_TyreDamage;
		
		public float m_DistanceDriven;
		public float m_OverrevvingTime;
		public float m_TotalSlipFactor;
		public int SpoilerInfo;
		public int BumperInfo;
		public int BonnetInfo;
		
		/// <summary>
		/// Allocates four-entry arrays and zeroes every field, giving an undamaged save.
		/// </summary>
		public void Init ()
		{
			m_SuspensionDamage = new float[4];
			m_WheelDamage = new float[4];
			m_TyreDamage = new float[4];
			
			for ( int i = 0; i < 4; ++i) {
				m_SuspensionDamage[i] = 0f;
				m_WheelDamage[i] = 0f;
				m_TyreDamage[i] = 0f;
			}
			
			m_EngineDamage = 0f;
			m_TransmissionDamage = 0f;
			m_BodyworkDamage = 0f;
			m_DistanceDriven = 0f;
			m_OverrevvingTime = 0f;
			m_TotalSlipFactor = 0f;
			
			SpoilerInfo = 0;
			BumperInfo = 0;
			BonnetInfo = 0;
		}
		
	}
}

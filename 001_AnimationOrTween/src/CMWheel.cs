/*
 * Simulates one wheel's suspension for a rigidbody car and moves the wheel's transform to match.
 * setupSuspensionStrength must run first, because it stores the body, works out the per-wheel
 * spring strength and records the hard point in body-local space. After that,
 * calculateSuspensionForce raycasts down from the hard point each step and updates surface and
 * rumble state in the shared car arrays at this wheel's index. It returns a clamped
 * spring-plus-damper force and slides the wheel along its travel. setWheelAngle separately builds
 * up spin and applies steering as the wheel's local rotation.
 */
using UnityEngine;

public class CMWheel : MonoBehaviour
{
	public bool drawSuspensionDebug = true;
	
	public float currentFriction;
	public float linearSlipAngle;
	public float lateralSlipAngle;
	/// <summary>
	/// Value last returned by calculateSuspensionForce, which resets it to zero at the start of
	/// every call.
	/// </summary>
	public float suspensionForce;
	public float currentBrakingForce;
	
	public CMWheelData wheelData;

	/// <summary>
	/// Spin in radians, which setWheelAngle wraps back into the range -2π to 2π.
	/// </summary>
	public float currentSpinAngle;
	
	private Rigidbody body;
	
	/// <summary>
	/// Visual suspension length from the previous step, used to derive suspension velocity; it only
	/// changes when the wheel moves by more than 0.001.
	/// </summary>
	public float currentSuspensionLength = 0.4f;
    /// <summary>
    /// Raw length, without the rumble offset, from the previous step; it is overwritten on every
    /// call.
    /// </summary>
    public float nonRumbleCurrentSuspensionLength = 0.4f;
    
    private Vector3 wsHardPointPosition = Vector3.zero;
	/// <summary>
	/// Hard point in body-local space; it persists between calls and is shifted when the ride
	/// height offset changes.
	/// </summary>
	public 	Vector3 lsHardPointPosition = Vector3.zero;

	
	private Vector3 m_groundPositionUnderWheel = Vector3.zero;
    /// <summary>
    /// The ray starts up to 8 units above the hard point and travels at most 20.
    /// </summary>
    private float m_maxRayCastDistance = 20.0f;
    private float m_rayCastUpOffsetDistance = 8.0f;
    
	/// <summary>
	/// Spring force the wheel produces at full compression, before stiffness factors and damage.
	/// </summary>
	public float requiredStrength;
	
	float invNumWheels;
	
	/// <summary>
	/// Ride height offset already included in lsHardPointPosition, so a later change can be applied
	/// as a difference.
	/// </summary>
	private float prevRideHeightOffset;
	
	/// <summary>
	/// Must be called before calculateSuspensionForce, which uses body; a totalNumberOfWheels of
	/// zero makes invNumWheels infinite.
	/// </summary>
	public void setupSuspensionStrength(float distanceFromCOM, Rigidbody carBody, int totalNumberOfWheels, CMR2CarData car) 
	{
		
		body = carBody;
		invNumWheels = 1.0f / totalNumberOfWheels;
		
		// The suspension starts fully extended, using compression plus rebound travel.
		currentSuspensionLength = car.suspensionReboundLength + car.suspensionCompressionLength;
		nonRumbleCurrentSuspensionLength = currentSuspensionLength;
		currentSpinAngle = 0;
		
		// Ratio of full travel to rebound travel; for example rebound 0.2 and compression 0.2 give
		// 2, which doubles requiredStrength.
		float tempRumbly = currentSuspensionLength / car.suspensionReboundLength;
		
		Vector3 wsWheelPosition = transform.position;
		Vector3 wsWheelUpDir = transform.up;
		
		 // Wheels with positive local z count as front wheels.
		 if(transform.localPosition.z > 0.0f)
		{
			prevRideHeightOffset = car.frontRideHeightOffset;
		}
		else
		{
			prevRideHeightOffset = car.rearRideHeightOffset;
		}
		
		Vector3 upOffset = wsWheelUpDir * (car. suspensionCompressionLength + prevRideHeightOffset);
		wsHardPointPosition = upOffset + wsWheelPosition;
		
		// For example mass 1000, 4 wheels, gravity -9.81, distanceFromCOM 1 and gravityFactor 1
		// give 2452.5, and tempRumbly 2 raises it to 4905.
		requiredStrength = body.mass * invNumWheels * -Physics.gravity.y  * distanceFromCOM * car.gravityFactor;
		requiredStrength *= tempRumbly;
		
		// Storing the point in body space lets each later call rebuild it in world space as the
		// body moves.
		lsHardPointPosition = body.transform.InverseTransformPoint( wsHardPointPosition );
	}
	
	public Vector3 GetGroundPosition()
    {
        return m_groundPositionUnderWheel;
    }

	/// <summary>
	/// angle is steering in radians; rotationSpeed is multiplied by 2π, so it counts turns per
	/// second: 10 at 0.02 s adds 0.4π rad.
	/// </summary>
	public void setWheelAngle( float angle , float rotationSpeed) 
	{
		Quaternion spinRotation = Quaternion.identity;
		Quaternion steeringRotation = Quaternion.identity;
		
		currentSpinAngle += rotationSpeed * Time.deltaTime * 2 * Mathf.PI;
		while(currentSpinAngle > (Mathf.PI * 2.0f))
		{
			currentSpinAngle-= (Mathf.PI * 2.0f);
		}
		
		while(currentSpinAngle < -(Mathf.PI * 2.0f))
		{
			currentSpinAngle+= (Mathf.PI * 2.0f);
		}
		
		float spinAngle = currentSpinAngle;
		
		Vector3 spinRotationAxis = Vector3.zero;
		spinRotationAxis.Set(1.0f,0.0f,0.0f);
		
		spinAngle *= Mathf.Rad2Deg;
		spinRotation = Quaternion.AngleAxis(spinAngle, spinRotationAxis);
		// With zero steering the steering rotation stays identity.
		if(Mathf.Abs(angle) > 0.0f)
		{
			Vector3 steeringRotationAxis = Vector3.zero;
			steeringRotationAxis.Set(0.0f,1.0f,0.0f);
			float steeringAngle = angle;
			steeringAngle *= Mathf.Rad2Deg;
			steeringRotation = Quaternion.AngleAxis(steeringAngle, steeringRotationAxis);
		}
		// Spin is applied first about local x and steering then about y, so the spin axis turns
		// with the steering.
		steeringRotation = steeringRotation * spinRotation;

		transform.localRotation = steeringRotation;
	}


	/// <summary>
	/// index selects this wheel's slots in the car arrays; passing Surfaces.NO_OF_SURFACES as
	/// debugSurfaceType reads the surface from the hit instead. rumbleForce is filled alongside the
	/// returned suspensionForce.
	/// </summary>
	public float calculateSuspensionForce(ref CMR2CarData car, 
                                          int index, Surfaces debugSurfaceType, 
                                          ref Damage damage , ref float rumbleForce)
	{
		Vector3 bodyUp =  body.transform.up;
		RaycastHit hit;
		suspensionForce = 0.0f;
        rumbleForce = 0.0f;
		
		float rideHeightOffset = car.frontRideHeightOffset;
		
		
		if(lsHardPointPosition.z < 0.0f)
		{
			rideHeightOffset = car.rearRideHeightOffset;
		}
		
		// Moves the stored hard point by the change in offset only, so repeated calls with the
		// same offset leave it alone.
		if(prevRideHeightOffset != rideHeightOffset)
		{
			lsHardPointPosition.y = lsHardPointPosition.y + (rideHeightOffset - prevRideHeightOffset);
			prevRideHeightOffset = rideHeightOffset;
		}
		
		wsHardPointPosition = body.transform.TransformPoint(lsHardPointPosition);
		
		float maxSuspensionLength = car.suspensionCompressionLength + car.suspensionReboundLength;
		int mask = -13569;

        // The start offset is scaled by the body's up.y, so a tilted body raises the ray origin
        // less and an inverted one lowers it.
        float distanceOffset = m_rayCastUpOffsetDistance * bodyUp.y;
        Vector3 upVector = bodyUp * distanceOffset;

        bool didHit = (Physics.Raycast(wsHardPointPosition + upVector, -bodyUp, out hit, m_maxRayCastDistance, mask));
        
        if (didHit)
        {
            m_groundPositionUnderWheel = hit.point;
        }
        else 
        {
            // On a miss the ground point falls back to the end of the ray along the wheel's own
            // down axis.
            m_groundPositionUnderWheel = wsHardPointPosition + -transform.up * m_maxRayCastDistance;
        }
		
		float normalisedSuspensionForce = 0.0f;
        float normalRumbleForce = 0.0f;
        Color debugLineColour = Color.white;
		
        float visualSuspLength  = maxSuspensionLength;
		float suspLength = maxSuspensionLength;
		
		
		float wheelRadius = car.wheelRadius;
		
		// Ground found beyond full travel plus the start offset counts as no contact.
		if(hit.distance - wheelRadius > maxSuspensionLength + distanceOffset)
		{
			didHit = false;
		}
		
		if(didHit)
		{
			//vertical suspension offset
			if(hit.distance < distanceOffset)
			{
				hit.distance = 0;
			}
			else
			{
				hit.distance =  hit.distance - distanceOffset;
			}
		}
		
		if(didHit)
		{
			Surfaces currentSurfaceType = debugSurfaceType;
			
			if (currentSurfaceType == Surfaces.NO_OF_SURFACES)
			{
				currentSurfaceType = getMaterialFromHit(hit);
			}
			
			// Friction values are refreshed only when the surface under this wheel changes.
			if (currentSurfaceType != car.surfaceUnderPoint[index])
			{
				car.updateSurfaceType(currentSurfaceType, transform, index);
				
				CMR2Surfaces.setFrictionValues(ref car, 0, index);
			}
			
			calculateSurfaceRumbliness( ref car, index);
			
			debugLineColour = Color.red;
			#region rayhit
			// The visual length also subtracts the rumble height, while suspLength is the raw gap
			// to the ground.
			visualSuspLength =  hit.distance - wheelRadius - car.cmvRumblyHeight[index];
			suspLength =  hit.distance - wheelRadius;
			
			float invFrameTime = 1.0f / Time.deltaTime;
			float dirtyCompressionForce = 0.0f;
			
			
			// When bottomed out, the vertical point speed squared times a quarter of the mass
			// becomes a minimum force; for example mass 1000 and v_y -2 give 1000.
			if(visualSuspLength < 0.0f)
			{
				Vector3 velocityOfWheelPoint = body.GetPointVelocity(wsHardPointPosition);
				dirtyCompressionForce = velocityOfWheelPoint.y;
				dirtyCompressionForce *= dirtyCompressionForce;
				dirtyCompressionForce *= body.mass * 0.25f;
				visualSuspLength = 0.0f;
			}
			
			
			// Positive when the suspension is extending, so the damping terms below oppose the
			// motion.
			float suspVelocity = (visualSuspLength - currentSuspensionLength) * invFrameTime;
			float nonRumbleSuspVelocity = (suspLength - nonRumbleCurrentSuspensionLength) * invFrameTime;
			
			// Runs from 0 at full extension to 1 at full compression; for example max 0.4 and
			// length 0.1 give 0.75.
			normalisedSuspensionForce = (maxSuspensionLength - visualSuspLength) / maxSuspensionLength;
            normalRumbleForce = (maxSuspensionLength - suspLength) / maxSuspensionLength;
			
			// rumbleForce uses the rumble-adjusted compression and suspensionForce the raw one;
			// stiffness factors apply only once the length falls within the compression range.
			if(damage.GetIsSpringBroken(index))
			{
				suspensionForce = 0.0f;
                rumbleForce = 0.0f;
			}
			else if(visualSuspLength > car.suspensionCompressionLength)
			{
				rumbleForce = normalisedSuspensionForce * requiredStrength;
			}
			else if(lsHardPointPosition.z > 0.0f)
			{
				rumbleForce = normalisedSuspensionForce * requiredStrength * car.suspensionStiffnessIncreaseFactorFront;
			}
			else
			{
				rumbleForce = normalisedSuspensionForce * requiredStrength * car.suspensionStiffnessIncreaseFactorRear;
			}
			
			if(damage.GetIsSpringBroken(index))
			{
				suspensionForce = 0.0f;
			}
			else if(visualSuspLength > car.suspensionCompressionLength)
			{
				suspensionForce = normalRumbleForce * requiredStrength;
			}
			else if(lsHardPointPosition.z > 0.0f)
			{
				suspensionForce = normalRumbleForce * requiredStrength * car.suspensionStiffnessIncreaseFactorFront;
			}
			else
			{
				suspensionForce = normalRumbleForce * requiredStrength * car.suspensionStiffnessIncreaseFactorRear;
			}

            suspensionForce *= (1.0f - damage.GetSuspensionForceLoss(index));
            rumbleForce *= (1.0f - damage.GetSuspensionForceLoss(index));

			float maxForce = 0.0f;
			
			if(lsHardPointPosition.z > 0.0f)
			{
				maxForce = Mathf.Max (requiredStrength * car.suspensionStiffnessIncreaseFactorFront, dirtyCompressionForce);
			}
			else
			{
				maxForce = Mathf.Max (requiredStrength * car.suspensionStiffnessIncreaseFactorRear, dirtyCompressionForce);
			}
			
			float suspensionDampingForce = 0.0f;
			float nonRumbleSuspensionDampingForce = 0.0f;
			
			// Rebound damping applies while the suspension extends and compression damping while
			// it compresses.
			if(suspVelocity > 0.0f) 
			{
				if( lsHardPointPosition.z > 0.0f)
				{
					suspensionDampingForce = car.suspensionReboundDampingFront * -suspVelocity * body.mass * car.gravityFactor;	     
				}
				else
				{
					suspensionDampingForce = car.suspensionReboundDampingRear * -suspVelocity * body.mass * car.gravityFactor;	     
				}
			} 
			else
			{
				if(lsHardPointPosition.z > 0.0f) 
				{
					suspensionDampingForce = car.suspensionCompressionDampingFront * -suspVelocity * body.mass * car.gravityFactor;    
				}
				else
				{
					suspensionDampingForce = car.suspensionCompressionDampingRear * -suspVelocity * body.mass * car.gravityFactor;    
				}
			} 
			
			if(nonRumbleSuspVelocity > 0.0f) 
			{
				if( lsHardPointPosition.z > 0.0f)
				{
					nonRumbleSuspensionDampingForce = car.suspensionReboundDampingFront * -nonRumbleSuspVelocity * body.mass * car.gravityFactor;	     
				}
				else
				{
					nonRumbleSuspensionDampingForce = car.suspensionReboundDampingRear * -nonRumbleSuspVelocity * body.mass * car.gravityFactor;	     
				}
			} 
			else
			{
				if(lsHardPointPosition.z > 0.0f) 
				{
					nonRumbleSuspensionDampingForce = car.suspensionCompressionDampingFront * -nonRumbleSuspVelocity * body.mass * car.gravityFactor;    
				}
				else
				{
					nonRumbleSuspensionDampingForce = car.suspensionCompressionDampingRear * -nonRumbleSuspVelocity * body.mass * car.gravityFactor;    
				}
			} 
			
			suspensionDampingForce *= (1.0f - damage.GetSuspensionDampingDamage(index));
			nonRumbleSuspensionDampingForce *= (1.0f - damage.GetSuspensionDampingDamage(index));
			
			// Each force gets the damping that matches its own length measure.
			suspensionForce += nonRumbleSuspensionDampingForce;
			rumbleForce += suspensionDampingForce; 
			
			// The lower bound is zero unless bottomed out, and maxForce is never below it.
			suspensionForce = Mathf.Clamp(suspensionForce, dirtyCompressionForce, maxForce);
			rumbleForce = Mathf.Clamp(rumbleForce, dirtyCompressionForce, maxForce);
			
            car.boWheelOnGround[index] = true;
			
			car.surfaceHeight[index] = wsHardPointPosition.y - hit.distance;
			car.cmv3Normals[index] = hit.normal;
			#endregion
		} 
		else 
		{
            // rumbleForce is still zero from the start of the call, and the lengths stay at full
            // extension.
            suspensionForce = 0.0f;
			car.boWheelOnGround[index] = false;
        }
		
		
		// Compares the previous visual length with the new one minus the visual rumble height, and
		// moves the wheel only past 1 mm.
		float deltaSuspensionLength = currentSuspensionLength - (visualSuspLength - car.cmvVisualHeight[index]);
		nonRumbleCurrentSuspensionLength = suspLength;
		
		
		if(drawSuspensionDebug)
		{
			Debug.DrawLine(wsHardPointPosition, wsHardPointPosition - bodyUp * (maxSuspensionLength + wheelData.radius), 
				           debugLineColour, Time.deltaTime , false);
		}
		
		
		if(Mathf.Abs(deltaSuspensionLength) > 0.001f)
		{
			Vector3 offsetPosition = lsHardPointPosition;
			float dirtySusp = visualSuspLength - car.cmvVisualHeight[index];
			offsetPosition += Vector3.up * -(dirtySusp);
			// When compressed, the wheel is pulled toward the body's centre line in x, in
			// proportion to compression; for example inset 0.05 at length 0.1 of 0.2 moves 0.025.
			if(dirtySusp < car.suspensionCompressionLength)
			{
				float localZSusPosFactor = 0.0f;
				
				if(lsHardPointPosition.z > 0.0f)
				{
					localZSusPosFactor = car.suspensionCompressionPositionInsetFront;
				}
				else
				{
					localZSusPosFactor = car.suspensionCompressionPositionInsetRear;
				}
				
				localZSusPosFactor *= (1.0f - (visualSuspLength / car.suspensionCompressionLength));
				
				if(offsetPosition.x > 0.0f)
				{
					offsetPosition.x -=   localZSusPosFactor;
				}
				else
				{
					offsetPosition.x +=   localZSusPosFactor;
				}
			}
			
			offsetPosition = body.transform.TransformPoint(offsetPosition);
			
			transform.position = offsetPosition;

			// Stores the visual length without the visual rumble height, so the next delta still
			// detects that offset.
			currentSuspensionLength = visualSuspLength;
		}
		
		return suspensionForce;
	}	
	
	public Vector3 getHardpointPosition()
	{
		return wsHardPointPosition;
	}

    /// <summary>
    /// Draws the array as a line through main-camera viewport space at depth 2, from the last entry
    /// to the first across the width, with values scaled by 0.2 and raised by startingYPos; it
    /// needs at least two entries.
    /// </summary>
    void drawGraph(float[] pointArray, Color lineColour, float startingYPos)
    {

        float count = 1.0f / (float)pointArray.Length;
        float h = 0.0f;
        float scaleFactor = 0.2f;

        for (int i = pointArray.Length - 1; i > 0; i--)
        {
            Vector3 vec1 = Vector3.zero;
            Vector3 outVec1 = Vector3.zero;
            Vector3 outVec2 = Vector3.zero;

            float value1 = pointArray[i];
            value1 = value1 * scaleFactor;
            value1 += startingYPos;
            vec1.Set(h, value1, 2.0f);
            outVec1 = Camera.main.ViewportToWorldPoint(vec1);
            h += count;

            float value2 = pointArray[i - 1];
            value2 = value2 * scaleFactor;
            value2 += startingYPos;

            vec1.Set(h, value2, 2.0f);
            outVec2 = Camera.main.ViewportToWorldPoint(vec1);

            Debug.DrawLine(outVec1, outVec2, lineColour, 0.0f, false);

        }
    }

    /// <summary>
    /// Runs a timed cycle per wheel: when the delay reaches zero it either picks a random target
    /// height or sets the target back to zero, then ramps the current heights in proportion as the
    /// delay counts down.
    /// </summary>
    private void calculateSurfaceRumbliness(ref CMR2CarData car, int index)
    {
        if (car.FrictionPointInfo[index].cmvRumblyMag > 0.0f)
        {
            // Speed minus velocity along the surface normal, scaled and clamped; for example speed
            // 20 with no normal motion gives 4, which clamps to 1.
            float velDot = Vector3.Dot(car.VelocityAtPoint[index], car.SurfaceNormal);
            velDot = car.cmvSpeed - velDot;
            velDot *= 0.2f;

            if (velDot > 1.0f)
            {
                velDot = 1.0f;
            }
            else if (velDot < 0.05f)
            {
                velDot = 0.0f;
            }

            if (car.cmvRumblyDelay[index] <= 0.0f)
            {
                // A new target is split between physics rumble height, weighted by
                // m_surfaceRumbleStrength, and visual height, which takes the remainder.
                if (car.cmvTargetRumblyHeight[index] == 0.0f)
                {
                    float randomHeight = Random.Range(0.0f, 1.0f);

                    randomHeight *= velDot;

                    car.cmvTargetRumblyHeight[index] = randomHeight * car.FrictionPointInfo[index].cmvRumblyMag * car.m_surfaceRumbleStrength;
                    car.cmvTargetVisualHeight[index] = randomHeight * car.FrictionPointInfo[index].cmvRumblyMag * (1.0f - car.m_surfaceRumbleStrength);

                    randomHeight = Random.Range(0, 25.0f);
                    car.cmvRumblyDelay[index] = randomHeight * car.FrictionPointInfo[index].cmvRumblyFreq;
                    car.cmvInitialRumblyDelay[index] = car.cmvRumblyDelay[index];
                }
                else
                {
                    car.cmvTargetRumblyHeight[index] = 0.0f;
                    float randomHeight = Random.Range(0, 25.0f);
                    car.cmvRumblyDelay[index] = randomHeight * car.FrictionPointInfo[index].cmvRumblyFreq;
                    car.cmvInitialRumblyDelay[index] = car.cmvRumblyDelay[index];
                }
            }
            else
            {
                // The countdown slows with velDot and stops when it is zero.
                car.cmvRumblyDelay[index] -= Time.deltaTime * velDot;

                if (car.cmvRumblyDelay[index] < 0.0f)
                {
                    car.cmvRumblyDelay[index] = 0.0f;
                }

                // Guards the division when the initial delay was zero.
                if (car.cmvInitialRumblyDelay[index] > 0.0f)
                {
                    // Rises from 0 to 1 as the delay runs out; for example an initial delay of 2
                    // with 0.5 left gives 0.75.
                    float frac = 1.0f - (car.cmvRumblyDelay[index] / car.cmvInitialRumblyDelay[index]);
                    car.cmvRumblyHeight[index] = car.cmvTargetRumblyHeight[index] * frac;
                    car.cmvVisualHeight[index] = car.cmvTargetVisualHeight[index] * frac;
                }
            }
        }
        else
        {
            // Surfaces without rumble clear the target and delay but leave the current heights as
            // they are.
            car.cmvTargetRumblyHeight[index] = 0.0f;
            car.cmvRumblyDelay[index] = 0.0f;
        }
    }

    /// <summary>
    /// Looks up the surface type from the hit triangle's index.
    /// </summary>
    private Surfaces getMaterialFromHit(RaycastHit hit)
	{
		return CMR2Surfaces.getSurfaceType(hit.triangleIndex);
	}
	
}

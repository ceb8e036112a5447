using UnityEngine;

/// <summary>
/// A plain class, not a MonoBehaviour, so Unity never calls Start or Update. The owner must call
/// Initialise and then Update each frame.
/// </summary>
public class AutoDrive
{
    private CatseyesManager m_catsEyeManager;
    private CMR2Car         m_CMR2Car;
    private float           fAngleToNextCatsEye = 0.0f;

    private void Start()
    {
    }
    
    public void Initialise ( ref CMR2Car car , ref CatseyesManager catsEyeManager)
    {
        m_catsEyeManager = catsEyeManager;
        m_CMR2Car = car;
    }

    //--------------------------------------------------------------------------------------------
    //	Function: Update
    //	Details : Update the control state of the race
    //--------------------------------------------------------------------------------------------
    public void Update()
    {
        // Later lookups ask for ids ahead of this one (+1, +3, +4 and a speed-based offset)
        // without checking the range.
        int id                                  = m_catsEyeManager.GetCurrentCatsEyeID();
        float fDistanceFromRoadPositionToCar    = 0.0f;

        //-----------------------------------
        //find position 3 catseyes away and the one after that to use as a direction
        //move direction based on where this CatsEye is relative to the car
        CatseyesManager.RaceLine nextCatsEyes = m_catsEyeManager.GetCatseyes(id + 3);

        //turn to 3d vector - note track uses X for left/right and Y for forward backward
        Vector3 vWithTrackCatsEye = Vector3.zero;
        // Track points are 2D: x maps to world x and y to world z. Height is set to the car's, so
        // distances and angles ignore elevation.
        vWithTrackCatsEye.x = nextCatsEyes.Position.x;
        vWithTrackCatsEye.z = nextCatsEyes.Position.y;
        vWithTrackCatsEye.y = m_CMR2Car.transform.position.y;    //make the same distance along the up vector

        nextCatsEyes = m_catsEyeManager.GetCatseyes(id + 4);
        Vector3 vWithTrackCatsEye2 = Vector3.zero;
        vWithTrackCatsEye2.x = nextCatsEyes.Position.x;
        vWithTrackCatsEye2.z = nextCatsEyes.Position.y;
        vWithTrackCatsEye2.y = m_CMR2Car.transform.position.y;   //make the same distance along the up vector
        // Now the direction of the racing line from the catseye 3 ahead to the one 4 ahead. It is
        // compared with a further segment below.
        vWithTrackCatsEye2-=vWithTrackCatsEye;

        fDistanceFromRoadPositionToCar=Vector3.Distance(vWithTrackCatsEye, m_CMR2Car.transform.position);

        //transform to cars view directions
        Vector3 vOrgCatsEye = vWithTrackCatsEye;
        vWithTrackCatsEye = m_CMR2Car.transform.InverseTransformPoint(vWithTrackCatsEye);
        vWithTrackCatsEye.Normalize();

        //set steer
        m_CMR2Car.steer = vWithTrackCatsEye.x;

        //-----------------------------------
        //get another point to move towards further away from this
        nextCatsEyes = m_catsEyeManager.GetCatseyes(id+1);
        Vector3 vOrgCatsEye2 = Vector3.zero;
        vOrgCatsEye2.x = nextCatsEyes.Position.x;
        vOrgCatsEye2.z = nextCatsEyes.Position.y;
        vOrgCatsEye2.y = m_CMR2Car.transform.position.y; //make the same distance along the up vector
        
        // Blends 20% of the catseye 3 ahead with 80% of the one 1 ahead. If they sit at x = 10 and
        // x = 0, the target is x = 2.
        vOrgCatsEye = vOrgCatsEye*0.2f+vOrgCatsEye2*0.8f;
        vOrgCatsEye2 = m_CMR2Car.transform.InverseTransformPoint(vOrgCatsEye2);
        vOrgCatsEye2.Normalize();
        //-----------------------------------

        //transform direction
        vOrgCatsEye = m_CMR2Car.transform.InverseTransformPoint(vOrgCatsEye);
        vOrgCatsEye.Normalize();

        //set steer.
        m_CMR2Car.steer=Mathf.Clamp(vOrgCatsEye.x,-0.4f,0.4f);
            
        //set throttle
        float min = 0.01f;
        float max = 1.0f;
        // With steer 0 this gives 1.0. With steer 0.2 it gives 0.01 + 0.99 * 0.5 = 0.505, which
        // squares to about 0.255.
        float throttleAmount = min+(max-min)*(1.0f-Mathf.Abs(m_CMR2Car.steer)*2.5f);
        m_CMR2Car.throttle = throttleAmount*throttleAmount;

        //-----------
        //find comparative speed
        //-----------
        //find 3 catseyes ahead + catseyes speed
        int cID = id+3;
        //add on more with velocity
        cID += (int)(m_CMR2Car.car.speedMPH/15);
        
        
        nextCatsEyes = m_catsEyeManager.GetCatseyes(cID);
        Vector3 vOrgCatsEye3 = Vector3.zero;
        vOrgCatsEye3.x = nextCatsEyes.Position.x;
        vOrgCatsEye3.z = nextCatsEyes.Position.y;
        vOrgCatsEye3.y = m_CMR2Car.transform.position.y; //make the same distance along the up vector

        //find 3 catseyes ahead + catseyes speed, and its next catseye
        nextCatsEyes = m_catsEyeManager.GetCatseyes(cID+1);
        Vector3 vOrgCatsEye4 = Vector3.zero;
        vOrgCatsEye4.x = nextCatsEyes.Position.x;
        vOrgCatsEye4.z = nextCatsEyes.Position.y;
        vOrgCatsEye4.y = m_CMR2Car.transform.position.y; //make the same distance along the up vector

        vOrgCatsEye4 -= vOrgCatsEye3;

        //get the angle between the near direction and the one further ahead - if its big then you need to slow down
        fAngleToNextCatsEye = Vector3.Angle(vWithTrackCatsEye2,vOrgCatsEye4);
        
        //convert back to 0->1 info
        fAngleToNextCatsEye /= 30.0f;

        float fMinSpeed = 10.0f;
        float fMaxSpeed = 70.0f;

        //slow down based on value
        float fAbsAngle = Mathf.Abs(fAngleToNextCatsEye);
        // A 15-degree bend (0.5) gives 70 - 60 * 0.5 = 40 mph. Bends sharper than about 65 degrees
        // clamp to 5 mph.
        float fds = fMaxSpeed-((fMaxSpeed-fMinSpeed)*fAbsAngle);
        fds = Mathf.Clamp(fds,fMinSpeed*0.5f,fMaxSpeed);

        //base the above on distance from road to speed up on the straights - max down force should be enough to stop us moving off line for long
        float fDistanceToAdd = 1.0f;
        // Adds 1 mph per world unit between the car and the catseye 3 ahead. The clamp after it
        // keeps the result between 10 and 140 mph.
        fds += fDistanceFromRoadPositionToCar * fDistanceToAdd;
        fds = Mathf.Clamp ( fds , fMinSpeed , fMaxSpeed * 2.0f );

        // Over the target speed the car brakes through negative throttle: the squared excess
        // divided by the distance, capped at 1. For example, 5 mph over at distance 50 gives 25 /
        // 50 = 0.5. At distance 0 the division gives infinity, and the clamp turns that into full
        // braking.
        if (m_CMR2Car.car.speedMPH > fds)
        {
            float fModeDiff = m_CMR2Car.car.speedMPH - fds;
            fModeDiff *= fModeDiff;
            fModeDiff = Mathf.Abs(fModeDiff/fDistanceFromRoadPositionToCar);
            fModeDiff = Mathf.Clamp(fModeDiff,0.0f,1.0f);
            m_CMR2Car.throttle = -fModeDiff;
        }

        // The handbrake is released on every update.
        m_CMR2Car.handbrake = false;
    }

    public void DisplayDebug()
    {

    }
}

/*
 * Drives a Unity camera in one of two modes: a chase camera that trails a target with smoothed
 * yaw, speed-dependent distance and ground-aware height, and a bonnet camera fixed to a mount
 * point. The mode is a static field seeded from RaceManager in Awake and cycled by SwitchCam,
 * which writes it back, sets clip plane and field of view, and tells the engine and surface sound
 * components which view is active. The chase camera updates in FixedUpdate and the bonnet camera
 * in LateUpdate. Both end in UpdateHorizonTilt, which rolls the camera from a filtered
 * accelerometer reading sampled each FixedUpdate.
 */
using UnityEngine;

public class CarFollow : MonoBehaviour
{
	public float m_BonnetFov = 60.0f;
	public float m_CamFov = 60.0f;
	public float m_BonnetNear = 0.1f;
	public float m_CamNear = 1.0f;
    public float m_Distance = 5.0f;
    public float m_Height = 1.6f;
    public float m_RotationLatency = 0.3f;
    public float m_DistanceLatency = 0.3f;
    public float m_HeightAdjuster = 0.5f;
    public Transform m_Target;
    public Transform m_LookAtPoint;
    public Transform m_BonnetPoint;
    public float m_DistanceMultiplier;
    public Rigidbody m_CarBody;

    float m_CurrentRotation;
    float m_CurrentDistance;
    float m_WantedRotation;
    Vector3 m_WantedPosition;
    float m_GroundPos;
    float m_Yvelocity;
    float m_Zvelocity;
    float m_CameraInterpolator;

	private EngineSoundPlayer m_EngineSoundPlayer = null;
	private SurfaceSoundManager m_SurfaceSounder = null;

	//Do not change the order of the CamModes - game relies on them in that order
	public enum CamMode
	{
		FOLLOW,
		BONNET,
		/// <summary>
		/// MODE_COUNT is not a mode; SwitchCam wraps back to index 0 when the incremented mode
		/// reaches it.
		/// </summary>
		MODE_COUNT
	}
	/// <summary>
	/// Static, so GetCamMode can report the mode without a reference to this component.
	/// </summary>
	private static CamMode m_CamMode = CamMode.FOLLOW;
	
	void Awake() 
    {

        m_CamMode = RaceManager.m_cam_selected;
	
	
	    // Tilt stuff

        m_horizon_tilt_correction = TiltAxis.GetCalibration().y;
        // m_previousOrientation starts at the enum's zero value, so this first call sets
        // m_landscape_pos to 1 unless the screen orientation already equals that value.
        UpdateTiltPosition();

	}

	void Start()
	{
		m_EngineSoundPlayer = Object.FindObjectOfType(typeof(EngineSoundPlayer)) as EngineSoundPlayer;
		if (m_EngineSoundPlayer == null)
		{
			DebugLite.LogError("Unable to find engine player, sound will not adapt to camera!");
		}
		m_SurfaceSounder = Object.FindObjectOfType(typeof(SurfaceSoundManager)) as SurfaceSoundManager;
		if (m_SurfaceSounder == null)
		{
			DebugLite.LogError("Unable to find surface sound manager, mix will not adapt to camera!");
		}
		// The camera must be fetched before the clip plane and field of view are set below.
		m_cam = (Camera)this.GetComponent(typeof(Camera));
		Reset();
		if (m_CamMode == CamMode.FOLLOW)
		{
			m_cam.nearClipPlane = m_CamNear;
			m_cam.fov = m_CamFov;
		}
		else
		{
			m_cam.nearClipPlane = m_BonnetNear;
			m_cam.fov = m_BonnetFov;
		}
	}

	public static CamMode GetCamMode()
	{
		return m_CamMode;
	}

	void LateUpdate()
	{
		switch(m_CamMode)
		{
			case CamMode.BONNET:
				UpdateBonnetCam();
				break;
			default:
				break;
		}
	}


    void FixedUpdate()
    {
        // The x and y axes are swapped here, so UpdateHorizonTilt reading .y gets the device's raw
        // x acceleration.
        m_meanAccEvent = Input.acceleration;
        m_meanAccEvent = new Vector3(m_meanAccEvent.y, m_meanAccEvent.x, m_meanAccEvent.z);

        switch(m_CamMode)
        {
            case CamMode.FOLLOW:
                UpdateFollowCam();
                break;
            default:
                break;
        }
    }

	public void SwitchCam()
	{
		int cam_selection = (int)m_CamMode;
		cam_selection++;
		// Wrapping to 0 applies chase settings and any other index applies bonnet settings, which
		// holds only while FOLLOW stays first in the enum.
		if (cam_selection >= (int)CamMode.MODE_COUNT)
		{
			cam_selection = 0;
			m_cam.nearClipPlane = m_CamNear;
			m_cam.fov = m_CamFov;
		}
		else
		{
			m_cam.nearClipPlane = m_BonnetNear;
			m_cam.fov = m_BonnetFov;
		}
		m_CamMode = (CamMode)cam_selection;
        RaceManager.m_cam_selected = m_CamMode;

		if(m_EngineSoundPlayer != null)
		{
			m_EngineSoundPlayer.engineNotExhaust = m_CamMode == CamMode.BONNET;
		}
		if(m_SurfaceSounder != null)
		{
			m_SurfaceSounder.frontCamera = m_CamMode == CamMode.BONNET;
		}
		
		
		// Specific cam settings

		switch(m_CamMode)
		{
			case CamMode.FOLLOW:
				if (DebugLite.m_chatty)
				{
	            	DebugLite.Log("Cam distance is: "+m_CurrentDistance+" Setting it to: "+m_Distance);
	            	DebugLite.Log("m_Yvelocity is: "+m_Yvelocity+" m_Zvelocity is: "+m_Zvelocity);
				}
				// Snaps the distance back to its base value so the chase view does not start
				// stretched from before the switch.
				m_CurrentDistance = m_Distance;
				UpdateFollowCam();
				break;
			case CamMode.BONNET:
				UpdateBonnetCam();
				break;
		}
	}
	
    public void Reset()
    {
        int layerMask = 1 << LayerMask.NameToLayer("Track");
        
        m_GroundPos = m_Target.transform.position.y + m_Height;
        m_CurrentDistance = m_Distance;

        RaycastHit hit;
        if (Physics.Raycast(transform.position, transform.TransformDirection(Vector3.down), out hit, Mathf.Infinity, layerMask))
        {
            m_GroundPos = hit.point.y + m_Height;
        }

        // The wanted position is only ever raised, never lowered, so the camera is placed no lower
        // than the ground height found above.
        if (m_WantedPosition.y < m_GroundPos)
        {
            m_WantedPosition.y = m_GroundPos;
        }
        transform.position = m_WantedPosition;
    }

    void UpdateFollowCam()
    {

		// A cam is needed.

        if (m_Distance != 0.0f)  
        {
            // Car position.

            m_WantedPosition = m_Target.position;
            m_WantedRotation = m_Target.eulerAngles.y;
			
			// Smooth the rotation and position.
			
			if (Time.deltaTime == 0.0f)
			{
				// With deltaTime 0 the smoothing is given an explicit step of 1 second and a high
				// speed cap, so the camera still converges instead of freezing.
				float MAGIC_MEGA_FACTOR = 1000.0f;
            	m_CurrentRotation = Mathf.SmoothDampAngle( transform.eulerAngles.y, m_WantedRotation, ref m_Yvelocity, m_RotationLatency, MAGIC_MEGA_FACTOR, 1.0f);
			}
			else
			{
				m_CurrentRotation = Mathf.SmoothDampAngle( transform.eulerAngles.y, m_WantedRotation, ref m_Yvelocity, m_RotationLatency);
			}
            
			// Add cam height.
			
            m_WantedPosition.y += m_Height;


            // Move 'back' a bit

            if ( m_CarBody )
            {
				if (Time.deltaTime == 0.0f)
				{
					float MAGIC_MEGA_FACTOR = 1000.0f;
		            // The target distance grows with speed: base 5, speed 20 and multiplier 0.1
		            // give 5 + 20 * 0.1 = 7.
		            m_CurrentDistance = Mathf.SmoothDampAngle(m_CurrentDistance, m_Distance + (m_CarBody.velocity.magnitude * m_DistanceMultiplier), ref m_Zvelocity, m_DistanceLatency, MAGIC_MEGA_FACTOR, 1.0f);
				}
				else
				{
		            m_CurrentDistance = Mathf.SmoothDampAngle(m_CurrentDistance, m_Distance + (m_CarBody.velocity.magnitude * m_DistanceMultiplier), ref m_Zvelocity, m_DistanceLatency);
				}
            }

			// Work out where the cam is going to be.
			
            m_WantedPosition += Quaternion.Euler(0, m_CurrentRotation, 0) * new Vector3(0, 0, -m_CurrentDistance);
            
            // Check here for ground.
            
            RaycastHit hit;
            int layerMask = 1 << LayerMask.NameToLayer("Track");

            Vector3 castPointWt = transform.position;
            // The ray origin is lifted to at least 1 unit above the car body so a camera that has
            // sunk below the terrain still hits ground beneath it.
            if (castPointWt.y < m_CarBody.transform.position.y + 1.0f)
            {
                castPointWt.y = m_CarBody.transform.position.y + 1.0f;
            }

            if (Physics.Raycast(castPointWt, transform.TransformDirection(Vector3.down), out hit, Mathf.Infinity, layerMask))
            {
                m_GroundPos = hit.point.y + m_Height;
            }
            
            Debug.DrawRay(transform.position, transform.TransformDirection(Vector3.down), Color.cyan);
            
            // Where do we want to be.
            
            m_WantedPosition.y = Mathf.Lerp(m_Target.transform.position.y + m_Height, m_GroundPos, m_HeightAdjuster);
            
            // Set the camera position.
			
			float height_movement = m_WantedPosition.y - transform.position.y;

			// A percentage of that.
			
			float new_height = 0.0f;
			// Height closes 5 * deltaTime of the remaining gap per step, for example 10% at
			// deltaTime 0.02; when paused it uses a fixed 5/6 of the gap. The wanted height comes
			// from the Lerp above, midway between target and ground heights when m_HeightAdjuster
			// is 0.5.
			if (Time.deltaTime != 0.0f)
			{
				new_height = transform.position.y + height_movement * Time.deltaTime * 5.0f; 
			}
			else
			{
				new_height = transform.position.y + height_movement * (1.0f/6.0f) * 5.0f; 
			}
			
            // Only the height is eased; x and z snap straight to the wanted position.
            transform.position = new Vector3(m_WantedPosition.x, new_height, m_WantedPosition.z);

			// Cam angle!
			
            transform.LookAt(m_LookAtPoint.position);

            UpdateHorizonTilt();			
        }
    }

	void UpdateBonnetCam()
	{
		// follow the bonnet point.

		transform.position = m_BonnetPoint.position;
		transform.rotation = m_BonnetPoint.rotation;
        UpdateHorizonTilt();
	}
	

	
	private Vector3 m_meanAccEvent = Vector3.zero;
	
	private float m_current_value = 0;
    private float m_horizon_tilt_correction = 0;
	
	private float m_landscape_pos = 0;
    private ScreenOrientation m_previousOrientation;

    public float m_horizon_angle = 20;

	float SteerToAngle(float steervalue)
	{
		// Maps a value in -1..1 to a roll angle with the sign flipped: 0.5 with a 20 degree
		// horizon gives -10 degrees.
		return( -1.0f * m_horizon_angle * steervalue );
	}

    void UpdateTiltPosition()
    {
        if ( m_previousOrientation != Screen.orientation )
        {
            m_previousOrientation = Screen.orientation;

            // m_landscape_pos is only ever set to 1, and stays 0 until an orientation change is
            // seen, which keeps the tilt angle at zero.
            m_landscape_pos = 1.0f;
        }
    }

    void UpdateHorizonTilt()
    {
        // Tilt applies only when the option is on, the input profile is not touch, and time is
        // running.
        if( RaceManager.m_horizon_tilt_on &&
            InputSystem.GetOptionsInputProfile() != InputSystem.OPTIONS_INPUT_TYPE.TOUCH_TYPE &&
            Time.deltaTime > 0 )
        {
            float raw_tilt_value = 0.0f;

            //NB: use m_meanAccEvent as proxy for raw eventAcc - so it's available from CameraFollow

            float rawX = m_meanAccEvent.y;

            // Subtracting the stored calibration makes the neutral holding position read as zero.
            raw_tilt_value = rawX - m_horizon_tilt_correction;

            UpdateTiltPosition();

            // filter, very coarsely
            float dt = Time.deltaTime;
            // A simple low-pass filter: at deltaTime 0.02 alpha is 0.1, so each step moves 10%
            // toward the new reading.
            float alpha = Mathf.Min(dt * 5.0f, 1);

            m_current_value = raw_tilt_value * alpha + m_current_value * (1-alpha);

            // The sine shaping flattens near the ends: a filtered value of 0.5 gives about 0.707,
            // and 1 gives 1.
            float angle = m_landscape_pos * Mathf.Sin((Mathf.PI/2) * m_current_value);

            // convert to an angle and rotate the camera
            float local_z = SteerToAngle( angle); 

            // If bonnet cam, don't tilt the cam relative to the car, but rather mimic how the car is tilted.
            if (m_CamMode == CamMode.BONNET)
            {
                // Adding the body's local z angle makes the bonnet view follow the car's own roll
                // on top of the tilt offset.
                local_z = local_z + m_CarBody.transform.localEulerAngles.z;
            }

            // Only the roll is replaced; pitch and yaw set earlier this frame are kept.
            transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, local_z);
        }
    }


	private Camera m_cam = null;
}

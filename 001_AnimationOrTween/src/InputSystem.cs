/*
 * Keeps one input profile prefab loaded as a static singleton, chooses the prefab by forced device
 * or screen orientation, and hands its action values to the game. defineDevice builds a name
 * prefix such as InputProfile_Nexus7_L_. SwitchProfile destroys the current profile, loads the
 * prefab at folder + prefix + profile name (falling back to the debug keyboard profile), and binds
 * its NGUIAxis children to the race OSD. RaceManager holds the chosen profile name, and the OSD
 * reference decides whether choosing an option reloads the prefab at once.
 */
using UnityEngine;

public class InputSystem : MonoBehaviour 
{

// --------------------- PUBLIC -----------------------------

	
	public enum device_type
	{
		PC_MAC_DEBUG,
		IPAD_LANDSCAPE,
		IPAD_PORTRAIT,
		IPHONE_LANDSCAPE,
		IPHONE_PORTRAIT,
		IPHONE5_LANDSCAPE,
		IPHONE5_PORTRAIT,
		NEXUS7_LANDSCAPE,
		NEXUS7_PORTRAIT,
		BB10_LANDSCAPE,
		BB10_PORTRAIT,
		NOT_PERMITTED_DEVICE
	}
	
	/// <summary>
	/// Set by defineDevice. It stays NOT_PERMITTED_DEVICE until then, and also when no device is
	/// forced and the orientation is neither landscape nor portrait.
	/// </summary>
	public static device_type m_current_type = device_type.NOT_PERMITTED_DEVICE;

	/// <summary>
	/// Clears all force flags, so defineDevice falls back to the Nexus 7 prefix picked by
	/// orientation. Every debugForce method uses the same order: set flags, reset the prefix,
	/// reapply the current option type, then call defineDevice. The reapply reloads the prefab only
	/// when an OSD is bound, and it runs while the prefix is still the bare InputProfile_.
	/// </summary>
	public static void debugForceDefault()
	{
		m_force_ipad = false;
		m_force_iphone = false;
		m_force_iphone5 = false;
		m_force_nexus7 = false;
		m_force_editor = false;
		m_pre_input_profile_string = m_pre_input_profile_first_string;
		SetOptionsInputProfile (GetOptionsInputProfile());
		defineDevice();
	}
	public static void debugForceIpad()
	{
		m_force_ipad = true;
		m_force_iphone = false;
		m_force_iphone5 = false;
		m_force_nexus7 = false;
		m_force_editor = false;
		m_pre_input_profile_string = m_pre_input_profile_first_string;
		SetOptionsInputProfile (GetOptionsInputProfile());
		defineDevice();
	}
	public static void debugForceIphone()
	{
		m_force_iphone = true;
		m_force_iphone5 = false;
		m_force_ipad = false;
		m_force_nexus7 = false;
		m_force_editor = false;
		m_pre_input_profile_string = m_pre_input_profile_first_string;
		SetOptionsInputProfile (GetOptionsInputProfile());
		defineDevice();
	}
	public static void debugForceIphone5()
	{
		m_force_iphone5 = true;
		m_force_iphone = false;
		m_force_ipad = false;
		m_force_nexus7 = false;
		m_force_editor = false;
		m_pre_input_profile_string = m_pre_input_profile_first_string;
		SetOptionsInputProfile (GetOptionsInputProfile());
		defineDevice();
	}
	public static void debugForceNexus7()
	{
		m_force_nexus7 = true;
		m_force_iphone5 = false;
		m_force_iphone = false;
		m_force_ipad = false;
		m_force_editor = false;
		m_pre_input_profile_string = m_pre_input_profile_first_string;
		SetOptionsInputProfile (GetOptionsInputProfile());
		defineDevice();
	}
	public static void debugForceEditor()
	{
		m_force_editor = true;
		m_force_ipad = false;
		m_force_iphone = false;
		m_force_iphone5 = false;
		m_force_nexus7 = false;
		m_pre_input_profile_string = m_pre_input_profile_first_string;
		SetOptionsInputProfile (GetOptionsInputProfile());
		defineDevice();
	}
	public static string GetCurrentInputSystemInputProfileName()
	{
		if(m_input_profile)
		{
			return m_input_profile.m_name;
		}
		return string.Empty;
	}

	// ---------------------------- OPTIONS MANAGER -------------------------
	public enum OPTIONS_INPUT_TYPE{
		TILT_TYPE,
		TOUCH_TYPE
	}

	// ----------------------------------------------------------------------
	public static void SetOptionsInputProfile(OPTIONS_INPUT_TYPE type)
	{
		string opt = string.Empty;
		switch(type)
		{
		case OPTIONS_INPUT_TYPE.TILT_TYPE:
			opt = "Tilt_area";
			break;
		case OPTIONS_INPUT_TYPE.TOUCH_TYPE:
			opt = "Touch_low_prog";
			break;
		default:
			DebugLite.LogError("Input system: This shouldn't happen.");
			opt = "Touch_low_prog";
			break;
		}
		RaceManager.SetCurrentInputProfile(opt);
		if(m_osd!=null)
		{
			SwitchProfile(opt,m_osd);
		}
	}
	// ----------------------------------------------------------------------

	public static OPTIONS_INPUT_TYPE GetOptionsInputProfile()
	{
		OPTIONS_INPUT_TYPE result;
		if((RaceManager.GetCurrentInputProfile().Contains("Touch")) || (RaceManager.GetCurrentInputProfile().Contains("Debug_Exp")))
		{
			result = OPTIONS_INPUT_TYPE.TOUCH_TYPE;
		}
		else
		{
			result = OPTIONS_INPUT_TYPE.TILT_TYPE;
		}
		return result;
	}
	// ----------------------------------------------------------------------
	public void Start()
	{
		// Resets the force flags and rebuilds the device prefix once, when this component starts.
		debugForceDefault();
	}
	// ----------------------------------------------------------------------
	public static System.Collections.Generic.List<string> getAvailableProfiles()
	{
		System.Collections.Generic.List<string> available_devices = new System.Collections.Generic.List<string>();
		if(m_force_ipad || m_force_editor || m_force_iphone || m_force_nexus7 || m_force_iphone5)
		{
			if(m_force_ipad || m_force_iphone || m_force_nexus7 || m_force_iphone5)
			{
				available_devices.Add("Tilt_area");
				available_devices.Add("Touch_low_prog");
			}
			else if(m_force_editor)
			{
				available_devices.Add("Debug_Dig_Keyboard");
				available_devices.Add("Debug_Exp_Keyboard");
			}
		}
		else
		{
			available_devices.Add("Tilt_area");
			available_devices.Add("Touch_low_prog");
		}
		return available_devices;
	}

	/// <summary>
	/// Passes the pulsing flag to every NGUIAxis under the loaded profile, and does nothing when no
	/// profile is loaded.
	/// </summary>
	public static void activateNGUIPulsing(bool activation)
	{
		if(m_input_profile)
		{
			NGUIAxis[] axes = m_input_profile.gameObject.GetComponentsInChildren<NGUIAxis>();
			for(int i=0; i<axes.Length; ++i)
			{
				axes[i].SetPulsing(activation);
			}
		}
	}
// --------------------- PRIVATE ----------------------------
	private static void addNGUIAxes(OSD raceOSD)
	{
		if(m_input_profile)
		{
			m_osd = raceOSD;
			NGUIAxis[] axes = m_input_profile.gameObject.GetComponentsInChildren<NGUIAxis>();
			for(int i=0; i<axes.Length; ++i)
			{
				axes[i].setWidget(raceOSD);
			}
		}
	}

	/// <summary>
	/// Reads m_input_profile without checking it, so callers test it first. Only axes that have a
	/// widget are deleted.
	/// </summary>
	private static void destroyNGUIAxes()
	{
		NGUIAxis[] axes = m_input_profile.gameObject.GetComponentsInChildren<NGUIAxis>();
		for(int i=0; i<axes.Length; ++i)
		{
			if(axes[i].m_widget)
			{
				axes[i].Delete();
			}
		}
	}

	/// <summary>
	/// Deactivating the GameObject stops the Update calls of the profile and its child axes; a
	/// later SwitchProfile replaces it with a new, active instance.
	/// </summary>
	public static void pause()
	{
		if(m_input_profile)
		{
			m_input_profile.transform.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The single loaded profile that every static method shares; null until SwitchProfile
	/// succeeds.
	/// </summary>
	private static InputProfile m_input_profile;
	
	private static string m_location_input_profiles = "Prefabs/InputSystem/RallyProfiles/";
	private static string m_pre_input_profile_first_string = "InputProfile_";
	/// <summary>
	/// Sits between the folder and the profile name. It is reset to InputProfile_ and extended by
	/// defineDevice, for example to InputProfile_iPad_L_.
	/// </summary>
	private static string m_pre_input_profile_string = m_pre_input_profile_first_string;

	/// <summary>
	/// With prefix InputProfile_iPad_L_ and Tilt_area this loads
	/// Prefabs/InputSystem/RallyProfiles/InputProfile_iPad_L_Tilt_area. If that is missing, it
	/// loads the debug keyboard profile. With the bare prefix, that profile is named
	/// Debug_Exp_Keyboard; with a device prefix, nothing matches the Replace and the full string is
	/// kept.
	/// </summary>
	public static void SwitchProfile(string prefabToLoad, OSD raceOSD)
	{
		string fileName;
		// Destroy current profile
		if(m_input_profile)
		{
			destroyNGUIAxes();
			// Unity delays Object.Destroy until the end of the frame, so the old object can still
			// exist while the new one is instantiated.
			UnityEngine.Object.Destroy(m_input_profile.transform.gameObject);
		}
		fileName = m_location_input_profiles + m_pre_input_profile_string+prefabToLoad;
		Object go = Resources.Load(fileName);
		if(!go)
		{
			go = Resources.Load(m_location_input_profiles + m_ip_debug_string);
			prefabToLoad = m_ip_debug_string.Replace(m_pre_input_profile_string,string.Empty);
		}
		if(go)
		{
			GameObject aux = (GameObject)Instantiate(go);
			m_input_profile = aux.GetComponent<InputProfile>();
			m_input_profile.m_name = prefabToLoad;
			m_input_profile.transform.position = new Vector3(0,0,0);
			m_input_profile.transform.rotation = new Quaternion(0,0,0,0);
			addNGUIAxes(raceOSD);
			// Writes the loaded name back so that RaceManager matches what was actually loaded,
			// including when the fallback was used.
			RaceManager.SetCurrentInputProfile(GetCurrentInputSystemInputProfileName());
		}
		else
		{
			DebugLite.Log("ERROR: There is an error in the input system. The profile loading doesn't work.");
		}
	}

	// ---- DEVICE VERSIONS STRINGS ----
	private static string m_device_ipad_string = "iPad_";
	private static string m_device_iphone_string = "iPhone_";
	private static string m_device_iphone5_string = "iPhone5_";
	private static string m_device_nexus7_string = "Nexus7_";
	private static string m_device_bb10_string = "BB10_";
	// -------- ORIENTATION ----------------
	private static string m_orientation_landscape_string = "L_";
	private static string m_orientation_portrait_string = "P_";
	// ----------------------------------------
	private static string m_ip_debug_string = "InputProfile_Debug_Exp_Keyboard";
	// ----------------- FORCE USER DEVICE ---------
	private static bool m_force_ipad = false;
	private static bool m_force_iphone = false;
	private static bool m_force_iphone5 = false;
	private static bool m_force_nexus7 = false;
	private static bool m_force_editor = false;
	// ---------------------------------------------

	static private OSD m_osd = null;

	/// <summary>
	/// Starts by appending the Nexus 7 part and an orientation part to whatever prefix is set, so
	/// callers reset the prefix first or the parts pile up. A forced device then rebuilds the
	/// prefix from InputProfile_. Example: with no forcing and LandscapeLeft, the result is
	/// InputProfile_Nexus7_L_ and NEXUS7_LANDSCAPE; with editor forcing, it is plain InputProfile_
	/// and PC_MAC_DEBUG.
	/// </summary>
	private static void defineDevice()
	{
		/// NEXUS ///
		m_pre_input_profile_string += m_device_nexus7_string;
		switch(Screen.orientation)
		{
		case ScreenOrientation.LandscapeLeft:
		case ScreenOrientation.LandscapeRight:
			m_pre_input_profile_string += m_orientation_landscape_string;
			m_current_type = device_type.NEXUS7_LANDSCAPE;
			break;
		case ScreenOrientation.Portrait:
		case ScreenOrientation.PortraitUpsideDown:
			m_pre_input_profile_string += m_orientation_portrait_string;
			m_current_type = device_type.NEXUS7_PORTRAIT;
			break;
		default:
			m_current_type = device_type.NOT_PERMITTED_DEVICE;
			break;
		}
		//////////////////////////

		if(m_force_editor)
		{
			m_pre_input_profile_string = m_pre_input_profile_first_string;
			m_current_type = InputSystem.device_type.PC_MAC_DEBUG;
		}
		else if(m_force_iphone)
		{
			m_pre_input_profile_string = m_pre_input_profile_first_string;
			m_pre_input_profile_string += m_device_iphone_string;
			m_pre_input_profile_string += m_orientation_landscape_string;
			m_current_type = device_type.IPHONE_LANDSCAPE;
		}
		else if(m_force_ipad)
		{
			m_pre_input_profile_string = m_pre_input_profile_first_string;
			m_pre_input_profile_string += m_device_ipad_string;
			m_pre_input_profile_string += m_orientation_landscape_string;
			m_current_type = device_type.IPAD_LANDSCAPE;
		}
		else if(m_force_iphone5)
		{
			m_pre_input_profile_string = m_pre_input_profile_first_string;
			m_pre_input_profile_string += m_device_iphone5_string;
			m_pre_input_profile_string += m_orientation_landscape_string;
			m_current_type = device_type.IPHONE5_LANDSCAPE;
		}
		else if(m_force_nexus7)
		{
			m_pre_input_profile_string = m_pre_input_profile_first_string;
			m_pre_input_profile_string += m_device_nexus7_string;
			m_pre_input_profile_string += m_orientation_landscape_string;
			m_current_type = device_type.NEXUS7_LANDSCAPE;
		}
	}

	public static OSD getCurrentOSD()
	{
		return m_osd;
	}

	/// <summary>
	/// Builds the device prefix and records Touch_low_prog with RaceManager without loading any
	/// prefab; loading happens later through SwitchProfile.
	/// </summary>
	public static void Initialise()
	{
		defineDevice();
		// PROFILE PRELOADING:
		RaceManager.SetCurrentInputProfile ("Touch_low_prog");
	}
	
	/// <summary>
	/// Removes the loaded profile and unbinds the OSD, so a later SetOptionsInputProfile only
	/// records the name until addNGUIAxes runs again.
	/// </summary>
	public static void Destroy()
	{
		if(m_input_profile)
		{
			destroyNGUIAxes();
			UnityEngine.Object.Destroy(m_input_profile.gameObject.transform.gameObject);
		}
		if(m_osd != null)
		{
			m_osd = null;
		}
	}

	/// <summary>
	/// Returns 0 for every action while no profile is loaded.
	/// </summary>
	public static float getAction(g_action_id_type action_type)
	{
		if(m_input_profile)
			return m_input_profile.getActionValue(action_type) ;
		else 
			return 0;
	}

	/// <summary>
	/// Uses IMGUI boxes, so it has to be called from an OnGUI method. The format string pads
	/// positive values with a space so the columns line up. A second box shows the TiltAxis debug
	/// text when it is not empty.
	/// </summary>
	public static void DisplayDebug()
	{
		string formatFloatNum = " 0.00000;-0.00000";
		if(m_input_profile && DebugLite.m_chatty)
		{
			GUI.Box(new Rect(Screen.width-220,Screen.height*0.4f,200,208), m_input_profile.name + 
			        "\n\n" + 
			        "[0] - Left\t\t\t\t\t:" + InputSystem.getAction(g_action_id_type.ACTION_STEER_LEFT).ToString(formatFloatNum) +
			        "\n" + 
			        "[1] - Right\t\t\t\t\t:" + InputSystem.getAction(g_action_id_type.ACTION_STEER_RIGHT).ToString(formatFloatNum) +
			        "\n" + 
			        "[2] - Acceleration\t\t:" + InputSystem.getAction(g_action_id_type.ACTION_ACC).ToString(formatFloatNum) +
			        "\n" + 
			        "[3] - Brake/Reverse\t\t:" + InputSystem.getAction(g_action_id_type.ACTION_BRAKE).ToString(formatFloatNum) +
			        "\n" + 
			        "[4] - Handbrake\t\t\t:" + InputSystem.getAction(g_action_id_type.ACTION_HBRAKE).ToString(formatFloatNum) +
			        "\n" + 
			        "[5] - Gear UP\t\t\t\t:" + InputSystem.getAction(g_action_id_type.ACTION_GEAR_UP).ToString(formatFloatNum) +
			        "\n" + 
			        "[6] - Gear DOWN\t\t:" + InputSystem.getAction(g_action_id_type.ACTION_GEAR_DOWN).ToString(formatFloatNum) +
			        "\n" + 
			        "[7] - PAUSE\t\t\t\t:" + InputSystem.getAction(g_action_id_type.ACTION_PAUSE).ToString(formatFloatNum) +
			        "\n" + 
			        "[8] - RESET" + "\t\t\t\t:" + InputSystem.getAction(g_action_id_type.ACTION_RESET).ToString(formatFloatNum) +
			        "\n" + 
			        "[10]- STEERING\t\t\t:" + InputSystem.getAction(g_action_id_type.ACTION_STEER).ToString(formatFloatNum) +
			        "\n" + 
			        "[11]- THROTTLE\t\t\t:" + InputSystem.getAction(g_action_id_type.ACTION_THROTTLE).ToString(formatFloatNum) 		        
			        );
			if(TiltAxis.m_dText != string.Empty)
			{
				GUI.Box(new Rect(Screen.width-420,Screen.height*0.4f,200,208), TiltAxis.m_dText);
			}

		}
	}

	public static void DisplayGraphDebug()
	{
		if(DebugLite.m_chatty)
		{
			GUI.Box(new Rect(Screen.width-220,Screen.height*0.9f,200,20), "Just on Editor. You need to activate Gizmos.");
		}
	}
}

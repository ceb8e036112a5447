/*
 * Holds one input profile's table of actions and turns an action id into a float value.
 * getActionValue reads the mapped Action when the slot is filled and derives the value otherwise.
 * The four one-sided actions are split out of the signed steer or throttle axis, and the two
 * signed axes are rebuilt from the one-sided ones. When chatty logging is on, Update writes every
 * action's value to a debug text each frame.
 */
using UnityEngine;

public class InputProfile : MonoBehaviour 
{
	public static string m_profile_name_default = "Profile Default Name :(";
	public GUIText m_debug_text;
	public string m_name = m_profile_name_default;
	/// <summary>
	/// Indexed by casting g_action_id_type to int; the twelve slots match the loop in printProfile.
	/// </summary>
	public InputSystemNamespace.Action[] m_action_map =  new InputSystemNamespace.Action[12];

	public float getActionValue(g_action_id_type action_id)
	{
		float final_value = 0;
		// Ids up to ACTION_RESET are looked up directly or split from a signed axis; the later ids
		// ACTION_STEER and ACTION_THROTTLE go to the switch below.
		if(action_id <= g_action_id_type.ACTION_RESET)
		{
			int index = (int)action_id;
			if(m_action_map[index])
			{
				final_value = m_action_map[index].getValue();
			}
			else if(action_id == g_action_id_type.ACTION_STEER_LEFT ||
			        action_id == g_action_id_type.ACTION_STEER_RIGHT ||
			        action_id == g_action_id_type.ACTION_ACC ||
			        action_id == g_action_id_type.ACTION_BRAKE)
			{
				// Semi analog axes
				if(action_id == g_action_id_type.ACTION_STEER_LEFT &&
				   m_action_map[(int)g_action_id_type.ACTION_STEER] &&
				   m_action_map[(int)g_action_id_type.ACTION_STEER].getValue() < 0)
				{
					// Steer -0.4 yields STEER_LEFT 0.4, and a positive steer yields STEER_RIGHT;
					// the other side stays 0.
					final_value = Mathf.Abs(m_action_map[(int)g_action_id_type.ACTION_STEER].getValue());
				}
				else if(action_id == g_action_id_type.ACTION_STEER_RIGHT &&
				        m_action_map[(int)g_action_id_type.ACTION_STEER] &&
				        m_action_map[(int)g_action_id_type.ACTION_STEER].getValue() > 0)
				{
					final_value = m_action_map[(int)g_action_id_type.ACTION_STEER].getValue();
				}
				// A negative throttle counts as acceleration and a positive one as brake, both
				// returned as magnitudes; throttle -0.7 gives ACC 0.7 and BRAKE 0.
				if(action_id == g_action_id_type.ACTION_ACC &&
				   m_action_map[(int)g_action_id_type.ACTION_THROTTLE] &&
				   m_action_map[(int)g_action_id_type.ACTION_THROTTLE].getValue() < 0)
				{
					final_value = Mathf.Abs(m_action_map[(int)g_action_id_type.ACTION_THROTTLE].getValue());
				}
				else if(action_id == g_action_id_type.ACTION_BRAKE &&
				        m_action_map[(int)g_action_id_type.ACTION_THROTTLE] &&
				        m_action_map[(int)g_action_id_type.ACTION_THROTTLE].getValue() > 0)
				{
					final_value = Mathf.Abs(m_action_map[(int)g_action_id_type.ACTION_THROTTLE].getValue());
				}
			}
			else
			{
				DebugLite.Log ("This action is not defined. Please review the Input System configuration of this Input Profile.");
			}
		}
		else
		{
			switch (action_id)
			{
			// With no steer action mapped, steering is rebuilt as right minus left, so left 0.3
			// and right 0 give -0.3. The recursive calls land in the first branch, where the empty
			// steer slot stops any further recursion.
			case g_action_id_type.ACTION_STEER:
				if(m_action_map[(int)g_action_id_type.ACTION_STEER])
				{
					final_value = m_action_map[(int)g_action_id_type.ACTION_STEER].getValue(); 
				}
				else
				{
					// Semi analog axes.
					final_value = (-getActionValue(g_action_id_type.ACTION_STEER_LEFT) + 
					                getActionValue(g_action_id_type.ACTION_STEER_RIGHT));
				}
				break;
			// Same fallback for throttle: ACC minus BRAKE, each read through the split logic
			// above.
			case g_action_id_type.ACTION_THROTTLE:
				if(m_action_map[(int)g_action_id_type.ACTION_THROTTLE])
				{
					final_value = m_action_map[(int)g_action_id_type.ACTION_THROTTLE].getValue();
				}
				else
				{
					final_value = getActionValue(g_action_id_type.ACTION_ACC) + (-getActionValue(g_action_id_type.ACTION_BRAKE));
				}
				break;
			default:
				final_value = 0;
				break;
			}
		}
		return final_value;
	}
	public string printProfile()
	{
		if(DebugLite.m_chatty)
		{
			string profile_string = string.Empty;
			for(int i=0; i<12; ++i)
			{
				profile_string += "Action - [" + i.ToString("00") + "]= " +  getActionValue((g_action_id_type)i) + "\n";
			}
			return profile_string;
		}
		return string.Empty;
	}
	public void Update()
	{
		if(m_debug_text)
		{
			m_debug_text.text = printProfile();
		}
	}
}

/*
 * Input action ids: nine single actions below NUM_SINGLE_ACTIONS, then ACTION_STEER and
 * ACTION_THROTTLE below NUM_ACTIONS_TOTAL.
 */
using UnityEngine;

public enum g_action_id_type
{
	ACTION_STEER_LEFT = 0,
	ACTION_STEER_RIGHT = 1,
	ACTION_ACC = 2,
	ACTION_BRAKE = 3,
	ACTION_HBRAKE = 4,
	ACTION_GEAR_UP = 5,
	ACTION_GEAR_DOWN = 6,
	ACTION_PAUSE = 7,
	ACTION_RESET = 8,
	NUM_SINGLE_ACTIONS = 9,
	ACTION_STEER = 10,
	ACTION_THROTTLE = 11,
	NUM_ACTIONS_TOTAL = 12
}

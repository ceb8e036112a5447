using UnityEngine;

/// <summary>
/// Names the options input type the car compares against. Digital steering is the touch
/// buttons' on/off steering; every other type (tilt) is analogue.
/// </summary>
public static class OptionsInputProfile
{
	public const InputSystem.OPTIONS_INPUT_TYPE Digital = InputSystem.OPTIONS_INPUT_TYPE.TOUCH_TYPE;
}

using UnityEngine;

/// <summary>
/// The options input type whose steering is digital (the touch buttons).
/// </summary>
public static class OptionsInputProfile
{
	public const InputSystem.OPTIONS_INPUT_TYPE Digital = InputSystem.OPTIONS_INPUT_TYPE.TOUCH_TYPE;
}

using UnityEngine;

/// <summary>
/// The project's logging; m_chatty switches on the verbose messages.
/// </summary>
public static class DebugLite
{
	public static bool m_chatty = false;

	public static void Log(object message)
	{
		Debug.Log(message);
	}

	public static void LogWarning(object message)
	{
		Debug.LogWarning(message);
	}

	public static void LogError(object message)
	{
		Debug.LogError(message);
	}
}

// Stand-in for NGUI's UIEventListener (per-object delegates for UI events), written for this project's callers.
using UnityEngine;

/// <summary>
/// Holds the delegates that UICamera calls for presses and clicks on this object.
/// </summary>
public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);

	public BoolDelegate onPress;
	public VoidDelegate onClick;

	/// <summary>
	/// The listener on the object, added if it has none.
	/// </summary>
	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null)
		{
			listener = go.AddComponent<UIEventListener>();
		}
		return listener;
	}
}

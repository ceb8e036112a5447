// Stand-in for NGUI's UIEventListener (per-object delegates for UI events), written for this project's callers.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the delegates that UICamera calls for presses and clicks on this object.
/// </summary>
public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);

	private static List<UIEventListener> s_listeners = new List<UIEventListener>();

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
		Register(listener);
		return listener;
	}

	/// <summary>
	/// Every listener that is not destroyed.
	/// </summary>
	public static List<UIEventListener> HostListeners
	{
		get
		{
			s_listeners.RemoveAll(l => l == null);
			return s_listeners;
		}
	}

	internal void SendPress(bool state)
	{
		if (onPress != null)
		{
			onPress(gameObject, state);
		}
	}

	internal void SendClick()
	{
		if (onClick != null)
		{
			onClick(gameObject);
		}
	}

	private static void Register(UIEventListener listener)
	{
		if (!s_listeners.Contains(listener))
		{
			s_listeners.Add(listener);
		}
	}

	protected virtual void Awake()
	{
		Register(this);
	}

	protected virtual void OnDestroy()
	{
		s_listeners.Remove(this);
	}
}

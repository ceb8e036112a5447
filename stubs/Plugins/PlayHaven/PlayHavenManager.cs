// Stand-in for the PlayHaven ad service's PlayHavenManager (the component content requests go through), written for this project's callers.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The ad service's session: content requests go through the live manager, which logs each
/// placement and shows nothing.
/// </summary>
public class PlayHavenManager : MonoBehaviour
{
	private static PlayHavenManager s_instance;

	private readonly List<string> m_requestedPlacements = new List<string>();

	public static PlayHavenManager Instance
	{
		get { return s_instance; }
	}

	/// <summary>
	/// The placements requested through this manager, oldest first.
	/// </summary>
	public List<string> RequestedPlacements
	{
		get { return m_requestedPlacements; }
	}

	private void Awake()
	{
		if (s_instance == null)
		{
			s_instance = this;
		}
	}

	private void OnDestroy()
	{
		if (s_instance == this)
		{
			s_instance = null;
		}
	}

	internal void ContentRequest(string placement)
	{
		m_requestedPlacements.Add(placement);
		Debug.Log("PlayHaven request: " + placement);
	}
}

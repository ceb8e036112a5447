// Stand-in for NGUI's NGUITools (helper functions), written for this project's callers.
using UnityEngine;

public static class NGUITools
{
	/// <summary>
	/// The first component of type T on the object or on one of its parents, or null.
	/// </summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T found = t.GetComponent<T>();
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}
}

// Stand-in for the audio toolkit's SingletonMonoBehaviour<T> (a component with one shared instance), written for this project's callers.
using UnityEngine;

public abstract class SingletonMonoBehaviour<T> : MonoBehaviour, ISingletonMonoBehaviour
	where T : SingletonMonoBehaviour<T>
{
	private static T s_instance;

	/// <summary>
	/// The live instance: the first one to wake, or, once that is destroyed, one found in the
	/// scene; null when there is none.
	/// </summary>
	public static T Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = (T)Object.FindObjectOfType(typeof(T));
			}
			return s_instance;
		}
	}

	public bool isSingletonObject
	{
		get { return s_instance == this; }
	}

	protected virtual void Awake()
	{
		if (s_instance == null)
		{
			s_instance = (T)this;
		}
	}
}

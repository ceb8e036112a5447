// Stand-in for the audio toolkit's SingletonMonoBehaviour<T> (a component with one shared instance), written for this project's callers.
using UnityEngine;

public abstract class SingletonMonoBehaviour<T> : MonoBehaviour, ISingletonMonoBehaviour
	where T : SingletonMonoBehaviour<T>
{
	private static T s_instance;

	/// <summary>
	/// The live instance: the first one to wake, or, failing that, one found in the scene.
	/// Null when there is none (a destroyed instance counts as none).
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
		else if (s_instance != this)
		{
			Debug.LogWarning("A second " + typeof(T).Name + " was created; the first one stays the shared instance.");
		}
	}

	protected virtual void OnDestroy()
	{
		if (s_instance == this)
		{
			s_instance = null;
		}
	}
}

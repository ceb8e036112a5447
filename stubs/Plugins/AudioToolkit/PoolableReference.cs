// Stand-in for the audio toolkit's PoolableReference<T> (a reference that goes null once its pooled object is reused or returned), written for this project's callers.
using UnityEngine;

public class PoolableReference<T> where T : Component
{
	private T m_reference;
	private PoolableObject m_poolable;
	private int m_usageCount;

	public PoolableReference()
	{
	}

	public PoolableReference(T component)
	{
		Set(component, false);
	}

	/// <summary>
	/// The object, or null when it was destroyed, went back to its pool or was handed out again.
	/// </summary>
	public T Get()
	{
		if (m_reference == null)
		{
			return null;
		}
		if (m_poolable != null)
		{
			if (!m_poolable.InUse || m_poolable.UsageCount != m_usageCount)
			{
				return null;
			}
		}
		else if (!ReferenceEquals(m_poolable, null))
		{
			// The poolable part was destroyed along with the object.
			return null;
		}
		return m_reference;
	}

	/// <summary>
	/// Holds the component; a component without a PoolableObject is refused unless
	/// allowNonePoolable says it may be held as a plain reference.
	/// </summary>
	public void Set(T component, bool allowNonePoolable)
	{
		m_reference = null;
		m_poolable = null;
		m_usageCount = 0;
		if (component == null)
		{
			return;
		}
		PoolableObject poolable = component.GetComponent<PoolableObject>();
		if (poolable == null && !allowNonePoolable)
		{
			Debug.LogWarning("PoolableReference: " + component.name + " is not a poolable object.");
			return;
		}
		m_reference = component;
		m_poolable = poolable;
		if (poolable != null)
		{
			m_usageCount = poolable.UsageCount;
		}
	}
}

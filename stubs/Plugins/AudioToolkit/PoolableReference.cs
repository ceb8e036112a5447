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
		if (m_reference == null || !m_poolable.InUse || m_poolable.UsageCount != m_usageCount)
		{
			return null;
		}
		return m_reference;
	}

	/// <summary>
	/// Holds the component (a pooled object: the project only passes audio objects).
	/// </summary>
	public void Set(T component, bool allowNonePoolable)
	{
		m_reference = component;
		if (component != null)
		{
			m_poolable = component.GetComponent<PoolableObject>();
			m_usageCount = m_poolable.UsageCount;
		}
	}
}

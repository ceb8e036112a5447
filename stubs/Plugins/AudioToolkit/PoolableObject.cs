// Stand-in for the audio toolkit's PoolableObject (marks a GameObject as reusable through ObjectPoolController), written for this project's callers.
using UnityEngine;

public class PoolableObject : MonoBehaviour
{
	private bool m_inUse = true;
	private int m_usageCount = 0;

	// Objects of the same kind share a pool: the kind is the object's name when it woke.
	internal string Kind { get; private set; }

	// False while the object is in its pool.
	internal bool InUse
	{
		get { return m_inUse; }
	}

	// Counts the times the object was taken from its pool, so a PoolableReference can tell
	// whether the object it holds was handed out again since.
	internal int UsageCount
	{
		get { return m_usageCount; }
	}

	private void Awake()
	{
		Kind = name;
		ObjectPoolController.Register(this);
	}

	public void DeactivateAllPoolableObjectsOfMyKind()
	{
		ObjectPoolController.DeactivateAll(Kind);
	}

	internal void TakeFromPool()
	{
		m_inUse = true;
		m_usageCount++;
		gameObject.SetActive(true);
	}

	internal void ReturnToPool()
	{
		if (!m_inUse)
		{
			return;
		}
		m_inUse = false;
		GetComponent<AudioObject>().OnReturnedToPool();
		gameObject.SetActive(false);
	}
}

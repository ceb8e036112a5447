// Stand-in for the audio toolkit's PoolableObject (marks a GameObject as reusable through ObjectPoolController), written for this project's callers.
using UnityEngine;

public class PoolableObject : MonoBehaviour
{
	private string m_kind;
	private bool m_inUse = true;
	private int m_usageCount = 0;

	/// <summary>
	/// Objects of the same kind share a pool: the kind is the object's name when it woke, without
	/// the "(Clone)" an instantiated prefab gets.
	/// </summary>
	internal string Kind
	{
		get
		{
			if (m_kind == null)
			{
				m_kind = name.Replace("(Clone)", "").Trim();
			}
			return m_kind;
		}
	}

	/// <summary>
	/// False once the object went back to its pool; a reference taken before is then stale.
	/// </summary>
	internal bool InUse
	{
		get { return m_inUse; }
	}

	/// <summary>
	/// Counts the times the object was taken from its pool, so a PoolableReference can tell
	/// whether the object it holds was handed out again since.
	/// </summary>
	internal int UsageCount
	{
		get { return m_usageCount; }
	}

	private void Awake()
	{
		// The kind is fixed now, before a caller renames the object.
		m_kind = Kind;
		ObjectPoolController.Register(this);
	}

	private void OnDestroy()
	{
		m_inUse = false;
		ObjectPoolController.Unregister(this);
	}

	public void DeactivateAllPoolableObjectsOfMyKind()
	{
		ObjectPoolController.Register(this);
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
		AudioObject audioObject = GetComponent<AudioObject>();
		if (audioObject != null)
		{
			audioObject.OnReturnedToPool();
		}
		if (this != null)
		{
			gameObject.SetActive(false);
		}
	}
}

// Stand-in for the audio toolkit's ObjectPoolController (keeps poolable objects for reuse instead of destroying them), written for this project's callers.
using System.Collections.Generic;
using UnityEngine;

public static class ObjectPoolController
{
	private static readonly List<PoolableObject> s_objects = new List<PoolableObject>();

	/// <summary>
	/// A poolable object goes back to its pool; anything else is destroyed as usual.
	/// </summary>
	public static void Destroy(GameObject obj)
	{
		PoolableObject poolable = obj.GetComponent<PoolableObject>();
		if (poolable != null)
		{
			poolable.ReturnToPool();
		}
		else
		{
			Object.Destroy(obj);
		}
	}

	internal static void Register(PoolableObject obj)
	{
		s_objects.Add(obj);
	}

	/// <summary>
	/// A pooled (unused) object of the kind, taken out of the pool, or null when there is none.
	/// </summary>
	internal static PoolableObject TakeFromPool(string kind)
	{
		s_objects.RemoveAll(o => o == null);
		foreach (PoolableObject obj in s_objects)
		{
			if (!obj.InUse && obj.Kind == kind)
			{
				obj.TakeFromPool();
				return obj;
			}
		}
		return null;
	}

	internal static void DeactivateAll(string kind)
	{
		s_objects.RemoveAll(o => o == null);
		foreach (PoolableObject obj in s_objects.ToArray())
		{
			if (obj.Kind == kind)
			{
				obj.ReturnToPool();
			}
		}
	}
}

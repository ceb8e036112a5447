// Stand-in for the audio toolkit's ObjectPoolController (keeps poolable objects for reuse instead of destroying them), written for this project's callers.
using System.Collections.Generic;
using UnityEngine;

public static class ObjectPoolController
{
	private static readonly List<PoolableObject> s_objects = new List<PoolableObject>();

	/// <summary>
	/// A poolable object goes back to its pool (deactivated, kept for reuse); anything else is
	/// destroyed as usual.
	/// </summary>
	public static void Destroy(GameObject obj)
	{
		if (obj == null)
		{
			return;
		}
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
		if (!s_objects.Contains(obj))
		{
			s_objects.Add(obj);
		}
	}

	internal static void Unregister(PoolableObject obj)
	{
		s_objects.Remove(obj);
	}

	/// <summary>
	/// Hands out a pooled (unused) object of the kind, active again, or null when the pool has
	/// none.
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
			if (obj != null && obj.Kind == kind)
			{
				obj.ReturnToPool();
			}
		}
	}
}

using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One screen or phase of the game, run by GameStateSystem. The objects it makes with CreatePrefab
/// and CreateObjectWithComponent are destroyed after its OnLeave.
/// </summary>
public abstract class GameState
{
	// False from the start of a fade out until the fade in after it has ended.
	public static bool m_fadeIn = true;

	// Seconds left in the current fade; exactly zero outside fades.
	public static float m_fadeTimer = 0.0f;

	// Set to skip the fade out of the next state switch; cleared by that switch.
	public static bool m_disableFade = false;

	public List<GameObject> m_instances = new List<GameObject>();

	public abstract void OnEnter();

	public abstract void OnLeave();

	public abstract void Update(float deltaTime);

	protected GameObject CreatePrefab(string resourcePath)
	{
		UnityEngine.Object prefab = Resources.Load(resourcePath);

		if (prefab == null)
		{
			DebugLite.LogError("GameState: no prefab at " + resourcePath);
			return null;
		}

		GameObject instance = (GameObject)UnityEngine.Object.Instantiate(prefab);
		m_instances.Add(instance);
		return instance;
	}

	protected GameObject CreateObjectWithComponent(Type componentType)
	{
		GameObject instance = new GameObject(componentType.Name);
		instance.AddComponent(componentType);
		m_instances.Add(instance);
		return instance;
	}

	public void DestroyInstances()
	{
		for (int i = 0; i < m_instances.Count; ++i)
		{
			if (m_instances[i] != null)
			{
				UnityEngine.Object.Destroy(m_instances[i]);
			}
		}

		m_instances.Clear();
	}
}

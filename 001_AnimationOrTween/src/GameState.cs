using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One screen or phase of the game, run by GameStateSystem. Objects a state makes through
/// CreatePrefab / CreateObjectWithComponent are kept in m_instances and destroyed when the state
/// is left, after its OnLeave.
/// </summary>
public abstract class GameState
{
	// True while a state is fully shown; false from the start of a fade out until the fade in
	// that follows it has ended.
	public static bool m_fadeIn = true;

	// Time left in the current fade, in seconds. Exactly zero outside fades.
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

	/// <summary>
	/// Called by GameStateSystem after OnLeave.
	/// </summary>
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

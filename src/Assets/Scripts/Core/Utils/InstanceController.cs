using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds the one instance of a MonoBehaviour type: the registered one, or one already in the scene,
/// or else a new one on its own GameObject
/// </summary>
public static class InstanceController
{
	private static Dictionary<Type, MonoBehaviour> instances = new Dictionary<Type, MonoBehaviour>();

	public static void RegisterInstance(MonoBehaviour instance)
	{
		if (instance != null)
		{
			instances[instance.GetType()] = instance;
		}
	}

	/// <summary>
	/// Forgets every registered instance, as at a new start of the program
	/// </summary>
	public static void Clear()
	{
		instances.Clear();
	}

	public static MonoBehaviour GetInstance(Type type)
	{
		MonoBehaviour instance;
		if (instances.TryGetValue(type, out instance) && instance != null)
		{
			return instance;
		}

		instance = UnityEngine.Object.FindObjectOfType(type) as MonoBehaviour;
		if (instance != null)
		{
			instances[type] = instance;
			return instance;
		}

		// one the scene held and that was destroyed since is gone, as in the engine (LoadingScene after loading): it
		// compares equal to null, but its fields still answer (the old scene's OnDestroy handlers unsubscribe from it)
		if (instances.ContainsKey(type))
		{
			return instances[type];
		}

		// added while inactive and registered before its Awake runs, so that an Awake asking for it finds it
		GameObject instanceGO = new GameObject(type.Name);
		instanceGO.SetActive(false);
		instance = instanceGO.AddComponent(type) as MonoBehaviour;
		if (instance != null)
		{
			instances[type] = instance;
		}
		instanceGO.SetActive(true);
		return instance;
	}
}

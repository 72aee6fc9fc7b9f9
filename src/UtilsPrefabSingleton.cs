using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Registers a prefab that must exist once (the GUI camera, the UI user) under its GameObject's name;
/// a later copy of the same prefab is destroyed.
/// </summary>
public class UtilsPrefabSingleton : MonoBehaviour
{
	public static Dictionary<string, UtilsPrefabSingleton> instances = new Dictionary<string, UtilsPrefabSingleton>();

	void Awake()
	{
		UtilsPrefabSingleton existing;
		if (instances.TryGetValue(name, out existing) && existing != null && existing != this)
		{
			Destroy(gameObject);
			return;
		}
		instances[name] = this;
		DontDestroyOnLoad(gameObject);
	}
}

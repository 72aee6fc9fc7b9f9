using UnityEngine;

/// <summary>
/// A persistent MonoBehaviour singleton: Instance finds the existing component or creates it on a new
/// GameObject, keeps it across level loads and runs Init once.
/// </summary>
public class UtilsMonoSingleton<T> : MonoBehaviour where T : UtilsMonoSingleton<T>
{
	protected static T instance;

	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				T found = (T)FindObjectOfType(typeof(T));
				if (found == null)
				{
					// Created inactive so that Awake, which may ask for Instance, runs after instance is set.
					GameObject go = new GameObject(typeof(T).Name);
					go.SetActive(false);
					found = go.AddComponent<T>();
					instance = found;
					go.SetActive(true);
				}
				instance = found;
				DontDestroyOnLoad(instance.gameObject);
				instance.Init();
			}
			return instance;
		}
	}

	public virtual void Init()
	{
	}
}

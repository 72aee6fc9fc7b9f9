using UnityEngine;

/// <summary>
/// A singleton that lives in a scene: Instance finds the component in the loaded scenes (or creates it
/// on a new GameObject); Init runs once, when its object wakes or on the first read of Instance,
/// whichever comes first; it goes with the scene when a level is loaded.
/// </summary>
public class UtilsMonoSceneSingleton<T> : MonoBehaviour where T : UtilsMonoSceneSingleton<T>
{
	static T instance;

	public static bool initialised;

	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				initialised = false;
				instance = (T)FindObjectOfType(typeof(T));
				if (instance == null)
				{
					GameObject go = new GameObject(typeof(T).Name);
					go.SetActive(false);
					instance = go.AddComponent<T>();
					go.SetActive(true);
				}
			}
			if (!initialised)
			{
				initialised = true;
				instance.Init();
			}
			return instance;
		}
	}

	void Awake()
	{
		if (instance == null)
		{
			instance = (T)this;
			initialised = false;
		}
		if (instance == this && !initialised)
		{
			initialised = true;
			Init();
		}
	}

	public static bool Exists()
	{
		return instance != null || FindObjectOfType(typeof(T)) != null;
	}

	/// <summary>
	/// Initialises the singleton when its scene is loaded; false when no scene holds it.
	/// </summary>
	public static bool InstantiateIfSceneExists()
	{
		if (!Exists())
		{
			return false;
		}
		return Instance != null;
	}

	public virtual void Init()
	{
	}
}

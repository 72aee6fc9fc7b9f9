using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Held by a scene that needs other scenes: loads each of them additively, one after the other,
/// skipping those already loaded. When the last loader finishes, allUtilsLoadSceneLoadedEvent is
/// raised and UtilsScene.SendAllLoaded tells the scenes.
/// </summary>
public class UtilsLoadScene : MonoBehaviour
{
	public delegate void AllUtilsLoadSceneLoaded();

	public static event AllUtilsLoadSceneLoaded allUtilsLoadSceneLoadedEvent;

	public string[] scenes;

	static List<UtilsLoadScene> loading = new List<UtilsLoadScene>();
	static HashSet<string> loadedScenes = new HashSet<string>();

	void Awake()
	{
		loading.Add(this);
	}

	void OnDestroy()
	{
		loading.Remove(this);
	}

	IEnumerator Start()
	{
		if (scenes != null)
		{
			foreach (string scene in scenes)
			{
				if (UtilsScene.IsSceneLoaded(scene))
				{
					continue;
				}
				loadedScenes.Add(UtilsHistory.GetSceneName(scene));
				yield return Application.LoadLevelAdditiveAsync(UtilsHistory.GetSceneName(scene));
			}
		}
		loading.Remove(this);
		if (AllLoaded())
		{
			if (allUtilsLoadSceneLoadedEvent != null)
			{
				allUtilsLoadSceneLoadedEvent();
			}
			UtilsScene.SendAllLoaded();
		}
	}

	/// <summary>
	/// True when no loader is still loading.
	/// </summary>
	public static bool AllLoaded()
	{
		loading.RemoveAll(l => l == null);
		return loading.Count == 0;
	}

	public static bool LoadedByUtilsLoadScene(string scene)
	{
		return loadedScenes.Contains(scene);
	}
}

using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The root component of each loaded scene, named after its scene. Keeps the list of loaded scenes,
/// calls back those waiting for scenes to load, and carries the enter/leave events of the history.
/// "AllLoaded" stands for every scene that UtilsLoadScene loads; names are compared ignoring case.
/// </summary>
public class UtilsScene : MonoBehaviour
{
	public delegate void SceneLoaded(object userData);

	public static Action<UtilsScene> onPreEnter;
	public static Action<UtilsScene> onBeginLeave;
	public static Action<UtilsScene> onLeave;

	class Wait
	{
		public string[] names;
		public SceneLoaded callback;
		public object userData;
	}

	static List<UtilsScene> scenes = new List<UtilsScene>();
	static List<Wait> waits = new List<Wait>();

	List<GameObject> disabledObjects = new List<GameObject>();
	bool loadedSent;

	void Awake()
	{
		scenes.Add(this);
		CheckWaits();
	}

	void OnDestroy()
	{
		scenes.Remove(this);
	}

	public static bool IsSceneLoaded(string sceneName)
	{
		if (string.Equals(sceneName, "AllLoaded", StringComparison.OrdinalIgnoreCase))
		{
			return UtilsLoadScene.AllLoaded();
		}
		foreach (UtilsScene scene in scenes)
		{
			if (scene != null && string.Equals(scene.name, sceneName, StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}
		}
		return false;
	}

	internal static UtilsScene Find(string sceneName)
	{
		foreach (UtilsScene scene in scenes)
		{
			if (scene != null && string.Equals(scene.name, sceneName, StringComparison.OrdinalIgnoreCase))
			{
				return scene;
			}
		}
		return null;
	}

	public static void CallWhenLoaded(string sceneName, SceneLoaded callback)
	{
		CallWhenLoaded(new string[] { sceneName }, callback, null);
	}

	/// <summary>
	/// Calls back at once when every named scene is loaded, else as soon as the last of them is.
	/// </summary>
	public static void CallWhenLoaded(string[] sceneNames, SceneLoaded callback, object userData)
	{
		Wait wait = new Wait();
		wait.names = sceneNames;
		wait.callback = callback;
		wait.userData = userData;
		if (AreLoaded(sceneNames))
		{
			callback(userData);
		}
		else
		{
			waits.Add(wait);
		}
	}

	static bool AreLoaded(string[] sceneNames)
	{
		foreach (string sceneName in sceneNames)
		{
			if (!IsSceneLoaded(sceneName))
			{
				return false;
			}
		}
		return true;
	}

	static void CheckWaits()
	{
		foreach (Wait wait in waits.ToArray())
		{
			UnityEngine.Object owner = wait.callback.Target as UnityEngine.Object;
			if (!ReferenceEquals(owner, null) && owner == null)
			{
				// Whoever waited has been destroyed with its scene.
				waits.Remove(wait);
			}
			else if (waits.Contains(wait) && AreLoaded(wait.names))
			{
				waits.Remove(wait);
				wait.callback(wait.userData);
			}
		}
	}

	/// <summary>
	/// Every scene is loaded: each scene root not yet told gets OnLoaded, and waiting callers are called.
	/// </summary>
	public static void SendAllLoaded()
	{
		foreach (UtilsScene scene in scenes.ToArray())
		{
			if (scene != null && !scene.loadedSent)
			{
				scene.loadedSent = true;
				scene.gameObject.SendMessage("OnLoaded", SendMessageOptions.DontRequireReceiver);
			}
		}
		CheckWaits();
	}

	public static void BroadcastMessageToAllScenes(string message)
	{
		foreach (UtilsScene scene in scenes.ToArray())
		{
			if (scene != null)
			{
				scene.gameObject.BroadcastMessage(message, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	/// <summary>
	/// Deactivates every active object under the scene root (the root stays active), remembering them.
	/// </summary>
	public void RecursivelyDisable()
	{
		Disable(transform);
	}

	void Disable(Transform parent)
	{
		foreach (Transform child in parent)
		{
			Disable(child);
			if (child.gameObject.activeSelf)
			{
				disabledObjects.Add(child.gameObject);
				child.gameObject.SetActive(false);
			}
		}
	}

	public void RenableRecursivelyDisabledGameObjects()
	{
		foreach (GameObject go in disabledObjects)
		{
			if (go != null)
			{
				go.SetActive(true);
			}
		}
		disabledObjects.Clear();
	}
}

// Shared by the plug-in stand-ins (Facebook, Etcetera, Play Games, GameCircle, the ad networks,
// Flurry, Fuse, Unibill): native plug-ins answer through the engine on a later frame, so their
// stand-ins queue each answer here and a hidden object delivers it in its next Update.
using System;
using System.Collections.Generic;
using UnityEngine;

public class SdkCallbacks : MonoBehaviour
{
	static readonly List<Action> queue = new List<Action>();
	static SdkCallbacks pump;

	/// <summary>Runs the answer on the next frame, as a native plug-in's message would.</summary>
	public static void Later(Action answer)
	{
		if (answer == null)
			return;
		if (pump == null)
		{
			GameObject go = new GameObject("SdkCallbacks");
			DontDestroyOnLoad(go);
			pump = go.AddComponent<SdkCallbacks>();
		}
		queue.Add(answer);
	}

	internal static void ClearPending()
	{
		queue.Clear();
	}

	void Update()
	{
		if (queue.Count == 0)
			return;
		Action[] due = queue.ToArray();
		queue.Clear();
		foreach (Action a in due)
		{
			try { a(); }
			catch (Exception e) { Debug.LogError(e.ToString()); }
		}
	}

	void OnDestroy()
	{
		if (pump == this)
		{
			pump = null;
			queue.Clear();
		}
	}
}

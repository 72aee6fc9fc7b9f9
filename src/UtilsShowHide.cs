using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hides an object by moving it (and, when asked, everything under it) to the "hidden" layer, which
/// no camera draws; Show puts back the layers each object had.
/// </summary>
public class UtilsShowHide : MonoBehaviour
{
	Dictionary<GameObject, int> shownLayers = new Dictionary<GameObject, int>();
	bool hidden;

	public bool IsHidden
	{
		get { return hidden; }
	}

	public static void MoveToLayer(Transform root, int layer)
	{
		UtilsLayer.MoveToLayer(root, layer);
	}

	public void Show()
	{
		foreach (KeyValuePair<GameObject, int> pair in shownLayers)
		{
			if (pair.Key != null)
			{
				pair.Key.layer = pair.Value;
			}
		}
		shownLayers.Clear();
		hidden = false;
	}

	public void Hide(bool andChildren)
	{
		if (!hidden)
		{
			Remember(transform, andChildren);
		}
		int layer = LayerMask.NameToLayer("hidden");
		if (andChildren)
		{
			MoveToLayer(transform, layer);
		}
		else
		{
			gameObject.layer = layer;
		}
		hidden = true;
	}

	void Remember(Transform t, bool andChildren)
	{
		shownLayers[t.gameObject] = t.gameObject.layer;
		if (andChildren)
		{
			foreach (Transform child in t)
			{
				Remember(child, true);
			}
		}
	}
}

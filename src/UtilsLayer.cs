/*
 * Recursively sets the layer of a transform and all its descendants.
 */
using UnityEngine;

public class UtilsLayer
{
	public static void MoveToLayer(Transform root, int layer)
	{
		root.gameObject.layer = layer;
		foreach (Transform child in root) {
			MoveToLayer(child, layer);
		}
	}
}

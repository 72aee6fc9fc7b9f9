/*
 * Enables or disables all child MeshRenderers together, only when visibility changes.
 */
using UnityEngine;

public class UtilsHideShowMeshes : MonoBehaviour
{
	private bool visible = true;
	[ExposeProperty]
	public bool Visible
	{
		get
		{
			return visible;
		}
		set
		{
			if (visible != value)
			{
				visible = value;
				MeshRenderer[] renderers = gameObject.GetComponentsInChildren<MeshRenderer>();
				
				foreach (MeshRenderer rend in renderers)
				{
					rend.enabled = visible;
				}
			}
		}
	}
	
	
	void OnEnable()
	{
		// Flipping first defeats the setter's equality check, so the stored value is reapplied.
		visible = !visible;
		Visible = !visible;
	}
}

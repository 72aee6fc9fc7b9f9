using UnityEngine;

/// <summary>
/// A camera that renders the game to a texture (the TV screen); switched on only while needed.
/// </summary>
public class RenderCamera : MonoBehaviour
{
	public void EnableCam(bool enable)
	{
		Camera cam = GetComponent<Camera>();
		if (cam != null)
		{
			cam.enabled = enable;
		}
	}
}

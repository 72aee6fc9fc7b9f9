using UnityEngine;


/// <summary>
/// A GUI anchor.
/// Anchors the object it live on to the screen at the position you specify.
/// </summary>
public class FEAnchor : MonoBehaviour
{
	
	public Camera overrideCamera;
	
	/// <summary>
	/// Which position on screen should you be fixed on.
	/// (0, 0) is bottom left
	/// (1, 1) is top right  
	/// (0.5, 0.5) is center
	/// </summary>
	public Vector2 anchorViewPortPos;
	
	public bool EffectX = true;
	public bool EffectY = true;
	
	
	/// <summary>
	/// Move the object it on to where you specified in the world
	/// </summary>
	void Start ()
	{
		// Falls back to the shared GUI camera registered under "GUI_Camera" when no override is
		// given.
		Camera cam = overrideCamera != null ? overrideCamera : UtilsPrefabSingleton.instances["GUI_Camera"].GetComponent<Camera>();
		
		// The position is applied once in Start, so later changes to screen size or the anchor
		// value are ignored.
		Vector3 position = cam.ViewportToWorldPoint(anchorViewPortPos);
		// Keeps the object's own depth; only x and y follow the viewport.
		position.z = transform.position.z;
		
		if(!EffectX)
		{
			position.x = transform.position.x; 
		}
		if(!EffectY)
		{
			position.y = transform.position.y;
		}
		
		transform.position = position;
	}
	
}

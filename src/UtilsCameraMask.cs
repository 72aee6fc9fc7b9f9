using UnityEngine;

//a simple camera mask implementation. Attach this to a camera with no brushes in the cameraMask
//and it will draw a blank camera with no background so that underneath cameras work

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class UtilsCameraMask : MonoBehaviour
{
	public UtilsCameraMask() 
	{
	}
	
	
	
	/// <summary>
	/// The collider defining the mask area
	/// </summary>
	public BoxCollider maskArea;
	
	/// <summary>
	/// set to true if the mask can move around
	/// </summary>
	public bool updateEachFrame = false;
	
	/// <summary>
	/// The ParentCamera. Changing this to non null causes the mask to show itself
	/// changing this to null hides the mask
	/// </summary>
	//masking camera
	private Camera maskCamera;
	public Camera parentCamera;
	
	
	/// <summary>
	/// Setting the same camera again is ignored, so CalculateCamera is not repeated.
	/// </summary>
	public Camera ParentCamera {
		set { 
			//do nothing because its already equal
			if (value == parentCamera)
				return;
			
			parentCamera = value;
			
			// Needs OnEnable to have run first, because maskCamera is filled there and would
			// otherwise be null.
			if (parentCamera)
			{
				//only turn on the mask camera if the mask script is active
				if (enabled)
					maskCamera.enabled = true;
				
				CalculateCamera();
			}
			else
			{
				maskCamera.enabled = false;
			}
			
			
		}
	}
	
	void OnEnable()
	{
		maskCamera = GetComponent<Camera>();
		
		if (maskCamera)
		{
			maskCamera.enabled = parentCamera != null ? true : false;
			CalculateCamera();
		}
	}
	
	void LateUpdate()
	{
		if (updateEachFrame)
			CalculateCamera();
	}
	
	private void CalculateCamera()
	{
		// maskArea is not checked, so a missing collider throws below.
		if (!parentCamera || !maskCamera)
			return;
		
		//center of the mask area
		Vector3 camObjectCenter = maskArea.transform.position + maskArea.center;
		
		//so the camera mask area isn't going to take into account the center of the mask, so 
		//I just have to add it 
		camObjectCenter = parentCamera.WorldToViewportPoint(camObjectCenter);
		
		Vector3 extentsRatio = Vector3.zero;
		// Half extents over the full view height give half the mask size as a viewport fraction.
		extentsRatio.y = (maskArea.extents.y) / (parentCamera.orthographicSize * 2);
		// Example: extents.x 2 with orthographic size 5 and aspect 0.75 gives 2 / 7.5, about
		// 0.267.
		extentsRatio.x = (maskArea.extents.x) / (parentCamera.orthographicSize * parentCamera.aspect * 2);
		
		//figure out the aspect the camera must be
		maskCamera.aspect = parentCamera.aspect;
		
		//we need to min clip the mask area to screen space
		Vector3 min = camObjectCenter - extentsRatio;
		Vector3 max = camObjectCenter + extentsRatio;
		
		// Clamps to the viewport so a mask partly off screen never asks for a camera rect outside
		// 0 to 1.
		min.x = Mathf.Max(0,min.x);
		min.y = Mathf.Max(0,min.y);
		
		max.x = Mathf.Min(1,max.x);
		max.y = Mathf.Min(1,max.y);
		
		//recalculate mask.extents
		camObjectCenter = min + max;
		camObjectCenter = camObjectCenter / 2;
		// Now holds the full clipped size, not a half extent.
		extentsRatio = max - min;//from abs min and max
		
		//recalc the aspect
		maskCamera.aspect = (extentsRatio.x * parentCamera.aspect) / extentsRatio.y;
		
		//now figure out the position in world space with the clipped min and max
		camObjectCenter = parentCamera.ViewportToWorldPoint(camObjectCenter);
		
		//fix z because camera mask should always be at the same z
		camObjectCenter.z = transform.position.z;
		
		
		//now the screen is at 0,0. I need to scale it based on the parent
		float size = parentCamera.orthographicSize * 2;
		
		// The viewport rect and the orthographic size both use the clipped height, so a world unit
		// keeps the same size as in the parent view.
		maskCamera.rect = new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
		
		// Half of the clipped fraction of the parent's full height.
		maskCamera.orthographicSize = (max.y - min.y) * size * .5f;
		
		transform.position = camObjectCenter;
	}
}

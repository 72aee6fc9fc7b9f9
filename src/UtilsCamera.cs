using UnityEngine;

/// <summary>
/// Scales a camera up so that a certain area is visable on the screen
/// </summary>
[ExecuteInEditMode]
public class UtilsCamera : MonoBehaviour
{
	/// <summary>
	/// FitWithBars- the entire virtual area is visible with black areas
	/// ZoomAndCrop- attempt to fill entire screen, cropping unvisible areas.
	/// </summary>
	public enum ScaleMethods {FitWithBars, ZoomAndCrop};
	
	
	/// <summary>
	/// Selects which virtual dimension sets the pixel size when the screen aspect differs from
	/// virtualSize.
	/// </summary>
	public ScaleMethods scaleMethod;
	
	/// <summary>
	/// Resize the actualSize to match the proportions of the screen size
	/// This really only has effect in ZoomAndCrop mode because FitWithBars resizes the 
	/// actual screen size to match the proportions of virtualSize
	/// </summary>
	public bool resizeActualScreen = true;
	
	/// <summary>
	/// The virtual or ideal screen area
	/// </summary>
	public Vector2 virtualSize = new Vector2(1365, 2048);
	private Vector2 actualSize;
	
	/// <summary>
	/// Gets the actual size in world units
	/// </summary>
	/// <value>
	/// The actual size.
	/// </value>
	[ExposeProperty]
	public Vector2 ActualSize { get { return actualSize; } }
	
	//holds the global aspect of the editor
	public static Vector2 editorAspect = new Vector2(4,3);
	
	/// <summary>
	/// The size of a pixel in world units 
	/// </summary>
	[System.NonSerialized]
	public float pixelSize = 0;
	
	private float screenHeight;
	
	private Vector2 screenSize = new Vector2(1, 1);
	
	/// <summary>
	/// Updates the camera to fit all the settings
	/// </summary>
	public void UpdateCamera()
	{
		//aspect ratios
		float desiredAspect = virtualSize.x / virtualSize.y;
		// Example: a 768x1024 portrait screen gives 0.75 against a desired 1365/2048, about 0.667,
		// so the screen counts as wider than desired.
		float screenAspect = (float)Screen.width / Screen.height;
		
		switch (scaleMethod)
		{
			case ScaleMethods.ZoomAndCrop:
				// With equal aspects ZoomAndCrop takes the height branch, while FitWithBars uses a
				// strict comparison and also lands on height, so both agree when no bars or
				// cropping are needed.
				if (desiredAspect >= screenAspect)
				{
					//the screen is too narrow, so I take the hieght as my 
					//ideal measurement
					pixelSize = Screen.height / virtualSize.y;
					
					screenHeight = virtualSize.y / 2;
					if (resizeActualScreen)
					{
						actualSize.y = virtualSize.y;
						actualSize.x = virtualSize.y * screenAspect;
					}
					else
					{
						actualSize = virtualSize;
					}
				}
				else
				{
					//the screen is too wide, so I take the width as my 
					//ideal measurement
					pixelSize = Screen.width / virtualSize.x;
					if (resizeActualScreen)
					{
						actualSize.x = virtualSize.x;
						actualSize.y = virtualSize.x / screenAspect;
					}
					else
					{
						actualSize = virtualSize;
					}
					
					// Half the visible height when the width is fixed: 1365 / (0.75 * 2) = 910 in
					// the example above.
					screenHeight = (virtualSize.x / (screenAspect * 2));
				}
				break;
			
			case ScaleMethods.FitWithBars:
				if (desiredAspect > screenAspect)
				{
					//the screen is too narrow, so I take the width as my 
					//ideal measurement
					pixelSize = Screen.width / virtualSize.x;
					
					if (resizeActualScreen)
					{
						actualSize.x = virtualSize.x;
						actualSize.y = virtualSize.x / screenAspect;
					}
					else
					{
						actualSize = virtualSize;
					}
					
					screenHeight = (virtualSize.x / (screenAspect * 2));
				}
				else
				{
					pixelSize = Screen.height / virtualSize.y;
					
					// Orthographic size is half the visible height, so the full virtual height
					// fits exactly.
					screenHeight = virtualSize.y / 2;
					if (resizeActualScreen)
					{
						actualSize.y = virtualSize.y;
						actualSize.x = virtualSize.y * screenAspect;
					}
					else
					{
						actualSize = virtualSize;
					}
				}
				break;
		}
	
		Camera cam = this.GetComponent(typeof(Camera)) as Camera;
		if (cam != null)
		{
			// Clears any forced aspect so the camera again follows the current screen before its
			// size is set.
			cam.ResetAspect();
			cam.orthographicSize = screenHeight;
		}
		else
		{
			Debug.LogError("UtilsCamera '" + this.name + "' on a object that is not a camera");
		}
	}
	
	void OnEnable()
	{
		UpdateCamera();
	}
	
	void Update()
	{
		// screenSize is never written, so unless the screen is 1x1 this recalculates every frame.
		if (screenSize.y != Screen.height || screenSize.x != Screen.width)
		{
			UpdateCamera();
		}
	}
}

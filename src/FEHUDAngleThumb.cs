/*
 * Toggles the ramp angle adjuster: when adjustment is allowed, a press finishes and hides it;
 * otherwise it moves the camera to the ramp and shows it.
 */
using UnityEngine;

public class FEHUDAngleThumb : MonoBehaviour {

	public FEHUDAngles hudAngles;
	private TFScrollZoomWorld scrollWorld;
	
	void OnRelease(UIUser user)
	{
		if(hudAngles.AdjustmentAllowed)
		{
			hudAngles.GetRampAdjust().HideAdjustFinished();
			hudAngles.ShowAdjust(false);
		}
		else
		{
			// Move the camera 
			if(scrollWorld == null)
			{
				// The scroll world is looked up once and cached; if none exists, the adjuster
				// still opens.
				scrollWorld = FindObjectOfType(typeof(TFScrollZoomWorld)) as TFScrollZoomWorld;
			}
			
			if(scrollWorld)
				scrollWorld.AutoDragToRampAdjust();
			
			hudAngles.ShowAdjust(true);
		}

	}
}

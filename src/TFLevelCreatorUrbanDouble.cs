using UnityEngine;
using System.Xml.Serialization;

public class TFLevelCreatorUrbanDouble : TFLevelCreatorBase {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public override void SetupLevel()
	{
		base.SetupLevel();
		
		levelDefinition = TFLevelManager.Instance.CurrentLevel;
		SetupLevelRampAndVariables();
		// Now apply any offsets for the ramp
		if (levelDefinition)
		{

			// Can either be done by changing the parent of the things on this object to be the new offset, or by moving it.  
			GameObject midRampRoot = GameObject.Find("UrbanMiddleRamp");
			Vector3 boundsCenter = new Vector3(midRampRoot.transform.position.x, midRampRoot.transform.position.y, midRampRoot.transform.position.z);
			// The offset is added to the current x of "UrbanMiddleRamp". Repeated calls add up,
			// and a zero offset leaves the ramp where it was placed.
			boundsCenter.x += levelDefinition.middleRampOffset;
			midRampRoot.transform.position = boundsCenter;


			// Can either be done by changing the parent of the things on this object to be the new offset, or by moving it.  
			GameObject landingRampRoot = GameObject.Find("LandingBuilding");
			// The landing building only moves when the end offset x is negative, which only ever
			// brings it closer. Zero or positive values leave it in place.
			if (levelDefinition.endRampOffset.x < 0)
			{
				boundsCenter = new Vector3(landingRampRoot.transform.position.x, landingRampRoot.transform.position.y, landingRampRoot.transform.position.z);
				// The same endRampOffset.x is added in GetActualJumpDistance, so the moved
				// building and the reported distance agree.
				boundsCenter.x += levelDefinition.endRampOffset.x;
				landingRampRoot.transform.position = boundsCenter;
			}
		}
		// This runs after both moves so the stats see the final ramp positions.
		SetupBikeAndLevelSetStats();
	}
}

using UnityEngine;
using System.Xml.Serialization;

public class TFLevelCreatorUrban : TFLevelCreatorBase {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public override void SetupLevel()
	{
		base.SetupLevel();

		// The level is read from the manager rather than kept from an earlier call, so each
		// SetupLevel uses whichever level is current at that moment.
		levelDefinition = TFLevelManager.Instance.CurrentLevel;
		SetupLevelRampAndVariables();
		// Now apply any offsets for the ramp
		if (levelDefinition)
		{
			// Can either be done by changing the parent of the things on this object to be the new offset, or by moving it.  
			GameObject endingRampRoot = GameObject.Find("MultiStorey");
			// Only x is shifted. The y and z of the "MultiStorey" object stay as placed in the
			// scene.
			Vector3 boundsCenter = new Vector3(endingRampRoot.transform.position.x, endingRampRoot.transform.position.y, endingRampRoot.transform.position.z);
			// The offset is added to the current position, not used as an absolute value. Running
			// SetupLevel twice on the same scene would shift the ramp twice.
			boundsCenter.x += levelDefinition.middleRampOffset;
			endingRampRoot.transform.position = boundsCenter;
		}
		// This runs after the ramp has moved, so the bike and level-set stats see the final
		// layout.
		SetupBikeAndLevelSetStats();
		
	}
}

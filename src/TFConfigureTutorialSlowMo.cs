/*
 * Sets up every TutorialSlowMo under a level object from one stunt definition plus the slow-motion
 * settings.
 */
using UnityEngine;

public class TFConfigureTutorialSlowMo : TFLevelConfig
{
	public TFStunts.StuntDef stunt;
	public bool tapToExit;
	public float distance = 15;
	public float howSlow = 0.1f;
	public float minDist = 2;
	
	public override void Apply(GameObject o)
	{
		var tutorials = o.GetComponentsInChildren<TutorialSlowMo>();
		foreach (var tutorial in tutorials)
		{
			// The distance field feeds maxDist. The stunt definition is split into separate
			// rotation, stunt and stage fields.
			tutorial.maxDist = distance;
			tutorial.rotationType = stunt.rotation;
			tutorial.stunt = stunt.stunt;
			tutorial.stage = stunt.stage;
			tutorial.tapToExit = tapToExit;
			tutorial.howSlow = howSlow;
			tutorial.minDist = minDist;
		}
	}
}

/*
 * Met when the area's completed-level count reaches numLevelsNeeded; progress is their ratio times
 * 100.
 */
using UnityEngine;

public class TFLevelUnlockNumLevelsInArea : TFLevelUnlockBase
{
	public TFLevelArea area;
	public int numLevelsNeeded;
	protected override bool CanBeUnlocked()
	{
		return area.GetNumLevelsCompleted() >= numLevelsNeeded;
	}
	
	protected override float PercentComplete()
	{
		return 100f * area.GetNumLevelsCompleted() / numLevelsNeeded;
	}
}

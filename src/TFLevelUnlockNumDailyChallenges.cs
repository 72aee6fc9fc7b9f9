/*
 * Met when completed daily challenges reach numDailyChallengesCompleteNeeded; progress is that
 * ratio as a percentage, e.g. 3 of 4 gives 75.
 */
using UnityEngine;

public class TFLevelUnlockNumDailyChallenges : TFLevelUnlockBase
{
	public int numDailyChallengesCompleteNeeded;

	protected override bool CanBeUnlocked()
	{
		return TFPlayerChallengeMgr.GetNumChallengesCompleted() >= numDailyChallengesCompleteNeeded;
	}
	
	protected override float PercentComplete()
	{
		return (100f * TFPlayerChallengeMgr.GetNumChallengesCompleted() / numDailyChallengesCompleteNeeded);
	}
}

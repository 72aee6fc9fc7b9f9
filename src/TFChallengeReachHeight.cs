/*
 * Completes when a jump's top height reaches targetHeight, checked on each JumpCompletedEvent. No
 * progress is kept, so Reset only resets the level challenge and progress reads 0 or 1 of 1.
 */
using UnityEngine;

public class TFChallengeReachHeight : TFChallengeBase
{
	public float targetHeight;

	
	private void Start()
	{
		GetChallengeInfo();
	}
	
	private void Update()
	{
		
	}
	
	
	private void OnEnable()
	{
		TFJumpStats.JumpCompletedEvent += JumpCompleted;
		TFGameMgr.ResetLevelEvent += Reset;
	}
	
	private void OnDisable()
	{
		TFJumpStats.JumpCompletedEvent -= JumpCompleted;
		TFGameMgr.ResetLevelEvent -= Reset;
	}
	
	void JumpCompleted( bool jumpLanded, float actualLandingMultiplier, float distanceJumped, float totalScore, float pickupsValue, float topHeight, float distanceInverted )
	{

		jumpLanded = true;

		Debug.Log("Top height = " + topHeight);
		
		if (jumpLanded)
		{
			// A height exactly equal to the target counts as reached.
			if (topHeight >= targetHeight)
			{
				ChallengeCompleted();
			}
		}
	}

	void Reset()
	{
		ResetLevelChallenge();
	}
	
	
	public override string GetString()
	{
		string goalText = string.Format(Language.Get("Challenge_Height"), targetHeight);
		
		return goalText;
	}
	
	public override bool GetProgress(out float amount, out float total)
	{
		total = 1;
		
		if (challengeCompleted)
		{
			amount = 1;
		}
		else
		{
			amount = 0;
		}
		return false;
	}

}

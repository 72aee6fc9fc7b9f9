/*
 * Requires a forward rotation and then a backward one within a single jump, each within 10% of its
 * required angle. Both the rotation update and rotation finished events call RotationFinished, so
 * a target can be met in the middle of a rotation. Leaving a ramp or resetting the level clears
 * both flags.
 */
using UnityEngine;

public class TFChallengeRotateFwdBwd : TFChallengeBase
{
	public int fwdAngleRequired;
	public int bwdAngleRequired;
	bool fwdAngleCompleted = false;
	bool bwdAngleCompleted = false;

	private void Start()
	{
		GetChallengeInfo();
	}
	
	private void Update()
	{
		
	}
	
	
	private void OnEnable()
	{
		TFBikeRotation.RotationUpdateEvent += RotationFinished;
		TFBikeRotation.RotationFinishedEvent += RotationFinished;
		TFBikeJump.BikeLeftRampEvent += BikeLeftRamp;
		TFGameMgr.ResetLevelEvent += Reset;
	}
	
	private void OnDisable()
	{
		TFBikeRotation.RotationUpdateEvent -= RotationFinished;
		TFBikeRotation.RotationFinishedEvent -= RotationFinished;
		TFBikeJump.BikeLeftRampEvent -= BikeLeftRamp;
		TFGameMgr.ResetLevelEvent -= Reset;
	}
	
	void RotationFinished( int angle, TFBikeRotation.RotationType rotationType )
	{
		// The backward check is reached only once the forward angle is done, so a backward spin
		// made before the forward one is ignored.
		if (!fwdAngleCompleted)
		{
			if (rotationType == TFBikeRotation.RotationType.forward)
			{
				// 10% tolerance: with 360 required, any angle of 324 or more counts.
				float diff = this.fwdAngleRequired;
				diff *= 0.1f;
				
				if (angle >= fwdAngleRequired - diff)
				{
					fwdAngleCompleted = true;
				}
			}
		}
		else if (!bwdAngleCompleted)
		{
			if (rotationType == TFBikeRotation.RotationType.backward)
			{
				float diff = this.bwdAngleRequired;
				diff *= 0.1f;
				
				if (angle >= this.bwdAngleRequired - diff)
				{
					bwdAngleCompleted = true;
					ChallengeCompleted();
				}
			}
		}
	}

	void BikeLeftRamp()
	{
		fwdAngleCompleted = false;
		bwdAngleCompleted = false;
	}

	void Reset()
	{
		ResetLevelChallenge();
		fwdAngleCompleted = false;
		bwdAngleCompleted = false;
	}

	public override string GetString()
	{
		string goalText = string.Format(Language.Get("Challenge_Rotation_Fwd_Bwd"), fwdAngleRequired, bwdAngleRequired);
		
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

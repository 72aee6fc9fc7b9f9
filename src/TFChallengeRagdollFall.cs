/*
 * Completes when the ragdoll has dropped at least distanceToFall, either in a single landing or
 * summed across landings. One-fall goals and level challenges judge each landing on its own.
 * Otherwise each landing's distance is added to progress and saved under a TDPlayerPrefs key that
 * UpdateProgress reads back.
 */
using UnityEngine;

public class TFChallengeRagdollFall : TFChallengeBase
{
	public int distanceToFall;
	public bool inOneFall;
	float progress = 0;

	private void Start()
	{
		GetChallengeInfo();
	}

	public override void UpdateProgress()
	{
		if (!inOneFall && !isLevelChallenge)
		{
			progress = TDPlayerPrefs.GetFloat(GetKey("RagdollFall"), 0);
		}
	}

	
	private void OnEnable()
	{
		TFRagdollHead.RagdollLandedEvent += RagdollLanded;
		TFGameMgr.ResetLevelEvent += Reset;
	}
	
	private void OnDisable()
	{
		TFRagdollHead.RagdollLandedEvent -= RagdollLanded;
		TFGameMgr.ResetLevelEvent -= Reset;
	}
	
	void RagdollLanded( float dropDIstance )
	{
		// Level challenges are judged per fall even when inOneFall is false: drops of 6 and 6
		// against a target of 10 never complete.
		if (inOneFall || isLevelChallenge)
		{
			if (dropDIstance >= distanceToFall)
			{
				ChallengeCompleted();
			}
		}
		else
		{
			progress += dropDIstance;
			TDPlayerPrefs.SetFloat(GetKey("RagdollFall"), progress);
			
			if (progress >= distanceToFall)
			{
				ChallengeCompleted();
			}
		}
	}

	void Reset()
	{
		// Only level challenges clear progress here; the saved lifetime total is kept.
		if (isLevelChallenge)
		{
			progress = 0;
		}
		ResetLevelChallenge();
	}

	
	public override string GetString()
	{
		string goalText;

		if (inOneFall)
		{
			goalText = string.Format(Language.Get("Challenge_Distance_Fall_OneJump"), distanceToFall);
		}
		else
		{
			goalText = string.Format(Language.Get("Challenge_Distance_Fall_Lifetime"), distanceToFall);
		}
		
		return goalText;
	}
	
	public override bool GetProgress(out float amount, out float total)
	{
		total = distanceToFall;
		
		if (challengeCompleted)
		{
			amount = distanceToFall;
		}
		else
		{
			amount = progress;
		}
		return false;
	}

}

/*
 * Counts rammed destructible objects toward objectsToRam and saves the count after each ram under
 * a TDPlayerPrefs key; UpdateProgress reads it back for non-level challenges.
 * ResetEndlessChallenge zeroes the count and marks the challenge incomplete. No level-reset
 * handler is subscribed.
 */
using UnityEngine;

public class TFChallengeRamObjects : TFChallengeBase
{
	public int objectsToRam;
	int progress = 0;



	private void Start()
	{
		GetChallengeInfo();
	}
	
	public override void UpdateProgress()
	{
		if (!isLevelChallenge)
		{
			progress = TDPlayerPrefs.GetInt(GetKey("RamObjects"), 0);
		}
	}

	public override void ResetEndlessChallenge()
	{
		progress = 0;
		SetIncomplete();
	}
	
	private void Update()
	{
		
	}
	
	
	private void OnEnable()
	{
		EndlessDestructableChild.ObjectRammedEvent += ObjectRammed;
	}
	
	private void OnDisable()
	{
		EndlessDestructableChild.ObjectRammedEvent -= ObjectRammed;
	}
	
	void ObjectRammed()
	{
		// A zero target never counts rams or completes.
		if (objectsToRam == 0)
		{
			return;
		}

		// Rams after completion are ignored, so the saved count stops at the target.
		if (!challengeCompleted)
		{
			progress++;
			TDPlayerPrefs.SetInt(GetKey("RamObjects"), progress);
		
			if (progress >= objectsToRam)
			{
				ChallengeCompleted();
			}
		}
	}
	
	public override string GetString()
	{
		string goalText;
		
		if (objectsToRam == 1)
		{
			goalText = Language.Get("Challenge_Ram_One");
		}
		else
		{
			goalText = string.Format(Language.Get("Challenge_Ram_Many"), objectsToRam);
		}
		
		return goalText;
	}
	
	public override bool GetProgress(out float amount, out float total)
	{
		total = objectsToRam;
		
		if (challengeCompleted)
		{
			amount = objectsToRam;
		}
		else
		{
			amount = progress;
		}
		return true;
	}

}

/*
 * Adds up the distance of every completed jump until the total reaches distanceRequired. For
 * non-level challenges the running total is saved as a float under the "Distance" key after each
 * jump and reloaded in UpdateProgress. Level challenges keep it in memory only, and a level reset
 * clears both the total and the completed flag.
 */
using UnityEngine;

public class TFChallengeDistanceTravelled : TFChallengeBase 
{
	//==========================================================================================================
	// DATA
	//==========================================================================================================
	#region Data

	public float distanceRequired;

	private float progress;

	#endregion

	//==========================================================================================================
	// METHODS
	//==========================================================================================================
	#region Methods
	
	// Use this for initialization
	void Start () 
	{
		GetChallengeInfo();
	}
	public override void UpdateProgress()
	{
		// Level challenges keep only an in-memory total, so there is nothing saved to load.
		if(!isLevelChallenge)
		{
			progress = TDPlayerPrefs.GetFloat(GetKey("Distance"),0);
		}
	}
	#endregion

	//==========================================================================================================
	// EVENT HANDLERS
	//==========================================================================================================
	#region Event handlers

	void OnEnable()
	{
		TFJumpStats.JumpCompletedEvent += JumpCompleted;
		TFGameMgr.ResetLevelEvent += Reset;
	}
	void OnDisable()
	{
		TFJumpStats.JumpCompletedEvent -= JumpCompleted;
		TFGameMgr.ResetLevelEvent -= Reset;
	}

	void JumpCompleted(bool jumpLanded, float actualLandingMultiplier, float distanceJumped, float totalScore, float pickupsValue, float topHeight, float distanceInverted)
	{
		// Landed and crashed jumps both add their distance.
		progress += distanceJumped;

		if(!isLevelChallenge)
		{
			// Save progress until complete
			TDPlayerPrefs.SetFloat(GetKey("Distance"), progress);
		}

		// Example: with 1000 required, jumps of 400 and 700 reach 1100 and complete on the second
		// jump.
		if(progress >= distanceRequired)
		{
			ChallengeCompleted();
		}
	}

	void Reset()
	{
		// Only reset if level goal. Otherwise keep count
		if(isLevelChallenge)
		{
			progress = 0;
		}
		ResetLevelChallenge();
	}

	#endregion

	//==========================================================================================================
	// PARENT OVERRIDES - TFChallengeBase
	//==========================================================================================================
	#region Parent overrides - TFChallengeBase

	public override string GetString()
	{
		string retString = string.Format(Language.Get("Challange_Distance"),distanceRequired);
		return retString;
	}

	public override bool GetProgress(out float amount, out float total)
	{
		// The bar runs from 0 to distanceRequired and is pinned full once completed.
		total = distanceRequired;

		if(challengeCompleted)
		{
			amount = distanceRequired;
		}
		else
		{
			amount = progress;
		}

		// Yes, show bar
		return true;
	}

	#endregion
}

/*
 * Adds up the inverted distance reported by each completed jump until the total reaches
 * distanceRequired. For non-level challenges the running total is saved as a float under the
 * "DistanceInverted" key after each jump and reloaded in UpdateProgress. Level challenges keep it
 * in memory, and a level reset clears their total and completed flag.
 */
using UnityEngine;

public class TFChallengeDistanceTravelledInverted : TFChallengeBase  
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
		// Saved totals exist only for non-level challenges, so level goals skip the load.
		if(!isLevelChallenge)
		{
			progress = TDPlayerPrefs.GetFloat(GetKey("DistanceInverted"),0);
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
		// Only the distanceInverted argument counts; jumps that report 0 leave the total
		// unchanged.
		progress += distanceInverted;
		
		if(!isLevelChallenge)
		{
			// Save progress until complete
			TDPlayerPrefs.SetFloat(GetKey("DistanceInverted"), progress);
		}
		
		// Example: with 50 required, inverted stretches of 20, 0 and 35 reach 55 and complete on
		// the third jump.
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
		string retString = string.Format(Language.Get("Challange_Distance_Inverted"),distanceRequired);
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

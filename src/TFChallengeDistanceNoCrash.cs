/*
 * Completes as soon as one finished jump reaches distanceRequired. It listens for bike crashes,
 * but the crash handler does nothing, so only the jump distance decides completion. Nothing is
 * saved, and progress is shown as 0 or 1 of 1.
 */
using UnityEngine;

public class TFChallengeDistanceNoCrash : TFChallengeBase {
	//==========================================================================================================
	// DATA
	//==========================================================================================================
	#region Data

	public float distanceRequired;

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
	void Update () 
	{
	
	}
	#endregion

	//==========================================================================================================
	// EVENT HANDLERS
	//==========================================================================================================
	#region Event handlers

	void OnEnable()
	{
		TFJumpStats.JumpCompletedEvent += JumpCompleted;
		TFRider.BikeCrashedEvent += BikeCrashed;
	}
	void OnDisable()
	{
		TFJumpStats.JumpCompletedEvent -= JumpCompleted;
		TFRider.BikeCrashedEvent -= BikeCrashed;
	}

	void JumpCompleted(bool jumpLanded, float actualLandingMultiplier, float distanceJumped, float totalScore, float pickupsValue, float topHeight, float distanceInverted)
	{
		// Reaching the distance exactly is enough. Example: with 100 required, a jump of 100
		// completes and 99.9 does not.
		if(distanceJumped >= distanceRequired)
		{
			ChallengeCompleted();
		}
	}

	void BikeCrashed()
	{
	}

	#endregion

	//==========================================================================================================
	// PARENT OVERRIDES - TFChallengeBase
	//==========================================================================================================
	#region Parent overrides - TFChallengeBase

	public override string GetString()
	{
		// The localised text receives the required distance as argument 0.
		string retString = string.Format(Language.Get("Challange_Distance_No_Crash"),distanceRequired);
		return retString;
	}

	public override bool GetProgress(out float amount, out float total)
	{
		// A two-state bar: 0 until completed, then 1.
		total = 1;
		
		if(challengeCompleted)
		{
			amount = 1;
		}
		else
		{
			amount = 0;
		}

		// Don't show progress, as it's boolean
		return false;
	}

	#endregion
}

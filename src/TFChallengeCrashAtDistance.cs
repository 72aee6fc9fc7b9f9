/*
 * Completes when a single finished jump covers a distance inside an inclusive range. The jump's
 * landed flag is not checked, and nothing is saved between sessions. Progress is shown as a plain
 * 0 or 1 of 1.
 */
using UnityEngine;

public class TFChallengeCrashAtDistance : TFChallengeBase {
	//==========================================================================================================
	// DATA
	//==========================================================================================================
	#region Data

	public float minDistance;
	public float maxDistance;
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
	}
	void OnDisable()
	{
		TFJumpStats.JumpCompletedEvent -= JumpCompleted;
	}

	void JumpCompleted(bool jumpLanded, float actualLandingMultiplier, float distanceJumped, float totalScore, float pickupsValue,float topHeight, float distanceInverted)
	{
		// Inclusive on both ends. Example: with min 50 and max 60, jumps of 50, 55 and 60 all
		// complete and 60.1 does not.
		if(distanceJumped >= minDistance && distanceJumped <= maxDistance)
		{
			ChallengeCompleted();
		}
	}

	#endregion

	//==========================================================================================================
	// PARENT OVERRIDES - TFChallengeBase
	//==========================================================================================================
	#region Parent overrides - TFChallengeBase

	public override string GetString()
	{
		// The localised text receives the minimum as argument 0 and the maximum as argument 1.
		string retString = string.Format(Language.Get("Challenge_Distance_Crash"),minDistance,maxDistance);

		return retString;
	}

	public override bool GetProgress(out float amount, out float total)
	{
		// Total 1 with amount 0 or 1 gives a two-state bar driven only by challengeCompleted.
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

/*
 * Tracks a run of consecutive ramp landings whose multiplier, rounded to one decimal place,
 * reaches multiplierRequired. It completes once the run reaches numConsecutiveRequired. Every
 * landing writes the streak to the "ConsecutiveRampMult" key, and any landing below the required
 * multiplier resets it to 0. The saved streak is read in Start, after GetChallengeInfo has run.
 */
using UnityEngine;
using System;

public class TFChallengeConsecutiveRampMultiplier : TFChallengeBase {
	//==========================================================================================================
	// DATA
	//==========================================================================================================
	#region Data

	public float multiplierRequired;
	public int numConsecutiveRequired;

	int progress;

	#endregion

	//==========================================================================================================
	// METHODS
	//==========================================================================================================
	#region Methods
	

	// Use this for initialization
	void Start () 
	{
		GetChallengeInfo();

		// Must follow GetChallengeInfo. An earlier GetKey call would cache the fallback key until
		// UpdateCompletedState clears it.
		progress = TDPlayerPrefs.GetInt(GetKey("ConsecutiveRampMult"),0);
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
		TFJumpStats.RampMultiplierSetEvent += RampMultiplierSet;
	}
	void OnDisable()
	{
		TFJumpStats.RampMultiplierSetEvent -= RampMultiplierSet;
	}

	void RampMultiplierSet(float actualLandingMultiplier)
	{
		// Impossible to get multiplers that matches to 1dp exactly, so round
		float multipler = (float)Math.Round(actualLandingMultiplier, 1);

		if(multipler >= multiplierRequired)
		{
			progress ++;

			// Saved even for level challenges, unlike the other counters.
			TDPlayerPrefs.SetInt(GetKey("ConsecutiveRampMult"), progress);

			// Each further qualifying landing past the target calls ChallengeCompleted again.
			if(progress >= numConsecutiveRequired)
			{
				ChallengeCompleted();
			}
		}
		else
		{
			// Chain broken
			progress = 0;
			TDPlayerPrefs.SetInt(GetKey("ConsecutiveRampMult"), 0);
		}
	}

	#endregion

	//==========================================================================================================
	// PARENT OVERRIDES - TFChallengeBase
	//==========================================================================================================
	#region Parent overrides - TFChallengeBase

	public override string GetString()
	{
		string retString = string.Format(Language.Get("Challenge_Consecutive_Ramp_Multiplier"),multiplierRequired,numConsecutiveRequired);
	
		return retString;
	}

	public override bool GetProgress(out float amount, out float total)
	{
		total = numConsecutiveRequired;

		if(challengeCompleted)
		{
			amount = numConsecutiveRequired;
		}
		else
		{
			amount = progress;
		}

		// Show text
		return true;
	}

	#endregion
}

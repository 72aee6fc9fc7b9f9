/*
 * Counts the friends a player sends challenges to, adding the size of each batch. It completes
 * once the running total reaches numberChallengesToCreate. The total is saved under the
 * "PlayerChallenge" key after every batch, for level challenges too, and UpdateProgress reloads it
 * for the current key.
 */
using UnityEngine;

public class TFChallengeCreatePlayerChallenge : TFChallengeBase {
	//==========================================================================================================
	// DATA
	//==========================================================================================================
	#region Data

	public int numberChallengesToCreate;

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

	}
	void Update () 
	{
	
	}

	public override void UpdateProgress()
	{
		// Runs from UpdateCompletedState after the key cache is cleared, so the count read matches
		// the current bike or achievement.
		progress = TDPlayerPrefs.GetInt(GetKey("PlayerChallenge"), 0);
	}

	#endregion

	//==========================================================================================================
	// EVENT HANDLERS
	//==========================================================================================================
	#region Event handlers
	
	void OnEnable()
	{
		FESendChallengeScreen.ChallengeFriendsEvent += PlayersChallenged;
	}
	void OnDisable()
	{
		FESendChallengeScreen.ChallengeFriendsEvent -= PlayersChallenged;
	}

	void PlayersChallenged(int friendsChallenged)
	{
		// Adds the whole batch at once. Example: a target of 5 reached by batches of 3 then 2
		// completes on the second batch.
		progress += friendsChallenged;

		// Saved before the completion check, so the count survives even when this batch completes
		// the challenge.
		TDPlayerPrefs.SetInt(GetKey("PlayerChallenge"), progress);

		if(progress >= numberChallengesToCreate)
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
		string retString;
		if(numberChallengesToCreate == 1)
		{
			retString = Language.Get("Challenge_PlayerChallenge_Once");
		}
		else
		{
			retString = string.Format(Language.Get("Challenge_PlayerChallenge_Multiple"),numberChallengesToCreate);
		}
		return retString;
	}

	public override bool GetProgress(out float amount, out float total)
	{
		total = numberChallengesToCreate;
		
		if(challengeCompleted)
		{
			amount = numberChallengesToCreate;
		}
		else
		{
			amount = progress;
		}
		
		// If there's a count, show it
		if(numberChallengesToCreate > 1)
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	#endregion
}

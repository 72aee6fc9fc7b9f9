/*
 * Counts new personal bests and completes after numberPBsToBeat of them. With NoRestrictions every
 * new best counts. With SameBikeUpgradedParts a best counts only when it is set on the same bike
 * and at least one of the first four part slots is higher. The count is saved under the "PB" key
 * for non-level challenges and reloaded through UpdateProgress, while level challenges start again
 * from zero on each level reset.
 */
using UnityEngine;

public class TFChallengeBeatPB : TFChallengeBase {
	//==========================================================================================================
	// DATA
	//==========================================================================================================
	#region Data

	public int numberPBsToBeat;

	public enum BeatPBType
	{
		NoRestrictions,
		SameBikeUpgradedParts
	}
	public BeatPBType pbChallengeType;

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
		progress = TDPlayerPrefs.GetInt(GetKey("PB"), 0);
	}
	#endregion

	//==========================================================================================================
	// EVENT HANDLERS
	//==========================================================================================================
	#region Event handlers

	void OnEnable()
	{
		TFLevelManager.NewHighScoreEvent += NewHighScore;
		TFGameMgr.ResetLevelEvent += Reset;
	}
	void OnDisable()
	{
		TFLevelManager.NewHighScoreEvent -= NewHighScore;
		TFGameMgr.ResetLevelEvent -= Reset;
	}

	/// <summary>
	/// Example: previous parts [1,2,0,3] and new parts [1,2,1,3] on the same bike id count once,
	/// since slot 2 went up. Both part arrays need at least four entries.
	/// </summary>
	void NewHighScore(int prevPBBikeID, int[] prevPBBikeParts, int newPBBikeID, int[] newPBBikeParts)
	{
		// If we're only interested in any bike, this qualifies
		if(pbChallengeType == BeatPBType.NoRestrictions)
		{
			HighScoreCriteriaMet();
		}
		else if(newPBBikeID == prevPBBikeID)
		{
			// We want to beat a score on the same bike using better parts
			for(int i=0; i<4; i++)
			{
				if(newPBBikeParts[i] > prevPBBikeParts[i])
				{
					// Yes!
					HighScoreCriteriaMet();
					// Stops at the first higher slot, so one best adds at most one to progress
					// however many parts improved.
					break;
				}
			}
		}
	}

	void HighScoreCriteriaMet()
	{
		progress++;

		if(!isLevelChallenge)
		{
			// Save progress until complete
			TDPlayerPrefs.SetInt(GetKey("PB"), progress);
		}

		// Keeps calling ChallengeCompleted on later bests once the count is at or past the target.
		if(progress >= numberPBsToBeat)
		{
			ChallengeCompleted();
		}
	}

	/// <summary>
	/// A level goal loses both its count and its completed flag. A saved challenge keeps both.
	/// </summary>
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
		string retString;
		if(pbChallengeType == BeatPBType.NoRestrictions)
		{
			if(numberPBsToBeat == 1)
			{
				retString = Language.Get("Challenge_PB_Once");
			}
			else
			{
				retString = string.Format(Language.Get("Challenge_PB_Multiple"),numberPBsToBeat);
			}
		}
		else
		{
			if(numberPBsToBeat == 1)
			{
				retString = Language.Get("Challenge_PBUpgraded_Once");
			}
			else
			{
				retString = string.Format(Language.Get("Challenge_PBUpgraded_Multiple"),numberPBsToBeat);
			}
		}
		return retString;
	}

	public override bool GetProgress(out float amount, out float total)
	{
		total = numberPBsToBeat;

		if(challengeCompleted)
		{
			amount = numberPBsToBeat;
		}
		else
		{
			amount = progress;
		}

		// If there's a count, show it
		if(numberPBsToBeat > 1)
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

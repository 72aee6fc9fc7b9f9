using UnityEngine;

public class TFChallengeNearMiss : TFChallengeBase
{
	public TFNearMissMgr.NearMissObject objectType;
	public int numberRequired;
	
	// Internals
	private int progress;
	/// <summary>
	/// Near misses in the current jump are counted separately and only banked into progress when
	/// the jump completes.
	/// </summary>
	private int progressThisJump;
	private CCText textCounter;
	
	public override GameObject CreateHelpIcon ()
	{
		GameObject playMakerHelp = Instantiate(Resources.Load("GoalIcons/Obstacle")) as GameObject;
		textCounter = playMakerHelp.GetComponentInChildren<CCText>();
		TDQStretch fill = playMakerHelp.GetComponent<TDQStretch>();
		fill.Bitmap = DGetBitmap();
		UpdateText();
		return (playMakerHelp);
	}

	public override TDLib.Bitmaps.TDBitmap DGetBitmap ()
	{
		TFObstacleTriggerBase.ObstacleType obstacle;
		switch (objectType)
		{
		case TFNearMissMgr.NearMissObject.shark:
			obstacle = TFObstacleTriggerBase.ObstacleType.shark;
			break;
		case TFNearMissMgr.NearMissObject.helicopter:
			obstacle = TFObstacleTriggerBase.ObstacleType.helicopter;
			break;
		// Only shark and helicopter have icons; other types, including max, give none.
		default:
			return (null);
		}
		return (UtilsMonoSceneSingleton<TFChallengeMgr>.Instance.GetObstacleBitmap(obstacle));
	}
	
	public override FEHUDPopUps.PopUpDef GetPopUpDef()
	{
		return (new FEHUDPopUps.PopUpDef ()
		{
			id = helpID,
			text = string.Format (Language.Get (helpID), numberRequired, GetLeft())
		});
	}

	void Awake()
	{
		if (helpID == null || helpID.Length == 0)
		{
			// Example: a helicopter goal needing 3 gets "Coach_helicopterMultiple".
			helpID = "Coach_" + objectType.ToString();

			if (numberRequired > 1)
			{
				helpID += "Multiple";
			}
		}
	}
	
	int GetLeft()
	{
		// Clamped so overshooting the target never shows a negative count.
		int left = numberRequired - progress;
		if (left < 0)
		{
			left = 0;
		}
		return (left);
	}
	
	void UpdateText()
	{
		if (textCounter)
		{
			int left = GetLeft() - progressThisJump;
			if (left > 0)
			{
				textCounter.Text = "X" + left;
			}
			else
			{
				textCounter.Text = string.Empty;
			}
		}
	}

	void Start ()
	{
		GetChallengeInfo();
	}
		
	public override void UpdateProgress()
	{
		if (!isLevelChallenge)
		{
			progress = TDPlayerPrefs.GetInt(GetKey ("NearMiss"), 0); 
		}	
	}
	
	void OnEnable()
	{
		TFNearMissMgr.NearMissEvent += NearMiss;
		TFJumpStats.JumpCompletedEvent += JumpCompleted;
		TFGameMgr.ResetLevelEvent += Reset;
	}
	
	void OnDisable()
	{
		TFNearMissMgr.NearMissEvent -= NearMiss;
		TFJumpStats.JumpCompletedEvent -= JumpCompleted;	
		TFGameMgr.ResetLevelEvent -= Reset;	
	}
		
	void NearMiss(TFNearMissMgr.NearMissObject missObject)
	{
		// The max value acts as "any object".
		if (objectType == TFNearMissMgr.NearMissObject.max || objectType == missObject)
		{
			progressThisJump++;
			UpdateText();
			// Finishing within one jump completes the goal even before banking; across jumps the
			// check in JumpCompleted applies.
			if (progressThisJump >= numberRequired)
			{
				ChallengeCompleted();
			}
		}
	}
	
	void JumpCompleted(bool jumpLanded, float actualLandingMultiplier, float distanceJumped, float totalScore, float pickupsValue, float topHeight, float distanceInverted)
	{
		// Ignore passed in data
		jumpLanded = true;
		if (jumpLanded && progressThisJump > 0)
		{
			progress += progressThisJump;
			progressThisJump = 0;
			UpdateText();
			
			// Saved only for multi-count non-level goals; single near misses are not carried
			// between sessions.
			if (numberRequired > 1 && !isLevelChallenge)
			{
				TDPlayerPrefs.SetInt(GetKey ("NearMiss"), progress);
			}
	
			// If it hasn't already been COMPLETED then check to find it is
			// If the challenge has been completed then there is no need to update it again.
			// We don't want to re-complete it since this would mark as incomplete
			if (!challengeCompleted && progress >= numberRequired)
			{
				ChallengeCompleted();
			}
		}
	}

	void Reset()
	{
		if (isLevelChallenge)
		{
			progress = 0;
			progressThisJump = 0;
			UpdateText();
		}
		ResetLevelChallenge();
	}
	
	// If Challenge is not a specified number and a Yes/No event then
	// use challengeText. Otherwise format it with the number
	public override string GetString()
	{	
		string challengeString;
		if (objectType == TFNearMissMgr.NearMissObject.max)
		{
			if (numberRequired == 1)				
			{
				challengeString = Language.Get("Challenge_Near_Miss_One");			
			}
			else
			{
				challengeString = string.Format(Language.Get("Challenge_Near_Miss_Many"), numberRequired);
			}
		}
		else
		{
			string objectString;
			switch (objectType)
			{
			case TFNearMissMgr.NearMissObject.helicopter:
					objectString = Language.Get ("Title_Helicopter");
					break;
				case TFNearMissMgr.NearMissObject.shark:
					objectString = Language.Get ("Title_Shark");
					break;
				default:
					objectString = string.Empty;
					break;
				}
				
				if (numberRequired == 1)
				{
					challengeString = string.Format(Language.Get("Challenge_Near_Miss_Object_One"), objectString);
				}
				else
				{
					challengeString = string.Format(Language.Get("Challenge_Near_Miss_Object_Many"), numberRequired, objectString);
				}
		}
		return (challengeString);
	}
		
	// This will return totalNumber and amount that have been completed.
	// The call will return TRUE if there is a count associated with this challenge
	// and FALSE if there is not.
	public override bool GetProgress(out float amount, out float total)
	{
		total = numberRequired;
		if (challengeCompleted)
		{
			amount = numberRequired;
		}
		else
		{
			// Includes the unbanked count so the bar moves during a jump.
			amount = progress + progressThisJump;
		}		
		// Only return true if there is a number associated with this type
		if (numberRequired > 1)
		{
			return (true);
		}
		else
		{
			return (false);
		}
	}
}

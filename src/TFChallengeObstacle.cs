/*
 * Counts entries into one obstacle type, optionally only while the bike rotates or performs a
 * stunt, and completes the challenge when the count reaches numberOfObstacles. Obstacle entry
 * events drive ObstacleEntered; run starts clear the count for one-jump goals; level resets clear
 * it for level challenges and look up the bike's rotation and stunt components. Counts for
 * multi-jump goals that are not level challenges persist through TDPlayerPrefs and are reloaded by
 * UpdateProgress. GetString assembles a localisation key from the obstacle type and the rotation
 * and trick options.
 */
using UnityEngine;

public class TFChallengeObstacle : TFChallengeBase
{
	public int numberOfObstacles = 1;
	public bool toBeCollectedInOneJump = true;
	public bool performTrick;
	public TFStunts.Stunts stuntToPerform;
	public bool stage2;
	public bool performRotation;
	public TFObstacleTriggerBase.ObstacleType type;
	
	// Internals
	private TFStunts bikeStunts;
	/// <summary>
	/// Found in Reset; ObstacleEntered reads these when performRotation or performTrick is set, so
	/// a level reset must have run first.
	/// </summary>
	private TFBikeRotation bikeRotation;
	private int progress;
	/// <summary>
	/// Stays null until CreateHelpIcon runs, so UpdateText does nothing before then.
	/// </summary>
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
		return (UtilsMonoSceneSingleton<TFChallengeMgr>.Instance.GetObstacleBitmap(type));
	}
	
	public override FEHUDPopUps.PopUpDef GetPopUpDef()
	{
		return (new FEHUDPopUps.PopUpDef ()
		{
			id = helpID,
			text = string.Format (Language.Get (helpID), numberOfObstacles, GetLeft())
		});
	}

	void Awake()
	{
		if (helpID == null || helpID.Length == 0)
		{
			helpID = "Coach_" + type.ToString();

			if (numberOfObstacles > 1)
			{
				helpID += "Multiple";
			}
		}
	}
	
	/// <summary>
	/// Clamped so progress past the target shows zero left, e.g. 4 of 3 gives 0 instead of -1.
	/// </summary>
	int GetLeft()
	{
		int left = numberOfObstacles - progress;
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
			int left = GetLeft();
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
			progress = TDPlayerPrefs.GetInt(GetKey ("Obstacle" + type + "s"), 0); 
		}	
	}
	
	void OnEnable()
	{
		TFObstacleTriggerBase.ObstacleEnteredEvent += ObstacleEntered;
		TFGameMgr.StartRunEvent += BikeLeftRamp;
		TFGameMgr.ResetLevelEvent += Reset;
	}
	
	void OnDisable()
	{
		TFObstacleTriggerBase.ObstacleEnteredEvent -= ObstacleEntered;
		TFGameMgr.StartRunEvent -= BikeLeftRamp;
		TFGameMgr.ResetLevelEvent -= Reset;
	}
		
	void BikeLeftRamp()
	{
		// One-jump goals start each run from zero; other goals keep counting across runs.
		if (toBeCollectedInOneJump)
		{
			progress = 0;
		}
	}

	public void ObstacleEntered(TFObstacleTriggerBase.ObstacleType obstacleType)
	{
		if (obstacleType == type)
		{
			// Check if correct stunt is being performed whilst hitting obstacle
			bool okToProgress = false;
			if (performRotation)
			{
				if (bikeRotation.IsInRotation())
				{
					okToProgress = true;
				}
			}
			else
			{
				okToProgress = true;
			}
			
			bool stuntIsCorrect = false;
			if (!performTrick)
			{
				stuntIsCorrect = true;
			}
			else
			{
				// Stunts.max stands for any stunt, so only being in some stunt is needed;
				// otherwise the current stunt must match stuntToPerform.
				if ((stuntToPerform != TFStunts.Stunts.max && stuntToPerform == bikeStunts.GetCurrentStunt()) ||
					(stuntToPerform == TFStunts.Stunts.max && bikeStunts.IsInStunt()))
				{
					// With stage2 set, the right stunt at stage 1 does not count.
					if (stage2)
					{
						if(bikeStunts.GetCurrentStuntStage() == 2)
						{
							// In the correct stunt and correct stage so this is OK
							stuntIsCorrect = true;
						}
					}
					else
					{
						// In the correct stunt so this is OK
						stuntIsCorrect = true;
					}
				}
			}
			
			// Both conditions must hold; an obstacle entered without the required rotation or
			// stunt is ignored and not counted.
			if(stuntIsCorrect && okToProgress)
			{
				++progress;
				UpdateText();
				
				// Saved under a key built from the type, e.g. ringOfFire passes
				// "ObstacleringOfFires" to GetKey; UpdateProgress reads the same key.
				if (!toBeCollectedInOneJump && !isLevelChallenge)
				{
					TDPlayerPrefs.SetInt(GetKey ("Obstacle" + type + "s"), progress);
				}
				
				if (progress >= numberOfObstacles)
				{
					ChallengeCompleted();
				}
			}
		}
	}

	void Reset()
	{
		bikeRotation = FindObjectOfType(typeof(TFBikeRotation)) as TFBikeRotation;
		bikeStunts = FindObjectOfType(typeof(TFStunts)) as TFStunts;
		if (isLevelChallenge)
		{
			progress = 0;
			UpdateText();
		}
		ResetLevelChallenge();
	}
	
	// If Challenge is not a specified number and a Yes/No event then
	// use challengeText. Otherwise format it with the number
	public override string GetString()	
	{
		string challengeText;
		switch (type)
		{
		// Only ringOfFire and painOfGlass have text; any other type yields an empty string.
		case TFObstacleTriggerBase.ObstacleType.ringOfFire:
			if (numberOfObstacles > 1)
			{
				challengeText = "Challenge_ROF_Many";
			}
			else
			{
				challengeText = "Challenge_ROF";
			}
			break;
		case TFObstacleTriggerBase.ObstacleType.painOfGlass:
			if (numberOfObstacles > 1)
			{
				challengeText = "Challenge_POG_Many";
			}
			else
			{
				challengeText = "Challenge_POG";
			}
			break;
		default:
			return (string.Empty);
		}
		string challengeString;
		
		// Suffixes extend the base key, e.g. painOfGlass with 3 obstacles and a specific stunt but
		// no rotation gives "Challenge_POG_Many_Stunt_Specific", formatted with 3 as {0} and the
		// stunt name as {1}; with one obstacle the stunt name is {0}.
		if (performRotation)
		{
			if (performTrick)
			{
				if (stuntToPerform == TFStunts.Stunts.max)
				{
					challengeText = challengeText + "_Stunt_Any_Rotation";
					if (numberOfObstacles > 1)
					{
						challengeString = string.Format (Language.Get(challengeText), numberOfObstacles);	
					}
					else
					{
						challengeString = Language.Get(challengeText);
					}				
				}
				else
				{
					challengeText = challengeText + "_Stunt_Specific_Rotation";
					if (numberOfObstacles > 1)
					{
						challengeString = string.Format (Language.Get(challengeText), numberOfObstacles, TFStunts.GetStuntString(stuntToPerform, stage2));	
					}
					else
					{
						challengeString = string.Format (Language.Get(challengeText), TFStunts.GetStuntString(stuntToPerform, stage2));	
					}				
				}
			}
			else
			{
				challengeText = challengeText + "_Rotation";
				if (numberOfObstacles > 1)
				{
					challengeString = string.Format (Language.Get(challengeText), numberOfObstacles);
				}
				else
				{
					challengeString = Language.Get(challengeText);
				}
			}
		}
		else
		{
			if (performTrick)
			{
				if (stuntToPerform == TFStunts.Stunts.max)
				{
					challengeText = challengeText + "_Stunt_Any";
					if (numberOfObstacles > 1)
					{
						challengeString = string.Format (Language.Get(challengeText), numberOfObstacles);	
					}
					else
					{
						challengeString = Language.Get(challengeText);	
					}				
				}
				else
				{
					challengeText = challengeText + "_Stunt_Specific";
					if (numberOfObstacles > 1)
					{
						challengeString = string.Format (Language.Get(challengeText), numberOfObstacles, TFStunts.GetStuntString(stuntToPerform, stage2));	
					}
					else
					{
						challengeString = string.Format (Language.Get(challengeText), TFStunts.GetStuntString(stuntToPerform, stage2));	
					}				
				}
			}
			else
			{
				// Plain obstacle goals use the base key unchanged.
				if (numberOfObstacles > 1)
				{
					challengeString = string.Format (Language.Get(challengeText), numberOfObstacles);
				}
				else
				{
					challengeString = Language.Get(challengeText);
				}
			}
		}
		
		return (challengeString);
	}
		
	// This will return totalNumber and amount that have been completed.
	// The call will return TRUE if there is a count associated with this challenge
	// and FALSE if there is not.
	public override bool GetProgress(out float amount, out float total)
	{
		// A finished challenge reports the full count even if progress was cleared since; true is
		// returned only for targets above one, which have a counter to show.
		total = numberOfObstacles;
		if (challengeCompleted)
		{
			amount = numberOfObstacles;
		}
		else
		{
			amount = progress;
		}		
		// Only return true if there is a number associated with this type
		if (numberOfObstacles > 1)
		{
			return (true);
		}
		else
		{
			return (false);
		}
	}
	
	// Maybe not required for all challenges
	public override void ResetEndlessChallenge()	
	{
		// Clears the count whatever the one-jump or level settings, then marks the goal
		// incomplete.
		progress = 0;
		SetIncomplete();
	}
}

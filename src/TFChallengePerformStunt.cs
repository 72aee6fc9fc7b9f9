/*
 * Counts performances of one stunt, or of any stunt when stuntToPerform is Stunts.max, and
 * completes the challenge once numberRequired is reached. Stunt events raise the count, run starts
 * clear it for one-jump goals and level resets clear it for level challenges; outside level
 * challenges every new count is written to TDPlayerPrefs and UpdateProgress reads it back. The
 * help ID is always derived from the stunt name, overriding any set in the editor.
 */
using System;
using UnityEngine;

public class TFChallengePerformStunt : TFChallengeBase
{
	// Editor fields
	public int numberRequired;
	public TFStunts.Stunts stuntToPerform;
	public bool performStage2;
	public bool toBeCompletedInOneJump;	
	
	private int progress;
	private CCText textCounter;
	
	
	public override TDLib.Bitmaps.TDBitmap DGetBitmap ()
	{
		// Stage 2 goals look up the stage 2 bitmap, all others stage 1, matching StuntBitmap.stage
		// in the manager.
		return (UtilsMonoSceneSingleton<TFChallengeMgr>.Instance.GetStuntBitmap(stuntToPerform, performStage2 ? 2 : 1));
	}
	
	public override GameObject CreateHelpIcon ()
	{
		GameObject playMakerHelp = Instantiate(Resources.Load("GoalIcons/Stunt")) as GameObject;
		textCounter = playMakerHelp.GetComponentInChildren<CCText>();
		UpdateText();
		TDQStretch fill = playMakerHelp.GetComponent<TDQStretch>();
		fill.Bitmap = DGetBitmap();
		return (playMakerHelp);
	}

	public override FEHUDPopUps.PopUpDef GetPopUpDef()
	{
		string stuntName = stuntToPerform.ToString();
		// Rebuilds the same ID as Awake, so a stunt named abc gives "Coach_Abc", or "Coach_Abc2"
		// at stage 2.
		helpID = "Coach_" + Char.ToUpper(stuntName[0]) + stuntName.Substring(1);
		
		if (performStage2)
		{
			helpID += "2";
		}
		FEHUDPopUps.PopUpDef popUpDef = new FEHUDPopUps.PopUpDef();
		popUpDef.id = helpID;
		popUpDef.text = Language.Get(helpID);
		
		// Showing this pop-up also tells the game manager which stunt swipe to wait for.
		UtilsMonoSceneSingleton<TFGameMgr>.Instance.SetWaitingForStuntSwipe(stuntToPerform, performStage2);
		
		return (popUpDef);
	}

	void Awake()
	{
		if (helpID != null && helpID.Length != 0)
		{
			Debug.LogError("Ignoring HelpID " + helpID + " and replacing with default due to new tutorial help.");			
		}
		
		string stuntName = stuntToPerform.ToString();
		stuntName = stuntName.Substring(0, 1).ToUpper() + stuntName.Substring(1);
		helpID = "Coach_" + stuntName;
		if (performStage2)
		{
			helpID += "2";
		}
	}

	void UpdateText()
	{
		if (textCounter)
		{
			int left = numberRequired - progress;
			
			// Single-stunt goals never show a counter.
			if (numberRequired > 1 && left > 0)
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
			progress = TDPlayerPrefs.GetInt(GetKey ("Stunts"), 0); 
		}	
	}
	
	void OnEnable()
	{
		TFStunts.StuntPerformedEvent += StuntPerformed;
		TFGameMgr.ResetLevelEvent += Reset;
		TFGameMgr.StartRunEvent += StartRun;
	}
	
	void OnDisable()
	{
		TFStunts.StuntPerformedEvent -= StuntPerformed;
		TFGameMgr.ResetLevelEvent -= Reset;
		TFGameMgr.StartRunEvent -= StartRun;
	}
		
	void StartRun()
	{
		// Done at each run start so one-jump goals must reach the full count within a single run.
		if (toBeCompletedInOneJump)
		{			
			progress = 0;
		}
	}
	
	void StuntPerformed(TFStunts.Stunts stunt, bool stage2)
	{
		// With Stunts.max any stunt at any stage counts; otherwise both stunt and stage must
		// match, so stage 1 of the right stunt does not count toward a stage 2 goal.
		if ((stuntToPerform == stunt && performStage2 == stage2) ||
		    stuntToPerform == TFStunts.Stunts.max)
		{
			++progress;
			UpdateText();
			
			// Unlike the obstacle challenge, the count is saved for one-jump goals too.
			if (!isLevelChallenge)
			{
				TDPlayerPrefs.SetInt(GetKey ("Stunts"), progress);
			}
	
			if (progress >= numberRequired)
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
			UpdateText();
		}
		ResetLevelChallenge();
	}
	
	// If Challenge is not a specified number and a Yes/No event then
	// use challengeText. Otherwise format it with the number
	public override string GetString()
	{	
		string challengeString;
		if (stuntToPerform == TFStunts.Stunts.max)
		{
			if (numberRequired == 1)
			{
				challengeString = Language.Get ("Challenge_Stunt_Any_Once");
			}
			else
			{
				challengeString = string.Format (Language.Get ("Challenge_Stunt_Any_Multiple"), numberRequired);
			}
		}
		else
		{
			if (numberRequired == 1)
			{
				challengeString = string.Format (Language.Get ("Challenge_Stunt_Specific_Once"), TFStunts.GetStuntString(stuntToPerform, performStage2));			
			}
			else
			{
				// The stunt name is {0} and the count {1} here, the reverse of the obstacle texts.
				challengeString = string.Format (Language.Get("Challenge_Stunt_Specific_Multiple"), TFStunts.GetStuntString(stuntToPerform, performStage2), numberRequired);			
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
			amount = progress;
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
	
	public override TFStunts.StuntDef RequiredStunt()
	{
		// Reports the stunt and stage this goal needs, with no rotation.
		return (new TFStunts.StuntDef(stuntToPerform, performStage2, TFBikeRotation.RotationType.none));
	}
	
	// Maybe not required for all challenges
	public override void ResetEndlessChallenge()	
	{
		progress = 0;
		SetIncomplete();
	}
}

/*
 * Tracks a score-multiplier goal: it completes once an increase event reports a multiplier at or
 * above multiplierRequired, and it is reset through the level reset event. Awake decides once
 * whether helpID should be defaulted, and CreateHelpIcon re-applies that default before building
 * the icon.
 */
using UnityEngine;

public class TFChallengeMultiplier : TFChallengeBase
{
	public float multiplierRequired;
	
	private bool useDefaultHelpID;
	
	public override GameObject CreateHelpIcon ()
	{
		GameObject playMakerHelp = Instantiate(Resources.Load("GoalIcons/ScoreMultiplier")) as GameObject;
		CCText[] labels = playMakerHelp.GetComponentsInChildren<CCText>();
		SetupHelpID ();
		foreach (CCText label in labels)
		{
			if (label.gameObject.name.CompareTo("ScoreMultiplierText") == 0)
			{
				label.Text = "X" + multiplierRequired;
			}
		}
		
		return (playMakerHelp);
		
	}
	
	public override FEHUDPopUps.PopUpDef GetPopUpDef()
	{
		return (new FEHUDPopUps.PopUpDef ()
		{
			id = helpID,
			text = string.Format (Language.Get (helpID), multiplierRequired)
		});
	}

	void Awake()
	{
		// Captured once, before SetupHelpID overwrites helpID, so later calls still know a default
		// was wanted rather than an editor-set ID.
		useDefaultHelpID = ((helpID == null || helpID.Length == 0));	
		SetupHelpID ();
	}
	
	void SetupHelpID ()
	{
		if (useDefaultHelpID)
		{
			helpID = "Coach_ScoreMultiplier";
			
			// Only small multipliers get their own suffix; for example 2 gives
			// "Coach_ScoreMultiplier2", while 5 keeps "Coach_ScoreMultiplier".
			if (multiplierRequired <= 3)
			{
				helpID += multiplierRequired.ToString ();
			}
		}
	}

	void Start ()
	{
		GetChallengeInfo();
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	void OnEnable()
	{
		TFJumpStats.MultiplierIncreasedEvent += MultiplierIncreased;
		TFGameMgr.ResetLevelEvent += Reset;
	}
	
	void OnDisable()
	{
		TFJumpStats.MultiplierIncreasedEvent -= MultiplierIncreased;
		TFGameMgr.ResetLevelEvent -= Reset;
	}
	
	void MultiplierIncreased(int multiplier)
	{
		// Multiplier is the new multiplier
		if (multiplier >= multiplierRequired)
		{	
			ChallengeCompleted();
		}
	}
	
	void Reset()
	{
		ResetLevelChallenge();
	}

	// If Challenge is not a specified number and a Yes/No event then
	// use challengeText. Otherwise format it with the number
	public override string GetString()
	{
		string challengeString = string.Format(Language.Get("Challenge_Air_Multiplier"), multiplierRequired);
			
		return (challengeString);
	}
	
	/// <summary>
	/// Reports completion as 0 or 1 out of a total of 1; returning false marks this goal as having
	/// no count to show.
	/// </summary>
	public override bool GetProgress(out float amount, out float total)
	{
		total = 1;
		if (challengeCompleted)
		{
			amount = 1;	
		}
		else
		{
			amount = 0;
		}
		return (false);
	}

	// Maybe not required for all challenges
	public override void ResetEndlessChallenge()	
	{
		SetIncomplete();
	}
}

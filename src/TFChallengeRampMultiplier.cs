/*
 * Completes when a ramp landing multiplier, rounded to one decimal place, reaches
 * multiplierRequired. The required value is shown in the help icon, the popup and the goal text.
 * No progress is kept, so Reset only resets the level challenge.
 */
using UnityEngine;

public class TFChallengeRampMultiplier : TFChallengeBase
{
	public float multiplierRequired;

	public override GameObject CreateHelpIcon()
	{

		GameObject goalIcon = Instantiate(Resources.Load( "GoalIcons/Landing" ) ) as GameObject;
		CCText textBox = goalIcon.GetComponentInChildren<CCText>();
		textBox.Text = "X "  + multiplierRequired;

		return goalIcon;
	}

	public override FEHUDPopUps.PopUpDef GetPopUpDef()
	{
		FEHUDPopUps.PopUpDef popUpDef = new FEHUDPopUps.PopUpDef();
		popUpDef.id = helpID;
		popUpDef.text = string.Format(Language.Get(helpID), multiplierRequired);
		
		return popUpDef;
	}

	void Awake()
	{
		// Falls back to the default coach text key only when no helpID was configured.
		if (helpID == null || helpID.Length == 0)
		{
			helpID = "Coach_RampMultiplier";
		}
	}

	
	private void Start()
	{
		GetChallengeInfo();
	}
	
	private void Update()
	{
		
	}
	
	
	private void OnEnable()
	{
		TFJumpStats.RampMultiplierSetEvent += RampMultiplierSet;
		TFGameMgr.ResetLevelEvent += Reset;
	}
	
	private void OnDisable()
	{
		TFJumpStats.RampMultiplierSetEvent -= RampMultiplierSet;
		TFGameMgr.ResetLevelEvent -= Reset;
	}

	void RampMultiplierSet( float actualLandingMultiplier )
	{
		// Rounding to one decimal lets near misses count: 1.96 rounds to 2.0 and meets a
		// requirement of 2, while 1.94 rounds to 1.9 and does not.
		float landingMultiplierRounded = (float) System.Math.Round(actualLandingMultiplier,1);

		if (landingMultiplierRounded >= multiplierRequired)
		{
			ChallengeCompleted();
		}
	}

	void Reset()
	{
		ResetLevelChallenge();
	}

	public override string GetString()
	{
		string goalText = string.Format(Language.Get("Challenge_Ramp_Multiplier"), multiplierRequired);
		
		return goalText;
	}
	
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

		return false;
	}

}

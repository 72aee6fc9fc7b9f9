/*
 * Completes when a jump's total score reaches targetScore. For level challenges with no configured
 * target, Awake takes the target from the level definition; that value is then shown in the help
 * icon, the popup and the goal text.
 */
using UnityEngine;

public class TFChallengeScore : TFChallengeBase
{
	public override GameObject CreateHelpIcon()
	{
		
		GameObject goalIcon = Instantiate(Resources.Load( "GoalIcons/MinimumScore" ) ) as GameObject;
		CCText textBox = goalIcon.GetComponentInChildren<CCText>();
		textBox.Text = targetScore.ToString();
		
		return goalIcon;
	}

	public override FEHUDPopUps.PopUpDef GetPopUpDef()
	{
		FEHUDPopUps.PopUpDef popUpDef = new FEHUDPopUps.PopUpDef();
		popUpDef.id = helpID;
		popUpDef.text = string.Format(Language.Get(helpID), targetScore);
		
		return popUpDef;
	}

	public int targetScore;

	static int count = 0;
	
	void Awake()
	{
		// Called here in Awake, before isLevelChallenge and levelDefinition are read just below.
		GetChallengeInfo();

		// Zero means no target was configured: a level challenge left at 0 uses the level's target
		// score.
		if (isLevelChallenge && targetScore == 0)
		{
			targetScore = levelDefinition.GetTargetScore();
		}

		if (helpID == null || helpID.Length == 0)
		{
			helpID = "Coach_MinimumScore";
		}
	}
	
	void Start()
	{

	}
	
	void Update()
	{

	}
	
	private void OnEnable()
	{
		count++;

		TFJumpStats.JumpCompletedEvent += JumpCompleted;
		TFGameMgr.ResetLevelEvent += Reset;
	}
	
	private void OnDisable()
	{
		count--;

		TFJumpStats.JumpCompletedEvent -= JumpCompleted;
		TFGameMgr.ResetLevelEvent -= Reset;
	}



	void JumpCompleted( bool jumpLanded, float actualLandingMultiplier, float distanceJumped, float totalScore, float pickupsValue, float topHeight, float distanceInverted )
	{
		// Any jump counts, landed or not, since jumpLanded is not checked.
		if (totalScore >= targetScore)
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
		string goalText = string.Format(Language.Get("Challenge_Score"), targetScore);
		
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

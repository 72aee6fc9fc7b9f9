/*
 * Completes when the bike rotates close to angleRequired in the required direction, or in either
 * direction when the type is none. Awake builds the coach help key from the direction and from
 * whether the angle exceeds one full turn. GetPopUpDef builds the popup and also tells TFGameMgr
 * to wait for a matching rotation swipe. Level challenges also listen to in-progress rotation
 * updates; other challenges listen only to finished rotations.
 */
using UnityEngine;

public class TFChallengeRotation : TFChallengeBase
{
	public int angleRequired;
	public TFBikeRotation.RotationType requiredRotationType;
	

	public override TDBitmap DGetBitmap()
	{
		// The icon bitmap comes from TFChallengeMgr, keyed by requiredRotationType.
		return UtilsMonoSceneSingleton<TFChallengeMgr>.Instance.GetRotationBitmap( requiredRotationType );
	}

	public override GameObject CreateHelpIcon()
	{

		GameObject goalIcon = Instantiate(Resources.Load( "GoalIcons/Rotation" ) ) as GameObject;
		CCText textBox = goalIcon.GetComponentInChildren<CCText>();
		textBox.Text = angleRequired.ToString();


		TDQStretch s = goalIcon.GetComponent<TDQStretch>();
		s.Bitmap = DGetBitmap();

		return goalIcon;
	}

	public override FEHUDPopUps.PopUpDef GetPopUpDef()
	{
		FEHUDPopUps.PopUpDef popUpDef = new FEHUDPopUps.PopUpDef();
		popUpDef.id = helpID;
		popUpDef.text = string.Format(Language.Get(helpID), angleRequired);

		// Building the popup therefore also puts the game into a waiting state for a swipe in this
		// direction.
		UtilsMonoSceneSingleton<TFGameMgr>.Instance.SetWaitingForRotationSwipe( this.requiredRotationType );
		return popUpDef;
	}

	
	void Awake()
	{
		// Any configured helpID is overwritten below; this only logs that it was discarded.
		if (helpID != null && helpID.Length != 0)
		{
			Debug.LogError("Ignoring HelpID " + helpID +  " and replacing with default due to new tutorial help.");
		}

		string multi = string.Empty;

		// Because of Abs, both 720 and -720 select the multi-rotation help text.
		if (Mathf.Abs(angleRequired) > 360)
		{
			multi = "Multi";
		}


		if (requiredRotationType == TFBikeRotation.RotationType.forward)
		{
			helpID = "CoachL_" + multi + "RotateFwd2";
		}
		else
		{
			helpID = "Coach_" + multi + "RotateBack2";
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
		// A TFLevelDefinition on the same object marks this as a level challenge before
		// subscribing, because that flag decides whether update events are heard.
		if (!isLevelChallenge)
		{
			TFLevelDefinition levelDefinition = gameObject.GetComponent<TFLevelDefinition>();
			
			if (levelDefinition)
			{
				isLevelChallenge = true;
			}
		}

		if (isLevelChallenge)
		{
			TFBikeRotation.RotationUpdateEvent += RotationFinished;
		}

		TFBikeRotation.RotationFinishedEvent += RotationFinished;
		TFGameMgr.ResetLevelEvent += Reset;
	}
	
	private void OnDisable()
	{
		// Unsubscribes under the same flag, so isLevelChallenge must not change while the
		// component is enabled.
		if (isLevelChallenge)
		{
			TFBikeRotation.RotationUpdateEvent -= RotationFinished;
		}
		TFBikeRotation.RotationFinishedEvent -= RotationFinished;
		TFGameMgr.ResetLevelEvent -= Reset;
	}
	
	void RotationFinished( int angle, TFBikeRotation.RotationType rotationType )
	{
		if (challengeCompleted)
		{
			return;
		}

		// The tolerance is a fixed 100 degrees whatever the target: 360 required accepts 260 and
		// up, and 180 accepts 80 and up.
		float diff = 100;

		if (angle >= this.angleRequired - diff)
		{
			if (requiredRotationType == TFBikeRotation.RotationType.none || requiredRotationType == rotationType)
			{
				ChallengeCompleted();
			}
		}
	}

	void Reset()
	{
		ResetLevelChallenge();
	}

	public override string GetString()
	{
		string goalText;

		if ( requiredRotationType == TFBikeRotation.RotationType.forward)
		{
			goalText = string.Format(Language.Get("Challenge_Rotation_Forward"), angleRequired);
		}
		else if (requiredRotationType == TFBikeRotation.RotationType.backward)
		{
			goalText = string.Format(Language.Get("Challenge_Rotation_Backward"), angleRequired);
		}
		else
		{
			goalText = string.Format(Language.Get("Challenge_Rotation_Any"), angleRequired);
		}
		
		return goalText;
	}
	
	public override TFStunts.StuntDef RequiredStunt()
	{
		return new TFStunts.StuntDef( requiredRotationType );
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

	public override void ResetEndlessChallenge()
	{
		SetIncomplete();
	}
}

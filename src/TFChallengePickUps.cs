/*
 * Counts collected pickups of a configured colour toward a target and completes the challenge when
 * the count reaches it. PickupCollected increments progress and refreshes the help-icon counter.
 * For goals that are neither level challenges nor limited to one jump, it also saves the count
 * under a TDPlayerPrefs key that UpdateProgress reads back. BikeLeftRamp zeroes progress for
 * one-jump goals, and Reset zeroes it for level challenges. With pickupsToCollect at zero the goal
 * is reversed: JumpCompleted completes it on a landed jump that scored no pickup value while the
 * level has pickups.
 */
using UnityEngine;

public class TFChallengePickUps : TFChallengeBase
{
	public int pickupsToCollect;
	public bool toBeCollectedInOneJump;
	public TFPickuUp.PickUpType pickupType;

	/// <summary>
	/// Pickups counted so far; it can exceed pickupsToCollect, and GetLeft clamps the difference.
	/// </summary>
	int progress = 0;
	/// <summary>
	/// Counter label inside the help icon; it is set only by CreateHelpIcon, so UpdateText does
	/// nothing until an icon exists.
	/// </summary>
	CCText textCounter;

	public override GameObject CreateHelpIcon()
	{
		
		GameObject goalIcon = Instantiate(Resources.Load( "GoalIcons/PickUps" ) ) as GameObject;
		textCounter = goalIcon.GetComponentInChildren<CCText>();

		TDQStretch s = goalIcon.GetComponent<TDQStretch>();
		s.Color = TFPickuUp.GetPickupColour( pickupType );

		// Fills the label right away so the new icon shows the remaining count, e.g. "X3" when 3
		// are left.
		UpdateText();
		
		return goalIcon;
	}

	public override FEHUDPopUps.PopUpDef GetPopUpDef()
	{
		
		// SetHelpText returns early while no TFPowerUpManager exists, so helpID is chosen again
		// here in case Awake and OnEnable ran too early.
		SetHelpText();
		
		FEHUDPopUps.PopUpDef popUpDef = new FEHUDPopUps.PopUpDef();
		popUpDef.id = helpID;
		// The localized help text receives the remaining count first and the total second.
		popUpDef.text = string.Format( Language.Get(helpID), GetLeft(), pickupsToCollect);
		
		return popUpDef;
	}

	void Awake()
	{
		// A configured Max is replaced with Red, so after Awake the goal names Red rather than any
		// colour.
		if (pickupType == TFPickuUp.PickUpType.Max)
		{
			pickupType = TFPickuUp.PickUpType.Red;
		}

		SetHelpText();
	}

	void SetHelpText()
	{
		// Fills in helpID only when none is configured. The key depends on whether the magnet
		// power-up is locked, and the choice is put off while no TFPowerUpManager exists in the
		// scene.
		if (helpID == null || helpID.Length == 0)
		{
			if (!UtilsMonoSceneSingleton<TFPowerUpManager>.Exists())
			{
				return;
			}

			if (UtilsMonoSceneSingleton<TFPowerUpManager>.Instance.GetIsPowerUpLocked(TFPowerUpBase.powerUpType.magnet))
			{
				helpID =  "Coach_Pickups_No_Magnet";
			}
			else
			{
				helpID = "Coach_Pickups";
			}

		}
	}

	
	private void Start()
	{
		GetChallengeInfo();
	}

	public override void UpdateProgress()
	{
		// Level challenges keep progress only in memory; other challenges resume from the saved
		// count.
		if (!isLevelChallenge)
		{
			progress = TDPlayerPrefs.GetInt(GetKey("PickUps"), 0);
		}
	}

	
	private void OnEnable()
	{
		TFPickuUp.PickupCollectedEvent += PickupCollected;
		TFJumpStats.JumpCompletedEvent += JumpCompleted;
		TFBikeJump.BikeLeftRampEvent += BikeLeftRamp;
		TFGameMgr.ResetLevelEvent += Reset;

		SetHelpText();
	}
	
	private void OnDisable()
	{
		TFPickuUp.PickupCollectedEvent -= PickupCollected;
		TFJumpStats.JumpCompletedEvent -= JumpCompleted;
		TFBikeJump.BikeLeftRampEvent -= BikeLeftRamp;
		TFGameMgr.ResetLevelEvent -= Reset;
	}

	int GetLeft()
	{
		// Example: 5 to collect with 7 collected gives -2, which is clamped to 0.
		int left = pickupsToCollect - progress;

		if (left < 0)
		{
			left = 0;
		}

		return left;
	}

	void UpdateText()
	{
		if (textCounter)
		{
			int left = GetLeft();

			// With nothing left the label is blanked instead of showing "X0".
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

	void PickupCollected( TFPickuUp.PickUpType pickUpTypeCollected )
	{
		// A zero target is handled by JumpCompleted, so pickups are not counted.
		if (pickupsToCollect == 0)
		{
			return;
		}

		if (pickupType == TFPickuUp.PickUpType.Max ||
		    pickupType == pickUpTypeCollected)
		{
			progress++;
			UpdateText();
			
			// One-jump counts are not saved because they restart each time the bike leaves a ramp.
			if (!toBeCollectedInOneJump && !isLevelChallenge)
			{
				TDPlayerPrefs.SetInt(GetKey("PickUps"), progress);
			}
			
			if (progress >= pickupsToCollect)
			{
				ChallengeCompleted();
			}
		}
	}

	void JumpCompleted( bool jumpLanded, float actualLandingMultiplier, float distanceJumped, float totalScore, float pickupsValue, float topHeight, float distanceInverted )
	{
		// Applies only to zero-target goals: the jump must have scored no pickup value, the level
		// must contain at least one pickup to avoid, and the jump must have landed.
		if (pickupsToCollect == 0 && pickupsValue == 0)
		{
			if (UtilsMonoSingleton<TFPickupMgr>.Instance.GetNumPickUps() > 0)
			{
				if (jumpLanded)
				{
					ChallengeCompleted();
				}
			}
		}

	}

	void BikeLeftRamp()
	{
		if (toBeCollectedInOneJump)
		{
			progress = 0;
		}
	}

	void Reset()
	{
		// Only level challenges restart their count here; saved lifetime counts survive a level
		// reset.
		if (isLevelChallenge)
		{
			progress = 0;
			UpdateText();
		}
		ResetLevelChallenge();
	}

	
	public override string GetString()
	{
		string goalText;
		
		// The text depends on whether the type is a wildcard and whether the count is zero, one or
		// more; the plural pickup name is used for zero and for many.
		if (pickupType == TFPickuUp.PickUpType.Max)
		{
			if (pickupsToCollect == 0)
			{
				goalText = Language.Get("Challenge_PickUp_None_Any_Type");
			}
			else if (pickupsToCollect == 1)
			{
				goalText = Language.Get("Challenge_PickUp_One_Any_Type");
			}
			else
			{
				goalText = string.Format(Language.Get("Challenge_PickUp_Many_Any_Type"), pickupsToCollect);
			}
		}
		else
		{
			if (pickupsToCollect == 0)
			{
				goalText = string.Format(Language.Get("Challenge_PickUp_None_Specific_Type"), TFPickuUp.GetPickupString(pickupType, true));
			}
			else if (pickupsToCollect == 1)
			{
				goalText = string.Format(Language.Get("Challenge_PickUp_One_Specific_Type"), TFPickuUp.GetPickupString(pickupType, false));
			}
			else
			{
				goalText = string.Format(Language.Get("Challenge_PickUp_Many_Specific_Type"), pickupsToCollect, TFPickuUp.GetPickupString(pickupType, true));
			}
		}
		
		return goalText;
	}
	
	public override bool GetProgress(out float amount, out float total)
	{
		total = pickupsToCollect;
		
		if (challengeCompleted)
		{
			amount = pickupsToCollect;
		}
		else
		{
			amount = progress;
		}
		return true;
	}

}

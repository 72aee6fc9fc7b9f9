/*
 * Tracks whether two configured stunts are both performed within a single jump, and completes the
 * challenge when they are. StuntPerformed fills one slot per matching stunt event.
 * BikeLeftRampEvent clears both slots each time the bike leaves a ramp, so matches never carry
 * over from one jump to the next. Reset clears the slots and resets the level challenge. A slot
 * set to Stunts.max accepts any stunt.
 */
using UnityEngine;

public class TFChallengePerformStuntComboInJump : TFChallengeBase
{
	public TFStunts.Stunts stunt1;
	public TFStunts.Stunts stunt2;

	public bool stage2OnStunt1;
	public bool stage2OnStunt2;

	public bool performInOrder;

	/// <summary>
	/// Per-jump match flags for the two slots; cleared by BikeLeftRampEvent and Reset.
	/// </summary>
	bool stunt1Performed;
	bool stunt2Performed;


	private void Start()
	{
		GetChallengeInfo();
	}
	
	private void Update()
	{
		
	}
	
	private void OnEnable()
	{
		TFStunts.StuntPerformedEvent += StuntPerformed;
		TFBikeJump.BikeLeftRampEvent += BikeLeftRampEvent;
		TFGameMgr.ResetLevelEvent += Reset;
	}

	private void OnDisable()
	{
		TFStunts.StuntPerformedEvent -= StuntPerformed;
		TFBikeJump.BikeLeftRampEvent -= BikeLeftRampEvent;
		TFGameMgr.ResetLevelEvent -= Reset;
	}

	void StuntPerformed( TFStunts.Stunts stunt, bool stage2 )
	{
		// found stops one stunt event from filling both slots, so a single stunt that matches both
		// stunt1 and stunt2 cannot complete the combo by itself.
		bool found = false;

		if (!stunt1Performed)
		{
			if ((stunt1 == stunt && stage2OnStunt1 == stage2) || stunt1 == TFStunts.Stunts.max)
			{
				stunt1Performed = true;
				found = true;
			}
		}

		if (!found && !stunt2Performed)
		{
			// With performInOrder set, slot 2 can only be filled after slot 1. For example, stunt2
			// followed by stunt1 fills only slot 1, and stunt2 must then be performed again.
			if (!performInOrder || stunt1Performed)
			{

				if ((stunt2 == stunt && stage2OnStunt2 == stage2) || stunt2 == TFStunts.Stunts.max)
				{
					stunt2Performed = true;
				}
			}
		}

		if (stunt1Performed && stunt2Performed)
		{
			ChallengeCompleted();
		}
	}

	void BikeLeftRampEvent()
	{
		stunt1Performed = false;
		stunt2Performed = false;
	}

	void Reset()
	{
		stunt1Performed = false;
		stunt2Performed = false;
		ResetLevelChallenge();
	}

	
	public override string GetString()
	{
		string goalText;
		
		// Picks one of four texts depending on which slots are wildcards; when exactly one slot is
		// max, only the other stunt's name is formatted in.
		if (stunt1 == TFStunts.Stunts.max && stunt2 == TFStunts.Stunts.max)
		{
			goalText = Language.Get("Challange_Stunt_Combo_Any_Any");
		}
		else if (stunt1 == TFStunts.Stunts.max)
		{
			goalText = string.Format(Language.Get("Challange_Stunt_Combo_Specific_Any"), TFStunts.GetStuntString(stunt2, stage2OnStunt2));
		}
		else if (stunt2 == TFStunts.Stunts.max)
		{
			goalText = string.Format(Language.Get("Challange_Stunt_Combo_Specific_Any"), TFStunts.GetStuntString(stunt1, stage2OnStunt1));
		}
		else
		{
			goalText = string.Format(Language.Get("Challange_Stunt_Combo_Specific_Specific"), TFStunts.GetStuntString(stunt1, stage2OnStunt1), TFStunts.GetStuntString(stunt2, stage2OnStunt2));
		}
		
		return goalText;
	}
	
	/// <summary>
	/// Progress is all-or-nothing: 1 of 1 once completed, otherwise 0 of 1.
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
		return false;
	}
}

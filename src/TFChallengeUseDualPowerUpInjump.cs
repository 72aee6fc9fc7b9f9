/*
 * Completes when two configured power-ups are both used within one run; a slot set to max accepts
 * any power-up. PowerUpUsed fills at most one slot per event. StartRunEvent clears both flags at
 * the start of each run, and Reset clears them and resets the level challenge.
 */
using UnityEngine;

public class TFChallengeUseDualPowerUpInJump : TFChallengeBase
{
	public TFPowerUpBase.powerUpType powerUp1;
	public TFPowerUpBase.powerUpType powerUp2;

	bool powerUp1Used;
	bool powerUp2Used;

	private void Start()
	{
		GetChallengeInfo();
	}
	
	private void Update()
	{
		
	}
	
	
	private void OnEnable()
	{
		TFPowerUpManager.PowerUpUsedEvent += PowerUpUsed;
		TFGameMgr.StartRunEvent += BikeLeftRampEvent;
		TFGameMgr.ResetLevelEvent += Reset;
	}
	
	private void OnDisable()
	{
		TFPowerUpManager.PowerUpUsedEvent -= PowerUpUsed;
		TFGameMgr.StartRunEvent -= BikeLeftRampEvent;
		TFGameMgr.ResetLevelEvent -= Reset;
	}

	void PowerUpUsed( TFPowerUpBase.powerUpType powerUpUsed )
	{
		// Exact matches are tried before wildcards. For example, with powerUp1 = max and powerUp2
		// = magnet, a magnet use fills slot 2 and leaves slot 1 free for any other power-up.
		if (!powerUp1Used && powerUpUsed == this.powerUp1)
		{
			powerUp1Used = true;
		}
		else if (!powerUp2Used && powerUpUsed == this.powerUp2)
		{
			powerUp2Used = true;
		}
		else if (!powerUp1Used && this.powerUp1 == TFPowerUpBase.powerUpType.max)
		{
			powerUp1Used = true;
		}
		else if (!powerUp2Used && this.powerUp2 == TFPowerUpBase.powerUpType.max)
		{
			powerUp2Used = true;
		}


		
		if (powerUp1Used && powerUp2Used)
		{
			ChallengeCompleted();
		}
	}

	/// <summary>
	/// Subscribed to StartRunEvent, so the flags clear once per run rather than on each ramp
	/// departure.
	/// </summary>
	void BikeLeftRampEvent()
	{
		powerUp1Used = false;
		powerUp2Used = false;
	}

	void Reset()
	{
		powerUp1Used = false;
		powerUp2Used = false;
		ResetLevelChallenge();
	}

	public override string GetString()
	{
		string goalText;
		
		// When one slot is a wildcard, only the other power-up's name is formatted into the shared
		// Specific_Any text.
		if (powerUp1 == TFPowerUpBase.powerUpType.max && powerUp2 == TFPowerUpBase.powerUpType.max)
		{
			goalText = Language.Get("Challenge_Powerup_Dual_Any_Any");
		}
		else if (powerUp1 == TFPowerUpBase.powerUpType.max)
		{
			goalText = string.Format(Language.Get("Challenge_Powerup_Dual_Specific_Any"), TFPowerUpBase.GetPowerUpString(powerUp2));
		}
		else if (powerUp2 == TFPowerUpBase.powerUpType.max)
		{
			goalText = string.Format(Language.Get("Challenge_Powerup_Dual_Specific_Any"), TFPowerUpBase.GetPowerUpString(powerUp1));
		}
		else
		{
			goalText = string.Format(Language.Get("Challenge_Powerup_Dual_Specific_Specific"), TFPowerUpBase.GetPowerUpString(powerUp1), TFPowerUpBase.GetPowerUpString(powerUp2));
		}
		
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

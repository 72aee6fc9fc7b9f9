/*
 * Counts uses of a configured power-up, or of any power-up when powerUp is max, and completes at
 * numberRequired. Non-level challenges save each new count under a TDPlayerPrefs key and restore
 * it in UpdateProgress. Level challenges keep the count in memory and zero it on a level reset.
 */
using UnityEngine;

public class TFChallengeUsePowerUp : TFChallengeBase
{
	public int numberRequired;
	public TFPowerUpBase.powerUpType powerUp;
	int progress = 0;

	private void Start()
	{
		GetChallengeInfo();
	}

	public override void UpdateProgress()
	{
		if (!isLevelChallenge)
		{
			progress = TDPlayerPrefs.GetInt(GetKey("PowerUp"), 0);
		}
	}
	
	
	private void OnEnable()
	{
		TFPowerUpManager.PowerUpUsedEvent += PowerUpUsed;
		TFGameMgr.ResetLevelEvent += Reset;
	}
	
	private void OnDisable()
	{
		TFPowerUpManager.PowerUpUsedEvent -= PowerUpUsed;
		TFGameMgr.ResetLevelEvent -= Reset;
	}
	
	void PowerUpUsed( TFPowerUpBase.powerUpType powerUpUsed )
	{
		if (powerUp == TFPowerUpBase.powerUpType.max ||
		    powerUp == powerUpUsed)
		{
			// Counting continues after completion, so the saved count can exceed numberRequired.
			progress++;

			if (!isLevelChallenge)
			{
				TDPlayerPrefs.SetInt(GetKey("PowerUp"), progress);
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
		}
		ResetLevelChallenge();
	}

	
	public override string GetString()
	{
		string goalText;
		
		if (powerUp == TFPowerUpBase.powerUpType.max)
		{
			// The singular texts are used only for a count of exactly one; zero uses the
			// multiple-count text.
			if (numberRequired == 1)
			{
				goalText = Language.Get("Challenge_Power_Any_Once");
			}
			else
			{
				goalText = string.Format(Language.Get("Challenge_Power_Any_Multiple"), numberRequired);
			}
		}
		else
		{
			if (numberRequired == 1)
			{
				goalText = string.Format(Language.Get("Challenge_Power_Specific_Once"), TFPowerUpBase.GetPowerUpString(powerUp));
			}
			else
			{
				goalText = string.Format(Language.Get("Challenge_Power_Specific_Multiple"), TFPowerUpBase.GetPowerUpString(powerUp), numberRequired);
			}
		}
		
		return goalText;
	}
	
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

		// Returns true only when more than one use is required, e.g. for 3 but not for 1.
		if (numberRequired > 1)
		{
			return true;
		}
		else
		{
			return false;
		}
	}

}

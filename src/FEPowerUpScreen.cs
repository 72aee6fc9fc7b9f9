using UnityEngine;

/// <summary>
/// The power-up selection screen ("PowerUpSelect"): its pick buttons (FESendMessageOnRelease to
/// OnPick...) equip a power-up for the next run, buying one when none is owned; its play button
/// goes on to the run.
/// </summary>
public class FEPowerUpScreen : MonoBehaviour
{
	/// <summary>
	/// The screen is shown whenever the power-up catalogue holds a power-up to pick; locked ones
	/// are shown too (TFGameMgr's restart after a finished run can only go on through it).
	/// </summary>
	public static bool UsePowerUps()
	{
		TFPowerUpManager manager = UtilsMonoSceneSingleton<TFPowerUpManager>.Instance;
		foreach (TFPowerUpManager.PowerUpDefinition powerUp in manager.powerUps)
		{
			if (powerUp != null && powerUp.type != TFPowerUpBase.powerUpType.max)
			{
				return true;
			}
		}
		return false;
	}

	void OnPickMagnet(UIUser user)
	{
		Pick(TFPowerUpBase.powerUpType.magnet);
	}

	void OnPickSlowMo(UIUser user)
	{
		Pick(TFPowerUpBase.powerUpType.slowmo);
	}

	void OnPickRocket(UIUser user)
	{
		Pick(TFPowerUpBase.powerUpType.rocket);
	}

	void OnPickStabilize(UIUser user)
	{
		Pick(TFPowerUpBase.powerUpType.stabalize);
	}

	/// <summary>
	/// One short of coins is refused as the info bar refuses a spend (the not-enough-coins offer).
	/// </summary>
	void Pick(TFPowerUpBase.powerUpType powerUp)
	{
		TFPowerUpManager manager = UtilsMonoSceneSingleton<TFPowerUpManager>.Instance;
		if (UtilsMonoSceneSingleton<FEInfoBar>.Instance.CanWeAfford(manager.GetCost(powerUp), "NC"))
		{
			manager.EquipPowerUp(powerUp);
		}
	}

	/// <summary>
	/// A restart in the level completes; from the front end the level loads.
	/// </summary>
	void OnPlay(UIUser user)
	{
		if (UtilsMonoSceneSingleton<TFGameMgr>.Exists() && UtilsMonoSceneSingleton<TFGameMgr>.Instance.GetState() == TFGameMgr.GameState.restartPowerUpSelect)
		{
			UtilsMonoSceneSingleton<TFGameMgr>.Instance.CompleteRestart();
		}
		else
		{
			UtilsMonoSingleton<UtilsHistory>.Instance.GoTo("Loading", 0.0f, 0.5f);
		}
	}
}

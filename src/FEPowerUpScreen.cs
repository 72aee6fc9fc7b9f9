using UnityEngine;

/// <summary>
/// The power-up selection screen ("PowerUpSelect").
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
}

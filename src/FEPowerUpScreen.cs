using UnityEngine;

/// <summary>
/// The power-up selection screen ("PowerUpSelect").
/// </summary>
public class FEPowerUpScreen : MonoBehaviour
{
	/// <summary>
	/// The screen is only worth showing when at least one power-up is unlocked.
	/// </summary>
	public static bool UsePowerUps()
	{
		TFPowerUpManager manager = UtilsMonoSceneSingleton<TFPowerUpManager>.Instance;
		foreach (TFPowerUpManager.PowerUpDefinition powerUp in manager.powerUps)
		{
			if (powerUp != null && !manager.GetIsPowerUpLocked(powerUp.type))
			{
				return true;
			}
		}
		return false;
	}
}

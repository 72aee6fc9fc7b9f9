using UnityEngine;

/// <summary>
/// Stabilize: one press in a jump sets the bike rotation's stabalize mode, which keeps the bike
/// flat by damping its spin until it is still. It can be used once a run; the owned count is
/// charged when it is used.
/// </summary>
public class TFPowerUpStabilize : TFPowerUpBase
{
	private TFBikeRotation bikeRotation;
	private bool used = false;

	public override TFPowerUpBase.powerUpType GetPowerUpType() { return TFPowerUpBase.powerUpType.stabalize; }

	void Start()
	{
		bikeRotation = GetComponent<TFBikeRotation>();
		Reset();
	}

	public override void Reset()
	{
		used = false;
	}

	public override void PowerUpBtnPressed()
	{
		if (!CanBeUsed())
			return;

		TFPowerUpManager.Instance.UsePowerUp(TFPowerUpBase.powerUpType.stabalize);
		used = true;
		bikeRotation.stabalize = true;
	}

	public override void PowerUpBtnReleased() { }

	public override bool IsOneShotOnly() { return true; }
	public override btnAvailability GetAvailability() { return btnAvailability.fromJump; }

	public override void RiderCrashed()
	{
		Stop();
	}

	public override void Stop()
	{
		if (bikeRotation != null)
		{
			bikeRotation.stabalize = false;
		}
	}

	// Done once used and the bike has steadied.
	public override bool PowerUpExpired()
	{
		return used && (bikeRotation == null || !bikeRotation.stabalize);
	}

	public override bool CanBeUsed()
	{
		return !used && bikeRotation != null;
	}
}

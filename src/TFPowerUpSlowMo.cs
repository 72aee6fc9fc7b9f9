using UnityEngine;

/// <summary>
/// Slow motion: while the button is held in a jump, time runs at slowTimeScale, using up a tank of
/// slowMoTime seconds (of real time). Releasing, crashing or an empty tank brings time back to
/// normal; a slow-mo pick-up refills the tank. The owned count is charged on the first use after
/// a reset.
/// </summary>
public class TFPowerUpSlowMo : TFPowerUpBase
{
	private const float slowTimeScale = 0.3f;
	private const float slowMoTime = 3.0f;

	private float timeRemaining = slowMoTime;
	private bool slowing = false;
	private bool used = false;

	public override TFPowerUpBase.powerUpType GetPowerUpType() { return TFPowerUpBase.powerUpType.slowmo; }

	void Start()
	{
		Reset();
	}

	void Update()
	{
		if (!slowing || Time.timeScale <= 0.0f)
			return;

		timeRemaining -= Time.deltaTime / Time.timeScale;
		if (timeRemaining <= 0.0f)
		{
			timeRemaining = 0.0f;
			EndSlowMo();
		}
	}

	private void StartSlowMo()
	{
		if (!used)
		{
			TFPowerUpManager.Instance.UsePowerUp(TFPowerUpBase.powerUpType.slowmo);
			used = true;
		}
		slowing = true;
		Time.timeScale = slowTimeScale;
	}

	private void EndSlowMo()
	{
		if (slowing)
		{
			slowing = false;
			Time.timeScale = 1.0f;
		}
	}

	public override void Reset()
	{
		EndSlowMo();
		used = false;
		timeRemaining = slowMoTime;
	}

	// Called on the press and every frame while held.
	public override void PowerUpBtnPressed()
	{
		if (!slowing && CanBeUsed())
		{
			StartSlowMo();
		}
	}

	public override void PowerUpBtnReleased()
	{
		EndSlowMo();
	}

	public override bool IsOneShotOnly() { return false; }
	public override btnAvailability GetAvailability() { return btnAvailability.fromJump; }

	public override void RiderCrashed()
	{
		EndSlowMo();
	}

	public override void Stop()
	{
		EndSlowMo();
	}

	public override void Activate(bool activate)
	{
		base.Activate(activate);
		if (!activate)
		{
			EndSlowMo();
		}
	}

	public override bool DisplayProgress() { return true; }

	public override float GetProgress()
	{
		return 10.0f * timeRemaining / slowMoTime;
	}

	public override bool CanBeUsed()
	{
		return timeRemaining > 0.0f;
	}

	public override void ReFuel()
	{
		timeRemaining = slowMoTime;
	}
}

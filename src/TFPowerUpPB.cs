/*
 * A personal-best power-up with no button. On Reset it reads the current level's PB revs and ramp
 * values and hands them to TFGameMgr to place markers. It skips levels whose revs value is not
 * positive.
 */
using UnityEngine;

public class TFPowerUpPB : TFPowerUpBase
{
	TFBikeJump bikeJump;

	private bool used = false;

	public override TFPowerUpBase.powerUpType GetPowerUpType() { return TFPowerUpBase.powerUpType.max; }

	void Start () {
        bikeJump = gameObject.GetComponent<TFBikeJump>();
	
        used = false;
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public override void Reset() {
		used = false;
		
		TFLevelDefinition level = TFLevelManager.Instance.CurrentLevel;
		
		float revs = level.GetPBRevs();
		float ramp = level.GetPBRamp();

		if(revs>0)
		{
			TFGameMgr.Instance.SetPBMarkers( revs, ramp );
		}
	}

	public override void PowerUpBtnPressed() { }
	public override void PowerUpBtnReleased() { }
	public override bool IsOneShotOnly() { return false; }
	public override btnAvailability GetAvailability() { return btnAvailability.none; }
	public override void RiderCrashed() { }
}

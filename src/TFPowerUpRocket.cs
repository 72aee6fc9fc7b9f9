/*
 * A rocket boost with a two-second fuel tank. A press starts a burn window of pressRocketDuration
 * seconds. While the button is held and release is false, FixedUpdate re-arms that window each
 * physics step, so thrust lasts as long as the button and fuel do. Each burning step drains fuel
 * and pushes the rigidbody forward: with pressRocketForce while held, and with the smaller
 * releaseRocketForce for the rest of the window after release. Steps with no burn refill the tank.
 * Emptying it while held sets requireRelease, which blocks firing until PowerUpBtnReleased clears
 * it.
 */
using UnityEngine;

public class TFPowerUpRocket : TFPowerUpBase
{
    private float remainingBoostTime        = 0;
	private bool buttonPressed				= false;
	private bool used 						= false;
    private float rocketFuelRemaining       = 0;

	private CarVisuals bikeVisuals;
	
	// Setup rocket fire durations
    private bool requireRelease                     = false;
	private bool requireMinFuel = false;
	
	private const float pressRocketDuration 	= 0.2f;
	private const float releaseRocketDuration 	= 1.5f;
	private const float pressRocketForce 		= 1000.0f;
	private const float releaseRocketForce 		= 500.0f;
    private const float totalRocketFuel         = 2.0f;
    
    private float refillRate                    = 30.0f;
    private bool release                  		= true;
	
	public override TFPowerUpBase.powerUpType GetPowerUpType() { return TFPowerUpBase.powerUpType.rocket; }

	// Use this for initialization
	void Start () {
        bikeVisuals = gameObject.GetComponent<CarVisuals>();

        Reset();
	}
	
	void FixedUpdate () {
		
		// Allow the Rocket Power up to be used within the following time periods
        if(remainingBoostTime > 0) {
            // In FixedUpdate, Time.deltaTime equals the fixed step. Burn time and fuel therefore
            // fall by the same amount each step, and a full tank gives 2 s of continuous burn.
            remainingBoostTime -= Time.deltaTime;
            rocketFuelRemaining -= Time.deltaTime;

            // Have to release first if we've run out of boost (overheat).
            if(remainingBoostTime <= 0 || rocketFuelRemaining <= 0) {
                TurnOffSoundAndVisuals();
                remainingBoostTime = 0;
                if(buttonPressed) {
                    requireRelease = true;
                }
            } else {
                ApplyRocketForce();
                if(TFSoundMgr.Instance.IsSoundPlaying("PowerUp_Rocket") == false) {
                    TFSoundMgr.Instance.PlaySound( "PowerUp_Rocket", transform, true );
                }
            }
        } else {
            // Refill takes refillRate seconds from empty to full. Example: 2 * 0.02 / 30 adds
            // about 0.0013 s of fuel per physics step, capped at a full tank.
            rocketFuelRemaining = Mathf.Min(totalRocketFuel, rocketFuelRemaining + totalRocketFuel * Time.fixedDeltaTime / refillRate);
        }
	
		// A held button re-arms the 0.2 s window every step, once fuel again passes the usable
		// threshold.
		if(buttonPressed && !release && CanBeUsed()) {
			release = false;
            FireRocketPress();
		}
	}
	
	void FireRocketPress() {
		// Don't use while in overheat phase
        if(requireRelease) {
            return;
        }
        	
        // The start sound and flame begin only when no burn is running. A renewal during a burn
        // just resets the window.
        if(remainingBoostTime == 0) {
            TFSoundMgr.Instance.PlaySound( "PowerUp_Rocket_Start", transform, false );
            TFSoundMgr.Instance.PlaySound( "PowerUp_Rocket", transform, true );
            bikeVisuals.EnableRocket( true );
        }
        remainingBoostTime = pressRocketDuration;

        // The manager's owned count drops once per Reset, on the first burn.
        if(used == false) {
            TFPowerUpManager.Instance.UsePowerUp( TFPowerUpBase.powerUpType.rocket );
            used = true;
        }
	}
	
	void FireRocketRelease() {
        requireRelease = false;
	}
	
	void ApplyRocketForce() {
		
		// After release, the rest of the 0.2 s window pushes at 500 instead of 1000.
		if(release == true) {
			rigidbody.AddForce (transform.forward * releaseRocketForce);
		} else {
			rigidbody.AddForce (transform.forward * pressRocketForce);
		}
	}
	
	public override void Reset () {
        used = false;
        remainingBoostTime = 0;
        requireRelease = false;
        release = true;
        buttonPressed = false;
        rocketFuelRemaining = totalRocketFuel;
	}

	public override void PowerUpBtnPressed() {		
		buttonPressed = true;
        if(CanBeUsed() == false) {
            return;
		}
        
        Debug.Log("Press");
        
        release = false;
        FireRocketPress();
	}
	
	public override void PowerUpBtnReleased() {
		
        Debug.Log("Release");
        
		buttonPressed = false;
		release = true;
		FireRocketRelease();
	}
		
	public override bool IsOneShotOnly() { return false; }
	public override btnAvailability GetAvailability() { return btnAvailability.fromRamp; }
	
	/// <summary>
	/// A crash ends the burn at once but leaves fuel and requireRelease as they are.
	/// </summary>
	public override void RiderCrashed() { 
        remainingBoostTime = 0;
        TurnOffSoundAndVisuals();
	}
	
    private void TurnOffSoundAndVisuals() {
        bikeVisuals.EnableRocket( false );
        TFSoundMgr.Instance.StopSound( "PowerUp_Rocket", true );
        TFSoundMgr.Instance.StopSound( "PowerUp_Rocket_Start", true );
    }
	
	public override bool PowerUpExpired() { return false; }
	
	public override bool DisplayProgress() { return true; }

    public override float GetProgress() {
        // The gauge runs from 0 to 10 by fuel, so 1.0 s of 2.0 gives 5. Fuel can end a burn
        // slightly below zero, and that reads as 0.
        float fuelGauge = 10.0f * rocketFuelRemaining / totalRocketFuel;
        if(fuelGauge < 0.0f) {
            return 0.0f;
        }
        return fuelGauge;
	}

    public override bool CanBeUsed() {
        // A gauge above 2.5 means more than 0.5 s of fuel; for example, 0.6 s gives 3.0. A burn in
        // progress counts as usable whatever the gauge shows.
        return remainingBoostTime > 0.0f || GetProgress() > 2.5f;
    }
	
	public override void ReFuel() {
        // A pickup refuel fills the tank only. requireRelease and any running burn stay as they
        // are.
        rocketFuelRemaining = totalRocketFuel;
	}
}

/*
 * A magnet power-up with a charge that recharges. A press with full charge opens a five-second
 * magnetic window and empties the charge. While the window runs, Update counts it down and keeps
 * the sound and the rider's magnetWaves particles going. Once the window ends, the charge refills
 * over reEquipTime seconds. Other code can poll IsMagnetic and GetRadius during the window.
 * Nothing updates before the rider has covered some distance.
 */
using UnityEngine;


public class TFPowerUpMagnet : TFPowerUpBase 
{
	private const float magneticArea = 7.0f; //meters
    private const float endlessMagnetTime = 5.0f;

	// References
	private TFBikeJump          bikeJump;

	// Runtime variables
	private float power			= 1.0f;
	private float reEquipTime	= 10.0f;
	/// <summary>
	/// The used flag makes the first window after each Reset report to TFPowerUpManager once, so
	/// the owned count drops by one however many windows follow.
	/// </summary>
	private bool used			= false;
	
	private bool soundPlaying 	= false;
	
	private float endlessMagnetTimeRemaining = 0.0f;
	
	public override TFPowerUpBase.powerUpType GetPowerUpType() { return TFPowerUpBase.powerUpType.magnet; }


	void Start () {
		GameObject renrivanLink = GameObject.Find("ScooterSteve");
		bikeJump = renrivanLink.GetComponent<TFBikeJump>();
		
        Reset();
	}
	
	// Update is called once per frame
	void Update () {
		//If the game hasn't stared, then We shouldn't allow the use of the Magnet power up
		if (bikeJump.GetCurrentDistance() <=0.0f)
		{
			return;
		}
		
        if(endlessMagnetTimeRemaining > 0.0f) {
            endlessMagnetTimeRemaining -= Time.deltaTime;
            if(endlessMagnetTimeRemaining <= 0.0f) {
                StopMagnet();
            } else {
                UseMagnet();
            }
        } else {
			// Example: with reEquipTime 10, power goes from 0 back to 1 after ten seconds; it is
			// capped at 1.
			power = Mathf.Min(power + Time.deltaTime / reEquipTime, 1.0f);
		}

        // A crash while the sound is still playing ends the window early.
        if(bikeJump.HasBikeCrashed() && soundPlaying) {
            StopMagnet();
        }
	}

    public float GetRadius()
	{
		return magneticArea;
	}
	
	public bool IsMagnetic() {
		if(endlessMagnetTimeRemaining > 0.0f) {
			return true;
		}
		return false;
	}
	
	private void UseMagnet() {
		if(used == false) {
			TFPowerUpManager.Instance.UsePowerUp( TFPowerUpBase.powerUpType.magnet );
			used = true;
		}
        if(endlessMagnetTimeRemaining > 0.0f) {
            if(soundPlaying == false) {
                TFSoundMgr.Instance.Play2DSound( "PowerUp_Magnet", 1.0f );
			    soundPlaying = true;
            }
            if(bikeJump.magnetWaves.enableEmission == false || bikeJump.magnetWaves.isPlaying == false) {
                bikeJump.magnetWaves.enableEmission = true;
                bikeJump.magnetWaves.Play(true);
            }
        }
	}
	
	private void StopMagnet() {
        TFSoundMgr.Instance.StopSound( "PowerUp_Magnet", 0.5f );
        soundPlaying = false;
        endlessMagnetTimeRemaining = 0.0f;
        bikeJump.magnetWaves.enableEmission = false;
        bikeJump.magnetWaves.Stop(true);
	}
	
	public override void Reset() {
		power = 1.0f;
        used = false;
		soundPlaying = false;
        endlessMagnetTimeRemaining = 0.0f;
	}
	
	public override void PowerUpBtnPressed() {
        // CanBeUsed alone would pass during a window. The extra check means a new window needs no
        // window running and the charge back at 1.
        if (CanBeUsed() && endlessMagnetTimeRemaining <= 0.0f) {
    		endlessMagnetTimeRemaining	= endlessMagnetTime;
            power = 0.0f;
        }
	}
	
	public override void PowerUpBtnReleased() { }
	
	public override bool IsOneShotOnly() { return false; }
	
	public override btnAvailability GetAvailability() { return btnAvailability.fromRamp; }

    public override bool CanBeUsed() {
        return endlessMagnetTimeRemaining > 0.0f || power >= 1.0f;
    }

	public override bool DisplayProgress() { return true; }

    public override float GetProgress() {
        if(endlessMagnetTimeRemaining > 0.0f) {
            // The gauge runs from 0 to 10. During a window it shows time left, so 2.5 s of 5 gives
            // 5. Otherwise it shows charge, so a power of 0.3 gives 3.
            return (10.0f * endlessMagnetTimeRemaining / endlessMagnetTime);
        }
		return 10.0f * power;
	}

	public override void RiderCrashed() { }
	
	public override void ReFuel() {
        // A pickup opens a full window at once, with no press and no change to the charge.
        endlessMagnetTimeRemaining = endlessMagnetTime;
	}
	
}

/*
 * Turns wheel spin and throttle into a simulated engine RPM each physics step, picking a gear and
 * easing toward a target RPM. It then gives the current bike's engine sound a matching pitch and
 * volume through the sound manager. It also folds the four wheels' skid values into a smoothed
 * skid level. StartBikeEngine and StopBikeEngine start and stop the sounds and the engineOn flag
 * that gates all of this; while the engine is off, every surface emitter is stopped instead.
 */
using UnityEngine;

/// <summary>
/// This script sets the pitch of audiosources to RPMs of the car or bike
/// </summary>
public class TFBikeEngineSoundsAndSkids : MonoBehaviour {	

	private CarVisuals carVisuals;
	private CarControl carControl;
	private int currentGear;
	private int lastGear;
	private float engineDamp;
	private float engineRPM;
	private float skidValue;
	private bool engineOn = false;
	
	public ParticleSystem genericEmitter;
	public ParticleSystem dirtAndGrassEmitter;
	public ParticleSystem dirtEmitter;
	public ParticleSystem sandEmitter;
	public ParticleSystem snowEmitter;
	public ParticleSystem skidEmitter;
	public WheelCollider backWheelCol;
	
	public float transmissionRatio = 13.6f;
	private float engineGearUpSpeed = 17f;
	private float engineGearDownSpeed = 25f;
	public float engineIdleRPM = 100f;
	public float engineGearDownRPM = 5400f;
	public float engineGearUpRPM = 7600f;
	public float engineMaxRPM = 4000f;
	public int gearCount = 6;
	public float engineMotorRPMRatio = 0.2f;
	public float engineAudioIdleVolume = 1f; 
	public float engineAudioMaxVolume = 1f;
		
	public float skidMin = 0.2f;
	public float skidMax = 0.6f;
	public float skidMaxVolume = 0.8f;
	public float skidMinPitch = 1f;
	public float skidMaxPitch = 0.9f;	

	// Use this for initialization
	void Start () {
		carVisuals = GetComponent<CarVisuals>();
		carControl = GetComponent<CarControl>();
		engineDamp = engineGearUpSpeed;
		Reset();
	}
	
	// Update is called once per frame
	void FixedUpdate () {
		if(engineOn) {
			// Weights the front pair by 1 − motorBalance and the rear pair by motorBalance, then
			// halves the sum to get a per-wheel average.
			float wheelSpin = ((carVisuals.spinRateFL + carVisuals.spinRateFR)*(1.0f - carControl.motorBalance) + 
				(carVisuals.spinRateRL + carVisuals.spinRateRR)*carControl.motorBalance)/2f;
			// Treats spin rate as radians per second: × 57.29578 gives degrees per second, and ÷ 6
			// turns that into revolutions per minute.
			float wheelRPM = wheelSpin * 57.29578f / 6f;
			wheelRPM *= transmissionRatio;
			float targetRPM;
		
			if(Mathf.Abs(wheelSpin) < 1f) {
				currentGear = 0;
				targetRPM = engineIdleRPM + Mathf.Abs(wheelRPM);
			} else if(wheelRPM >= 0f) {
				float minRPMUp = engineGearUpRPM - engineIdleRPM;
				
				if(wheelRPM < minRPMUp) { //we assume no higher gear shifts in this situation
					currentGear = 1;
					targetRPM = wheelRPM + engineIdleRPM;
				} else { // normal situation, we are driving forward
					float gearSpan = engineGearUpRPM - engineGearDownRPM;		
					// Gear 2 starts once wheel RPM passes gear-up RPM minus idle, then the gear
					// rises by one per span. With the defaults of 7500 and 2200, wheel RPM 10000
					// gives gear 2 + 2500/2200 → 3 and a target of Repeat(2500, 2200) + 5400 =
					// 5700, which is later clamped to the 4000 maximum.
					currentGear = (int) (2 + (wheelRPM - minRPMUp) / gearSpan);
					
					if(currentGear > gearCount) {
						currentGear = gearCount;
						// Past the top gear, the target keeps rising linearly instead of wrapping
						// within a span.
						targetRPM = wheelRPM - minRPMUp - (gearCount - 2)*gearSpan + engineGearDownRPM;
					} else {
						targetRPM = Mathf.Repeat(wheelRPM - minRPMUp, gearSpan) + engineGearDownRPM;
					}			
				}
			} else { // reverse driving
				currentGear = -1;
				targetRPM = Mathf.Abs(wheelRPM) + engineIdleRPM;
			}
		
			targetRPM = Mathf.Clamp(targetRPM, 10f, engineMaxRPM);
		
			if(currentGear != lastGear) {
				// After an upshift, RPM eases toward the target at 17 per second; after a
				// downshift it eases faster, at 25.
				engineDamp = currentGear > lastGear ? engineGearUpSpeed : engineGearDownSpeed;
				lastGear = currentGear;
			}
		
			// Keeps 80% of the last RPM and adds 20% of throttle × max RPM (800 at full throttle
			// with the defaults) before easing toward the target.
			engineRPM *= 1f - engineMotorRPMRatio;
		
			float motorRPM = carControl.getMotor() * engineMaxRPM;				
			motorRPM *= engineMotorRPMRatio;
		
			engineRPM += motorRPM;
		
			engineRPM = Mathf.Lerp(engineRPM, targetRPM, engineDamp * Time.deltaTime);
			
			TFBikeDefinition bikeDefinition = UtilsMonoSceneSingleton<TFBikeManager>.Instance.CurrentBike;
			if (bikeDefinition != null) {
				// Runs from 0 at idle RPM to 1 at max RPM and sets both the pitch, between the
				// bike's own limits, and the volume.
				float pitchValue = Mathf.InverseLerp(engineIdleRPM,engineMaxRPM,engineRPM);
				float pitch = Mathf.Lerp(bikeDefinition.GetIdlePitch(), bikeDefinition.GetMaxPitch(),pitchValue);
				float volume = Mathf.Lerp(engineAudioIdleVolume, engineAudioMaxVolume, pitchValue);
				UtilsMonoSceneSingleton<TFSoundMgr>.Instance.UpdateEngineSound(bikeDefinition.GetEngineSound(), gameObject.transform, volume, pitch, engineOn, pitchValue);
			}
			
			// Skids.
			float rearSkid = 0f;
			float frontSkid = 0f;
			
			int wheelsNearGround = 0;
						
			// Non-negative skid values add to rearSkid. Negative ones add their magnitude to
			// frontSkid and are counted, and that sum is averaged when more than one is counted.
			if(carVisuals.skidValueFL >= 0f)	{
				rearSkid += carVisuals.skidValueFL;
			}
			else { 
				frontSkid -= carVisuals.skidValueFL;
				wheelsNearGround ++;
			}
		
			if(carVisuals.skidValueFR >= 0f) {
				rearSkid += carVisuals.skidValueFR; 
			}
			else { 
				frontSkid -= carVisuals.skidValueFR;
				wheelsNearGround ++;
			}		
		
			if(carVisuals.skidValueRL >= 0f) { 
				rearSkid += carVisuals.skidValueRL;
			}
			else { 
				frontSkid -= carVisuals.skidValueRL;
				wheelsNearGround ++;
			}	
		
			if(carVisuals.skidValueRR >= 0f) {
				rearSkid += carVisuals.skidValueRR;
			}
			else { 
				frontSkid -= carVisuals.skidValueRR;
				wheelsNearGround ++;
			}
		
			if(wheelsNearGround > 1) {
				frontSkid /= wheelsNearGround;
			}	
			
			skidValue = Mathf.Lerp(skidValue, rearSkid, 40f * Time.deltaTime);
			// The smoothed skid maps to 0..1 between skidMin and skidMax, and skid pitch and
			// volume are derived from that value.
			float skidRate = Mathf.InverseLerp(skidMin, skidMax, skidValue);
			float skidPitch = Mathf.Lerp(skidMinPitch, skidMaxPitch, skidRate);
			float skidVolume = Mathf.Lerp(0f, skidMaxVolume, skidRate);
		} else {
			DisableAllEmiters();
		}	
	}
		
	public void StartBikeEngine() {
		/// <summary>
		/// Start the engine sound as well as the tyre squeal at the same time 
		/// </summary>		
		UtilsMonoSceneSingleton<TFSoundMgr>.Instance.RestoreBikeSounds();	// If faded out in areas then restore.		
		UtilsMonoSceneSingleton<TFSoundMgr>.Instance.StartEngineSound(UtilsMonoSceneSingleton<TFBikeManager>.Instance.CurrentBike.GetEngineSound(),this.gameObject.transform);
		UtilsMonoSceneSingleton<TFSoundMgr>.Instance.StartTyreSound("TireSqueal",this.gameObject.transform);
		engineOn = true;
	}
	
	public void StopBikeEngine() {
		/// <summary>
		/// Stop the engine sound as well as the tyre squeal at the same time 
		/// </summary>				
		UtilsMonoSceneSingleton<TFSoundMgr>.Instance.StopEngineSound(UtilsMonoSceneSingleton<TFBikeManager>.Instance.CurrentBike.GetEngineSound());
		UtilsMonoSceneSingleton<TFSoundMgr>.Instance.StopTyreSound("TireSqueal");
		engineOn = false;
	}
		
	/// <summary>
	/// Only clears the flag; sounds started by StartBikeEngine keep playing until StopBikeEngine
	/// runs.
	/// </summary>
	public void Reset() {
		engineOn = false;
	}
	
	private void PlayEmitter (ParticleSystem emitter) {
		// The implicit bool check skips unassigned emitters, so any surface emitter may be left
		// unset.
		if (emitter && !emitter.isPlaying) {
			emitter.enableEmission = true;
			emitter.Play(true);
		}
	}
	
	private void StopEmitter (ParticleSystem emitter) {
		// Emission is disabled only when the system was playing.
		if (emitter && emitter.isPlaying) {
			emitter.Stop(true);
			emitter.enableEmission = false;			
		}
	}

	private void DisableAllEmiters() {
		StopEmitter(genericEmitter);
		StopEmitter(dirtEmitter);
		StopEmitter (sandEmitter);
		StopEmitter (snowEmitter);
		StopEmitter (skidEmitter);
		StopEmitter (dirtAndGrassEmitter);
	}
}

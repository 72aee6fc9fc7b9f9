/*
 * Drives the bike's boost and slam behaviour. On landing, raycasts from the wheels grade the
 * landing, which picks a boost time and a landing message, and FixedUpdate spends that time as a
 * constant forward force. A slam requested through ApplyDownwardsBoost adds downward force each
 * physics step until the bike is grounded or low, and BikeLanded then ends it with camera shake
 * and particles. Boost time, the pending flags and the slam flag are shared between the public
 * entry points and FixedUpdate, and Reset clears them all, including on the crash event.
 */
using UnityEngine;

public class TFBikeBoost : MonoBehaviour {	

	private enum BoostType {
		PerfectSlam,
		Perfect,
		Great,
		Normal,
		Sloppy,
		Max
	}
	/// <summary>
	/// Indexed by BoostType, so the order must match the enum; Max only sizes the arrays. Normal
	/// and Sloppy landings give no boost time.
	/// </summary>
	private float[] boostTimes = new float[(int)BoostType.Max] {3f, 2f, 1f, 0f, 0f}; // Seconds
	/// <summary>
	/// A null entry means no landing message is shown; the other entries are keys passed to
	/// Language.Get.
	/// </summary>
	private string[] boostText = new string[(int)BoostType.Max] {"Title_PerfectSlamLanding", "Title_PerfectLanding", "Title_GreatLanding", null, "Title_SloppyLanding"};

	private const float maxSlamForce = 6000f;
	private const float forwardForce = 1200f;
	private const float maxBoostTime = 4f;	// Time added to boost varies on the type of landing, but will not give model more than this amount.
	private const float challengeCompleteTimeBoost = 1.5f;
	private const float minSlamHeight = 1.5f; // Must be this height off the ground before a slam move.
	private const float maxFallingVelocity = 35f;	// If velocity is greater, slam cannot be exerted to stop model speeding up more.
	private const float maxDistance = 10f;

	private Vector3 worldUp = new Vector3 (0, 1, 0);
	
	public ParticleSystem boostParticles;
	public ParticleSystem[] bikeSpecificBoostEmitters;
	public ParticleSystem[] bikeSpecificSmokeEmitters;

	public ParticleSystem slamParticles;
	public ParticleSystem fallParticles;
	public Transform landingMessage;
	public CCText landingMessageText;

	/// <summary>
	/// Set when a forward boost is requested in the air; the landing passes it as
	/// challengeCompleted, which adds 1.5 s of boost.
	/// </summary>
	private bool forwardBoostPending = false;
	private bool inSlam = false;
	private TFBikeJump bikeJump;
	private CarControl carControl;
	private float boostTimeRemaining = 0f;
	private Camera mainCam;
	private TFRiderAnims riderAnims;
	private TFStunts stunts;
	private bool downwardBoostPending = false;	
	private float bonusForce = 0f;

	void Start () {
		bikeJump = gameObject.GetComponent<TFBikeJump>();
		carControl = gameObject.GetComponent<CarControl>();
		mainCam = UtilsMonoSceneSingleton<TFGameMgr>.Instance.GetCurrentGameCamera();
		riderAnims = FindObjectOfType (typeof(TFRiderAnims)) as TFRiderAnims;
		stunts = FindObjectOfType (typeof(TFStunts)) as TFStunts;

		Reset ();
	}

	void OnEnable() {
		// Any crash raised while this component is enabled runs Reset, which cancels boost, slam
		// and particles.
		TFRider.BikeCrashedEvent += BikeCrashed;
	}
	
	void OnDisable() {
		TFRider.BikeCrashedEvent -= BikeCrashed;
	}
	
	void FixedUpdate() {
		if (!bikeJump.HasBikeCrashed()) {			
			if (boostTimeRemaining > 0f) {				
				// In FixedUpdate, Time.deltaTime is the fixed step, so boost lasts its stated
				// seconds of game time at one constant force.
				boostTimeRemaining -= Time.deltaTime;
				ApplyForwardForce();

				if (boostTimeRemaining < 0f) {
					boostTimeRemaining = 0f;
					StopBoostEmitter();
				}
			}
			if (downwardBoostPending) { 
				// Stays pending only while downward force was actually applied this step; once the
				// bike is grounded or at most 1.5 m high, the flag clears.
				downwardBoostPending = DoApplyDownwardsBoost();
			}
			if (!downwardBoostPending) { // Just else would cause the one off slam to be backed off.
				DoStopDownwardsBoost();
			}
			// The fall particles stop as soon as the bike drops to slam height, but inSlam stays
			// set until BikeLanded.
			if (inSlam && UtilsMonoSceneSingleton<TFGameMgr>.Instance.GetRealHeightOffTheGround() <= minSlamHeight) {
				StopFallEmitter();
			}
		}
		// Runs even after a crash and resets world rotation every step, so the message and the
		// fall particles stay upright whatever the bike's orientation.
		landingMessage.rotation = Quaternion.identity;
		fallParticles.transform.rotation = Quaternion.identity;
	}
		
	public bool IsBoosting() {
		if (boostTimeRemaining > 0) {			
			return true;
		}
		return false;
	}

	public float GetRemainingBoost() {
		return boostTimeRemaining;
	}

	private void BikeCrashed() {
		Reset();
	}
	
	public void Reset() {
		// Make sure emitters are off.
		StopBoostEmitter();
		StopFallEmitter();
		StopSlamEmitter();
		// The bike id indexes both per-bike emitter arrays. An id outside either array, or a null
		// entry, keeps the current boost emitter or turns on no smoke.
		int bId = UtilsMonoSceneSingleton<TFBikeManager>.Instance.CurrentBike.id;
		if (bId < bikeSpecificBoostEmitters.Length && bikeSpecificBoostEmitters[bId] != null) {
			boostParticles = bikeSpecificBoostEmitters[bId];
		}
		for (int i = 0; i < bikeSpecificSmokeEmitters.Length; i++) {
			if (bikeSpecificSmokeEmitters[i] != null) {
				bikeSpecificSmokeEmitters[i].Stop(); // Make sure starting new smoke stops starting.
				bikeSpecificSmokeEmitters[i].Clear();
				bikeSpecificSmokeEmitters[i].gameObject.SetActive(false);	// Default to turn all off.
			}
		}
		if (UtilsMonoSceneSingleton<TFGameMgr>.Exists() && 
		    UtilsMonoSceneSingleton<TFGameMgr>.Instance.carVisuals != null && // May not exist.
			bId < bikeSpecificSmokeEmitters.Length && 
		    bikeSpecificSmokeEmitters[bId] != null) {	// Turn on current bike type smoke.
			bikeSpecificSmokeEmitters[bId].gameObject.SetActive(true);
			UtilsMonoSceneSingleton<TFGameMgr>.Instance.carVisuals.SwapSmoke(bikeSpecificSmokeEmitters[bId]);
		}
		boostTimeRemaining = 0f;
		forwardBoostPending = false;
		downwardBoostPending = false;
		inSlam = false;
		
		landingMessage.localScale = Vector3.zero;	// Hide in case.
		landingMessageText.Text = string.Empty;
	}
	
	/// <summary>
	/// Slam force eases off as the fall speeds up. Above −10 m/s the full 6000 is used. Below that,
	/// force is 6000/35 × (35 − |v|), so v = −20 gives about 171.4 × 15 ≈ 2571. At −35 or faster
	/// the force is zero.
	/// </summary>
	private float GetSlamForce() {
		float velocity = rigidbody.velocity.y;
		
		if (velocity <= -maxFallingVelocity) {
			return 0;
		} else if (velocity < -10f) {
			float slamForce = maxSlamForce / maxFallingVelocity;
			slamForce *= maxFallingVelocity - Mathf.Abs (velocity);	
			return slamForce;
		} else { 
			return maxSlamForce;
		}		
	}

	/// <summary>
	/// Returns whether force was applied, and FixedUpdate stores that back as the pending flag. The
	/// slam animation starts only over an idle animation.
	/// </summary>
	private bool DoApplyDownwardsBoost() {
		if (!bikeJump.BikeGrounded() && UtilsMonoSceneSingleton<TFGameMgr>.Instance.GetRealHeightOffTheGround() > minSlamHeight) {
			
			rigidbody.AddForce(transform.up * -GetSlamForce());
			if (!inSlam) {
				inSlam = true;
			}
			if (stunts.IsPlayingIdleAnim()) {
				riderAnims.PlayAnim(TFRiderAnims.RiderAnims.slam);
				stunts.EnterSlam(); // Need this to stop other anims from overriding.				
			}
			PlayFallEmitter();
			return true;
		}
		return false;
	}
	
	private void DoStopDownwardsBoost() {
		if (stunts.IsPlayingSlamAnim()) {	// Will override any idle anims.
			riderAnims.StopAnim();		// Need nothing now will resume to idle.
			stunts.ExitSlam();			// This will also start the off bike anim.
		}
		StopFallEmitter();
	}

	public void ApplyDownwardsBoost() {
		downwardBoostPending = true;
	}
	
	public void StopDownwardsBoost() {
		downwardBoostPending = false;		
	}

	public bool DownwardBoostPending() {
		return downwardBoostPending;
	}

	public void GoalRewardsTriggered() {
		AddBoost(maxBoostTime);
		PlayBoostEmitter();
	}
	
	/// <summary>
	/// The landing grade counts only after more than one second in the air, but challengeCompleted
	/// adds 1.5 s regardless. For example, a Perfect landing after 1.4 s with a pending forward
	/// boost gives 2 + 1.5 = 3.5 s, and AddBoost caps the total at 4.
	/// </summary>
	private void StartBoost(BoostType boostType, bool challengeCompleted, float timeInAir) {
		
		float boostTime;
		string boostTextString;

		if (timeInAir > 1f) {
			boostTime = boostTimes[(int)boostType];
			boostTextString = boostText[(int)boostType];
		} else {
			boostTime = 0f;
			boostTextString = null;
		}

		if (challengeCompleted) { // Reward for any boost gained.
			boostTime += challengeCompleteTimeBoost;
		}
		if (boostTime != 0f) {			
			AddBoost(boostTime);
			PlayBoostEmitter();
		}
		
		forwardBoostPending = false; // Can stop these as soon as we land so that we can set the text.
		
		if (boostTextString != null) {
			LandingMessage(Language.Get(boostTextString));
		}
	}
	
	public float GetMaxBoost() {
		return maxBoostTime;
	}

	private void AddBoost(float boostTime) {
		boostTimeRemaining += boostTime;
		if (boostTimeRemaining > maxBoostTime) {
			boostTimeRemaining = maxBoostTime;
		}
	}

	public void ApplyForwardsBoost() {
		// bike grounded test goes here
		if (bikeJump.BikeGrounded()) {
			// On the ground there is no landing to grade: an air time of 0 gives no grade boost,
			// leaving only the 1.5 s challenge boost.
			StartBoost(BoostType.Normal, true, 0f);
		} else {
			forwardBoostPending = true;
		}
	}
	
	
	public void BikeLanded(float timeInAir, WheelHit wheelHit) {
		// The grade must be read before inSlam is cleared below, since landing during a slam is
		// what turns Perfect into PerfectSlam.
		BoostType boostType = GetLandingType (inSlam);

		StartBoost(boostType, forwardBoostPending, timeInAir);

		// Reset slam.
		if (inSlam) {

			if (boostType == BoostType.PerfectSlam) {
				ShakeCamera(0.25f, 1f);
			} else {
				ShakeCamera(0.2f, 0.1f);
			}

			if (inSlam) { // Cancel idle anim if needed.
				riderAnims.StopAnim();
				inSlam = false;
			}
			StopFallEmitter();
			
			
			if (wheelHit.collider) {
				if (boostType == BoostType.PerfectSlam || boostType == BoostType.Perfect
				    || boostType == BoostType.Great) {
					GameObject floor = wheelHit.collider.gameObject;
					if (floor != null) {
						if (floor.tag.CompareTo("Dirt") == 0) {
							PlaySlamEmitter();
						}
					} else {
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Grades by wheel distance from the ground: under 0.5 is Perfect (PerfectSlam during a slam),
	/// under 1.0 is Great, above 1.5 is Sloppy, and 1.0 to 1.5 inclusive is Normal. For example,
	/// 1.2 grades Normal, which gives no boost and no message.
	/// </summary>
	private BoostType GetLandingType(bool inSlam) {
		BoostType boostType;

		float wheelDownDist = CalcWheelDistanceFromGround ();

		if (wheelDownDist < 0.5f) {
			if (inSlam) {
				boostType = BoostType.PerfectSlam;
			} else {				
				boostType = BoostType.Perfect;
			}
		} else if (wheelDownDist < 1.0f) {
			boostType = BoostType.Great;
		} else if (wheelDownDist > 1.5f) {
			boostType = BoostType.Sloppy;
		} else {
			boostType = BoostType.Normal;
		}
		
		return boostType;

	}

	private float CalcWheelDistanceFromGround() {	// This is SRS, but we can use it to make things consistent, while also lowering the bikes down a little more in the air.
		
		WheelHit hit;
		
		// Measures from the front wheel when it has no ground contact, otherwise from the rear
		// wheel when that has none. With both wheels touching, the distance is 0, which grades
		// Perfect.
		if (!carControl.WheelFL.getWheelCollider().GetGroundHit(out hit)) {	// Use rear wheel if front not down. This prevents banging heads in air.
			return GetWheelDistanceFromGround(carControl.WheelFL.getWheelPosition());
		} else if (!carControl.WheelRL.getWheelCollider().GetGroundHit(out hit)) {
			return GetWheelDistanceFromGround(carControl.WheelRL.getWheelPosition());
		} else {
			return 0; // On the ground.
		}
	}
	
	/// <summary>
	/// Returns the nearest hit straight down along world −Y within 10 units, or 10 when nothing is
	/// hit. No layer mask is passed, so the default raycast layers apply.
	/// </summary>
	private float GetWheelDistanceFromGround(Vector3 wheelPosition) {
						
		float closestDistance = maxDistance;
		RaycastHit[] allHits;
		Vector3 down = new Vector3(0, -1, 0);
				
		allHits = Physics.RaycastAll(wheelPosition, down, maxDistance);		
		for (int i = 0; i < allHits.Length; i++) {			
			if (allHits[i].distance < closestDistance) {
				closestDistance = allHits[i].distance;
			}
		}
		return closestDistance;
	}
	
	private void ApplyForwardForce() {
		rigidbody.AddForce(transform.forward * forwardForce);
	}
	
	private void PlayBoostEmitter() {
		PlayEmitter(boostParticles);
	}
	
	private void StopBoostEmitter() {
		StopEmitter(boostParticles);
	}
	
	private void PlayFallEmitter() {
		PlayEmitter(fallParticles);
	}
	
	private void StopFallEmitter() {
		StopEmitter(fallParticles);
	}
	
	private void PlaySlamEmitter() {
		PlayEmitter(slamParticles);
	}
	
	private void StopSlamEmitter() {
		StopEmitter(slamParticles);
	}
	
	private void ShakeCamera(float duration, float magnitude) {
		
		Go.to(mainCam.transform, duration, new GoTweenConfig()
		      .shake(Vector3.one * magnitude, GoShakeType.Position, 2, true));		
	}

	/// <summary>
	/// Enables emission on the emitter and on its direct children only, then plays it with its
	/// children; an emitter that is already playing is left as it is.
	/// </summary>
	private void PlayEmitter (ParticleSystem emitter) {
		if (!emitter.isPlaying) {
			emitter.enableEmission = true;
			foreach (Transform child in emitter.transform) {
				if (child.GetComponent<ParticleSystem>()) {
					child.GetComponent<ParticleSystem>().enableEmission = true;
				}
			}
			emitter.Play(true);
		}
	}
	
	private void StopEmitter (ParticleSystem emitter) {
		if (emitter.isPlaying) {
			emitter.Stop(true);
		}
		if (emitter.enableEmission) {			
			emitter.enableEmission = false;
			foreach (Transform child in emitter.transform) {
				if (child.GetComponent<ParticleSystem>()) {
					child.GetComponent<ParticleSystem>().enableEmission = false;
				}
			}
		}
	}
	
	/// <summary>
	/// Scales the message in over 0.5 s. HideLandingMessage then scales it out over 0.5 s after a
	/// 0.5 s delay, so it is on screen for about 1.5 s in all.
	/// </summary>
	public void LandingMessage (string message) {
		
		landingMessageText.Text = message;
		
		Go.to(landingMessage, 0.5f, new GoTweenConfig()
		      .scale (Vector3.one, false)
		      .setEaseType (GoEaseType.BackOut)
		      .onComplete (HideLandingMessage));
	}
	
	public void HideLandingMessage (AbstractGoTween tween) {
		Go.to(landingMessage, 0.5f, new GoTweenConfig()
		      .scale (Vector3.zero, false)
		      .setEaseType (GoEaseType.BackIn)
		      .setDelay (0.5f));
	}
}

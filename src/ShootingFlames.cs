/*
 * Runs a flame-jet hazard: after initialDelay it flips the particle systems between emitting and
 * silent at the intervals listed in timings, starting and stopping a looping sound with each flip.
 * While the jet is on it launches pooled colliders from this transform's local up axis at speed,
 * then moves them each physics step under the first system's gravity so they follow the visible
 * flames, and retires them after lifeTime seconds. OnEnable builds the ten-slot pool and resets
 * the shared timing state (on, timingIndex, lastEmitTime, lastSwitchTime) that FixedUpdate
 * advances; OnDisable destroys the cloned slots.
 */
using UnityEngine;

public class ShootingFlames : MonoBehaviour {
	/// <summary>
	/// One pooled hit volume: its own velocity, and startTime, the launch time used to expire it.
	/// </summary>
	private class OurCollider {
		public Collider collider;
		public Vector3 velocity;
		public float size;
		public float startTime;
	}
	public ParticleSystem[] particlesToEnableDisable;
	public float[] timings;
	public Collider followParticlesCollider;
	public float emitFrequency = 0.2f;
	private float lastSwitchTime;
	private float lastEmitTime;
	private AudioObject sound;

	
	public float initialDelay = 0;
	
	private bool on;
	private int timingIndex = -1;
	private OurCollider[] colliders;
	public float lifeTime = 1.2f;
	public float speed = 20.0f;
	
	
	private void OnEnable() {
		colliders = new OurCollider[10];
		// Slot 0 reuses the assigned collider itself; slots 1 to 9 are clones parented here that
		// also get a TFRingOfFireHoopCollider.
		colliders[0] = new OurCollider();
		colliders[0].collider = followParticlesCollider;
		colliders[0].size = 0;
		followParticlesCollider.gameObject.active = false;
		for (int i = 1; i < colliders.Length; i++) {
			GameObject newGameObject = Instantiate(followParticlesCollider.gameObject, followParticlesCollider.transform.position, followParticlesCollider.transform.rotation) as GameObject;
			newGameObject.name = "FireCollider" + i;
			newGameObject.transform.parent = transform;
			newGameObject.AddComponent<TFRingOfFireHoopCollider>();
			colliders[i] = new OurCollider();
			colliders[i].collider = newGameObject.GetComponent<Collider>();
			colliders[i].size = 0;
			newGameObject.active = false;
		}
		foreach (ParticleSystem ps in particlesToEnableDisable)
        {
			// Emission starts off and particle start speed matches the collider launch speed, so
			// both travel together.
			ps.enableEmission = false;
            ps.startSpeed = speed;
        }
		on = false;
		StopSound();
		timingIndex = -1;
		lastEmitTime = Time.time;
		// Backdating lastSwitchTime leaves the emit gate in FixedUpdate open from the start.
		lastSwitchTime = lastEmitTime - lifeTime * 2;
	}
	
	private void OnDisable() {
		if (colliders != null) {
			for (int i = 1; i < colliders.Length; i++) {
				if (colliders[i].collider != null) {
					Destroy(colliders[i].collider.gameObject);
					colliders[i].collider = null;
				}
			}
		}
		colliders = null;
	}

	private void FixedUpdate() {

		// initial delay at beginning
		if (timingIndex < 0 && Time.time - lastEmitTime > initialDelay) {
			// Moving lastEmitTime forward to the end of the delay makes timings[0] count from that
			// point. Example: initialDelay 0.5 and timings {1, 2}: the jet turns on at 1.5 s, off
			// at 3.5 s, on at 4.5 s.
			lastEmitTime += initialDelay;
			timingIndex = 0;
		}
		
		if (timingIndex >= 0) {
			// The loop catches up on every interval that ended since the last step, so one long
			// frame can toggle several times. Entries must be positive for the loop to advance
			// past them, and timings must not be empty.
			while (Time.time - lastEmitTime > timings[timingIndex]) {
				lastEmitTime += timings[timingIndex];
				on = !on;
				if (on)
					PlaySound();
				else
					StopSound();
				
				timingIndex++;
				if (timingIndex == timings.Length) {
					timingIndex = 0;
				}
			}
			
			// Only the first particle system is checked to detect a change, so
			// particlesToEnableDisable needs at least one entry.
			if (particlesToEnableDisable[0].enableEmission != on ) {
				foreach (ParticleSystem ps in particlesToEnableDisable)
		        {
					ps.enableEmission = on;
		        }
				if (on) {
					// Backdated so a collider can launch on the same step the flames start.
					lastSwitchTime = Time.time - emitFrequency * 2;
				}
			}
		}
		
		
		OurCollider newCollider = null;
		
		// Velocity change per step, scaled by the first system's gravity modifier.
		Vector3 gravity = Physics.gravity * particlesToEnableDisable[0].gravityModifier * Time.deltaTime;
		
		// Expires colliders past lifeTime, moves live ones, and remembers a free slot; the last
		// inactive or expired one in array order wins.
		foreach (OurCollider oc in colliders) {
			GameObject go = oc.collider.gameObject;
			if (go.active) {
				if (Time.time - oc.startTime > lifeTime) {
					go.active = false;
					newCollider = oc;
				} else {
					Vector3 newPosition = go.transform.position;
					newPosition += oc.velocity * Time.deltaTime;
					// Gravity is added after the move, so a step's position uses the velocity from
					// before this step.
					oc.velocity += gravity;
					go.transform.position = newPosition;
				}
			} else if (!go.active) {
				newCollider = oc;
			}
		}
		// At most one collider launches per step, and no more often than every emitFrequency
		// seconds; if all ten slots are live, nothing launches.
		if (on && Time.time - lastSwitchTime > emitFrequency && newCollider != null) {
			lastSwitchTime = Time.time;
			newCollider.collider.transform.position = transform.position;
			newCollider.collider.transform.rotation = transform.rotation;
			newCollider.velocity = transform.TransformDirection(new Vector3(0, 1, 0)) * speed;
			newCollider.collider.gameObject.active = true;
			newCollider.startTime = Time.time;
		}
	}

	void PlaySound()
    {
        // The start cue is not kept; only the loop handle goes into sound, so StopSound ends just
        // the loop.
        UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlaySound("Hazard_FlameJet_Start", transform, true);
        sound = UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlaySound("Hazard_FlameJet", transform, true); 
    }

    void StopSound()
    {
        // sound is cleared even when it was not playing.
        if (sound && sound.IsPlaying()) sound.Stop(); sound = null;
    }
}

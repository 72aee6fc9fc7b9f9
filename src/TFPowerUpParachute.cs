/*
 * Deploys a parachute once after a crash landing. Reset destroys any earlier rig and spawns a new
 * one from the Parachute resource, kinematic and hidden. Update waits until the bike reaches its
 * starting position. The first time the jump has landed, the bike is in its crash state and
 * grounded, it opens the rig 5.5 units above the bike and attaches it. Once the bike's speed falls
 * below 0.01 it detaches the rig. OnDestroy removes the spawned rig.
 */
using UnityEngine;

public class TFPowerUpParachute : TFPowerUpBase
{
	private bool parachuteUsed		= false;
	private bool parachuteAttached 	= false;
    private CarControl bike;
	private TFBikeJump bikeJump;
	
	// Objects
	private GameObject parachuteObject;
	private TFParachute parachute;

	public override TFPowerUpBase.powerUpType GetPowerUpType() { return TFPowerUpBase.powerUpType.max; }
	
	// Use this for initialization
	void Start () {
		parachuteUsed 		= false;
        parachuteAttached 	= false;
        bike = gameObject.GetComponent<CarControl>();
		bikeJump = gameObject.GetComponent<TFBikeJump>();
	}
	
	// Update is called once per frame
	void Update () {
		// Don't touch the parachute up until the bike is on the ramp! 
        if(TFGameMgr.Instance.HasBikeReachedStartingPosition() == false) {
            return;
		}

        if( bikeJump.HasBikeLandedJump() == true && parachuteUsed == false && 
				bike.GetBikeState() == BikeState.BikeState_Crash &&
				TFGameMgr.Instance.IsBikeGrounded() == true) {
			Vector3 parachutePos = transform.position;
			parachutePos.y += 5.5f ;
			// parachuteObject and parachute are only set by Reset, so Reset must have run before
			// this condition can be met.
			parachuteObject.transform.position = parachutePos;
			parachuteObject.active = true;
			parachute.SetParachuteActive( true );
			parachuteAttached = true;
			// parachuteUsed limits deployment to once per Reset. parachuteAttached gates the
			// detach check below.
			parachuteUsed = true;
			parachute.EnableRigidBodies(true);
			parachute.EnableHingeJoints(true);
			parachute.AttachToGameObject(rigidbody, collider);
			TFSoundMgr.Instance.Play2DSound("PowerUp_Parachute", 1.0f);
		}

		float vel = Vector3.Magnitude(rigidbody.velocity);
		if( parachuteAttached && Mathf.Abs(vel) < 0.01f ) {
			// Detaching happens only while attached, when the bike's speed is under 0.01. It then
			// stays detached until the next Reset.
			parachute.DettachToGameObject(collider);
			parachuteAttached = false;
		}
	}
	
	void OnDestroy() {
		DestroyParachute();
	}
	
	void DestroyParachute() {
		if(parachuteObject != null) {
			parachute = null;
			Destroy(parachuteObject);
		}
	}
	
	public override void Reset () {
		DestroyParachute();
        parachuteObject = Instantiate(Resources.Load("Parachute"), Vector3.zero, Quaternion.identity) as GameObject;
        parachute = parachuteObject.GetComponent<TFParachute>();

        // Things start off kinematic and disabled
		parachute.EnableHingeJoints(false);
		parachute.EnableRigidBodies(false);
		parachuteObject.SetActiveRecursively(false);
		
		parachuteUsed 		= false;
		parachuteAttached 	= false;
	}

	public override void PowerUpBtnPressed() { }
	public override void PowerUpBtnReleased() { }
	public override bool IsOneShotOnly() { return false; }
	public override btnAvailability GetAvailability() { return btnAvailability.none; }
	public override void RiderCrashed() { }
}

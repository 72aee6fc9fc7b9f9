/*
 * Animates and links a two-body parachute rig. Each frame, LateUpdate eases the canopy's height
 * toward a value taken from the left body's speed, and redraws both cords from their own ends to
 * the rider body that Start found. The owning power-up spawns the rig inert, switches it on, and
 * hinges the two bodies together. It then ties both spring joints to a rider body. To cut it
 * loose, it destroys the springs, adds drag and moves the colliders to the ragdoll layer.
 */
using UnityEngine;

public class TFParachute : MonoBehaviour {
	
	public SpringJoint springJointLeft;
	public SpringJoint springJointRight;
	public LineRenderer leftCord;
	public LineRenderer rightCord;
	public Rigidbody leftRigidBody;
	public Rigidbody rightRigidBody;
	public MeshRenderer chute;
	public BoxCollider leftCollider;
	public BoxCollider rightCollider;
	
	private Transform steve;
	
	// Use this for initialization
	void Start () {
		// Start finds the rider's body by its hierarchy path. LateUpdate reads it every frame, so
		// that path must exist when the rig starts.
		steve = GameObject.Find("Steve/Root/Bike/Body").transform;
	}
	
	// Update is called once per frame
	void LateUpdate () {
		// The target height is held between 0.4 and 1.5. Speed 2.0 targets 1.5, speed 0.2 targets
		// 0.4, and speed 0.9 targets 0.9. Lerp by deltaTime closes only part of the gap each
		// frame, so the canopy eases toward the target.
		if( leftRigidBody.velocity.magnitude > 1.5f) {
			chute.transform.localScale = Vector3.Lerp(chute.transform.localScale, new Vector3(1.0f, 1.5f, 1.0f), Time.deltaTime);		
		} else if( leftRigidBody.velocity.magnitude < 0.4f) {
			chute.transform.localScale = Vector3.Lerp(chute.transform.localScale, new Vector3(1.0f, 0.4f, 1.0f), Time.deltaTime);		
		} else {
			chute.transform.localScale = Vector3.Lerp(chute.transform.localScale, new Vector3(1.0f, leftRigidBody.velocity.magnitude, 1.0f), Time.deltaTime);		
		}
				
		leftCord.SetPosition(0, leftCord.transform.position);
		leftCord.SetPosition(1, steve.position);
		rightCord.SetPosition(0, rightCord.transform.position);
		rightCord.SetPosition(1, steve.position);
		
	}
	
	public void SetParachuteActive(bool setActive) {
		if(springJointLeft != null) {
			springJointLeft.gameObject.active = setActive;
		}
		if(springJointRight != null) {
			springJointRight.gameObject.active = setActive;
		}
		if(leftRigidBody != null) {
			leftRigidBody.gameObject.active = setActive;
		}
		if(rightRigidBody != null) {
			rightRigidBody.gameObject.active = setActive;
		}
		if(leftCord != null) {
			leftCord.gameObject.active = setActive;
		}
		if(rightCord != null) {
			rightCord.gameObject.active = setActive;
		}
		if(chute != null) {
			chute.gameObject.active = true;
		}
	}
	
	public void EnableHingeJoints( bool enable ) {
		if( enable ) {
			leftRigidBody.gameObject.AddComponent<HingeJoint>();
			HingeJoint leftHingeJoint = leftRigidBody.GetComponent<HingeJoint>();
			// Each body gets a hinge 1.08 units out to its side, turning about Z and connected to
			// the other body. With no spring, motor or limits, the two halves swing freely against
			// each other.
			leftHingeJoint.anchor = new Vector3(-1.08f, 0.0f, 0.0f);
			leftHingeJoint.axis = new Vector3(0.0f, 0.0f, 1.0f);
			leftHingeJoint.useSpring = false;
			leftHingeJoint.useMotor = false;
			leftHingeJoint.useLimits = false;
			leftHingeJoint.connectedBody = rightRigidBody;

			rightRigidBody.gameObject.AddComponent<HingeJoint>();
			HingeJoint rightHingeJoint = rightRigidBody.GetComponent<HingeJoint>();
			rightHingeJoint.anchor = new Vector3(1.08f, 0.0f, 0.0f);
			rightHingeJoint.axis = new Vector3(0.0f, 0.0f, 1.0f);
			rightHingeJoint.useSpring = false;
			rightHingeJoint.useMotor = false;
			rightHingeJoint.useLimits = false;
			rightHingeJoint.connectedBody = leftRigidBody;
		} else {
			// Disabling removes whatever HingeJoint each body carries, so the enable branch can
			// add fresh ones later.
			HingeJoint leftHingeJoint = leftRigidBody.GetComponent<HingeJoint>();
			if( leftHingeJoint != null ) {
				Destroy( leftHingeJoint );
			}
			HingeJoint rightHingeJoint = rightRigidBody.GetComponent<HingeJoint>();
			if( rightHingeJoint ) {
				Destroy( rightHingeJoint );
			}
		}
	}
	
	public void EnableRigidBodies( bool enable ) {
		if( enable ) {			
			// Only the left body is switched here. The right body keeps the gravity and kinematic
			// settings it already has.
			leftRigidBody.useGravity = true;
			leftRigidBody.isKinematic = false;
		} else {		
			leftRigidBody.useGravity = false;
			leftRigidBody.isKinematic = true;
		}
	}
	
	public void AttachToGameObject( Rigidbody rigidbody, Collider collider ) {
		// Both springs pull toward the given rigidbody. The collider argument is not read.
		springJointLeft.connectedBody	= rigidbody;
		springJointRight.connectedBody	= rigidbody;
		leftCord.enabled				= true;
		rightCord.enabled				= true;
	}
	
	public void DettachToGameObject( Collider collider ) {
		// Destroying the spring joints frees the rig from the rider. A drag of 1 then slows the
		// loose bodies, and the ragdoll layer changes which layers their colliders meet.
		Destroy(springJointLeft);
		Destroy(springJointRight);
		leftRigidBody.drag		= 1.0f;
		rightRigidBody.drag 	= 1.0f;
		leftCollider.gameObject.layer	= LayerMask.NameToLayer("ragdoll");
		rightCollider.gameObject.layer	= LayerMask.NameToLayer("ragdoll");
		leftCord.enabled		= false;
		rightCord.enabled		= false;
	}
}

/*
 * Spins a wheel on left-mouse release by pushing its rigidbody with torque while the handle is
 * tweened down and back. On right-mouse release it freezes the rigidbody and eases the z angle to
 * the nearest of nine stops spaced 40 degrees apart.
 */
using UnityEngine;

public class SlotMachine : MonoBehaviour {
	
	public Transform handle;
	
	private float bestSnapAngle;
	bool snapToAngle;
	
	// Update is called once per frame
	void Update () {
		if(Input.GetMouseButtonUp(0)) {
			// Leaving kinematic mode and cancelling the snap lets physics drive the spin.
			rigidbody.isKinematic = false;
			snapToAngle = false;
			rigidbody.AddTorque(-50000, 0, 0);
			
			// Two ping-pong iterations of 0.5 s carry the handle out and back.
			Go.to(handle, 0.5f, 
				new GoTweenConfig()
					.localEulerAngles(new Vector3(65,0,0),true)
					.setIterations(2, GoLoopType.PingPong)
					.setEaseType(GoEaseType.BackIn)
				);
		}
		if (Input.GetMouseButtonUp(1)) {
			CheckAngle();
		}
		
		if (snapToAngle) {
			// Turns at most 100 degrees per second; x and y stay fixed at 0 and 90.
			float angle = Mathf.MoveTowardsAngle(transform.eulerAngles.z, bestSnapAngle, 100f * Time.deltaTime);
			transform.eulerAngles = new Vector3(0, 90, angle);
		}
	}
	
	private void CheckAngle() {
		float bestDelta = Mathf.Infinity;
		for (int i = 0; i < 9; i++) {
			// The stops are 0, 40, and so on up to 320 degrees, covering the full circle. Example:
			// at z = 95 the gaps to 80 and 120 are 15 and 25, so 80 is chosen.
			float delta = Mathf.Abs(Mathf.DeltaAngle(transform.eulerAngles.z, i * 40f));
			if (delta < bestDelta) {
				bestDelta = delta;
				bestSnapAngle = i * 40f;
			}
		}
		
		// Kinematic mode stops physics from fighting the scripted snap.
		rigidbody.isKinematic = true;
		snapToAngle = true;
	}
}

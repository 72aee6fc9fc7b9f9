using UnityEngine;
using System;

/// <summary>
/// The bike's physics controller. It turns the motor and brake inputs into the wheel colliders'
/// torques, sets the rigidbody's drag for the air or the ground and the wheels' forward friction,
/// and tracks the bike's state from the wheels' ground contact and the body's collisions.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class CarControl : MonoBehaviour
{
	[Serializable]
	public class Wheel
	{
		public WheelCollider wheelCollider;

		public WheelCollider getWheelCollider()
		{
			return wheelCollider;
		}

		public Vector3 getWheelPosition()
		{
			return wheelCollider.transform.position;
		}

		// Slip along the rolling direction at the contact point; 0 when off the ground.
		public float getForwardSlipRatio()
		{
			WheelHit hit;
			if (wheelCollider != null && wheelCollider.GetGroundHit(out hit))
			{
				return hit.forwardSlip;
			}
			return 0.0f;
		}
	}

	/// <summary>
	/// Forward tyre friction: the force rises to grip at a slip of gripRange, then falls with
	/// driftSlope to the sliding value drift.
	/// </summary>
	[Serializable]
	public class WheelFriction
	{
		public float grip = 1.0f;
		public float gripRange = 0.4f;
		public float drift = 0.5f;
		public float driftSlope = 1.0f;
	}

	public Wheel WheelFL = new Wheel();
	public Wheel WheelRL = new Wheel();
	public WheelFriction ForwardWheelFriction = new WheelFriction();

	public float motorInput = 0.0f;			// throttle 0..1
	public float brakeInput = 0.0f;			// brake 0..1
	public float motorMax = 100.0f;			// motor torque at full throttle
	public float brakeMax = 100.0f;			// brake torque at full brake
	public float motorForceFactor = 1.0f;	// per-bike scale of the motor torque
	public float brakeForceFactor = 1.0f;	// per-bike scale of the brake torque
	public float motorBalance = 1.0f;		// share of the motor on the rear wheel (1 = rear drive)
	public float motorPerformancePeak = 1.0f;	// throttle at which the motor gives its full torque
	public float airDrag = 0.0f;			// default drag while in the air
	public float frictionDrag = 0.0f;		// drag while on the ground
	public float holdBrakeTorque = 100.0f;	// brake torque while the bike is held at the start

	private const float stuckSpeed = 0.5f;			// below this speed (m/s) a released bike counts as not moving
	private const float stuckTime = 1.0f;			// seconds below stuckSpeed before the bike is stuck
	private const float stoppedSpeed = 0.2f;		// at or below this speed a grounded bike has stopped
	private const float crashAngle = 80.0f;		// tilt from upright beyond which a body hit is a crash
	private const float crashSettleTime = 0.5f;	// seconds a crashed bike is back on a wheel before it has settled

	private BikeState bikeState = BikeState.RUNUP;
	private bool held = true;
	private float currentAirDrag;
	private float timeNotMoving = 0.0f;
	private float crashTime = 0.0f;
	private WheelHit landingHit;

	void Awake()
	{
		currentAirDrag = airDrag;
	}

	void FixedUpdate()
	{
		// Motor and brakes
		float motorTorque = 0.0f;
		float brakeTorque = holdBrakeTorque;
		if (!held)
		{
			motorTorque = motorMax * motorForceFactor * MotorPerformance();
			brakeTorque = Mathf.Clamp01(brakeInput) * brakeMax * brakeForceFactor;
		}
		SetWheel(WheelRL, motorTorque * motorBalance, brakeTorque);
		SetWheel(WheelFL, motorTorque * (1.0f - motorBalance), brakeTorque);

		bool offGround = IsBikeOffTheGround();
		rigidbody.drag = offGround ? currentAirDrag : frictionDrag;

		WheelHit hit;
		if (GetGroundHit(out hit))
		{
			landingHit = hit;
		}

		// Not moving: counts only once released
		if (!held && rigidbody.velocity.magnitude < stuckSpeed)
		{
			timeNotMoving += Time.deltaTime;
		}
		else
		{
			timeNotMoving = 0.0f;
		}

		switch (bikeState)
		{
		case BikeState.RUNUP:
			if (!held && offGround)
				bikeState = BikeState.air;
			break;
		case BikeState.air:
			if (!offGround)
				bikeState = BikeState.RUNUP;
			break;
		case BikeState.crashing:
		case BikeState.crashingIntoWall:
			crashTime = offGround ? 0.0f : crashTime + Time.deltaTime;
			if (crashTime > crashSettleTime)
				bikeState = BikeState.BikeState_Crash;
			break;
		}
	}

	void OnCollisionEnter(Collision collision)
	{
		if (held || HasBikeBailed())
			return;

		// A near-vertical face against the direction of travel is a wall.
		Vector3 velocity = rigidbody.velocity;
		foreach (ContactPoint contact in collision.contacts)
		{
			if (Mathf.Abs(contact.normal.y) < 0.5f && contact.normal.x * velocity.x < 0.0f)
			{
				bikeState = BikeState.crashingIntoWall;
				crashTime = 0.0f;
				return;
			}
		}

		// The body touching down while tipped over
		if (Vector3.Angle(transform.up, Vector3.up) > crashAngle)
		{
			bikeState = BikeState.crashing;
			crashTime = 0.0f;
		}
	}

	private void SetWheel(Wheel wheel, float motorTorque, float brakeTorque)
	{
		WheelCollider wc = wheel.getWheelCollider();
		if (wc == null)
			return;
		wc.motorTorque = motorTorque;
		wc.brakeTorque = brakeTorque;

		WheelFrictionCurve curve = wc.forwardFriction;
		curve.extremumValue = ForwardWheelFriction.grip;
		curve.extremumSlip = ForwardWheelFriction.gripRange;
		curve.asymptoteValue = ForwardWheelFriction.drift;
		curve.asymptoteSlip = ForwardWheelFriction.gripRange;
		if (ForwardWheelFriction.driftSlope > 0.0f)
		{
			curve.asymptoteSlip += Mathf.Max(0.0f, ForwardWheelFriction.grip - ForwardWheelFriction.drift) / ForwardWheelFriction.driftSlope;
		}
		wc.forwardFriction = curve;
	}

	// Share of the full torque: rises with the throttle up to the performance peak, full above it.
	private float MotorPerformance()
	{
		if (motorPerformancePeak <= 0.0f)
			return 1.0f;
		return Mathf.Min(1.0f, Mathf.Clamp01(motorInput) / motorPerformancePeak);
	}

	private bool IsGrounded(Wheel wheel)
	{
		return wheel.getWheelCollider() != null && wheel.getWheelCollider().isGrounded;
	}

	// Ground contact of the front wheel, else of the rear wheel.
	private bool GetGroundHit(out WheelHit hit)
	{
		hit = new WheelHit();
		if (WheelFL.getWheelCollider() != null && WheelFL.getWheelCollider().GetGroundHit(out hit))
			return true;
		return WheelRL.getWheelCollider() != null && WheelRL.getWheelCollider().GetGroundHit(out hit);
	}

	public Rigidbody BikeRigidBody()
	{
		return rigidbody;
	}

	public BikeState GetBikeState()
	{
		return bikeState;
	}

	// Holds the bike at the start with the brakes on; a new attempt starts from the run-up.
	public void HoldBike()
	{
		held = true;
		brakeInput = 0.0f;
		bikeState = BikeState.RUNUP;
		timeNotMoving = 0.0f;
		crashTime = 0.0f;
		ResetAirDrag();
	}

	public void ReleaseBike(float revs)
	{
		held = false;
		brakeInput = 0.0f;
		motorInput = revs;
		timeNotMoving = 0.0f;
	}

	// Revving while held spins the motor only: the brakes keep the bike still.
	public void SetRevs(float revs)
	{
		motorInput = revs;
	}

	public float getMotor()
	{
		return Mathf.Clamp01(motorInput);
	}

	public void ApplyBrakes()
	{
		motorInput = 0.0f;
		brakeInput = 1.0f;
	}

	// The bike has passed the end of the run-up: the jump begins.
	public void HitEndOfRunUp()
	{
		if (bikeState == BikeState.RUNUP || bikeState == BikeState.air)
			bikeState = BikeState.JUMPING;
	}

	public void SetAirDrag(float drag)
	{
		currentAirDrag = drag;
	}

	public void ResetAirDrag()
	{
		currentAirDrag = airDrag;
	}

	public float GetDefaultAirDrag()
	{
		return airDrag;
	}

	// The ground contact the bike last touched down on (front wheel first).
	public WheelHit GetLandingCollider()
	{
		WheelHit hit;
		if (GetGroundHit(out hit))
			return hit;
		return landingHit;
	}

	public bool IsBikeOffTheGround()
	{
		return !IsGrounded(WheelFL) && !IsGrounded(WheelRL);
	}

	public bool IsBikeMovingFwd()
	{
		return Vector3.Dot(rigidbody.velocity, transform.forward) > stoppedSpeed;
	}

	public bool IsBikeStuck()
	{
		return !held && timeNotMoving > stuckTime;
	}

	public bool HasBikeStoppedSucessfuly()
	{
		return !HasBikeBailed() && IsGrounded(WheelFL) && IsGrounded(WheelRL) && rigidbody.velocity.magnitude <= stoppedSpeed;
	}

	public bool HasBikeBailed()
	{
		return bikeState == BikeState.crashing || bikeState == BikeState.crashingIntoWall || bikeState == BikeState.BikeState_Crash;
	}

	// Targets are along the x axis: reached once the bike is level with or past them.
	public bool HasBikeReachedTarget(Vector3 targetPos)
	{
		return transform.position.x >= targetPos.x;
	}

	// Positive before the target, negative past it.
	public float GetBikeDistanceToTarget(Vector3 targetPos)
	{
		return targetPos.x - transform.position.x;
	}
}

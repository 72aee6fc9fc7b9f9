using UnityEngine;

/// <summary>
/// The bike's visual effects: wheel spin and skid values from the wheel colliders, the spinning
/// wheel bones of the rider's sprite, and the exhaust smoke (the bike's own, which TFBikeBoost
/// swaps in) and rocket flame particles.
/// </summary>
public class CarVisuals : MonoBehaviour
{
	public ParticleSystem rocket;

	private ParticleSystem smoke;
	private Transform wheelFrontGraphic;
	private Transform wheelRearGraphic;

	// Spin in radians per second and forward slip per wheel. A bike has one wheel per axle, so
	// the right-hand values repeat the left-hand ones.
	public float spinRateFL;
	public float spinRateFR;
	public float spinRateRL;
	public float spinRateRR;
	public float skidValueFL;
	public float skidValueFR;
	public float skidValueRL;
	public float skidValueRR;

	private CarControl carControl;
	private bool useAnimWheels = false;

	void Start()
	{
		carControl = GetComponent<CarControl>();
		SmoothMoves.BoneAnimation bones = GetComponentInChildren<SmoothMoves.BoneAnimation>();
		if (bones != null)
		{
			wheelFrontGraphic = bones.GetBoneTransform("Wheel Front");
			wheelRearGraphic = bones.GetBoneTransform("Wheel Back");
		}
	}

	void Update()
	{
		if (carControl == null)
			return;

		float speed = Vector3.Dot(carControl.BikeRigidBody().velocity, transform.forward);
		spinRateFL = spinRateFR = SpinRate(carControl.WheelFL, speed);
		spinRateRL = spinRateRR = SpinRate(carControl.WheelRL, speed);
		skidValueFL = skidValueFR = carControl.WheelFL.getForwardSlipRatio();
		skidValueRL = skidValueRR = carControl.WheelRL.getForwardSlipRatio();

		// While the stunt animation moves the wheels, the graphics are left to it.
		if (!useAnimWheels)
		{
			SpinGraphic(wheelFrontGraphic, spinRateFL);
			SpinGraphic(wheelRearGraphic, spinRateRL);
		}
	}

	private float SpinRate(CarControl.Wheel wheel, float speed)
	{
		WheelCollider wc = wheel.getWheelCollider();
		if (wc == null || wc.radius <= 0.0f)
			return 0.0f;
		return speed / wc.radius;
	}

	private void SpinGraphic(Transform wheel, float spinRate)
	{
		if (wheel != null)
		{
			wheel.localRotation = wheel.localRotation * Quaternion.Euler(spinRate * Mathf.Rad2Deg * Time.deltaTime, 0, 0);
		}
	}

	public void SetUseAnimWheels(bool use)
	{
		useAnimWheels = use;
	}

	public void EnableSmoke(bool enable)
	{
		EnableParticles(smoke, enable);
	}

	public void ClearSmoke()
	{
		if (smoke != null)
		{
			smoke.Clear();
		}
	}

	// Another bike's smoke takes over; the old emitter is stopped.
	public void SwapSmoke(ParticleSystem newSmoke)
	{
		if (smoke != null && smoke != newSmoke)
		{
			smoke.Stop();
		}
		smoke = newSmoke;
	}

	public void EnableRocket(bool enable)
	{
		EnableParticles(rocket, enable);
	}

	private void EnableParticles(ParticleSystem particles, bool enable)
	{
		if (particles == null)
			return;
		particles.enableEmission = enable;
		if (enable)
			particles.Play();
		else
			particles.Stop();
	}
}

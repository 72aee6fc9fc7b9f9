using UnityEngine;

/// <summary>
/// The landing ramp's highlight. While the bike rides on it the highlight follows how far along the
/// ramp the bike is, as a percentage of the ramp's length; it is held when the bike stops and
/// cleared when the rider crashes.
/// </summary>
public class RampHighlight : MonoBehaviour
{
	private CarControl bike;
	private bool grounded = false;
	private bool stopped = false;
	private bool crashed = false;
	private float percentage = 0.0f;

	void Start()
	{
		bike = FindObjectOfType(typeof(CarControl)) as CarControl;
	}

	void FixedUpdate()
	{
		if (bike == null || stopped || crashed)
			return;

		if (IsBikeOnRamp())
		{
			SetGrounded(true);
		}

		if (grounded)
		{
			Bounds bounds = collider.bounds;
			if (bounds.size.x > 0.0f)
			{
				percentage = Mathf.Clamp01((bike.transform.position.x - bounds.min.x) / bounds.size.x) * 100.0f;
			}
		}
	}

	private bool IsBikeOnRamp()
	{
		WheelHit hit;
		WheelCollider rear = bike.WheelRL.getWheelCollider();
		WheelCollider front = bike.WheelFL.getWheelCollider();
		return (rear != null && rear.GetGroundHit(out hit) && hit.collider == collider)
			|| (front != null && front.GetGroundHit(out hit) && hit.collider == collider);
	}

	public void SetGrounded(bool isGrounded)
	{
		grounded = isGrounded;
	}

	public void SetStopped()
	{
		stopped = true;
	}

	public void PlayerCrashed()
	{
		crashed = true;
		percentage = 0.0f;
	}

	public void Reset()
	{
		grounded = false;
		stopped = false;
		crashed = false;
		percentage = 0.0f;
	}

	// 0..100
	public float GetPercentage()
	{
		return percentage;
	}
}

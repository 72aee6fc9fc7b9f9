using UnityEngine;

/// <summary>
/// Debug telemetry of the bike: speed in miles per hour and acceleration along its path, shown on
/// a text mesh while enabled.
/// </summary>
public class CarTelemetry : MonoBehaviour
{
	public TextMesh display;
	private bool showTelemetry = false;

	private const float mpstomph = 2.23693629f;	// metres per second to miles per hour
	private float lastSpeed = 0.0f;
	private float acceleration = 0.0f;

	void FixedUpdate()
	{
		float speed = rigidbody.velocity.magnitude;
		if (Time.deltaTime > 0.0f)
		{
			acceleration = (speed - lastSpeed) / Time.deltaTime;
		}
		lastSpeed = speed;
	}

	void Update()
	{
		if (display != null)
		{
			display.text = showTelemetry ? GetSpeedMPH().ToString("0.0") + " mph " + acceleration.ToString("0.0") + " m/s2" : string.Empty;
		}
	}

	public float GetSpeedMPH()
	{
		return rigidbody.velocity.magnitude * mpstomph;
	}

	// metres per second squared
	public float GetAcceleration()
	{
		return acceleration;
	}

	public void ToggleEnabled()
	{
		showTelemetry = !showTelemetry;
	}
}

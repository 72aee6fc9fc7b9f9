using UnityEngine;

/// <summary>
/// Makes a body float: below waterLevel it is pushed up in proportion to its depth and its
/// movement is damped by the water. TFOcean adds it to what falls in and sets the water level.
/// </summary>
public class BuoyancyForBike : MonoBehaviour
{
	public float waterLevel = 0.0f;
	private const float buoyancy = 20.0f;		// upward acceleration per metre under water
	private const float waterDrag = 2.0f;		// velocity damping per second under water

	void FixedUpdate()
	{
		Rigidbody body = rigidbody;
		if (body == null)
			return;

		float depth = waterLevel - transform.position.y;
		if (depth > 0.0f)
		{
			body.AddForce(Vector3.up * (buoyancy * depth), ForceMode.Acceleration);
			body.velocity = body.velocity * Mathf.Max(0.0f, 1.0f - waterDrag * Time.deltaTime);
		}
	}
}

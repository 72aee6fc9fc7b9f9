using UnityEngine;

/// <summary>
/// While enabled, pulses its object's scale around the scale it had when enabled: by amount, once
/// every period seconds.
/// </summary>
public class PulsingScale : MonoBehaviour
{
	public float amount = 0.2f;
	public float period = 0.5f;

	Vector3 baseScale;
	float elapsed;

	void OnEnable()
	{
		baseScale = transform.localScale;
		elapsed = 0;
	}

	void Update()
	{
		elapsed += Time.deltaTime;
		transform.localScale = baseScale * (1f + amount * Mathf.Sin(elapsed / period * 2f * Mathf.PI));
	}
}

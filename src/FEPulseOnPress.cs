using UnityEngine;

/// <summary>
/// Pulses its object's scale when pressed: up by pulseScale and back over pulseTime. DoPulse pulses
/// any object, adding the component when it has none.
/// </summary>
public class FEPulseOnPress : MonoBehaviour
{
	public float pulseScale = 0.2f;
	public float pulseTime = 0.25f;

	Vector3 baseScale;
	float elapsed = -1;

	public static void DoPulse(GameObject go)
	{
		if (go == null)
		{
			return;
		}
		FEPulseOnPress pulse = go.GetComponent<FEPulseOnPress>();
		if (pulse == null)
		{
			pulse = go.AddComponent<FEPulseOnPress>();
		}
		pulse.Pulse();
	}

	void OnPress(UIUser user)
	{
		Pulse();
	}

	void Pulse()
	{
		// A pulse started during another keeps the scale it began from.
		if (elapsed < 0)
		{
			baseScale = transform.localScale;
		}
		elapsed = 0;
	}

	void Update()
	{
		if (elapsed < 0)
		{
			return;
		}
		elapsed += Time.deltaTime;
		float f = Mathf.Clamp01(elapsed / pulseTime);
		transform.localScale = baseScale * (1f + pulseScale * Mathf.Sin(f * Mathf.PI));
		if (f >= 1f)
		{
			transform.localScale = baseScale;
			elapsed = -1;
		}
	}
}

/*
 * Shows the bike's speed as text above it, fading in at 70 mph or more and out below that; the
 * fade advances only when UpdateSpeed is called.
 */
using UnityEngine;

public class TFBikeSpeedVisuals : MonoBehaviour
{
	const float targetSpeed = 70f;
	
	public CCText speedText;
	private float currentAlpha = 0;
	private float targetAlpha = 0;
	
	// Use this for initialization
	void Start ()
	{}

	void UpdateAlpha()
	{
		if (currentAlpha < targetAlpha)
		{
			// Alpha moves 2 per second and clamps at the target, so a full fade takes 0.5 s of
			// calls to UpdateSpeed.
			currentAlpha += Time.deltaTime * 2;
			if (currentAlpha > targetAlpha)
			{
				currentAlpha = targetAlpha;
			}
			UpdateTextColor(currentAlpha);
		}
		else if (currentAlpha > targetAlpha)
		{
			currentAlpha -= Time.deltaTime * 2;
			if (currentAlpha < targetAlpha)
			{
				currentAlpha = targetAlpha;
			}
			UpdateTextColor(currentAlpha);
		}
	}

	public void Reset()
	{
		currentAlpha = 0;
		targetAlpha = 0;
		UpdateTextColor(currentAlpha);
	}
	
	void UpdateTextColor(float alpha)
	{
		if (speedText)
		{
			speedText.Color = new Color(speedText.Color.r, speedText.Color.g, speedText.Color.b, alpha);
		}
	}
	
	public void UpdateSpeed(float speedMph)
	{
		speedText.Text = speedMph.ToString("0") + " MPH";
		// Identity rotation and an offset of 7.5 above the parent keep the label upright and above
		// the bike as it turns.
		speedText.transform.rotation = Quaternion.identity;
		speedText.transform.position = new Vector3(speedText.transform.parent.position.x, speedText.transform.parent.position.y + 7.5f, speedText.transform.parent.position.z);
		
		if (speedMph >= targetSpeed)
		{
			if (targetAlpha != 1)
			{
				targetAlpha = 1;
			}
		}
		else
		{
			if (targetAlpha != 0)
			{
				targetAlpha = 0;
			}
		}
		UpdateAlpha();
	}
}

using UnityEngine;

/// <summary>
/// Flashes the score display: each time newColor is set, the texts under this object take that
/// colour and fade back to their own colour over fadeTime.
/// </summary>
public class ScoreGUIFlash : MonoBehaviour
{
	public float fadeTime = 0.5f;

	Color flashColor = Color.white;
	float elapsed = -1;
	CCText[] texts;
	Color[] normal;

	public Color newColor
	{
		get { return flashColor; }
		set
		{
			flashColor = value;
			elapsed = 0;
		}
	}

	void Start()
	{
		texts = GetComponentsInChildren<CCText>();
		normal = new Color[texts.Length];
		for (int i = 0; i < texts.Length; i++)
		{
			normal[i] = texts[i].Color;
		}
	}

	void Update()
	{
		if (elapsed < 0)
		{
			return;
		}
		elapsed += Time.deltaTime;
		float f = fadeTime > 0 ? Mathf.Clamp01(elapsed / fadeTime) : 1f;
		for (int i = 0; i < texts.Length; i++)
		{
			texts[i].Color = Color.Lerp(flashColor, normal[i], f);
		}
		if (f >= 1f)
		{
			elapsed = -1;
		}
	}
}

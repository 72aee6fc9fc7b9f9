using UnityEngine;

/// <summary>
/// Colour fade of the TD library: once enabled it takes the colour of the TDQuad (or else the
/// CCText) on its object to color over time seconds, then disables itself; a new color set
/// meanwhile fades on from where it is.
/// </summary>
public class TDColor : MonoBehaviour
{
	public Color color = Color.white;
	public float time = 0.5f;

	Color from;
	Color target;
	float elapsed;

	void OnEnable()
	{
		Restart();
	}

	void Restart()
	{
		from = Current;
		target = color;
		elapsed = 0;
	}

	Color Current
	{
		get
		{
			TDQuad quad = GetComponent<TDQuad>();
			if (quad != null)
				return quad.Color;
			CCText text = GetComponent<CCText>();
			return text != null ? text.Color : color;
		}
		set
		{
			TDQuad quad = GetComponent<TDQuad>();
			if (quad != null)
				quad.Color = value;
			else
			{
				CCText text = GetComponent<CCText>();
				if (text != null)
					text.Color = value;
			}
		}
	}

	void Update()
	{
		// A new colour set while fading starts a new fade from where it is.
		if (color != target)
		{
			Restart();
		}
		elapsed += Time.deltaTime;
		float f = time > 0 ? Mathf.Clamp01(elapsed / time) : 1f;
		Current = Color.Lerp(from, color, f);
		if (f >= 1f)
		{
			enabled = false;
		}
	}
}

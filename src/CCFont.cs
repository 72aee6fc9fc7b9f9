using UnityEngine;

/// <summary>
/// A bitmap font used by CCText. Its glyph art is not here, so every glyph has the same advance;
/// CCText measures its lines with it.
/// </summary>
public class CCFont : MonoBehaviour
{
	public float lineHeight = 64f;
	public float advance = 32f;

	public float Measure(string text)
	{
		return text.Length * advance;
	}
}

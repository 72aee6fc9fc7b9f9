using UnityEngine;

/// <summary>
/// A text of the game's bitmap-font system (CCFont). It holds its text, colour, wrap width and
/// alignment for the screens that set and read them; no glyphs are drawn here.
/// </summary>
public class CCText : MonoBehaviour
{
	public enum AlignmentMode { Left, Center }

	[SerializeField] string text = string.Empty;
	[SerializeField] Color color = Color.white;
	[SerializeField] float width;
	[SerializeField] AlignmentMode alignment;

	public string Text
	{
		get { return text; }
		set { text = value ?? string.Empty; }
	}
	public Color Color
	{
		get { return color; }
		set { color = value; }
	}
	public float Width
	{
		get { return width; }
		set { width = value; }
	}
	public AlignmentMode Alignment
	{
		get { return alignment; }
		set { alignment = value; }
	}
}

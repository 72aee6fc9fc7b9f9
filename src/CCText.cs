using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Text drawn with a CCFont. It keeps its text, colour, wrap width and alignment and lays the text
/// out in lines (no glyphs are drawn here): lines break at '\n' and, when Width is above zero, between
/// words that would pass Width; each line's x offset follows the alignment.
/// </summary>
public class CCText : MonoBehaviour
{
	public enum AlignmentMode { Left, Center, Right }

	public CCFont font;
	[SerializeField] string text = string.Empty;
	[SerializeField] Color color = Color.white;
	[SerializeField] float width;
	[SerializeField] AlignmentMode alignment;

	public List<string> lines = new List<string>();
	public List<float> lineOffsets = new List<float>();

	public string Text
	{
		get { return text; }
		set { text = value ?? string.Empty; Layout(); }
	}
	public Color Color
	{
		get { return color; }
		set { color = value; }
	}
	public float Width
	{
		get { return width; }
		set { width = value; Layout(); }
	}
	public AlignmentMode Alignment
	{
		get { return alignment; }
		set { alignment = value; Layout(); }
	}

	void Awake()
	{
		Layout();
	}

	float Measure(string s)
	{
		return font != null ? font.Measure(s) : 0f;
	}

	void Layout()
	{
		lines.Clear();
		lineOffsets.Clear();
		foreach (string paragraph in text.Split('\n'))
		{
			string line = string.Empty;
			foreach (string word in paragraph.Split(' '))
			{
				string test = line.Length == 0 ? word : line + " " + word;
				if (width > 0 && line.Length > 0 && Measure(test) > width)
				{
					lines.Add(line);
					line = word;
				}
				else
				{
					line = test;
				}
			}
			lines.Add(line);
		}
		float box = width;
		if (box <= 0)
		{
			foreach (string line in lines)
			{
				box = Mathf.Max(box, Measure(line));
			}
		}
		foreach (string line in lines)
		{
			float spare = box - Measure(line);
			lineOffsets.Add(alignment == AlignmentMode.Left ? 0 : alignment == AlignmentMode.Center ? spare * 0.5f : spare);
		}
	}
}

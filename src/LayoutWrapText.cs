/*
 * Layout leaf that word-wraps a TextMesh's text to the available width and then sizes itself like
 * a mesh. RequestSize wraps first and then measures the renderer's bounds with scale divided out;
 * SetRect scales the transform so the text fills the rect. Start looks up the TextMesh and
 * MeshRenderer.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class LayoutWrapText : LayoutSize {

	#region Text
	[SerializeField][HideInInspector]
	string text;
	[ExposeProperty]
	public string Text
	{
		get
		{
			return text;
		}
		set
		{
			// Only a changed value remeasures the layout.
			if(value.CompareTo(text) != 0)
			{
				text = value;

				if(layoutBase)
				{
					layoutBase.InvalidateMeasure();
				}
			}
			else
			{
				text = value;
			}
		}
	}
	

	#endregion


	/// <summary>
	/// Greedy wrap on single spaces: a word joins the current line while the measured line width
	/// stays within maxWidth, otherwise it starts a new line, so a word wider than maxWidth gets a
	/// line to itself.
	/// </summary>
	void DoWordWrap(float maxWidth)
	{

		// remove local scale and word wrap then add back again

		Vector3 prevScale = transform.localScale;
		// A zero scale would break the division by lossy scale, so it becomes 1 while wrapping and
		// is restored at the end.
		if(transform.localScale.x == 0 || transform.localScale.y == 0)
		{
			transform.localScale = Vector3.one;
		}


		float globalScaleX = transform.lossyScale.x;


		string[] words = text.Split(' ');

		string result = string.Empty;
		string currentLine = string.Empty;
		foreach(string word in words)
		{

			string testLine;
			// Append new word
			if(currentLine.Length == 0)
			{
				testLine = word;
			}
			else 
			{
				testLine = currentLine + " " + word;
			}
			
			textMesh.text = testLine;
			// The width is divided by the global x scale so it is compared to maxWidth in unscaled
			// units.
			float x = Mathf.Abs(textMesh.renderer.bounds.size.x / globalScaleX);
			if( x > maxWidth)
			{
				result = result + currentLine + "\n";
				currentLine = word;
			}
			else
			{
				currentLine = testLine;
			}
		}
		result += currentLine;

		textMesh.text = result;

		transform.localScale = prevScale;
	}


	#region RequestSize()
	public override Vector2 RequestSize (Vector2 availiableSize)
	{

		// Do word wrap
		DoWordWrap(availiableSize.x);

		Vector2 requestSize;
		if(renderer != null)
		{
			if(transform.localScale.x == 0 || transform.localScale.y == 0)
			{
				Vector3 prevscale = transform.localScale;
				transform.localScale = Vector3.one;
				meshSize.x = Mathf.Abs(renderer.bounds.size.x);
				meshSize.y = Mathf.Abs(renderer.bounds.size.y);
				transform.localScale = prevscale;
			}
			else
			{
				meshSize.x = Mathf.Abs(renderer.bounds.size.x / transform.lossyScale.x);
				meshSize.y = Mathf.Abs(renderer.bounds.size.y / transform.lossyScale.y);
			}
			// A zero extent is replaced by a tiny value so that SetRect's division stays finite.
			if(meshSize.x == 0.0f)
			{
				meshSize.x = 1e-16f;
			}
			if(meshSize.y == 0.0f)
			{
				meshSize.y = 1e-16f;
			}
			requestSize.x = Mathf.Min(availiableSize.x, meshSize.x);
			requestSize.y = Mathf.Min(availiableSize.y, meshSize.y);
		}
		else
		{
			requestSize = new Vector2(1.0f, 1.0f);
		}
		return requestSize;

	}
	#endregion
	#region RectTransform
	public bool scaleZ = false;
	public MeshRenderer meshRenderer;
	public TextMesh textMesh;
	Bounds previousBounds;
	
	Vector2 meshSize = Vector2.one;

	public override void SetRect (Rect rectangle)
	{
		
		// Example: text 4 wide with rect 8 wide gives scaleX 2.
		float scaleX = rectangle.width / meshSize.x;
		float scaleY = rectangle.height / meshSize.y;
		float scaleZ = (this.scaleZ) ? (scaleX + scaleY) / 2.0f : 1.0f;
		transform.localScale = new Vector3(scaleX, scaleY, scaleZ);

		base.SetRect (rectangle);
	}
	#endregion
	
	void UpdateComponentLinks()
	{
		meshRenderer = gameObject.GetComponent<MeshRenderer>();
		textMesh = gameObject.GetComponent<TextMesh>();
	}
	
	void Start()
	{
		UpdateComponentLinks();
	}
	
	protected override void UpdateVisible (bool visible)
	{
		if(meshRenderer)
		{
			meshRenderer.enabled = visible;
		}
	}

}

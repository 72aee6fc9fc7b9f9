using UnityEngine;

/// <summary>
/// Provides basic color functionality.  MODEL
/// </summary>
public class UtilsColor : MonoBehaviour 
{
	//base color for the model before alpha lowering
	private Color quadCol;
	/// <summary>
	/// Null when no TDQuad is present; every later use of it is null-checked.
	/// </summary>
	private TDQuad quad;
	/// <summary>
	/// Starts at 1, so SetBaseCol before any SetAlpha shows the base color as it is.
	/// </summary>
	private float alpha = 1;
	
	/// <summary>
	/// Replaces the alpha value in a color
	/// </summary>
	public static Color ReplaceAlpha (Color col, float alpha)
	{
		col.a = alpha;
		return col;
	}
	
	
	/// <summary>
	/// Lowers the alpha channel on all TD Quads recursively
	/// </summary>
	/// <param name="t">
	/// A transform to set all quads recursively from
	/// <see cref="Transform"/>
	/// </param>
	/// <param name="alpha">
	/// The alpha to set recursivly
	/// <see cref="System.Single"/>
	/// </param>
	public static void SetAlphaRecurse(Transform t, float alpha)
	{
		// An object with UtilsColor scales its stored base alpha; a bare quad gets its alpha
		// replaced outright.
		UtilsColor colorChange = t.GetComponent<UtilsColor>();
		if (colorChange != null)
		{
			colorChange.SetAlpha(alpha);
		}
		else
		{
		    //do I have a quad?
			TDQuad q = t.GetComponent<TDQuad>();
			if (q != null)
			{
				q.Color = ReplaceAlpha(q.Color, alpha);
			}
		}
		
		// Recursion keeps going into children even when the parent had neither component.
		foreach (Transform trans in t)
		{
			SetAlphaRecurse(trans, alpha);
		}
	}
	
	//sets the base color before alpha translation
	public void SetBaseCol(Color c)
	{
		this.quadCol = c;
		if (quad != null)
		{
			quad.Color = ReplaceAlpha(quadCol, quadCol.a * alpha);
		}
	}
	
	private float GetCurrentAlpha()
	{
		return alpha;
	}
	
	void Awake()
	{
		quad = GetComponent<TDQuad>();
		if (quad != null)
		{
			// Captures the starting color once, so later alpha changes always scale this base
			// rather than compounding.
			quadCol = quad.Color;
		}
	}
	
	//sets the alpha for this TD Quad
	private void SetAlpha(float alpha)
	{
		this.alpha = alpha;
	
		if (quad != null)
		{
			// Example: a base alpha of 0.8 with an alpha of 0.5 gives 0.4.
			quad.Color = ReplaceAlpha(quadCol, quadCol.a * alpha);
		}
	}
}

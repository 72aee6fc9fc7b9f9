/*
 * Lets a TDQuad on the same object take part in layout: the quad's DefaultSize, clamped to the
 * available space, is the requested size, and the arranged rect's size is written to its
 * WorldSize. Without a quad it requests 1×1 and ignores rects.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LayoutQuad : LayoutSize {

	TDQuad quad;

	Bounds previousBounds;

	[ExposeProperty]
	public TDQuad Quad
	{
		get
		{
			return quad;
		}
	}

	public override Vector2 RequestSize (Vector2 availiableSize)
	{
		Vector2 size;
		if(quad)
		{
			size = quad.DefaultSize;
			size.x = Mathf.Min(availiableSize.x, size.x);
			size.y = Mathf.Min(availiableSize.y, size.y);
		}
		else 
		{
			size = new Vector2(1.0f, 1.0f);
		}
		return size;
	
	}

	public override void SetRect (Rect rectangle)
	{
		if(quad)
		{
			Vector2 size = new Vector2();
			size.x = rectangle.width;
			size.y = rectangle.height;
			quad.WorldSize = size;
		}
		base.SetRect (rectangle);
	}

	/// <summary>
	/// Runs on Reset and OnEnable; the quad is replaced only when one is found, and arrange is
	/// invalidated so the quad gets its rect.
	/// </summary>
	void UpdateComponentLinks()
	{
		TDQuad newQuad = gameObject.GetComponent<TDQuad>();
		if(newQuad)
		{
			if(layoutBase)
			{
				layoutBase.InvalidateArrange();
			}
			quad = newQuad;
		}
	}
	
	void Reset()
	{
		UpdateComponentLinks();
	}
	
	void OnEnable()
	{
		UpdateComponentLinks();
	}

	protected override void UpdateVisible (bool Visible)
	{
		if(quad)
		{
			quad.enabled = Visible;
		}
	}
}

/*
 * Stacks children one after another, downward with decreasing y when vertical and rightward
 * otherwise. Measuring sums the children's main-axis sizes and takes the largest cross-axis size,
 * offering each child only the space its predecessors left. Arranging walks the visible children
 * in order and offsets each from the one before.
 */
using System;
using UnityEngine;

public class LayoutStack : LayoutBase {
	[SerializeField][HideInInspector]
	bool vertical = true;	

	#region Vertical
	[ExposeProperty]
	public bool Vertical
	{
		get
		{
			return vertical;
		}
		set
		{
			if(value != vertical)
			{
				vertical = value;
				InvalidateMeasure();
			}
		}
	}
	#endregion
	

	/// <summary>
	/// Example, vertical: available height 100, children 30 and 50; the second is offered 70, and
	/// the total of 80 is clamped to 100.
	/// </summary>
	public override Vector2 DoMeasure (Vector2 availiableSize)
	{
		
		Vector2 requestedSize = new Vector2(0.0f, 0.0f);
		Vector2 requestSize = availiableSize;

		foreach(LayoutBase child in children)
		{
			child.Measure(availiableSize);
			
			if(vertical)
			{
				requestedSize.x = Mathf.Max(requestedSize.x, child.requestedSize.x);
				requestedSize.y += child.requestedSize.y;
				availiableSize.y = Mathf.Max(0.0f, availiableSize.y - child.requestedSize.y);
			}
			else 
			{
				requestedSize.y = Mathf.Max(requestedSize.y, child.requestedSize.y);
				requestedSize.x += child.requestedSize.x;
				availiableSize.x = Mathf.Max(0.0f, availiableSize.x - child.requestedSize.x);
			}
		}
		
		requestedSize.x = Mathf.Min(requestSize.x, requestedSize.x);
		requestedSize.y = Mathf.Min(requestSize.y, requestedSize.y);

		return requestedSize;
	}
	
	
	/// <summary>
	/// totalSize holds only the previous child's size, while childRectangle carries the offset
	/// forward: heights 30 and 50 from y=0 give y values 0, -30, then -80 for a third child.
	/// </summary>
	public override void DoArrange (Rect rectangle)
	{
		Rect childRectangle = new Rect(rectangle);

		float totalSize = 0.0f;
		foreach(LayoutBase child in children)
		{
			if(child.Visible != LayoutBase.Visibility.Collapsed)
			{
				if(vertical)
				{
					
					childRectangle.y -= totalSize;
					childRectangle.width = Mathf.Max(child.requestedSize.x, rectangle.width);
					childRectangle.height = child.requestedSize.y;
					
					totalSize = childRectangle.height;
				}
				else
				{
					
					childRectangle.x += totalSize;
					childRectangle.height = Mathf.Max(child.requestedSize.y, rectangle.height);
					childRectangle.width = child.requestedSize.x;

					totalSize = childRectangle.width;
				}
				child.Arrange(childRectangle);
				
			}
		}
	}

	/// <summary>
	/// Inset is the requested size minus margin and padding. Vertically, a height change over 0.1
	/// alters the total and forces a remeasure, as does a width past the inset or one equal to it;
	/// horizontally, any width change does.
	/// </summary>
	public override void ChildRequestedSizeChanged (LayoutBase child, Vector2 oldSize)
	{

		Vector2 inset;
		inset.x = requestedSize.x - Margin.width - Margin.x - Padding.width - Padding.x;
		inset.y = requestedSize.y - Margin.height - Margin.y - Padding.height - Padding.y;

		if(vertical)
		{
			bool significantHeightChange = Math.Abs(oldSize.y - child.requestedSize.y) > 0.1f;

			if(significantHeightChange || (child.requestedSize.x > inset.x || oldSize.x == inset.x))
			{
				InvalidateMeasure();
			}
		}
		else
		{
			if(oldSize.x != child.requestedSize.x || child.requestedSize.y > inset.y || oldSize.y == inset.y)
			{
				InvalidateMeasure();
			}
			if(HorizontalAlign == HAlign.Stretch) // In horizontal stacking mode stretching can take up excess space that we have (if child size decrease we can still use this)
			{
				if(child.requestedSize.x > inset.x || oldSize.x == inset.x)
				{
					InvalidateMeasure();
				}
			}
		}
		InvalidateArrange();
	}
}

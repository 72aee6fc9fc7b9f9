/*
 * Layout leaf for an arbitrary object with a fixed DefaultSize, which it always requests. When
 * scaleToFit is on, SetRect scales the object so that size maps to the rect, optionally keeping
 * the aspect ratio. Hiding deactivates the object and all its children.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LayoutSizeGameObject : LayoutSize
{

	
	[SerializeField]
	[HideInInspector]
	Vector2 defaultSize;
	[HideInInspector]
	[SerializeField]
	bool scaleToFit = true;
	
	[SerializeField]
	[HideInInspector]
	bool constrainAspectRatio = true;

	#region Scale To Fit
	[ExposeProperty]
	public bool ScaleToFit
	{
		get
		{
			return scaleToFit;
		}
		set
		{
			if(scaleToFit != value)
			{
				scaleToFit = value;
				if(layoutBase)
				{
					layoutBase.InvalidateArrange();
				}
			}
		}
	}
	#endregion

	#region Constrain Aspect Ratio
	[ExposeProperty]
	public bool ConstrainAspectRatio
	{
		get
		{
			return constrainAspectRatio;
		}
		set
		{
			if(constrainAspectRatio != value)
			{
				constrainAspectRatio = value;
				if(layoutBase)
				{
					layoutBase.InvalidateArrange();
				}
			}
		}
	}
	#endregion

	#region Default Size
	[ExposeProperty]
	public Vector2 DefaultSize
	{
		get
		{
			return defaultSize;
		}
		set
		{
			if(value != defaultSize)
			{
				defaultSize = value;
				if(layoutBase)
				{
					layoutBase.InvalidateMeasure();
				}
			}
		}
	}
	#endregion


	public override Vector2 RequestSize(Vector2 size)
	{
		
		return defaultSize;
	}

	public override void SetRect (Rect rectangle)
	{
		base.SetRect (rectangle);

		// Skipped when a default dimension is zero, which would divide by zero.
		if(scaleToFit && defaultSize.x != 0 && defaultSize.y != 0)
		{
			Vector3 scale = new Vector3();
			scale.x = rectangle.width / defaultSize.x;
			scale.y = rectangle.height / defaultSize.y;
			// Uses the larger factor on all axes: default 2×1 into a 6×6 rect gives 3 and 6, so
			// scale 6 throughout.
			if(constrainAspectRatio)
			{
				if(scale.x < scale.y)
				{
					scale.x = scale.y;
				}
				else 
				{
					scale.y = scale.x;
				}
				scale.z = scale.x;
			}
			else
			{
				// Without the constraint, depth uses the average of x and y.
				scale.z = (scale.x + scale.y) / 2.0f;
			}
			transform.localScale = scale;
		}
	}

	protected override void UpdateVisible (bool visible)
	{
		gameObject.SetActiveRecursively(visible);
	}
	
}

/*
 * Base class for components that give a layout leaf its content size. On Awake and OnEnable each
 * finds its BoxCollider and its nearest LayoutBase. The layout calls RequestSize for a desired
 * size and SetRect with the arranged rect. Effective visibility is the lower, by the enum's
 * ordering, of the component's own Visible and the LayoutBase's ActualVisibility.
 */
using UnityEngine;

[ExecuteInEditMode]
public abstract class LayoutSize : MonoBehaviour
{

	
	[SerializeField]
	[HideInInspector]
	protected LayoutBase layoutBase;
	BoxCollider boxCollider;

	#region RequestSize()
	public abstract Vector2 RequestSize(Vector2 size);
	#endregion

	#region Visibility Settings
	[SerializeField][HideInInspector]
	LayoutBase.Visibility visible = global::LayoutBase.Visibility.Visible;
	[SerializeField][HideInInspector]
	LayoutBase.Visibility actualVisibility = global::LayoutBase.Visibility.Visible;

	#endregion
	
	[ExposeProperty (readOnly = true)]
	public LayoutBase LayoutBase
	{
		get
		{
			return layoutBase;
		}
		set
		{
			layoutBase = value;
		}
	}
	
	[ExposeProperty (readOnly = true)]
	public GameObject GameObject
	{
		get
		{
			return gameObject;
		}
	}
		
	#region RectTransform
	/// <summary>
	/// The collider matches the rect, and its center has y negated because rects extend downward: a
	/// 4×2 rect gives center (2,-1).
	/// </summary>
	public virtual void SetRect(Rect rectangle)
	{
		if(boxCollider)
		{
			Vector3 size = new Vector3(rectangle.width, rectangle.height, boxCollider.size.z);
			boxCollider.size = size;

			size.y = -size.y;
			boxCollider.center = size/2.0f;
		}
	}
	#endregion
	
	#region RectTransform
	[ExposeProperty (readOnly = true)]
	public BoxCollider BoxCollider
	{
		get
		{
			return boxCollider;
		}
	}
	#endregion
	
	#region Visibility
	[ExposeProperty]
	public LayoutBase.Visibility Visible
	{
		get
		{
			return visible;
		}
		set
		{
			if(visible != value)
			{
				LayoutBase.Visibility oldVisible = visible;
				visible = value;

				// We should be no bigger than our parent 
				LayoutBase.Visibility newActualVis = value;
				if(layoutBase)
				{
					// Only entering or leaving Collapsed changes the space taken, so only those
					// changes remeasure.
					if(value == global::LayoutBase.Visibility.Collapsed || oldVisible == global::LayoutBase.Visibility.Collapsed)
					{
						layoutBase.InvalidateMeasure();
					}

					if(layoutBase.ActualVisibility < newActualVis)
					{
						newActualVis = layoutBase.ActualVisibility;
					}
				}
				ActualVisibility = newActualVis;
			}
		}
	}

	[ExposeProperty(readOnly = true)]
	public LayoutBase.Visibility ActualVisibility
	{
		get
		{
			return actualVisibility;
		}
		// The value is capped at the component's own visibility; only a real change toggles the
		// collider and calls UpdateVisible.
		set
		{
			// When setting actual visibility we ensure we are no greater than our own visibility

			LayoutBase.Visibility newActualVis = value;
			if(visible < newActualVis)
			{
				newActualVis = visible;
			}

			if(newActualVis != actualVisibility)
			{
				actualVisibility = newActualVis;

				bool isVisible = newActualVis == global::LayoutBase.Visibility.Visible;

				if(boxCollider)
				{
					boxCollider.enabled = isVisible;
				}

				UpdateVisible(isVisible);
			}
		}
	}

	protected virtual void UpdateVisible(bool visible)
	{}
	#endregion

	void Awake()
	{
		SetupComponent();
	}
	
	void OnEnable()
	{
		SetupComponent();
	}

	/// <summary>
	/// Fills only links that are missing, so a serialized layoutBase is kept.
	/// </summary>
	void SetupComponent()
	{
		if(!boxCollider)
		{
			boxCollider = GetComponent<BoxCollider>();
		}
		if(!layoutBase)
		{
			layoutBase = global::LayoutBase.FindParentLayoutBase(gameObject.transform);
		}
	}

}

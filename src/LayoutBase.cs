/*
 * Provides a two-pass measure-and-arrange layout for a tree of GameObjects. Each LayoutBase finds
 * its layout parent by walking up the transform hierarchy and keeps its layout children sorted by
 * ChildOrder. Property setters clear the measured or arranged flag and enqueue the node with the
 * LayoutManager singleton; Measure and Arrange recompute only when that flag is cleared or their
 * input changed, then take the node off the queue. Measure turns an available size into
 * requestedSize by removing margins, clamping to min, max and explicit size, removing padding and
 * calling the virtual DoMeasure; Arrange places the node inside its parent's slot and hands the
 * inner area to the virtual DoArrange.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class LayoutBase : MonoBehaviour, IComparable {
	public static bool LogInvalidateMeasure = false;

	/// <summary>
	/// Sentinel for an unset ExplicitSize axis; Measure treats any explicit value below it as
	/// fixed, and Arrange compares against it exactly.
	/// </summary>
	public const float Auto = 3.4028235E+37f;

	public enum HAlign {
		Left,
		Right,
		Center,
		Stretch
	}
	public enum VAlign {
		Top,
		Bottom,
		Center,
		Stretch
	}
	/// <summary>
	/// Ordered so that a lower value hides more: ActualVisibility takes the smaller of a node's own
	/// value and its parent's, so Collapsed beats Hidden beats Visible.
	/// </summary>
	public enum Visibility {
		Collapsed,
		Hidden,
		Visible
	}
	[ExposeProperty]
	public Visibility Visible {
		get { return this.visible; }
		set {
			if (this.visible != value) {
				// Only changes to or from Collapsed affect size, because a collapsed node measures
				// as its margins alone while Hidden keeps its space.
				if (value == Visibility.Collapsed || this.visible == Visibility.Collapsed) {
					this.InvalidateMeasure();
				}
				this.visible = value;

				// The effective value is capped by the parent's ActualVisibility, and the
				// ActualVisibility setter caps it again by this.visible before pushing it to the
				// visual and children.
				LayoutBase parentBase = this.Parent;
				Visibility visibility = value;
				if (parentBase) {
					if (parentBase.ActualVisibility < visibility) {
						visibility = parentBase.ActualVisibility;
					}
				}
				this.ActualVisibility = visibility;
			}
		}
	}
	[ExposeProperty]
	public Vector3 Offset {
		get { return this.offset; }
		set {
			if (this.offset != value) {
				// Removes the old offset from the current position and adds the new one, so the
				// position Arrange computed is kept; Arrange adds offset again on every placement.
				Vector3 current = this.transform.localPosition - this.offset;
				current += value;
				this.offset = value;
				this.transform.localPosition = current;
			}
		}
	}

	[ExposeProperty(readOnly = true)]
	public Visibility ActualVisibility {
		get { return this.actualVisibility; }
		set {
			Visibility newValue = value;
			// Clamps the incoming value, usually the parent's, to this node's own Visible, so a
			// Hidden child stays Hidden under a Visible parent.
			if (this.visible < newValue) {
				newValue = this.visible;
			}
			if (newValue != this.actualVisibility) {
				this.actualVisibility = newValue;
				if (this.layoutVisual) {
					this.layoutVisual.ActualVisibility = newValue;
				}
				// Recurses down the subtree, stopping at any node whose clamped value does not
				// change.
				foreach (var child in this.children) {
					child.ActualVisibility = newValue;
				}
			}
		}
	}

	[SerializeField, HideInInspector]
	private Visibility visible = Visibility.Visible;

	[HideInInspector, SerializeField]
	private Visibility actualVisibility = Visibility.Visible;

	[ExposeProperty]
	public HAlign HorizontalAlign {
		get { return this.horizontalAlign; }
		set {
			if (this.horizontalAlign != value) {
				this.horizontalAlign = value;
				this.InvalidateArrange();
			}
		}
	}
	[ExposeProperty]
	public VAlign VerticalAlign {
		get { return this.verticalAlign; }
		set {
			if (this.verticalAlign != value) {
				this.verticalAlign = value;
				this.InvalidateArrange();
			}
		}
	}


	[ExposeProperty(editAsInt = true, minValue = 0f)]
	public Rect Margin {
		get { return this.margin; }
		set {
			if (this.margin != value) {
				this.margin = value;
				this.InvalidateMeasure();
				this.InvalidateArrange();
			}
		}
	}

	[ExposeProperty(editAsInt = true, minValue = 0f)]
	public Rect Padding {
		get { return this.padding; }
		set {
			if (this.padding != value) {
				this.padding = value;
				this.InvalidateMeasure();
				this.InvalidateArrange();
			}
		}
	}

	[ExposeProperty(Labels = new string[] { "Width", "Height" }, editAsInt = true, minValue = 0f)]
	public Vector2 MinSize {
		get { return this.minSize; }
		set {
			if (this.minSize != value) {
				this.minSize = value;
				// Re-measures only when the new minimum plus margins exceeds the current requested
				// size on either axis.
				if (value.x + this.margin.width + this.margin.x > this.requestedSize.x ||
					value.y + this.margin.height + this.margin.y > this.requestedSize.y) {
					this.InvalidateMeasure();
				}
			}
		}
	}

	[ExposeProperty(Labels = new string[] { "Width", "Height" }, editAsInt = true, floatNames = new string[] { "Infinity" }, floatValues = new float[] { float.MaxValue }, minValue = 0f)]
	public Vector2 MaxSize {
		get { return this.maxSize; }
		set {
			if (this.maxSize != value) {
				// Only a shrinking maximum can force a re-measure, and only when the current
				// requested size no longer fits under the new maximum plus margins.
				if (this.maxSize.x > value.x || this.maxSize.y > value.y) {
					if (this.requestedSize.x > value.x + this.margin.width + this.margin.x ||
						this.requestedSize.y > value.y + this.margin.height + this.margin.y) {
						this.InvalidateMeasure();
					}
				}
				this.maxSize = value;
			}
		}
	}

	[ExposeProperty(Labels = new string[] { "Width", "Height" }, editAsInt = true, floatNames = new string[] { "Auto" }, floatValues = new float[] { Auto }, minValue = 0f)]
	public Vector2 ExplicitSize {
		get { return this.explicitSize; }
		set {
			if (value != this.explicitSize) {
				this.explicitSize = value;
				this.InvalidateMeasure();
			}
		}
	}

	[ExposeProperty(interfaceType = typeof(Component))]
	public LayoutSize LayoutVisual {
		get { return this.layoutVisual; }
		set {
			if (value != this.layoutVisual) {
				this.layoutVisual = value;
				if (this.layoutVisual != null) {
					this.layoutVisual.LayoutBase = this;
					this.layoutVisualGO = this.layoutVisual.gameObject;
				} else {
					this.layoutVisualGO = null;
				}
			}
		}
	}

	/// <summary>
	/// A root node is never moved by Arrange; its transform position stays where it is.
	/// </summary>
	public bool isRoot;

	[SerializeField, HideInInspector]
	private Vector3 offset;

	[SerializeField, HideInInspector]
	private HAlign horizontalAlign;

	[SerializeField, HideInInspector]
	private VAlign verticalAlign;

	[SerializeField, HideInInspector]
	private Rect margin = new Rect();

	[SerializeField, HideInInspector]
	public Rect padding = new Rect();

	[SerializeField, HideInInspector]
	private GameObject layoutVisualGO;
	private LayoutSize layoutVisual;

	[SerializeField, HideInInspector]
	private Vector2 minSize = new Vector2(0, 0);

	[SerializeField, HideInInspector]
	private Vector2 maxSize = new Vector2(float.MaxValue, float.MaxValue);

	[SerializeField, HideInInspector]
	private Vector2 explicitSize = new Vector2(Auto, Auto);

	[SerializeField, HideInInspector]
	private int childOrder;

	/// <summary>
	/// Inputs and result of the last Measure and Arrange, used as caches so calls with the same
	/// argument skip recomputation; internal so other layout classes read a child's requestedSize
	/// directly.
	/// </summary>
	internal Vector2 lastAvaliableSize = new Vector2();
	internal Vector2 requestedSize = new Vector2();
	internal Rect lastArrange = new Rect();
	private Vector2 actualSize = new Vector2();

	/// <summary>
	/// Child transform count at the last scan; UpdateChildList rescans only when it differs unless
	/// forced.
	/// </summary>
	private int numChildTransforms;

	/// <summary>
	/// Cleared when a child's ChildOrder changes, so EnsureChildrenSorted re-sorts lazily before
	/// the next Measure or Arrange.
	/// </summary>
	private bool childrenSorted;

	/// <summary>
	/// Nearest ancestor carrying a LayoutBase, skipping plain transforms in between; null for a
	/// top-level node.
	/// </summary>
	public LayoutBase Parent {
		get {
			return FindParentLayoutBase(gameObject.transform.parent);
		}
	}

	public string GetPath() {
		LayoutBase parent = this.Parent;
		if (parent)
			return parent.GetPath() + "/" + this.name;
		else
			return this.name;
	}

	static public LayoutBase FindParentLayoutBase(Transform parentTransform) {
		while (parentTransform != null) {
			LayoutBase parentLayout = parentTransform.GetComponent<LayoutBase>();
			if (parentLayout != null) {
				return parentLayout;
			}
			parentTransform = parentTransform.parent;
		}

		return null;
	}

	[ExposeProperty]
	public int ChildOrder {
		get {
			return this.childOrder;
		}
		set {
			if (this.childOrder != value) {
				this.childOrder = value;
				LayoutBase parent = this.Parent;
				if (parent != null) {
					parent.childrenSorted = false;
					parent.InvalidateArrange();
				}
			}
		}
	}

	/// <summary>
	/// Opens a gap in the sibling order: with relativeToMe at order 3 and beforeOrAfter 1, newIndex
	/// is 4, siblings at 4 and 5 move to 5 and 6, and insertMe takes 4; zero or negative
	/// beforeOrAfter inserts at 3.
	/// </summary>
	public void InsertChild(LayoutBase insertMe, int beforeOrAfter, LayoutBase relativeToMe) {
		int newIndex = relativeToMe.ChildOrder;
		if (beforeOrAfter > 0)
			++newIndex;

		foreach (LayoutBase child in this.children) {
			// Writes the field directly, so these shifts neither mark the list unsorted nor
			// invalidate arrange; the ChildOrder assignment below does that through insertMe's
			// parent.
			if (child.ChildOrder >= newIndex)
				++child.childOrder;
		}

		insertMe.ChildOrder = newIndex;
		if (this.children.Contains(insertMe) == false)
			this.children.Add(insertMe);
	}

	public int CompareTo(object obj) {
		LayoutBase that = obj as LayoutBase;

		// Ascending by childOrder, the order List.Sort gives children in AddChild and
		// EnsureChildrenSorted.
		return childOrder - that.childOrder;
	}

	[ExposeProperty]
	public Vector2 LastAvaliableSize { get { return this.lastAvaliableSize; } }
	[ExposeProperty]
	public Vector2 RequestedSize { get { return this.requestedSize; } }
	[ExposeProperty]
	public Rect LastArrange { get { return this.lastArrange; } }
	[ExposeProperty]
	public Vector2 ActualSize { get { return this.actualSize; } }


	/// <summary>
	/// Registers with the layout parent, then forces a full child scan, because the children list
	/// is not serialized and starts empty.
	/// </summary>
	void Start() {
		LayoutBase parent = this.Parent;
		if (parent != null) {
			parent.AddChild(this);
		}

		UpdateChildList(false, true);
		SetupLayoutVisual();
	}

	/// <summary>
	/// Returns the cached requestedSize unless invalidated or the available size changed. Example
	/// with margin totals of 10, padding totals of 4 and default limits: available width 100
	/// becomes 90, then 86 for DoMeasure; a DoMeasure width of 20 becomes 24, then 34.
	/// </summary>
	public Vector2 Measure(Vector2 availiableSize) {
		// Picks up children added or removed in the transform hierarchy before they are measured.
		this.UpdateChildList(false, false);

		EnsureChildrenSorted();

		if (this.measured == false || this.lastAvaliableSize.x != availiableSize.x || this.lastAvaliableSize.y != availiableSize.y) {
			Vector2 newSize;
			Vector2 margins = new Vector2(this.margin.xMax, this.margin.yMax);

			if (this.visible != Visibility.Collapsed) {
				this.lastAvaliableSize = availiableSize;
				// A new measure may change the size, so the arrange pass must run again.
				this.InvalidateArrange();

				Vector2 thisAvaliable = new Vector2(Mathf.Max(0, availiableSize.x - margins.x), Mathf.Max(0, availiableSize.y - margins.y));
				Vector2 paddings = new Vector2(this.padding.xMax, this.padding.yMax);
				Vector2 available = thisAvaliable;

				Vector2 min = this.minSize;
				// The maximum is raised to the minimum when they conflict, and an explicit size
				// narrows both bounds; if explicit is below the minimum, the clamps below still
				// yield the minimum.
				Vector2 max = new Vector2(System.Math.Max(min.x, this.maxSize.x), System.Math.Max(min.y, this.maxSize.y));
				if (this.explicitSize.x < Auto) {
					min.x = Mathf.Max(min.x, this.explicitSize.x);
					max.x = Mathf.Min(max.x, this.explicitSize.x);
				}
				if (this.explicitSize.y < Auto) {
					min.y = Mathf.Max(min.y, this.explicitSize.y);
					max.y = Mathf.Min(max.y, this.explicitSize.y);
				}

				available.x = Mathf.Max(min.x, Mathf.Min(available.x, max.x));
				available.y = Mathf.Max(min.y, Mathf.Min(available.y, max.y));

				// Padding comes off after clamping, so min, max and explicit sizes include padding
				// but not margins.
				available.x = Mathf.Max(0, available.x - paddings.x);
				available.y = Mathf.Max(0, available.y - paddings.y);

				Vector2 requested = this.DoMeasure(available);
				requested += paddings;

				// The visual is asked with the clamped size including padding, and the larger of
				// its request and the content request wins on each axis.
				if (this.layoutVisual) {
					thisAvaliable.x = Mathf.Max(min.x, Mathf.Min(thisAvaliable.x, max.x));
					thisAvaliable.y = Mathf.Max(min.y, Mathf.Min(thisAvaliable.y, max.y));
					Vector2 visualRequested = this.layoutVisual.RequestSize(thisAvaliable);
					requested.x = Mathf.Max(visualRequested.x, requested.x);
					requested.y = Mathf.Max(visualRequested.y, requested.y);
				}

				requested.x = Mathf.Max(min.x, Mathf.Min(requested.x, max.x));
				requested.y = Mathf.Max(min.y, Mathf.Min(requested.y, max.y));

				requested += margins;

				newSize = new Vector2(Mathf.Max(min.x, requested.x), Mathf.Max(min.y, requested.y));
			} else {
				// A collapsed node still reserves its margins.
				newSize = margins;
			}

			Vector2 previousSize = this.requestedSize;
			// The parent hears only of a real change; the base handler re-measures it, while
			// subclasses may decide more selectively.
			if (newSize != previousSize) {
				this.requestedSize = newSize;
				LayoutBase parent = this.Parent;
				if (parent != null)
					parent.ChildRequestedSizeChanged(this, previousSize);
			}
		}

		this.measured = true;
		// Takes this node off the LayoutManager's pending measures whether or not anything was
		// recomputed.
		UtilsMonoSingleton<LayoutManager>.Instance.RemoveMeasure(this);
		return requestedSize;
	}

	public virtual void ChildRequestedSizeChanged(LayoutBase child, Vector2 oldSize) {
		this.InvalidateMeasure();
	}

	public virtual Vector2 DoMeasure(Vector2 availiableSize) {
		return new Vector2(0, 0);
	}

	/// <summary>
	/// Enqueues only on the change from measured to unmeasured, so repeated calls add the node
	/// once; without a LayoutManager instance the flag is still cleared.
	/// </summary>
	public void InvalidateMeasure() {
		if (this.measured == true) {
			this.measured = false;
			LayoutManager manager = UtilsMonoSingleton<LayoutManager>.Instance;
			if (manager) {
				UtilsMonoSingleton<LayoutManager>.Instance.AddMeasure(this);
			}
		}
	}


	[ExposeProperty]
	public bool Measured { get { return this.measured; } }

	[ExposeProperty]
	public bool Arranged { get { return this.arranged; } }

	/// <summary>
	/// Both start true so the first InvalidateMeasure or InvalidateArrange actually enqueues the
	/// node.
	/// </summary>
	private bool measured = true;
	private bool arranged = true;

	/// <summary>
	/// space is the slot from the parent in its local coordinates, with content running downward
	/// toward negative y.
	/// </summary>
	public void Arrange(Rect space) {
		if (this.arranged == false || this.lastArrange.x != space.x || this.lastArrange.y != space.y || this.lastArrange.width != space.width || this.lastArrange.height != space.height) {
			EnsureChildrenSorted();
			this.lastArrange = space;

			Vector2 extents = new Vector2(this.margin.xMax + this.padding.xMax, this.margin.yMax + this.padding.yMax);
			space.width -= extents.x; space.height -= extents.y;
			// Keeps the requested width unless stretching with no explicit width; Stretch with an
			// explicit width is centered. Example: slot width 200, margin and padding totals 10
			// and 4, requested width 34 gives width 20, and Right moves x by 166 (Center by 83).
			if (this.horizontalAlign != LayoutBase.HAlign.Stretch || this.explicitSize.x != Auto) {
				float desiredWidth = this.requestedSize.x - extents.x;
				float diff = space.width - desiredWidth;
				space.width = desiredWidth;
				if (this.horizontalAlign == LayoutBase.HAlign.Right) {
					space.x += diff;
				} else if (this.horizontalAlign != LayoutBase.HAlign.Left) {
					space.x += diff * 0.5f;
				}
			}

			if (this.verticalAlign != LayoutBase.VAlign.Stretch || this.explicitSize.y != Auto) {
				float desiredHeight = this.requestedSize.y - extents.y;
				float diff = space.height - desiredHeight;
				space.height = desiredHeight;
				// Subtracts because lower positions have smaller y.
				if (this.verticalAlign == LayoutBase.VAlign.Bottom) {
					space.y -= diff;
				} else if (this.verticalAlign != LayoutBase.VAlign.Top) {
					space.y -= diff * 0.5f;
				}
			}

			if (this.isRoot == false) {
				// Adds the left margin and subtracts the top margin, keeping z and the Offset.
				transform.localPosition = new Vector3(offset.x + space.x + this.margin.x, offset.y + space.y - this.margin.y, transform.localPosition.z);
			}

			// From here space is in this node's own local coordinates: children start inside the
			// padding at the top-left, and width and height exclude margins and padding.
			space.x = this.padding.x;
			space.y = -this.padding.y;
			this.DoArrange(space);
			// actualSize includes padding but not margins, and the visual gets that rectangle
			// anchored at the local origin.
			space.width += this.padding.xMax; space.height += this.padding.yMax;
			this.actualSize = new Vector2(space.width, space.height);

			if (this.layoutVisual != null) {
				space.x = 0; space.y = 0;
				this.layoutVisual.SetRect(space);
			}
		}
		this.arranged = true;

		UtilsMonoSingleton<LayoutManager>.Instance.RemoveArrange(this);
	}

	/// <summary>
	/// Drops children that were destroyed or moved under another transform; they are collected
	/// first because removing inside the foreach would break the enumerator.
	/// </summary>
	private void RemoveStaleChildren() {
		List<LayoutBase> staleGraphics = null;
		foreach (var graphic in this.children) {
			if (!graphic || graphic.transform.parent != this.transform) {
				if (staleGraphics == null)
					staleGraphics = new List<LayoutBase>();
				staleGraphics.Add(graphic);
			}
		}

		if (staleGraphics != null) {
			foreach (var graphic in staleGraphics)
				this.children.Remove(graphic);
		}
	}

	public virtual void DoArrange(Rect size) {
	}

	public void InvalidateArrange() {
		// Like InvalidateMeasure, enqueues only on the first call after an arrange.
		if (this.arranged == true) {
			this.arranged = false;
			LayoutManager manager = UtilsMonoSingleton<LayoutManager>.Instance;
			manager.AddArrange(this);
		}
	}

	/// <summary>
	/// Sets both flags true first so the two Invalidate calls pass their guards and re-enqueue the
	/// node even if it was already dirty.
	/// </summary>
	public void ResetMeasureAndArrangedState() {
		this.measured = true;
		this.arranged = true;
		InvalidateMeasure();
		InvalidateArrange();
	}

	/// <summary>
	/// Restores the visual reference and queues a re-measure each time the component is enabled.
	/// </summary>
	public virtual void OnEnable() {
		this.SetupLayoutVisual();

		InvalidateMeasure();
	}

	[ExposeProperty]
	public List<LayoutBase> Children {
		get {
			return this.children;
		}
	}
	/// <summary>
	/// Not serialized; rebuilt at runtime by Start, AddChild and UpdateChildList from the transform
	/// hierarchy.
	/// </summary>
	[NonSerialized]
	protected List<LayoutBase> children = new System.Collections.Generic.List<LayoutBase>();

	public void UpdateChildList(bool recurse, bool force) {
		// The transform count is a cheap change check; force rescans regardless.
		if (force || this.numChildTransforms != this.transform.GetChildCount()) {
			this.numChildTransforms = this.transform.GetChildCount();
			RemoveStaleChildren();
			foreach (Transform childTransform in this.transform) {
				LayoutBase child = childTransform.GetComponent<LayoutBase>();
				if (child != null) {
					// Recursion goes only into newly added children unless force is set, so an
					// ordinary rescan does not walk the whole subtree.
					if (AddChild(child) || force) {
						if (recurse) {
							child.UpdateChildList(recurse, force);
						}
					}
				}
			}
		}
	}

	public void EnsureChildrenSorted()
	{
		if (this.childrenSorted == false) {
			this.children.Sort();
			this.childrenSorted = true;
		}
	}

	/// <summary>
	/// Returns false for a child already listed; a new child gets the list re-sorted, its
	/// ActualVisibility capped by this node's, and this node's measure invalidated.
	/// </summary>
	public bool AddChild(LayoutBase child) {
		if (this.children.Contains(child))
			return false;
		this.children.Add(child);
		this.children.Sort();

		Visibility childVisibility = child.Visible;
		if (this.ActualVisibility < childVisibility) {
			childVisibility = this.ActualVisibility;
		}
		child.ActualVisibility = childVisibility;

		this.InvalidateMeasure();
		return true;
	}

	public void RemoveChild(LayoutBase child) {
		this.children.Remove(child);
		this.InvalidateMeasure();
	}

	private void SetupLayoutVisual() {
		// Fills the reference only when it is missing, from the serialized GameObject.
		if (this.layoutVisual == null && this.layoutVisualGO) {
			this.layoutVisual = this.layoutVisualGO.GetComponent(typeof(LayoutSize)) as LayoutSize;
		}
	}
}

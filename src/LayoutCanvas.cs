/*
 * Overlays all children in one area: measuring takes the largest child size on each axis,
 * arranging gives each child the full inner rectangle, and a child's size change re-measures the
 * canvas only when it can alter the canvas size.
 */
using UnityEngine;

public class LayoutCanvas : LayoutBase
{
    public override Vector2 DoMeasure(Vector2 availiableSize)
    {
        Vector2 size = new Vector2(0, 0);
        foreach (LayoutBase child in this.children)
        {
            child.Measure(availiableSize);
            size.x = Mathf.Max(size.x, child.requestedSize.x);
            size.y = Mathf.Max(size.y, child.requestedSize.y);
        }
        return size;
    }

    public override void DoArrange(Rect rectangle)
    {
        foreach (LayoutBase child in this.children)
        {
            if (child)
            {
                child.Arrange(rectangle);
            }
        }
    }

    public override void ChildRequestedSizeChanged(LayoutBase child, Vector2 oldSize)
    {
        Vector2 thisAvaliable;
        // Content size this canvas last requested, without margins and padding.
        thisAvaliable.x = this.requestedSize.x - Margin.width - Margin.x - Padding.width - Padding.x;
        thisAvaliable.y = this.requestedSize.y - Margin.height - Margin.y - Padding.height - Padding.y;
        // Re-measures when that axis is Auto and the child now exceeds the content size or its old
        // size was under 0.01 above it; the height test runs only when the width test did not
        // fire.
        if (this.ExplicitSize.x == LayoutBase.Auto &&
            (child.requestedSize.x > thisAvaliable.x || oldSize.x - thisAvaliable.x < 0.01f))
        {
            this.InvalidateMeasure();
        }
        else if (this.ExplicitSize.y == LayoutBase.Auto &&
            (child.requestedSize.y > thisAvaliable.y || oldSize.y - thisAvaliable.y < 0.01f))
        {
            this.InvalidateMeasure();
        }

        // Arrange is always redone so the child is placed with its new size.
        this.InvalidateArrange();
    }
}

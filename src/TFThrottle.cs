using UnityEngine;

/// <summary>
/// The throttle the player drags on the rev counter: dragging up by dragDistance (in screen units)
/// from where the drag began opens it fully. The rev counter reads it while it is being dragged.
/// </summary>
public class TFThrottle : MonoBehaviour
{
	public float dragDistance = 200.0f;

	private float throttle = 0.0f;
	private float startThrottle = 0.0f;
	private Vector3 startDrag;
	private float lastDragY;
	private bool dragging = false;

	void OnPress(UIUser user)
	{
		user.StartDrag();
	}

	public void OnDrag(UIUser user)
	{
		user.Dragging = true;
		dragging = true;
		startDrag = user.Position;
		lastDragY = startDrag.y;
		startThrottle = throttle;
	}

	public void OnDragUpdate(UIUser user)
	{
		if (!dragging)
			return;
		lastDragY = user.Position.y;
		throttle = Mathf.Clamp01(startThrottle + (lastDragY - startDrag.y) / dragDistance);
	}

	public void OnDragRelease(UIUser user)
	{
		dragging = false;
	}

	public void OnDrop(UIUser user)
	{
		OnDragRelease(user);
	}

	public bool IsDragging()
	{
		return dragging;
	}

	// 0..1
	public float GetThrottle()
	{
		return throttle;
	}

	// Seeds the throttle mid-drag: later drag movement continues from this value.
	public void SetThrottle(float value)
	{
		throttle = Mathf.Clamp01(value);
		startThrottle = throttle;
		if (dragging)
		{
			startDrag.y = lastDragY;
		}
	}

	public void Reset()
	{
		throttle = 0.0f;
		startThrottle = 0.0f;
		dragging = false;
	}
}

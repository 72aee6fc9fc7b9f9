using UnityEngine;

/// <summary>
/// The level map camera: dragged to scroll within the bounds of the map groups (minX..maxX,
/// minY..maxY), and zoomed in on a group or out over the whole map.
/// </summary>
[RequireComponent(typeof(Camera))]
public class FEScrollMap : UtilsMonoSceneSingleton<FEScrollMap>
{
	public float minX;
	public float maxX;
	public float minY;
	public float maxY;

	public float zoomedInSize = 5.0f;
	public float zoomedOutSize = 10.0f;
	public float zoomTime = 0.5f;

	bool zoomedIn;
	Vector2 startDrag;
	Vector3 startPosition;

	public bool CurrentZoomInState
	{
		get
		{
			return zoomedIn;
		}
	}

	/// <summary>
	/// Local position of the map camera, kept inside the bounds; a property so tweens can move it.
	/// </summary>
	public Vector3 Position
	{
		get
		{
			return transform.localPosition;
		}
		set
		{
			transform.localPosition = value;
			Vector3 world = transform.position;
			if (minX <= maxX)
			{
				world.x = Mathf.Clamp(world.x, minX, maxX);
			}
			if (minY <= maxY)
			{
				world.y = Mathf.Clamp(world.y, minY, maxY);
			}
			transform.position = world;
		}
	}

	public void ZoomIn(bool instant = false)
	{
		zoomedIn = true;
		if (instant)
		{
			GetComponent<Camera>().orthographicSize = zoomedInSize;
		}
	}

	public void ZoomOut(bool instant = false)
	{
		zoomedIn = false;
		if (instant)
		{
			GetComponent<Camera>().orthographicSize = zoomedOutSize;
		}
	}

	void Update()
	{
		Camera mapCamera = GetComponent<Camera>();
		float target = zoomedIn ? zoomedInSize : zoomedOutSize;
		float step = Mathf.Abs(zoomedOutSize - zoomedInSize) * Time.deltaTime / zoomTime;
		mapCamera.orthographicSize = Mathf.MoveTowards(mapCamera.orthographicSize, target, step);
	}

	public void OnDrag(UIUser user)
	{
		user.Dragging = true;
		startDrag = user.Position;
		startPosition = Position;
	}

	/// <summary>
	/// The map follows the finger: screen pixels become world units by the camera's size.
	/// </summary>
	public void OnDragUpdate(UIUser user)
	{
		Vector2 delta = user.Position - startDrag;
		float unitsPerPixel = 2.0f * GetComponent<Camera>().orthographicSize / Screen.height;
		Position = startPosition - new Vector3(delta.x, delta.y, 0) * unitsPerPixel;
	}

	public void OnDragRelease(UIUser user)
	{
		user.Dragging = false;
	}
}

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One UI input user: a pointer with up to ten positions (slot 0 the mouse or first finger). Each frame
/// UIMouseOrTouch hands it the positions and the held buttons (UpdateButtons); it ray-casts from its
/// cameras into the colliders of its layer mask and sends the object under the pointer
/// OnOver/OnLoseOver, OnPress then OnRelease (or OnCancel when released elsewhere), and for drags
/// OnDrag (the receiver takes the drag by setting Dragging), OnDragUpdate each frame, then
/// OnDragRelease and OnDrop when the buttons go up.
/// </summary>
public class UIUser : MonoBehaviour
{
	/// <summary>
	/// Where a ray-cast met a collider: the hit, the screen position and the camera that cast it.
	/// </summary>
	public class Details
	{
		public RaycastHit hit;
		public Vector2 position;
		public Camera camera;
	}

	public static List<UIUser> users = new List<UIUser>();

	public LayerMask layerMask = -1;
	public LayerMask LayerMask
	{
		get { return layerMask; }
		set { layerMask = value; }
	}
	public List<Camera> Cameras = new List<Camera>();
	/// <summary>
	/// Pixels the pressed pointer must move before the pressed object is offered a drag.
	/// </summary>
	public float dragDistance = 10f;

	int userID;
	/// <summary>
	/// One bit per user (1 << index in users), matched against UICamera.UserMask and kept by UIButton.
	/// </summary>
	public int UserID { get { return userID; } }

	public bool Dragging;
	public Details PressedDetails = new Details();
	public Details HoverDetails = new Details();
	public Details OverDetails = new Details();

	GameObject pressed;
	public GameObject Pressed { get { return pressed; } }
	GameObject over;
	GameObject dragged;
	bool dragOffered;
	int buttons;

	Vector2 position;
	public Vector2 Position { get { return position; } }
	Vector2[] positions = new Vector2[10];
	bool[] positionValid = new bool[10];

	GameObject textTarget;
	string textInput;

	void Awake()
	{
		userID = 1 << users.Count;
		users.Add(this);
		// Cameras enabled before this user existed are picked up here.
		foreach (UICamera uiCamera in FindObjectsOfType(typeof(UICamera)))
		{
			if (uiCamera.enabled)
			{
				AddCamera(uiCamera);
			}
		}
	}

	void OnDestroy()
	{
		users.Remove(this);
	}

	void AddCamera(UICamera uiCamera)
	{
		Camera cam = uiCamera.GetComponent<Camera>();
		if (cam != null && (uiCamera.UserMask & userID) != 0 && !Cameras.Contains(cam))
		{
			Cameras.Add(cam);
		}
	}

	public static void AddCameraToAllUsers(UICamera uiCamera)
	{
		foreach (UIUser user in users)
		{
			user.AddCamera(uiCamera);
		}
	}

	public static void RemoveCameraFromAllUsers(UICamera uiCamera)
	{
		Camera cam = uiCamera.GetComponent<Camera>();
		foreach (UIUser user in users)
		{
			user.Cameras.Remove(cam);
		}
	}

	public Vector2 GetPosition(int index)
	{
		return positions[index];
	}

	public void SetPosition(int index, Vector2 pos)
	{
		positions[index] = pos;
		positionValid[index] = true;
	}

	public bool GetPositionValid(int index)
	{
		return positionValid[index];
	}

	public void SetPositionValid(int index, bool valid)
	{
		positionValid[index] = valid;
	}

	/// <summary>
	/// Casts from each enabled camera (highest depth first) through the screen position and returns
	/// the object of the first collider hit in the user's layer mask and the camera's culling mask.
	/// </summary>
	GameObject Cast(Vector2 screenPos)
	{
		List<Camera> cams = Cameras.FindAll(cam => cam != null && cam.enabled && cam.gameObject.activeInHierarchy);
		cams.Sort((a, b) => b.depth.CompareTo(a.depth));
		foreach (Camera cam in cams)
		{
			Vector3 vp = cam.ScreenToViewportPoint(screenPos);
			if (vp.x < 0 || vp.x > 1 || vp.y < 0 || vp.y > 1)
			{
				continue;
			}
			RaycastHit hit;
			if (Physics.Raycast(cam.ViewportPointToRay(vp), out hit, cam.farClipPlane, layerMask & cam.cullingMask))
			{
				HoverDetails.hit = hit;
				HoverDetails.camera = cam;
				return hit.collider.gameObject;
			}
		}
		return null;
	}

	static void Send(GameObject go, string message, object value)
	{
		if (go != null)
		{
			go.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
		}
	}

	static void Copy(Details from, Details to)
	{
		to.hit = from.hit;
		to.position = from.position;
		to.camera = from.camera;
	}

	/// <summary>
	/// Offers a drag to the pressed object now (an OnPress handler calls this to drag at once).
	/// </summary>
	public void StartDrag()
	{
		if (pressed == null || Dragging)
		{
			return;
		}
		dragOffered = true;
		OverDetails.position = position;
		Send(pressed, "OnDrag", this);
		if (Dragging)
		{
			dragged = pressed;
		}
	}

	/// <summary>
	/// Runs the user for one frame with the held buttons as a bit mask (0 = none held).
	/// </summary>
	public void UpdateButtons(int newButtons)
	{
		bool wasDown = buttons != 0;
		bool down = newButtons != 0;
		buttons = newButtons;

		bool anyValid = false;
		for (int i = 0; i < positions.Length; i++)
		{
			if (positionValid[i])
			{
				position = positions[i];
				anyValid = true;
				break;
			}
		}
		HoverDetails.position = position;
		// A lifted finger leaves no valid position, so the frame it lifts is cast at its last one.
		GameObject hit = (anyValid || wasDown) ? Cast(position) : null;

		// Only a live pointer hovers: a lifted finger leaves what it was over.
		GameObject newOver = Dragging ? dragged : (anyValid ? hit : null);
		if (newOver != over)
		{
			Send(over, "OnLoseOver", this);
			over = newOver;
			Send(over, "OnOver", this);
		}
		if (over != null && over == hit)
		{
			Copy(HoverDetails, OverDetails);
		}
		else
		{
			OverDetails.position = position;
		}

		if (down && !wasDown && hit != null)
		{
			pressed = hit;
			Copy(HoverDetails, PressedDetails);
			dragOffered = false;
			Send(pressed, "OnPress", this);
		}
		if (down && pressed != null && !Dragging && !dragOffered
			&& (position - PressedDetails.position).magnitude > dragDistance)
		{
			StartDrag();
		}
		if (down && Dragging)
		{
			Send(dragged, "OnDragUpdate", this);
		}
		if (!down && wasDown)
		{
			GameObject wasPressed = pressed;
			pressed = null;
			if (Dragging)
			{
				GameObject wasDragged = dragged;
				Dragging = false;
				dragged = null;
				Send(wasDragged, "OnDragRelease", this);
				Send(wasDragged, "OnDrop", this);
				Send(wasPressed, "OnCancel", this);
			}
			else if (wasPressed != null)
			{
				Send(wasPressed, hit == wasPressed ? "OnRelease" : "OnCancel", this);
			}
		}
		UpdateTextInput();
	}

	/// <summary>
	/// Sends typed keys to the object holding the text input: OnTextChanged with the text so far,
	/// OnReturnPressed on return.
	/// </summary>
	void UpdateTextInput()
	{
		if (textTarget == null)
		{
			return;
		}
		string typed = Input.inputString;
		if (string.IsNullOrEmpty(typed))
		{
			return;
		}
		foreach (char c in typed)
		{
			if (c == '\n' || c == '\r')
			{
				Send(textTarget, "OnReturnPressed", textInput);
				if (textTarget == null)
				{
					return;
				}
			}
			else if (c == '\b')
			{
				if (textInput.Length > 0)
				{
					textInput = textInput.Substring(0, textInput.Length - 1);
					Send(textTarget, "OnTextChanged", textInput);
				}
			}
			else
			{
				textInput += c;
				Send(textTarget, "OnTextChanged", textInput);
			}
		}
	}

	/// <summary>
	/// Gives the keyboard to target, starting from text; null gives it up. The previous holder is
	/// sent OnLoseTextInput with its text.
	/// </summary>
	public void GrabTextInput(GameObject target, string text)
	{
		GameObject previous = textTarget;
		string previousText = textInput;
		textTarget = target;
		textInput = text ?? string.Empty;
		if (previous != null && previous != target)
		{
			Send(previous, "OnLoseTextInput", previousText);
		}
	}
}

using UnityEngine;

/// <summary>
/// Tracks whether a rotation button is held, fading its highlight colour over 0.25 seconds when
/// that changes. It also remembers which user pressed it and whether the press began on the button.
/// </summary>
public class FERotationBtn : MonoBehaviour
{
	public TFBikeRotation.RotationType rotateType;
	
	public TDQuad	highlight;
	public Color	highlightColor;
	public Color	normalColor;
	
	private bool	isPressed;
	private int		userIdx;

	private bool	pressStartedOnBtn;
	
	void OnEnable()
	{
		if(highlight)
			highlight.Color = normalColor;
	}
		
	// Use this for initialization
	void Start()
	{
		Reset();
	}
	
	public void Reset()
	{
		isPressed = false;
		// -1 means no user holds the button.
		userIdx = -1;
		pressStartedOnBtn = false;
	}
	
	public void SetPressed(bool pressed, int userNum=-1, bool onBtn = true)
	{
		// The tween runs only on a real change, so repeated calls with the same state don't
		// restart the fade. The user index and flag still update on every call.
		if(highlight && pressed!=isPressed)
		{
			if(pressed)
			{
				Go.to(highlight, 0.25f, new GoTweenConfig()
					.colorProp("Color", highlightColor)
				);	
			}
			else
			{
				Go.to(highlight, 0.25f, new GoTweenConfig()
					.colorProp("Color", normalColor)
				);
			}
		}
		isPressed = pressed;	
		userIdx = userNum;	
		pressStartedOnBtn = onBtn;
	}
	
	public bool IsPressed()
	{
		return isPressed;
	}
	
	public int GetPressedUserIdx()
	{
		return userIdx;
	}
	
	public bool PressStartedOnBtn()
	{
		return pressStartedOnBtn;
	}
}

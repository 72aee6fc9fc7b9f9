/*
 * Slides a screen on and off horizontally around its starting position, according to the last
 * navigation direction. Entering places it one width to the side and tweens it back. Leaving
 * tweens it one width away on the opposite side. When each tween ends, a message goes to the
 * object's components.
 */
using UnityEngine;

// Slides the screen on and off
public class FEScreenTransition : MonoBehaviour 
{	
	/// <summary>
	/// Horizontal offset: forward moves enter from +x and leave toward -x, and backward moves
	/// mirror both.
	/// </summary>
	const float width = 3200;
	const float tweenDuration = 0.5f;
		
	Vector3 defaultPos;

	public bool playTransitionInSnd = true;

	public float Width
	{
        get { return width; }
	}

	void Awake() 
	{
		defaultPos = transform.position;
	}

	/**
	 * Animates
	 */
	void OnEnter()
	{
		// A disabled component ignores the message, so the screen neither moves nor signals
		// completion.
		if(!enabled) return;
		
		float x = width;

		// Play woosh noises!
		if (playTransitionInSnd && TFSoundMgr.Exists())
		{
			// A zero direction plays no sound but still enters from the +x side.
			if (UtilsHistory.Instance.LastMoveDirection > 0)
			{
				TFSoundMgr.Instance.PlayFESound("General_SlideForward", 1f, 1f);
			} 
			else if (UtilsHistory.Instance.LastMoveDirection < 0)
			{
				TFSoundMgr.Instance.PlayFESound("General_SlideBack", 1f, 1f);
			}
		}		

		if (UtilsHistory.Instance.LastMoveDirection < 0)
		{
			x = -x;
		}
		
		Vector3 newpos = defaultPos;
			
		newpos.x += x;
		
		gameObject.transform.position = newpos;
		
		Go.to(transform, tweenDuration, new GoTweenConfig().position(defaultPos).setEaseType(GoEaseType.QuadInOut)
		                .onComplete(DoOnEnterCompleted));
	}
	
	/// <summary>
	/// Lets other components on this object react once the slide ends; no receiver is required.
	/// </summary>
	void DoOnEnterCompleted(AbstractGoTween tween)
	{
		SendMessage("OnScreenTransitionEnterComplete", SendMessageOptions.DontRequireReceiver);
	}
	
	void OnBeginLeave()
	{
		if(!enabled) return;
		
		float x = -width;

		if (UtilsHistory.Instance.LastMoveDirection < 0)
		{
			x = -x;
		}
			
		Vector3 newpos = defaultPos;
			
		newpos.x += x;
		
		// The exit always starts from the resting position, wherever the screen currently is.
		gameObject.transform.position = defaultPos;
		
		Go.to(transform, tweenDuration, new GoTweenConfig().position(newpos).setEaseType(GoEaseType.QuadInOut)
		                .onComplete(DoOnBeginLeaveCompleted));
	}
	
	void DoOnBeginLeaveCompleted(AbstractGoTween tween)
	{
		SendMessage("OnScreenTransitionLeaveComplete", SendMessageOptions.DontRequireReceiver);
	}
}

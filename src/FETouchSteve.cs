/*
 * Makes this object follow mirrorTransform each frame and hands drag events on to the scroll-zoom
 * world. On release it sends AdjustRampFinished to the camera state machine.
 */
using UnityEngine;

public class FETouchSteve : MonoBehaviour 
{
	public PlayMakerFSM			cameraStateMachine;
	public TFScrollZoomWorld 	scrollZoomWorld;
	public Transform 			mirrorTransform;

	void Update()
	{
		if (mirrorTransform)
			transform.position = mirrorTransform.position;
	}

	void OnRelease(UIUser user)
	{
		cameraStateMachine.SendEvent("AdjustRampFinished");
	}
	
	void OnDrag(UIUser user)
	{
		scrollZoomWorld.OnDrag(user);
	}
	
	void OnDragUpdate(UIUser user)
	{
		scrollZoomWorld.OnDragUpdate(user);
	}
	
	void OnDragRelease(UIUser user)
	{
		scrollZoomWorld.OnDragRelease(user);
	}

	void OnDrop(UIUser user)
	{
		scrollZoomWorld.OnDrop(user);
	}
}

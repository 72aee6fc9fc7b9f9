/*
 * Copies the orthographic size of the Camera on the owner or a chosen object into a float
 * variable, on entry and, while everyFrame is on, on every update.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[Tooltip("Gets the camera's orthographicSize value and stores the result in a Float Variable.")]
	[ActionCategory("Tactile Fusion")]
	public class GetOrthoCameraSize : FsmStateAction
	{		
		[RequiredField]
		public FsmOwnerDefault gameObject;
		
		[RequiredField]
		[UIHint(UIHint.Variable)]
		public FsmFloat storeResult;
		
		public bool everyFrame;
		
		public override void Reset()
		{
			gameObject = null;
			storeResult = null;
			// Defaults to tracking every frame, and in that mode the action never finishes on its
			// own.
			everyFrame = true;
		}
		
		public override void OnEnter()
		{
			DoGetDistance();
			
			if (!everyFrame)
			{
				Finish();
			}
		}
		
		public override void OnUpdate()
		{
			DoGetDistance();
		}
		
		void DoGetDistance()
		{
			GameObject sourceGo = (gameObject.OwnerOption == OwnerDefaultOption.UseOwner)
				                        ? Owner
				                        : gameObject.GameObject.Value;
			
			// A missing object, variable or Camera component skips the write, so the value stored
			// earlier survives.
			if (sourceGo == null || storeResult == null)
			{
				return;
			}
		
			Camera cam = sourceGo.GetComponent<Camera>();
			if(!cam)
			{
				return;
			}
			
			storeResult.Value = cam.orthographicSize;
		}
	}
}

/*
 * Each frame, this moves the owner object toward a target point using Unity's Vector3.SmoothDamp,
 * optionally replacing the target's z. Velocity carries over between frames in a private field.
 * When curVelocity is set, velocity is read from and written back to that FSM variable, so it can
 * be shared with other actions. With finishAtTarget on, the action finishes once the object is
 * within finishDistance.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Brightfield Games")]
	[Tooltip("Action version of Unity's Vector3.SmoothDamp.")]
	public class Vector3SmoothTo : FsmStateAction
	{
		[RequiredField]
		[Tooltip("The game object to control. E.g. The camera.")]
		public FsmOwnerDefault gameObject;
		
		[Tooltip("The GameObject to follow.")]
		public FsmVector3 target;
		
		[Tooltip("Z component")]
		public FsmFloat z;
		
		[RequiredField]
		[Tooltip("Approximately how many seconds it will take to reach the target.")]
		public FsmFloat smoothTime;
		
		[Tooltip("Optionally allows you to clamp the maximum speed.")]
		public FsmFloat maxSpeed;
		
		[RequiredField]
		[Tooltip("Allows you to use a local variable to store current camera velocity.")]
		public FsmVector3 curVelocity;
		
		[Tooltip("Wether the action should finish when it gets within finishDistance of the target.")]
		public FsmBool finishAtTarget;
		
		[Tooltip("Action finishes as soon as we get within distacne of target, defaults .")]
		public FsmFloat finishDistance;
		
		/// <summary>
		/// Cached so the transform is looked up again only when the owner object changes.
		/// </summary>
		private GameObject cachedObect;
		private Vector3 velocity;
		
		private Transform myTransform;
		
		public override void Reset()
		{
			gameObject = null;
			smoothTime = 0.2f;
			z = 0.0f;
			finishAtTarget = false;
			finishDistance = 0.00001f;
			curVelocity = Vector3.zero;
			maxSpeed = Mathf.Infinity;
		}
		
		public override void OnUpdate()
		{
			if(target.IsNone)
			{
				return;
			}
			
			GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
			if (go == null)
			{
				return;
			}
	
			if(cachedObect != go)
			{
				cachedObect = go;
				myTransform = go.transform;
			}
			
			Vector3 end = target.Value;
			
			if(!z.IsNone)
			{
				end.z = z.Value;
			}
			
			// Reading the variable before the damp step picks up any change other actions made to
			// it since the last frame.
			if(!curVelocity.IsNone)
			{
				velocity = curVelocity.Value;
			}
			
			// A None maxSpeed becomes Mathf.Infinity, meaning no speed cap.
			myTransform.position = Vector3.SmoothDamp(myTransform.position, end, ref velocity, smoothTime.Value, maxSpeed.IsNone ? Mathf.Infinity : maxSpeed.Value, Time.deltaTime);
			
			if(!curVelocity.IsNone)
			{
				curVelocity.Value = velocity;
			}
			
			if(!finishAtTarget.IsNone && finishAtTarget.Value)
			{
				float dist = Vector3.Distance(myTransform.position, end);
				// If finishDistance is None, the threshold is 0, which the strict comparison below
				// never passes.
				float ffinishDist = (finishDistance.IsNone ? 0 : finishDistance.Value);			
				if(dist < ffinishDist)            
				{
					Finish();
				}
			}
		}
	}
}

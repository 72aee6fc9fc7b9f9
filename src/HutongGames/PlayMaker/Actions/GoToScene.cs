/*
 * Hands a scene change to the history singleton, passing the target scene name, the object of the
 * current scene and both delays.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Tactile Fusion")]
	public class GoToScene : FsmStateAction
	{				
		[RequiredField]
		public FsmString targetScene;
		
		public FsmGameObject fromScene;
		public FsmFloat delayInHidingFromScene;
		public FsmFloat delayInEnteringToScene;
		
		
		
		public override void Reset()
		{
			targetScene = string.Empty;
			delayInHidingFromScene = 0.0f;
			delayInEnteringToScene = 0.0f;
		}
		
				
		/// <summary>
		/// Finish is never called here, so the state stays active after the request.
		/// </summary>
		public override void OnEnter()
		{
			UtilsMonoSingleton<UtilsHistory>.Instance.GoTo(
				targetScene.Value,
				fromScene.Value,
				delayInEnteringToScene.Value,
				delayInHidingFromScene.Value);
		}
	}
}

/*
 * Stores the absolute difference in world x between the owner or chosen object and a target,
 * ignoring y and z, once on entry or on every frame.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Tactile Fusion")]
	[Tooltip("Measures the Distance along x axis betweens 2 Game Objects and stores the result in a Float Variable.")]
	public class GetXDistance : FsmStateAction
	{		
		[RequiredField]
		public FsmOwnerDefault gameObject;
		
		[RequiredField]
		public FsmGameObject target;
		
		[RequiredField]
		[UIHint(UIHint.Variable)]
		public FsmFloat storeResult;
		
		public bool everyFrame;
		
		public override void Reset()
		{
			gameObject = null;
			target = null;
			storeResult = null;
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
			
			// Any missing object or variable skips the write and leaves the previous value in
			// place.
			if (sourceGo == null || target.Value == null || storeResult == null)
			{
				return;
			}
		
			// Taking the absolute value makes the order of the two objects irrelevant: x values of
			// 3 and −2 give 5 either way.
			storeResult.Value = Mathf.Abs(sourceGo.transform.position.x - target.Value.transform.position.x);
		}
	}
}

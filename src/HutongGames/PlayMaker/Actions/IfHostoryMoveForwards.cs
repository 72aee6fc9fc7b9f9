/*
 * Branches on the history singleton's last move direction: a positive value sends forwardsEvent,
 * while zero or a negative value sends backwardsEvent.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Tactile Fusion")]
	public class IfHostoryMoveForwards : FsmStateAction
	{				
		[RequiredField]
		public FsmEvent forwardsEvent;
		public FsmEvent backwardsEvent;
		
		public override void Reset()
		{
			forwardsEvent = null;
			backwardsEvent = null;
		}
		
				
		public override void OnEnter()
		{
			if (UtilsMonoSingleton<UtilsHistory>.Instance.LastMoveDirection > 0.0f)
			{
				Fsm.Event(forwardsEvent);	
			}
			else
			{
				Fsm.Event(backwardsEvent);
			}
		}
	}
}

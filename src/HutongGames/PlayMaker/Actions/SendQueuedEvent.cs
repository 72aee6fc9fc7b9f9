/*
 * Reads an event name from a string variable, sends the matching event through the FSM, then
 * clears the variable so the same name is not sent twice. OnEnter checks once; with everyFrame
 * set, OnUpdate keeps checking until a send succeeds.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Tactile Fusion")]
    [Tooltip("Sends an Event by name after an optional delay. NOTE: Use this over Send Event if you store events as string variables.")]
    public class SendQueuedEvent : FsmStateAction
    {
        [Tooltip("Where to send the event.")]
        public FsmEventTarget eventTarget;

		[Tooltip("Check for queued event every frame.")]
		public bool everyFrame;
		
		[Tooltip("Don't finish after sending an event (only checked when everyFrame is true).")]
		public bool dontFinish;
		
		/// <summary>
		/// The Queued Event fields.
		/// </summary>
		public FsmString eventVariable;
		

        public override void Reset()
        {
            eventTarget = null;
            everyFrame = false;
			eventVariable = new FsmString("QueuedEvent");
		}

        public override void OnEnter()
        {
			if (CheckQueue())
			{
				// Finishes after a send unless both everyFrame and dontFinish are set, in which
				// case the action keeps polling for later names.
				if (!everyFrame || !dontFinish)
				{
					Finish();	
				}
            }
        }

        public override void OnUpdate()
        {
			if (everyFrame)
			{
				if (CheckQueue())
				{
					// everyFrame is always true inside this branch, so the test comes down to
					// dontFinish alone.
					if (!everyFrame || !dontFinish)
					{
						Finish();	
					}
				}
			}
        }
		
		public bool CheckQueue()
		{
			if (eventVariable != null && eventVariable.Value != null && eventVariable.Value.Length >0)
			{
				FsmEvent ev = FsmEvent.GetFsmEvent(eventVariable.Value);
				if (ev != null)
				{
					
					Fsm.Event(ev);
					
					// Clearing the name after sending makes later checks return false until
					// something writes a new name.
					eventVariable.Value = string.Empty;
					
					return true;	
				}
			
			}
			
			return false;
		}
    }
}

/*
 * Each frame, sends an event for every current touch in the chosen phase, optionally only for one
 * finger id, and records the id of the touch that matched.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.Input)]
    [Tooltip("Sends events based on Touch Phases. Optionally filter by a fingerID.")]
    public class TouchEvent : FsmStateAction
    {
        public FsmInt fingerId;
        public TouchPhase touchPhase;
        public FsmEvent sendEvent;

        [UIHint(UIHint.Variable)]
        public FsmInt storeFingerId;

        public override void Reset()
        {
            fingerId = new FsmInt { UseVariable = true };
            storeFingerId = null;
        }

        public override void OnUpdate()
        {
            if (Input.touchCount > 0)
            {
                foreach (Touch touch in Input.touches)
                {
                    // A None fingerId, the Reset default, accepts any finger; otherwise only the
                    // touch with that id counts.
                    if (fingerId.IsNone || touch.fingerId == fingerId.Value)
                    {
                        if (touch.phase == touchPhase)
                        {
                            // The id is written before the event is sent, so whatever handles the
                            // event can read which finger triggered it.
                            storeFingerId.Value = touch.fingerId;
                            Fsm.Event(sendEvent);
                        }
                    }
                }
            }
        }
    }
}

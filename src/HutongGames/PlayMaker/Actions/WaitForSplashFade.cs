/*
 * Sends an event once FirstScene reports the splash close was requested or finished, checking on
 * entry and, if everyFrame is set, every frame after.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Tactile Fusion")]
    public class WaitForSplashFade : FsmStateAction
    {
        [Tooltip("Event to send if the Bool variable is True.")]
        public FsmEvent fadeStartedOrDone;

        [Tooltip("Repeat every frame while the state is active.")]
        public bool everyFrame;


        public override void Reset()
        {
            fadeStartedOrDone = null;
            everyFrame = false;
        }

        public override void OnEnter()
        {
            // Without everyFrame the state finishes after this single check even if the splash is
            // not yet closing, in which case no event is sent.
            OnUpdate();

            if (!everyFrame)
            {
                Finish();
            }
        }


        public override void OnUpdate()
        {
            if (FirstScene.HasCloseSplashBeenRequestedOrFinished())
            {
                Fsm.Event(fadeStartedOrDone);
            }
        }
    }
}

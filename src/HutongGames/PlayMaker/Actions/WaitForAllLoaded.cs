/*
 * Sends one of two events depending on whether UtilsLoadScene reports everything loaded, checking
 * once on entry or every frame if everyFrame is set.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Tactile Fusion")]
    public class WaitForAllLoaded : FsmStateAction
    {
        [Tooltip("Event to send if the Bool variable is True.")]
        public FsmEvent isLoaded;

        [Tooltip("Event to send if the Bool variable is False.")]
        public FsmEvent isNotLoaded;

        [Tooltip("Repeat every frame while the state is active.")]
        public bool everyFrame;


        public override void Reset()
        {
            isLoaded = null;
            isNotLoaded = null;
            everyFrame = false;
        }

        public override void OnEnter()
        {

            // Calling OnUpdate here makes the first check happen in the entry frame; since one of
            // the two events is sent on each check, without everyFrame the state simply branches
            // once.
            OnUpdate();

            if (!everyFrame)
            {
                Finish();
            }
        }


        public override void OnUpdate()
        {
            var e = UtilsLoadScene.AllLoaded() ? isLoaded : isNotLoaded;
            Fsm.Event(e);
        }
    }
}

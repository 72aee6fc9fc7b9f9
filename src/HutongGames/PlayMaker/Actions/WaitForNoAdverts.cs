/*
 * Holds the state while an advert is showing, asking the Advertising singleton to close it, and
 * finishes once its state is anything but Showing.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Tactile Fusion")]
    public class WaitForNoAdverts : FsmStateAction
    {
        public override void Reset()
        {

        }

        /// <summary>
        /// Nothing happens on entry, so the first check runs on the first update rather than in the
        /// entry frame.
        /// </summary>
        public override void OnEnter()
        {
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            var showingAds = UtilsMonoSingleton<Advertising>.Instance.IsShowing();

            if (showingAds == Advertising.States.Showing)
            {
                Debug.Log("Waiting for advert"+UtilsMonoSingleton<Advertising>.Instance.showingProvider + ":" + UtilsMonoSingleton<Advertising>.Instance.showingProvider.IsShowing());
                // The close request repeats every frame for as long as the advert stays in the
                // Showing state.
                UtilsMonoSingleton<Advertising>.Instance.TryClose();
            }
            else
            {
                Finish();
            }
        }
    }
}

/*
 * Asks the scene's game manager to detach the camera from the rider, then finishes in the same
 * frame.
 */
using UnityEngine;


namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Tactile Fusion")]
    public class DisconnectCameraFromBike : FsmStateAction
    {
		
		
		public DisconnectCameraFromBike()
		{
		}
		
				
		public override void OnEnter()
		{
			UtilsMonoSceneSingleton<TFGameMgr>.Instance.DisconnectCameraFromRider();
			Finish();
		}
    }
}

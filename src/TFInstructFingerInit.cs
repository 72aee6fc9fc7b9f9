/*
 * Passes the TFRampAdjust component of the scene object named RampAdjust into the attached
 * PlayMaker FSM's RampAdjustObj variable, doing nothing if any link is missing.
 */
using UnityEngine;

public class TFInstructFingerInit : MonoBehaviour
{
	
	public TFInstructFingerInit()
	{
	}

	public void GameMgrWakeScenes()
	{
		PlayMakerFSM fsm = GetComponent<PlayMakerFSM>();
		if ( fsm )
		{
			HutongGames.PlayMaker.FsmObject fsmObj = fsm.FsmVariables.GetFsmObject("RampAdjustObj");
			if ( null != fsmObj )
			{
				GameObject scene = GameObject.Find("RampAdjust");
				if ( scene )
				{
					fsmObj.Value = scene.GetComponent<TFRampAdjust>();
				}
			}
		}
	}
}

/*
 * Points the camera's PlayMaker FSM variable "Bike" at the scene object named ScooterSteve; Start
 * must run before GameMgrWakeScenes so the FSM is fetched.
 */
using UnityEngine;

using HutongGames.PlayMaker;

public class TFMainCameraInit : MonoBehaviour {
	
	private PlayMakerFSM cameraFSM = null;

	void Start () {
		
		cameraFSM = gameObject.GetComponent<PlayMakerFSM>();
		
	}
	
	public void GameMgrWakeScenes()
	{
		FsmGameObject bike = cameraFSM.FsmVariables.GetFsmGameObject("Bike");
		FsmGameObject jumpArea = cameraFSM.FsmVariables.GetFsmGameObject("JumpArea");
		FsmGameObject targetArea = cameraFSM.FsmVariables.GetFsmGameObject("TargetArea");
		
		if(bike != null)
		{
			bike.Value = GameObject.Find("ScooterSteve");	
		}
	}
}

/*
 * Wraps the countdown's PlayMaker FSM: StartCountdown sends its start event, and IsCounting reads
 * the isCounting variable cached in Start.
 */
using UnityEngine;
using HutongGames.PlayMaker;

//interface for 321 countdown graphic
public class FEHUDCountdown : MonoBehaviour {
	
	PlayMakerFSM fsm;
	FsmBool isCounting;
	
	void Start()
	{
		fsm = GetComponent<PlayMakerFSM>();
		isCounting = fsm.FsmVariables.GetFsmBool("isCounting");
	}
	
	void Update()
	{

	}
	
	public void StartCountdown()
	{
		fsm.SendEvent("GameMgr321");
	}
	
	public bool IsCounting()
	{
		return isCounting.Value;
	}
}

/*
 * On release, tells the state machine Play was pressed, waits half a second, then starts loading
 * through the TFLoad component on the same object.
 */
using UnityEngine;
using System.Collections;

public class FEButtonPlay : MonoBehaviour
{
	public PlayMakerFSM stateMachine;

	public IEnumerator OnRelease(UIUser user)
	{
		stateMachine.SendEvent("PlayPressed");

		yield return new WaitForSeconds(0.5f);

		TFLoad load = this.GetComponent<TFLoad>();
		load.DoLoad = true;
	}
}

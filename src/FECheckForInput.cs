using UnityEngine;

/// <summary>
/// Sets the score screen FSM's "skip" flag on any key or touch.
/// </summary>
public class FECheckForInput : MonoBehaviour {
	public PlayMakerFSM scoreScreenFSM;
	
	// Update is called once per frame
	void Update () {
		// Checked every frame while held, so the flag keeps being set, not just once.
		if (Input.anyKey || Input.touchCount > 0)
		{
			if(scoreScreenFSM)
				scoreScreenFSM.FsmVariables.GetFsmBool("skip").Value = true;
		}
	
	}
}

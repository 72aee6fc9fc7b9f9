/*
 * Disables one collider and enables another on any collision, and can start with its own collider
 * switched off.
 */
using UnityEngine;

public class LoopTheLoop : MonoBehaviour {
	
	public Collider disableThis;
	public Collider enableThis;
	public bool startDisabled;
	
	// Use this for initialization
	void Start () {
		
		if(startDisabled) {
			if(collider)
				collider.enabled = false;
		}
		
	}
	
	void OnCollisionEnter() {
		
		if (disableThis)
			disableThis.enabled = false;
		
		if (enableThis)
			enableThis.enabled = true;
	}
}

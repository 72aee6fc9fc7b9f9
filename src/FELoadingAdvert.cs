/*
 * Base for loading-screen adverts. Subclasses supply setup, a visibility test and button handling.
 * Show runs Setup, activates the start objects, parks the interact transforms OffScreen and
 * activates itself; Interact later tweens those transforms OnScreen.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class FELoadingAdvert : MonoBehaviour {
	public GameObject[] makeVisibleAtStart;
	public List<UtilsMultiTransform> makeVisibleAtInteract = new List<UtilsMultiTransform>();
	
	public abstract void Init();
	public abstract void Setup();
	public abstract bool CanShow();
	
	public abstract void ButtonPressed( GameObject button, System.Action close );
	
	public virtual void Show() {
		Setup();
	
		foreach( GameObject go in makeVisibleAtStart ) {
			go.SetActive( true );
		}
		
		foreach( UtilsMultiTransform multiTran in makeVisibleAtInteract ) {
			multiTran.gameObject.SetActive( true );
			// Parked off screen at show time so Interact can tween them in.
			multiTran.MoveTo( "OffScreen" );
		}

		gameObject.SetActive( true );
	}
	
	public virtual void Interact() {
		foreach( UtilsMultiTransform multiTran in makeVisibleAtInteract ) {
			multiTran.TweenTo( "OnScreen" );
		}
	}
	

}

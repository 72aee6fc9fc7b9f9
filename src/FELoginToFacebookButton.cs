/*
 * Shows a Facebook login button only while the user is logged out. It refreshes on enable, on
 * screen entry and on each login-state change reported by the social system manager.
 */
using UnityEngine;

public class FELoginToFacebookButton : MonoBehaviour {
	void OnEnable() {
		UtilsMonoSingleton<SocialSystemManager>.Instance.AddFBLoginStateChangeDelegate(OnFBLoginStateChange);
		OnFBLoginStateChange();
	}
		
	void OnEnter() {
		OnFBLoginStateChange();
	}
	
	void OnDisable() {
		UtilsMonoSingleton<SocialSystemManager>.Instance.RemoveFBLoginStateChangeDelegate(OnFBLoginStateChange);
	}

	void OnFBLoginStateChange() {
		if(!gameObject.active)
		{
			return;
		}
		// The value is negated, so true here means logged out and the button is shown.
		bool loggedIn = !UtilsMonoSingleton<SocialSystemManager>.Instance.IsFBLoggedIn();
		SetVisible(loggedIn);
	}
	
	void OnRelease(UIUser user) {
		UtilsMonoSingleton<SocialSystemManager>.Instance.ConnectToFaceBook(true, "LoginButton");
	}
	
	/// <summary>
	/// Only the collider and the direct children are switched. The object itself stays active, so
	/// the active check above keeps passing.
	/// </summary>
	void SetVisible(bool visible) {
		Collider collider = GetComponent<Collider>();
		if (collider) {
			collider.enabled = visible;
		}
		foreach (Transform child in transform) {
			child.gameObject.active = visible;
		}		
	}
}

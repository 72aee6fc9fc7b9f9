/*
 * Shows a logout button only while the user is logged in on Facebook, labelled with the user's
 * name through a localized format and their picture. It refreshes on enable, on screen entry and
 * on login-state changes, and hides itself right after logging out.
 */
using UnityEngine;

public class FELogoutOfFacebookButton : MonoBehaviour {

	public string format;
	public CCText text;
	public TDQStretch quad;
		
	void OnEnable() {
		UtilsMonoSingleton<SocialSystemManager>.Instance.AddFBLoginStateChangeDelegate(OnFBLoginStateChange);
		OnFBLoginStateChange();		
	}
	
	void OnDisable() {
		UtilsMonoSingleton<SocialSystemManager>.Instance.RemoveFBLoginStateChangeDelegate(OnFBLoginStateChange);
	}
	
	void OnEnter() {
		OnFBLoginStateChange();
	}
	
	void OnFBLoginStateChange() {
		if(!gameObject.active)
		{
			return;
		}
		bool loggedIn = UtilsMonoSingleton<SocialSystemManager>.Instance.IsFBLoggedIn();
		SetVisible(loggedIn);
		if (loggedIn) {
			if (text) {
				text.enabled = true;
			}
			// The main user may not be loaded yet. Until a later state change, the text shows the
			// logging-in message.
			if (DFaceBook.mainUser != null) {
				string name = DFaceBook.mainUser.name;
				if (quad && quad.enabled) {
					quad.Bitmap = DFaceBook.mainUser.GetPicture();
				}
				if (text) {
					// format is a localization key. If it has no translation, an error is logged
					// and the key itself is used as the format, with {0} as the name.
					if (Language.Has(format)) {
						text.Text = string.Format(Language.Get(format), name);
					} else {
						Debug.LogError("Missing translation " + format);
						text.Text = string.Format(format, name);
					}
				}
			} else {

				if (text) {
					text.Text = Language.Get("LoggingIn");
				}
			}
		}
	}
	
	void OnRelease(UIUser user) {
		UtilsMonoSingleton<SocialSystemManager>.Instance.LogoutOfFacebook();
		// The button hides at once instead of waiting for the login-state callback.
		SetVisible(false);
	}
	
	void SetVisible(bool visible) {
		Collider collider = GetComponent<Collider>();
		if (collider) {
			collider.enabled = visible;
		}
		foreach (Transform child in transform) {
			child.gameObject.active = visible;
		}
	}
	
	void OptionRewardFBAChanged() {
		Debug.Log("OptionRewardFBAChanged");
		// The option defaults to 1, so permission is requested unless the option has been turned
		// off.
		if (FEToggleOption.GetOption("RewardFBA", 1)) {
			UFacebook.AskPermissionToPostAchievementsIfNeeded();
		}
	}
}

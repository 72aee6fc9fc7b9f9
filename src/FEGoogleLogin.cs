/*
 * Shows the signed-in or signed-out objects and status text for Google Play sign-in, refreshing on
 * each loginStateChangeEvent while enabled. A press asks TFGooglePlayServices.SignInOut for the
 * opposite of the current sign-in state, tagged "Options".
 */
using UnityEngine;

public class FEGoogleLogin : MonoBehaviour
{
	public GameObject[] visibleWhenSignedIn;
	public GameObject[] visibleWhenSignedOut;
	public string messageSignedInID;
	public string messageSignedOutID;
	public string messageSigningInID;
	public CCText text;

	void OnEnable()
	{
		TFGooglePlayServices.loginStateChangeEvent += UpdateState;
		UpdateState();
	}

	void OnDisable()
	{
		TFGooglePlayServices.loginStateChangeEvent -= UpdateState;
	}

	void UpdateState()
	{
		// The signed-in state decides which set is active; the text then shows the user name, a
		// signing-in message or the signed-out message.
		bool visible = TFGooglePlayServices.IsSignedIn();
		
		foreach (GameObject o in visibleWhenSignedIn)
		{
			o.SetActive(visible);
		}
		foreach (GameObject o in visibleWhenSignedOut)
		{
			o.SetActive(!visible);
		}
		
		if (text)
		{
			if (visible)
			{
				if (messageSignedInID != null && messageSignedInID.Length > 0)
					text.Text = string.Format(Language.Get(messageSignedInID), TFGooglePlayServices.UserName);
			}
			else
			{
				if (TFGooglePlayServices.IsSigningIn())
					text.Text = Language.Get(messageSigningInID);
				else
					text.Text = Language.Get(messageSignedOutID);
			}
		}
	}
	
	void OnRelease(UIUser user)
	{
		// Toggle the login state, so signin if currently signed out, and vice versa.
		bool nextState = !TFGooglePlayServices.IsSignedIn();
		Debug.Log("GPGP31 TFGooglePlayServices.SignInOut(" + nextState);
		TFGooglePlayServices.SignInOut(nextState, TFGooglePlayServices.SignInDestinations.None, "Options");
	}
}

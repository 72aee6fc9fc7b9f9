/*
 * Shows the signed-in or signed-out objects and status text for the GameCircle login, refreshing
 * on each loginStateChangeEvent while enabled. A press flips TFGameCircleManager.ShouldLogin and
 * starts a login only when the flag turns on; turning it off just clears the flag here.
 */
using UnityEngine;

public class FEGameCircleLogin : MonoBehaviour
{
	public GameObject[] visibleWhenSignedIn;
	public GameObject[] visibleWhenSignedOut;
	public string messageSignedInID;
	public string messageSignedOutID;
	public string messageSigningInID;
	public CCText text;
	
	static private bool loggedIn = false;
	static private bool loggingIn = false;

	void OnEnable()
	{
		// The manager is initialized before subscribing and reading its state.
		UtilsMonoSingleton<TFGameCircleManager>.Instance.EnsureInitialized();
		TFGameCircleManager.loginStateChangeEvent += UpdateState;
		UpdateState();
	}

	void OnDisable()
	{
		TFGameCircleManager.loginStateChangeEvent -= UpdateState;
	}

	void UpdateState()
	{
		bool visible = TFGameCircleManager.CanUseGameCircle();
		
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
				// An empty signed-in message ID leaves the text unchanged.
				if (messageSignedInID != null && messageSignedInID.Length > 0)
					text.Text = string.Format(Language.Get(messageSignedInID), TFGameCircleManager.UserName);
			}
			else
			{
				if (TFGameCircleManager.IsLoggingIn())
					text.Text = Language.Get(messageSigningInID);
				else
					text.Text = Language.Get(messageSignedOutID);
			}
		}
	}
	
	void OnRelease(UIUser user)
	{
		// Toggle the login state
		bool nextState = TFGameCircleManager.ShouldLogin = !TFGameCircleManager.ShouldLogin;
		Debug.Log("GameCircle Signin/out " + nextState);
		
		if (nextState)
		{
			TFGameCircleManager.Login();
		}
	}
}

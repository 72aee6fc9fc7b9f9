/*
 * Asks the user to confirm quitting through an Android alert, either when this object is released
 * or, for a global instance, when Escape is pressed while no ad is showing. Static state keeps one
 * alert open at a time across every instance. The alert handlers are hooked once, clear that flag,
 * and quit on Yes.
 */
using UnityEngine;
using System;

public class FEQuitAppButton : MonoBehaviour
{
	private static bool open = false;
	public bool isGlobal = false;
	
	private static bool initialised = false;
	private static void Init()
	{
		if (!initialised)
		{
			EtceteraAndroidManager.alertButtonClickedEvent += AlertAnswered;
			EtceteraAndroidManager.alertCancelledEvent += AlertCanceled;
			initialised = true;
		}
	}

	void OnRelease(UIUser user)
	{
		AskQuit();
	}

	void Update()
	{
		if (isGlobal)
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				if (Advertising.Instance.IsShowing() == Advertising.States.Showing)
				{
					return;
				}

				AskQuit();
			}
		}
	}

	public static void AskQuit() {
		Init();
		if (!open)
		{
			open = true;

			EtceteraAndroid.showAlert(Language.Get("AreYouSureTitle"), Language.Get("QuitAreYouSure"), Language.Get("ButtonNo"), Language.Get("Yes"));
		}
	}

	private static void AlertAnswered(string button)
	{
		open = false;
		
		// The answer is matched against the localised Yes text, so it must be the same string
		// passed as the last button to showAlert.
		if (button.Equals(Language.Get("Yes")))
		{
			Application.Quit();
		}
	}
	
	private static void AlertCanceled()
	{
		open = false;
	}
}

// Stands in for the Prime31 Etcetera plug-in (EtceteraAndroid, EtceteraAndroidManager): a native
// alert is kept open as OpenAlert until a test answers it, as a person would, with
// PressAlertButtonForTest or CancelAlertForTest; the answer comes through the manager's events.
using System;
using UnityEngine;

public static class EtceteraAndroid
{
	/// <summary>The alert on screen (title, message, buttons), or null; for tests to read.</summary>
	public static string[] OpenAlert;

	public static void showAlert(string title, string message, string positiveButton, string negativeButton)
	{
		OpenAlert = new string[] { title, message, positiveButton, negativeButton };
	}

	/// <summary>Test only: presses the open alert's button with this text.</summary>
	public static void PressAlertButtonForTest(string buttonText)
	{
		if (OpenAlert == null || (buttonText != OpenAlert[2] && buttonText != OpenAlert[3]))
			throw new InvalidOperationException("No open alert has the button " + buttonText);
		OpenAlert = null;
		SdkCallbacks.Later(() => EtceteraAndroidManager.ButtonClicked(buttonText));
	}

	/// <summary>Test only: dismisses the open alert with the back key.</summary>
	public static void CancelAlertForTest()
	{
		if (OpenAlert == null)
			throw new InvalidOperationException("No open alert");
		OpenAlert = null;
		SdkCallbacks.Later(EtceteraAndroidManager.Cancelled);
	}

	internal static void Reset()
	{
		OpenAlert = null;
	}
}

public class EtceteraAndroidManager : MonoBehaviour
{
	public static event Action<string> alertButtonClickedEvent;
	public static event Action alertCancelledEvent;

	internal static void ButtonClicked(string text) { if (alertButtonClickedEvent != null) alertButtonClickedEvent(text); }
	internal static void Cancelled() { if (alertCancelledEvent != null) alertCancelledEvent(); }
}

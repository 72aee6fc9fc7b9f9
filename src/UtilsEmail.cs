using System;
using UnityEngine;

/// <summary>
/// Opens the device's mail client with a message ready to send, through a mailto link. Such a link
/// carries plain text only: an HTML body is sent as its text and no screenshot can be attached.
/// </summary>
public class UtilsEmail
{
	public static bool IsAvailable()
	{
		return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
	}

	public static void Send(MonoBehaviour sender, string to, string subject, string body, bool isHtml, bool includeScreenshot)
	{
		string url = "mailto:" + to
			+ "?subject=" + Uri.EscapeDataString(subject)
			+ "&body=" + Uri.EscapeDataString(body);
		Debug.Log("UtilsEmail.Send from " + sender.name + " to " + to);
		Application.OpenURL(url);
	}
}

// Stands in for the Prime31 Facebook plug-in's event side (FacebookManager, FacebookEventListener):
// the events that the stand-in's FacebookAndroid raises, one frame after the call, as the native
// plug-in does.
using System;
using Prime31;
using UnityEngine;

public class FacebookManager : MonoBehaviour
{
	public static event Action sessionOpenedEvent;
	public static event Action<P31Error> loginFailedEvent;
	public static event Action reauthorizationSucceededEvent;
	public static event Action<P31Error> reauthorizationFailedEvent;
	public static event Action<string> dialogCompletedWithUrlEvent;
	public static event Action<P31Error> dialogFailedEvent;
	public static event Action<P31Error> graphRequestFailedEvent;
	public static event Action<P31Error> shareDialogFailedEvent;

	internal static void SessionOpened() { if (sessionOpenedEvent != null) sessionOpenedEvent(); }
	internal static void LoginFailed(string error) { if (loginFailedEvent != null) loginFailedEvent(new P31Error(error)); }
	internal static void ReauthorizationSucceeded() { if (reauthorizationSucceededEvent != null) reauthorizationSucceededEvent(); }
	internal static void ReauthorizationFailed(string error) { if (reauthorizationFailedEvent != null) reauthorizationFailedEvent(new P31Error(error)); }
	internal static void DialogCompleted(string url) { if (dialogCompletedWithUrlEvent != null) dialogCompletedWithUrlEvent(url); }
	internal static void DialogFailed(string error) { if (dialogFailedEvent != null) dialogFailedEvent(new P31Error(error)); }
}

/// <summary>The plug-in's listener component; the game only holds a field of this type.</summary>
public class FacebookEventListener : MonoBehaviour
{
}

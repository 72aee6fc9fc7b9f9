// Stands in for the Flurry Android plug-in (FlurryAndroid, FlurryAndroidManager, FlurryAdPlacement).
// Analytics are kept where tests can read them (the session, the user id, logged and ended events);
// there is no ad network, so an ad fetch answers spaceDidFailToReceiveAdEvent and a display
// onRenderFailedEvent, on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum FlurryAdPlacement
{
	FullScreen
}

public static class FlurryAndroid
{
	public class LoggedEvent
	{
		public string Name;
		public Dictionary<string, string> Parameters;
		public bool Timed;
	}

	/// <summary>The API key of the started session, or null.</summary>
	public static string SessionApiKey;
	public static string UserId;
	public static int ContinueSessionMillis;
	public static readonly List<LoggedEvent> LoggedEvents = new List<LoggedEvent>();
	public static readonly List<string> EndedTimedEvents = new List<string>();

	internal static void Reset()
	{
		SessionApiKey = null;
		UserId = null;
		ContinueSessionMillis = 0;
		LoggedEvents.Clear();
		EndedTimedEvents.Clear();
	}

	public static void onStartSession(string apiKey, bool initializeAds, bool enableTestAds)
	{
		SessionApiKey = apiKey;
	}

	public static void setContinueSessionMillis(int milliseconds)
	{
		ContinueSessionMillis = milliseconds;
	}

	public static void setUserID(string userId)
	{
		UserId = userId;
	}

	public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
	{
		LoggedEvents.Add(new LoggedEvent { Name = eventName, Parameters = parameters != null ? new Dictionary<string, string>(parameters) : null, Timed = isTimed });
	}

	public static void endTimedEvent(string eventName)
	{
		EndedTimedEvents.Add(eventName);
	}

	public static void fetchAdsForSpace(string adSpace, FlurryAdPlacement placement)
	{
		SdkCallbacks.Later(() => FlurryAndroidManager.Raise(FlurryAndroidManager.spaceDidFailToReceiveAdEvent, adSpace));
	}

	public static void displayAd(string adSpace, FlurryAdPlacement placement, long timeout)
	{
		SdkCallbacks.Later(() => FlurryAndroidManager.Raise(FlurryAndroidManager.onRenderFailedEvent, adSpace));
	}
}

public class FlurryAndroidManager : MonoBehaviour
{
	public static Action<string> spaceDidReceiveAdEvent;
	public static Action<string> spaceDidFailToReceiveAdEvent;
	public static Action<string> onAdOpenedEvent;
	public static Action<string> onAdClickedEvent;
	public static Action<string> onAdClosedEvent;
	public static Action<string> onRenderFailedEvent;

	internal static void Raise(Action<string> e, string space) { if (e != null) e(space); }
}

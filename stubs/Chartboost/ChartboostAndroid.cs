// Stands in for the Chartboost Android plug-in (ChartboostAndroid, ChartboostAndroidManager). There
// is no ad network here: nothing is ever cached, so each cache or show request answers, on the next
// frame, with the manager's failed-to-cache event.
using System;
using UnityEngine;

public static class ChartboostAndroid
{
	/// <summary>The app id given to init, or null.</summary>
	public static string AppId;

	internal static void Reset()
	{
		AppId = null;
	}

	public static void init(string appId, string appSignature, bool shouldRequestInterstitialsInFirstSession)
	{
		AppId = appId;
	}

	public static void cacheInterstitial(string location)
	{
		SdkCallbacks.Later(() => ChartboostAndroidManager.FailedInterstitial(location));
	}

	public static void showInterstitial(string location)
	{
		SdkCallbacks.Later(() => ChartboostAndroidManager.FailedInterstitial(location));
	}

	public static void cacheMoreApps()
	{
		SdkCallbacks.Later(ChartboostAndroidManager.FailedMoreApps);
	}

	public static void showMoreApps()
	{
		SdkCallbacks.Later(ChartboostAndroidManager.FailedMoreApps);
	}
}

public class ChartboostAndroidManager : MonoBehaviour
{
	public static event Action<string> didCacheInterstitialEvent;
	public static event Action<string> didFailToCacheInterstitialEvent;
	public static event Action<string> didFinishInterstitialEvent;
	public static event Action didCacheMoreAppsEvent;
	public static event Action didFailToCacheMoreAppsEvent;
	public static event Action<string> didFinishMoreAppsEvent;

	internal static void FailedInterstitial(string location) { if (didFailToCacheInterstitialEvent != null) didFailToCacheInterstitialEvent(location); }
	internal static void FailedMoreApps() { if (didFailToCacheMoreAppsEvent != null) didFailToCacheMoreAppsEvent(); }
}

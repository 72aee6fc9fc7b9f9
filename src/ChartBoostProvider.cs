/*
 * Wraps the Chartboost Android plugin as an advert provider for Advertising, covering full-screen
 * interstitials per location and a more-apps page. StartUp creates a persistent object whose Awake
 * initialises the plugin and requests both kinds. Plugin events, subscribed while the component is
 * enabled, update a per-location ready table and the more-apps flags. Advertising queries
 * availability, calls the show methods, and is told through AdvertClosed when an interstitial
 * finishes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ChartBoostProvider : AdvertProvider
{
	private const string appID = "YOUR_CHARTBOOST_APP_ID";

	private const string appSig = "YOUR_CHARTBOOST_APP_SIGNATURE";

	private bool moreAppsAvailiable;

	private bool moreAppsWasAvailiable;

	private bool requestingMoreApps;

	private bool showingMoreApps;

	private Dictionary<string, bool> fullScreen = new Dictionary<string, bool>();

	private DateTime lastRequest = DateTime.Now;

	private string showing;

	private Advertising.States lastShowState;

	/// <summary>
	/// Bit tested against the provider mask Advertising reads from "AEn_" server values.
	/// </summary>
	public override int idBit()
	{
		return 2;
	}

	/// <summary>
	/// Also forms the server key "ChartBoostPriority" read by SortProviders.
	/// </summary>
	public override string Name()
	{
		return "ChartBoost";
	}

	/// <summary>
	/// DontDestroyOnLoad keeps the provider and its event subscriptions across scene loads.
	/// </summary>
	public static ChartBoostProvider StartUp()
	{
		GameObject go = new GameObject("ChartBoostProvider");
		ChartBoostProvider chartBoostProvider = go.AddComponent(typeof(ChartBoostProvider)) as ChartBoostProvider;
		UnityEngine.Object.DontDestroyOnLoad(go);
		return chartBoostProvider;
	}

	public void Awake()
	{
		ChartboostAndroid.init(appID, appSig, true);
		this.RequestInterstitial(string.Empty);
		this.RequestMoreApps();
	}

	/// <summary>
	/// lastRequest is updated even when nothing is sent, which delays the next retry from
	/// MoreAppsAvailiable; nothing is sent while a request is pending or apps are already cached.
	/// </summary>
	private void RequestMoreApps()
	{
		this.lastRequest = DateTime.Now;
		if (this.requestingMoreApps || this.moreAppsAvailiable)
		{
			return;
		}
		ChartboostAndroid.cacheMoreApps();
		this.requestingMoreApps = true;
		this.moreAppsAvailiable = false;
	}

	/// <summary>
	/// moreAppsWasAvailiable keeps this true after the page has been shown until a cache failure
	/// clears it. When unavailable, a new request is made at most once a minute.
	/// </summary>
	public override bool MoreAppsAvailiable(string location)
	{
		bool available = this.moreAppsAvailiable || this.moreAppsWasAvailiable;
		if (!available && (DateTime.Now - this.lastRequest).TotalMinutes > 1.0)
		{
			this.RequestMoreApps();
		}
		return available;
	}

	public override void ShowMoreApps(string location)
	{
		if (this.MoreAppsAvailiable(location))
		{
			this.showingMoreApps = true;
			ChartboostAndroid.showMoreApps();
		}
	}

	private void OnEnable()
	{
		ChartboostAndroidManager.didFailToCacheInterstitialEvent += new Action<string>(this.didFailToCacheInterstitialEvent);
		ChartboostAndroidManager.didFinishInterstitialEvent += new Action<string>(this.didFinishInterstitialEvent);
		ChartboostAndroidManager.didCacheInterstitialEvent += new Action<string>(this.didCacheInterstitialEvent);
		ChartboostAndroidManager.didFailToCacheMoreAppsEvent += new Action(this.didFailToCacheMoreAppsEvent);
		ChartboostAndroidManager.didFinishMoreAppsEvent += new Action<string>(this.didFinishMoreAppsEvent);
		ChartboostAndroidManager.didCacheMoreAppsEvent += new Action(this.didCacheMoreAppsEvent);
	}

	/// <summary>
	/// Removes the same handlers OnEnable adds, so a disabled provider gets no plugin events.
	/// </summary>
	private void OnDisable()
	{
		ChartboostAndroidManager.didFailToCacheInterstitialEvent -= new Action<string>(this.didFailToCacheInterstitialEvent);
		ChartboostAndroidManager.didFinishInterstitialEvent -= new Action<string>(this.didFinishInterstitialEvent);
		ChartboostAndroidManager.didCacheInterstitialEvent -= new Action<string>(this.didCacheInterstitialEvent);
		ChartboostAndroidManager.didFailToCacheMoreAppsEvent -= new Action(this.didFailToCacheMoreAppsEvent);
		ChartboostAndroidManager.didFinishMoreAppsEvent -= new Action<string>(this.didFinishMoreAppsEvent);
		ChartboostAndroidManager.didCacheMoreAppsEvent -= new Action(this.didCacheMoreAppsEvent);
	}

	private void didFailToLoadUrlEvent(string url)
	{
	}

	/// <summary>
	/// Dropping the entry makes the next availability check request the location again.
	/// </summary>
	private void didFailToCacheInterstitialEvent(string location)
	{
		if (this.fullScreen.ContainsKey(location))
		{
			this.fullScreen.Remove(location);
			return;
		}
		Debug.LogError("Chartboost unexpected didFailToCacheInterstitialEvent");
	}

	/// <summary>
	/// Ignored when no interstitial of this provider is showing. Any reason other than dismiss,
	/// close or click closes with Unknown but records Canceled. The location is requested again so
	/// an advert is ready for the next show.
	/// </summary>
	private void didFinishInterstitialEvent(string reason)
	{
		if (this.showing == null)
		{
			return;
		}
		Advertising.CloseReasons closeReason = Advertising.CloseReasons.Unknown;
		this.lastShowState = Advertising.States.Canceled;
		if (reason.Equals("dismiss") || reason.Equals("close"))
		{
			this.lastShowState = Advertising.States.Canceled;
			closeReason = Advertising.CloseReasons.Canceled;
		}
		else if (reason.Equals("click"))
		{
			this.lastShowState = Advertising.States.Clicked;
			closeReason = Advertising.CloseReasons.Clicked;
		}
		this.RequestInterstitial(this.showing);
		this.showing = null;
		UtilsMonoSingleton<Advertising>.Instance.AdvertClosed(closeReason);
	}

	/// <summary>
	/// Marks the location not ready until didCacheInterstitialEvent sets it true.
	/// </summary>
	private void RequestInterstitial(string location)
	{
		this.EnsureLocationValid(ref location);
		if (this.fullScreen.ContainsKey(location))
		{
			this.fullScreen[location] = false;
		}
		else
		{
			this.fullScreen.Add(location, false);
		}
		ChartboostAndroid.cacheInterstitial(location);
	}

	private void didCacheInterstitialEvent(string location)
	{
		if (this.fullScreen.ContainsKey(location))
		{
			this.fullScreen[location] = true;
		}
		else
		{
			Debug.LogError("Chartboost unexpected didCacheInterstitialEvent");
		}
	}

	private void didFailToCacheMoreAppsEvent()
	{
		this.requestingMoreApps = false;
		this.moreAppsAvailiable = false;
		this.moreAppsWasAvailiable = false;
		this.showingMoreApps = false;
	}

	private void didFinishMoreAppsEvent(string param)
	{
		this.moreAppsAvailiable = false;
		this.showingMoreApps = false;
		this.RequestMoreApps();
	}

	private void didCacheMoreAppsEvent()
	{
		this.requestingMoreApps = false;
		this.moreAppsAvailiable = true;
		this.moreAppsWasAvailiable = true;
	}

	/// <summary>
	/// An unknown location is added and requested, so its first query always returns false.
	/// </summary>
	public override bool IsAvailiableFullScreen(string location)
	{
		this.EnsureLocationValid(ref location);
		bool result = false;
		if (this.fullScreen.ContainsKey(location))
		{
			result = this.fullScreen[location];
		}
		else
		{
			this.fullScreen.Add(location, false);
			ChartboostAndroid.cacheInterstitial(location);
		}
		return result;
	}

	public override void ShowFullScreen(string location)
	{
		this.EnsureLocationValid(ref location);
		if (!this.IsAvailiableFullScreen(location))
		{
			Debug.LogError("ChartBoost Show should not have been called without first checking isAvailiable");
			return;
		}
		this.showing = location;
		ChartboostAndroid.showInterstitial(location);
	}

	/// <summary>
	/// Showing while an interstitial or the more-apps page is up; otherwise the outcome of the last
	/// interstitial, None before any.
	/// </summary>
	public override Advertising.States IsShowing()
	{
		Advertising.States result = Advertising.States.Showing;
		if (this.showing == null && !this.showingMoreApps)
		{
			result = this.lastShowState;
		}
		return result;
	}

	public override bool IsASync()
	{
		return true;
	}
}

/*
 * Wraps HeyZap interstitials as an AdvertProvider and tracks readiness per location in a
 * dictionary. An availability check on a new location starts a fetch and reports false until the
 * listener receives "available". A failed fetch removes the entry, so the next check fetches
 * again. Showing records the location. The hide, click and failed states then end the show,
 * refetch that location and report a close reason to Advertising.
 */
using UnityEngine;
using System.Collections.Generic;

public class HeyZapProvider : AdvertProvider
{
	private const int iOSID = 0;
		
	private bool initialized = false;
	
	/// <summary>
	/// Non-null while an ad is on screen; IsShowing reports Showing for as long as it is set.
	/// </summary>
	private string showing;
	/// <summary>
	/// The value IsShowing returns once showing has been cleared.
	/// </summary>
	private Advertising.States lastShowState;
	/// <summary>
	/// A present key means a fetch was requested; a true value means that ad is ready to show.
	/// </summary>
	private Dictionary<string, bool> fullScreen = new Dictionary<string, bool>();
	
	public override int idBit()
	{
		return 512;
	}

	public override string Name()
	{
		return "HeyZap";
	}	
	
	public static HeyZapProvider StartUp()
	{
		GameObject go = new GameObject("HeyZapProvider");
		HeyZapProvider ret = go.AddComponent(typeof(HeyZapProvider)) as HeyZapProvider;
		Object.DontDestroyOnLoad(go);
		return ret;
	}

	public void Awake()
	{
		Debug.Log("Creating HeyZap Session");
		HeyzapAds.start(HeyzapAds.FLAG_DISABLE_AUTOMATIC_FETCHING);
		initialized = true;
		HeyzapAds.setDisplayListener(HeyZapListener);
	}	
	
	/// <summary>
	/// States are matched as exact strings; any state not handled here is only logged.
	/// </summary>
	private void HeyZapListener(string adState, string location)
	{
		Debug.Log("HeyZap " + adState + " " + location);
		
		if(adState == "hide")
		{
			finishShow("hide");
		}
		
		if(adState == "click")
		{
			finishShow("click");
		}
		
		if(adState == "failed")
		{
			finishShow("fail");
		}

		if(adState == "available")
		{
			Debug.Log("HeyZap available: " + location);
			if(fullScreen.ContainsKey(location))
			{
				fullScreen[location] = true;
			}
			else
			{
				Debug.LogError("Chartboost unexpected available");
			}
		}

		if(adState == "fetch_failed")
		{
			Debug.Log("HeyZap fetch_failed: " + location);
			if(fullScreen.ContainsKey(location))
			{
				// Removing the entry instead of setting it false lets the next
				// IsAvailiableFullScreen call start a new fetch.
				fullScreen.Remove(location);
			}
			else
			{
				Debug.LogError("HeyZap unexpected fetch_failed");
			}
		}
	}
	
	private void finishShow(string reason)
	{
		Debug.Log("HeyZap finishShow: " + reason);
		// Close states that arrive while nothing is showing are ignored, so one ad reports its
		// close only once.
		if(showing != null)
		{
			Advertising.CloseReasons result = Advertising.CloseReasons.Unknown;
			lastShowState = Advertising.States.Canceled;
			// "fail" and "hide" count as canceled, "click" as clicked; any other reason stays
			// Unknown.
			if(reason.Equals("fail") || reason.Equals("hide"))
			{
				lastShowState = Advertising.States.Canceled;
				result = Advertising.CloseReasons.Canceled;
			}
			else if(reason.Equals("click"))
			{
				lastShowState = Advertising.States.Clicked;
				result = Advertising.CloseReasons.Clicked;
			}
			// Refetching happens first, then showing is cleared, so Advertising's close handling
			// already sees lastShowState from IsShowing.
			RequestInterstitial(showing);
			showing = null;
			Advertising.Instance.AdvertClosed(result);
		}
	}
	
	private void RequestInterstitial(string location)
	{
		Debug.Log("HeyZap RequestInterstitial: " + location);
		EnsureLocationValid(ref location);
		// Readiness is reset to false so availability stays false until the new fetch reports
		// "available".
		if(fullScreen.ContainsKey(location))
		{
			fullScreen[location] = false;
		}
		else
		{
			fullScreen.Add(location, false);
		}
		HZInterstitialAd.fetch(location);
	}
	
	public override bool IsAvailiableFullScreen(string location)
	{
		EnsureLocationValid(ref location);
		bool ok = false;
		// The first check for a location returns false and starts its fetch; later checks return
		// its readiness.
		if(fullScreen.ContainsKey(location))
		{
			ok = fullScreen[location];
		}
		else
		{
			fullScreen.Add(location, false);
			Debug.Log("HeyZap.cacheInterstitial(" + location + ")");
			HZInterstitialAd.fetch(location);
		}
		Debug.Log("HeyZap IsAvailiableFullScreen(" + location + ") = " + ok);
		
		return ok;
	}

	public override void ShowFullScreen(string location)
	{
		Debug.Log("ChartBoost Show " + location);
		EnsureLocationValid(ref location);
		// Without a ready ad this logs and returns, leaving showing unchanged.
		if(!IsAvailiableFullScreen(location))
		{
			Debug.LogError("ChartBoost Show should not have been called without first checking isAvailiable");
			return;
		}
	
		showing = location;
		Debug.Log("ChartBoostBind.showInterstitial(" + location + ")");
		HZInterstitialAd.show(location);
	}
		
	public override Advertising.States IsShowing()
	{
		Advertising.States ret = Advertising.States.Showing;
		if(showing == null)
			ret = lastShowState;
			
		return ret;
	}	

	public override bool IsASync()
	{
		return true;
	}	
}

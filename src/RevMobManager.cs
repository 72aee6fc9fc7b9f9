/*
 * Connects the RevMob SDK to AdvertProvider for full-screen ads, mapping game location names to
 * RevMob placement ids. Only one location is cached at a time. IsAvailiableFullScreen starts a
 * cache for a new location, and for the cached location it reports ready once AdDidReceive has
 * succeeded and enough minutes have passed since the last show. ShowFullScreen displays the cached
 * ad and records the time. The click and close callbacks release it, create a fresh default
 * full-screen object, record how it ended and notify Advertising.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RevMobManager : AdvertProvider, IRevMobListener
{
	/// <summary>
	/// Static, so it is shared by every instance; Awake fills it and passes it to RevMob.Start.
	/// </summary>
	static readonly Dictionary<string, string> appIds = new Dictionary<string, string> ();

	private Dictionary<string, string> nameToID = new Dictionary<string, string>();
	
	private RevMob revMob;

	/// <summary>
	/// StartUp sets this to DateTime.MinValue, so the first frequency check always passes.
	/// </summary>
	private static DateTime lastShow;

	/// <summary>
	/// True when no cache request is pending. It starts true so the first location can begin
	/// caching.
	/// </summary>
	public bool cacheComplete = true;
	
	public string lastCacheLocation;
	
	public bool cacheResult = false;
	
	private RevMobManager.Offers currentOffer = Offers.None;

	private RevMobFullscreen fullScreen;
	
	/// <summary>
	/// Non-null from ShowFullScreen until a click or close callback clears it. IsShowing reads it.
	/// </summary>
	private RevMobFullscreen showing;

	private Advertising.States lastShowState;

	public override int idBit()
	{
		return 16;
	}
	
	public override string Name()
	{
		return "RevMob";
	}
	
	public static RevMobManager StartUp()
	{
		lastShow = DateTime.MinValue;
		GameObject handlerGO = new GameObject("RevMobManagerNew");
		RevMobManager provider = handlerGO.AddComponent(typeof(RevMobManager)) as RevMobManager;
		GameObject.DontDestroyOnLoad(handlerGO);
		return provider;
	}

	public void Awake()
	{
		appIds.Add ("Android", "REVMOB_APP_ID_ANDROID");
		
		//Big button
		nameToID.Add ("LoadingFE", "REVMOB_PLACEMENT_ID_LOADINGFE");
		nameToID.Add ("B_LoadingFE", "REVMOB_PLACEMENT_ID_B_LOADINGFE");
		
		nameToID.Add ("Boot", "REVMOB_PLACEMENT_ID_BOOT");
		nameToID.Add ("B_Boot", "REVMOB_PLACEMENT_ID_B_BOOT");
		
		nameToID.Add ("AfterFail", "REVMOB_PLACEMENT_ID_AFTERFAIL");
		nameToID.Add ("B_AfterFail", "REVMOB_PLACEMENT_ID_B_AFTERFAIL");
		
		nameToID.Add ("AfterSelectRetry", "REVMOB_PLACEMENT_ID_AFTERSELECTRETRY");
		nameToID.Add ("B_AfterSelectRetry", "REVMOB_PLACEMENT_ID_B_AFTERSELECTRETRY");
		
		nameToID.Add ("ShopLeaveCoins", "REVMOB_PLACEMENT_ID_SHOPLEAVECOINS");
		nameToID.Add ("B_ShopLeaveCoins", "REVMOB_PLACEMENT_ID_B_SHOPLEAVECOINS");
		
		nameToID.Add ("ShopLeaveStunts", "REVMOB_PLACEMENT_ID_SHOPLEAVESTUNTS");
		nameToID.Add ("B_ShopLeaveStunts", "REVMOB_PLACEMENT_ID_B_SHOPLEAVESTUNTS");
		
		// The GameObject's name is passed along with the app ids. Without a RevMob instance no
		// full-screen ad is ever available.
		revMob = RevMob.Start (appIds, this.name);
		if(revMob != null)
		{
			fullScreen = revMob.CreateFullscreen ();
		}
	}
	
	public override bool IsAvailiableFullScreen (string location)
	{
		currentOffer = Offers.None;
		bool availiable = false;

		TimeSpan span = System.DateTime.Now - lastShow;

		if(revMob != null && nameToID.ContainsKey(location))
		{
			// lastCacheLocation starts null, which never compares equal, so the first call takes
			// the caching branch. Example: the first call for "Boot" starts a cache and returns
			// false. Later "Boot" calls return true once AdDidReceive succeeds and RevMobFrequency
			// minutes (default 10) have passed. A call for another location while that cache is
			// pending returns false and starts nothing.
			if(string.Compare(lastCacheLocation, location) == 0)
			{
				Debug.Log("RevMob span = "+span.TotalMinutes);
				if(span.TotalMinutes >= ServerStats.GetInt("RevMobFrequency", 10))
				{
					availiable = cacheComplete && cacheResult;
				}
			}
			else if(cacheComplete)
			{
				cacheComplete = false;
				fullScreen = revMob.CreateFullscreen(nameToID[location]);
				cacheResult = false;
				lastCacheLocation = location;
			}
		}
		return availiable;
	}
	
	public override void ShowFullScreen (string location)
	{
		Debug.Log("RevMob Show "+location+","+showing);
		// The repeated check can start a new cache if the location differs from the cached one.
		if(!IsAvailiableFullScreen(location))
		{
			Debug.LogError("RevMob Show should not have been called without first checking isAvailiable");
			return;
		}
		fullScreen.Show ();
		showing = fullScreen;
		lastShow = System.DateTime.Now;
	}
	
	public override Advertising.States IsShowing()
	{
		Advertising.States result = Advertising.States.Showing;

		// Reports Showing while an ad is up. Otherwise it reports how the last ad ended, as
		// recorded by the click and close callbacks.
		if(showing == null)
		{
			result = lastShowState;
		}
		return result;
	}

	public override void TryClose()
	{
		if (IsShowing() == Advertising.States.Showing)
		{
			fullScreen.Hide();
		}
	}

	#region IRevMobListener implementation
	public void AdDidReceive(string revMobAdType)
	{
		// Matches "fullscreen" without regard to case; other ad types leave the cache flags alone.
		revMobAdType = revMobAdType.ToLower();
		if (revMobAdType.CompareTo("fullscreen") == 0) {
			cacheComplete = true;
			cacheResult = true;
		}
	}
	public void AdDidFail(string revMobAdType)
	{
		revMobAdType = revMobAdType.ToLower();
		if (revMobAdType.CompareTo("fullscreen") == 0) {
			cacheComplete = true;
			cacheResult = false;
		}
	}
	
	public void AdDisplayed(string revMobAdType)
	{
	}
	
	public void UserClickedInTheAd(string revMobAdType)
	{
		Debug.Log ("RevMob clicked."+revMobAdType);
		lastShowState = Advertising.States.Clicked;
		// The shown ad is released and replaced by a new default full-screen object before
		// Advertising is told the ad was clicked.
		fullScreen.Release();
		fullScreen = revMob.CreateFullscreen();
		showing = null;
		UtilsMonoSingleton<Advertising>.Instance.AdvertClosed(Advertising.CloseReasons.Clicked);
	}
	
	public void UserClosedTheAd(string revMobAdType)
	{
		Debug.Log ("RevMob closed."+revMobAdType);
		// Same teardown as a click, but recorded and reported as Canceled.
		lastShowState = Advertising.States.Canceled;
		fullScreen.Release();
		fullScreen = revMob.CreateFullscreen();
		showing = null;
		UtilsMonoSingleton<Advertising>.Instance.AdvertClosed(Advertising.CloseReasons.Canceled);
	}
	
	public void InstallDidReceive(string revMobAdType)
	{
	}
	
	public void InstallDidFail(string revMobAdType)
	{
	}
	#endregion

	public override bool IsASync()
	{
		return true;
	}
	
    private enum Offers
    {
        None = 0,
        Coins1 = 1,
        Coins2 = 2,
        Coins3 = 3
    }
}

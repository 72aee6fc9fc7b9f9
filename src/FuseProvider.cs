using UnityEngine;
using System.Collections.Generic;

public class FuseProvider : AdvertProvider
{
	private const string appIDiOS = "YOUR_FUSE_IOS_APP_ID";
	private const string appIDAndroid = "YOUR_FUSE_ANDROID_APP_ID";
		
	private bool showingMoreGames = false;
	
	private List<string> fuseMoreAppsLocations;
	
	public static bool connected = false;
	
	public static bool gameConfigReceived = false;

	private List<string> fuseInterstatialLocations;
	private bool interstatialAvailiable = false;
	private bool interstatialShowing = false;
	private string interstatialLocation = "";
	private static FuseAPI api = null;
		
	public override int idBit()
	{
		return 4;
	}

	public override string Name()
	{
		return "Fuse";
	}	
		
	public static FuseProvider StartUp()
	{
#if (UNITY_ANDROID && !UNITY_EDITOR)
		GameObject go = new GameObject("FuseAPI_Android");
		FuseProvider ret = go.AddComponent(typeof(FuseProvider)) as FuseProvider;
		api = go.AddComponent(typeof(FuseAPI_Android)) as FuseAPI_Android;
		Object.DontDestroyOnLoad(go);
		return ret;
#elif (UNITY_IPHONE && !UNITY_EDITOR)
		GameObject go = new GameObject("FuseAPI_iOS");
		FuseProvider ret = go.AddComponent(typeof(FuseProvider)) as FuseProvider;
		api = go.AddComponent(typeof(FuseAPI_iOS)) as FuseAPI_iOS;
		Object.DontDestroyOnLoad(go);
		return ret;
#endif
		return null;
	}

	public void Start()
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			FuseAPI.StartSession(appIDAndroid);
		}
		else if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			FuseAPI.StartSession(appIDiOS);
		}
	}

	private bool CanDisplayAnyAdverts()
	{
		if(ServerStats.GetInt("FuseAdvertsEnabled", 1) == 0)
		{
			return false;
		}
		
		bool retVal = false;
		retVal = Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork || Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork;
		return retVal && connected;
	}

	public override bool MoreAppsAvailiable(string location)
	{
		return CanDisplayAnyAdverts() && (fuseMoreAppsLocations == null || fuseMoreAppsLocations.Contains(location.ToLower()));
	}

	private void MoreGamesOverlayWillClose()
	{
		showingMoreGames = false;
	}
	
	public override void ShowMoreApps(string location)
	{
		if(!MoreAppsAvailiable(location))
		{
			return;
		}
	
		showingMoreGames = true;
#if UNITY_ANDROID && !UNITY_EDITOR     
		FuseAPI.DisplayMoreGames();
#elif UNITY_IPHONE && !UNITY_EDITOR
		FuseAPI.DisplayMoreGames();
#endif
	}

	private void OnEnable()
	{
#if (UNITY_ANDROID && !UNITY_EDITOR)
		FuseAPI.SessionStartReceived += SessionStartReceived;
		FuseAPI.AdAvailabilityResponse += AdAvailabilityResponse;
		FuseAPI.AdWillClose += AdWillClose;
		FuseAPI.AdDisplayed += AdDisplayed;
		FuseAPI.AdClicked += AdClicked;
		FuseAPI.OverlayWillClose += MoreGamesOverlayWillClose;
		FuseAPI.GameConfigurationReceived += GameConfigReceived;
#elif (UNITY_IPHONE && !UNITY_EDITOR)
		FuseAPI.SessionStartReceived += SessionStartReceived;
		FuseAPI.AdAvailabilityResponse += AdAvailabilityResponse;
		FuseAPI.AdFinishedPlaying += AdWillClose;
		FuseAPI.AdClicked += AdClicked;
		FuseAPI.OverlayWillClose += MoreGamesOverlayWillClose;
		FuseAPI.GameConfigurationReceived += GameConfigReceived;
#endif
	}
	
	private void OnDisable()
	{
#if (UNITY_ANDROID && !UNITY_EDITOR)
		FuseAPI.SessionStartReceived -= SessionStartReceived;
		FuseAPI.AdAvailabilityResponse -= AdAvailabilityResponse;
		FuseAPI.AdWillClose -= AdWillClose;
		FuseAPI.AdDisplayed -= AdDisplayed;
		FuseAPI.AdClicked -= AdClicked;
		FuseAPI.OverlayWillClose -= MoreGamesOverlayWillClose;
		FuseAPI.GameConfigurationReceived -= GameConfigReceived;
		
#elif (UNITY_IPHONE && !UNITY_EDITOR)
		FuseAPI.SessionStartReceived -= SessionStartReceived;
		FuseAPI.AdAvailabilityResponse -= AdAvailabilityResponse;
		FuseAPI.AdFinishedPlaying -= AdWillClose;
		FuseAPI.AdClicked -= AdClicked;
		FuseAPI.OverlayWillClose -= MoreGamesOverlayWillClose;
		FuseAPI.GameConfigurationReceived -= GameConfigReceived;
#endif
	}	
	
	public void SessionStartReceived()
	{
		connected = true;
		Debug.Log("Fuse - connected");
		FuseAPI.CheckAdAvailable();
	}

	public void SessionLoginError(int err)
	{
		connected = false;
	}

	private void GameConfigReceived()
	{
		Debug.Log("Fuse - GameConfigReceived");
		gameConfigReceived = true;
	}
	
	private void AdAvailabilityResponse(int available, int error)
	{
		if(error == 0)
		{
			interstatialAvailiable = available != 0;
		}
		else
		{
			interstatialAvailiable = false;
		}
	}
	
	
	public override bool IsAvailiableFullScreen(string location)
	{
		if(CanDisplayAnyAdverts() && (fuseInterstatialLocations == null || fuseInterstatialLocations.Contains(location.ToLower())))
		{
			if(!interstatialAvailiable)
			{
				FuseAPI.RegisterEvent("No Fuse Interstatial Availiable");
				return false;
			}
			return true;	
		}
		return false;
	}

	public override void ShowFullScreen(string location)
	{
		if(!IsAvailiableFullScreen(location))
			return;
		
#if UNITY_ANDROID && !UNITY_EDITOR     
		interstatialShowing = true;
		interstatialLocation = location;
		FuseAPI.RegisterEvent("Fuse Interstatial Location: " + location);
		FuseAPI.ShowAd();
#elif UNITY_IPHONE && !UNITY_EDITOR
		interstatialShowing = true;
		interstatialLocation = location;
		FuseAPI.RegisterEvent("Fuse Interstatial Location: " + location);
		Debug.Log("Fuse ShowAd - " + FuseAPI.ShowAd());
#endif
	}
	
	private void AdWillClose()
	{
		Advertising.Instance.AdvertClosed(Advertising.CloseReasons.Canceled);
	
		interstatialShowing = false;
	}
	
	private void AdDisplayed()
	{
		FuseAPI.RegisterEvent("Fuse AdDisplayed Location: " + interstatialLocation);
	}
	
	private void AdClicked()
	{
		Advertising.Instance.AdvertClosed(Advertising.CloseReasons.Clicked);
		FuseAPI.RegisterEvent("Fuse AdClicked Location: " + interstatialLocation);
	}
	
	public override Advertising.States IsShowing()
	{
		return (interstatialShowing || showingMoreGames) ? Advertising.States.Showing : Advertising.States.Canceled;
	}	
	

	public override bool IsASync()
	{
		return true;
	}	
}

#if (UNITY_ANDROID)

using UnityEngine;
using System.Collections.Generic;

public class FlurryAndroidProvider : AdvertProvider
{
	private Dictionary<string, string> cookies = new Dictionary<string, string>();
    private Dictionary<string, bool> fullScreen = new Dictionary<string, bool>();
		
	private string showing;
	private Advertising.States lastShowState;
	
	public override int idBit()
	{
		return 64;
	}

	public override string Name()
	{
		return "Flurry";
	}	
	
	public static FlurryAndroidProvider StartUp()
	{
        GameObject go = new GameObject("FlurryAndroidProvider");
		FlurryAndroidProvider ret = go.AddComponent(typeof(FlurryAndroidProvider)) as FlurryAndroidProvider;
		Object.DontDestroyOnLoad(go);
		return ret;
	}

	public void Awake()
	{
		TFMetrics.Initialize();
		cookies.Add("did", SystemInfo.deviceUniqueIdentifier);
        FlurryAndroid.setUserID(SystemInfo.deviceUniqueIdentifier);
	}

	private void OnEnable()
	{
        FlurryAndroidManager.onAdClosedEvent += didDismissInterstitialEvent;
		FlurryAndroidManager.spaceDidReceiveAdEvent += didCacheInterstitialEvent;
        FlurryAndroidManager.spaceDidFailToReceiveAdEvent += didFailToReceiveAdEvent;
        FlurryAndroidManager.onRenderFailedEvent += didFailToRenderEvent;
        FlurryAndroidManager.onAdOpenedEvent += didAboutToDisplay;
        FlurryAndroidManager.onAdClickedEvent += didReceiveClick;
    }
	
	private void OnDisable()
	{
		FlurryAndroidManager.onAdClosedEvent -= didDismissInterstitialEvent;
        FlurryAndroidManager.spaceDidReceiveAdEvent -= didCacheInterstitialEvent;
        FlurryAndroidManager.spaceDidFailToReceiveAdEvent -= didFailToReceiveAdEvent;
        FlurryAndroidManager.onRenderFailedEvent -= didFailToRenderEvent;
        FlurryAndroidManager.onAdOpenedEvent -= didAboutToDisplay;
        FlurryAndroidManager.onAdClickedEvent -= didReceiveClick;
    }

	private void didReceiveClick(string location)
	{
		TFSoundMgr.Instance.Fade(false, 0.001f);
	}
	
	private void didFailToLoadInterstitialEvent(string location)
	{
		if(fullScreen.ContainsKey(location))
		{
			fullScreen.Remove(location);
		}
	}
	
	private void didDismissInterstitialEvent(string location)
	{	
		TFSoundMgr.Instance.Fade(true, .25f);
		if(showing != null && location.CompareTo(showing) == 0)
		{
			lastShowState = Advertising.States.Canceled;
			showing = null;
			Advertising.Instance.AdvertClosed(Advertising.CloseReasons.Unknown);
		}
		RequestInterstitial(location);
		if(FirstScene.IsSplashClosed())
		{
			URewards.GetRewards();		
		}
	}
	
	
	private void didAboutToDisplay(string location)
	{
		showing = location;
	}
	
	private void RequestInterstitial(string location)
	{	
		EnsureLocationValid(ref location);
		if(fullScreen.ContainsKey(location))
		{
			fullScreen[location] = false;
		}
		else
		{
			fullScreen.Add(location, false);
		}
		EnsureSession();
        FlurryAndroid.fetchAdsForSpace(location, FlurryAdPlacement.FullScreen);
	}
	
	private void didFailToReceiveAdEvent(string m)
	{
	}

	private void didFailToRenderEvent(string m)
	{
	}
	private void didCacheInterstitialEvent(string location)
	{
		if(fullScreen.ContainsKey(location))
		{
			fullScreen[location] = true;
		}
	}

	public override bool IsAvailiable(Advertising.AdvertTypes type, string location) 
	{
		EnsureLocationValid(ref location);
		bool ok = false;
		
		if(type == Advertising.AdvertTypes.FullScreen || type == Advertising.AdvertTypes.V4VC)
		{
			if(fullScreen.ContainsKey(location))
			{
				ok = fullScreen[location];
			}
			else
			{
				fullScreen.Add(location, false);
				EnsureSession();
                FlurryAndroid.fetchAdsForSpace(location, FlurryAdPlacement.FullScreen);
			}
		}
		return ok;
	}

	public override void Show(Advertising.AdvertTypes type, string location) 
	{
		EnsureLocationValid(ref location);
		if(!IsAvailiable(type, location))
		{
			return;
		}
	
		if(FBUser.MainUser != null)
		{
			cookies["uid"] = FBUser.MainUser.ID;
		}
		else
		{
			cookies["uid"] = "Un" + SystemInfo.deviceUniqueIdentifier;
		}
		
		EnsureSession();
		showing = location;
        FlurryAndroid.displayAd(location, FlurryAdPlacement.FullScreen, 1000);
	}
	
	public override Advertising.States IsShowing() 
	{
		Advertising.States ret = Advertising.States.Showing;
		if(showing == null)
			ret = lastShowState;
			
		return ret;
	}	
	
	private void EnsureSession()
	{
		TFMetrics.EnsureFlurrySession();
	}

	public override bool IsASync()
	{
		return true;
	}	
}
#endif

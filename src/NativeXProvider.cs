/*
 * Connects the NativeX SDK to the AdvertProvider interface for full-screen interstitials, offer
 * walls and featured offers. StartUp builds one persistent GameObject that carries this provider,
 * the SDK event handler and the two platform setup components, and Start then initializes the SDK
 * with those components. SDK results arrive as static NativeXHandler events, which are subscribed
 * only while the component is enabled. Those events set the request and availability flags that
 * IsAvailiable reads and Show uses. Balances the SDK reports are turned into coin awards.
 */
using UnityEngine;
using System.Collections.Generic;

public class NativeXProvider : AdvertProvider
{
	const int appIDiOS = 0;

	const int appIDiAndroid = 0;

	const string displayName = "Stuntman Eddie";

	/// <summary>
	/// These are static so that the static StartUp can assign them before this component's Start
	/// passes them to the SDK.
	/// </summary>
	private static NativeXHandler handler;
	
	private static NativeXiOS iOS;
	
	private static NativeXAndroid android;
	
	private bool connected = false;
	
	private bool showing = false;

	private bool featuredOfferRequested = false;

	private bool featuredOfferAvailiable = false;

	private bool interstatialAvailiable = false;

	private bool interstatialRequested = false;

	private string interstatialLocation = string.Empty;

	public NativeXProvider()
		: base()
	{
		
	}

	/// <summary>
	/// A single-bit value, distinct from the 16 and 32 returned by the other providers here.
	/// </summary>
	public override int idBit()
	{
		return 128;
	}
	
	public override string Name()
	{
		return "NativeX";
	}
	
	public static NativeXProvider StartUp()
	{
		GameObject handlerGO = new GameObject("NativeXHandler");
		NativeXProvider provider = handlerGO.AddComponent(typeof(NativeXProvider)) as NativeXProvider;
		handler = handlerGO.AddComponent(typeof(NativeXHandler)) as NativeXHandler;
		iOS = handlerGO.AddComponent(typeof(NativeXiOS)) as NativeXiOS;
		iOS.appId = appIDiOS;
		iOS.appName = displayName;
		// Rewards on both platforms are tied to this device's unique identifier.
		iOS.publisherUserId = SystemInfo.deviceUniqueIdentifier;
		android = handlerGO.AddComponent(typeof(NativeXAndroid)) as NativeXAndroid;
		android.appId = appIDiAndroid;
		android.packageName = "com.MelriLio.SE";
		android.displayName = displayName;
		android.publisherUserId = SystemInfo.deviceUniqueIdentifier;
		// Keeps the provider and its event subscriptions alive across scene loads.
		GameObject.DontDestroyOnLoad(handlerGO);
		
		return provider;
	}

	public void Start()
	{
		NativeXCore.intitialization(android, iOS);
	}

	/// <summary>
	/// True only on carrier or local-network reachability, and only after the SDK has reported a
	/// successful initialization.
	/// </summary>
	bool CanDisplayAnyAdverts()
	{
		bool result = false;
		result = ((Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
		          || (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork));
		return (result && connected);
	}

	//Register for the events and subscribe event handlers
	void OnEnable()
	{
		NativeXHandler.e_didSDKinitialize += HandleInitialize;
		NativeXHandler.e_balanceTransfered += HandleBalanceTransfered;
		NativeXHandler.e_didInterstitialLoad += HandleInterstitialLoad;
		NativeXHandler.e_actionCompleted += HandleActionCompleted;
		NativeXHandler.e_actionFailed += HandleActionFailed;
		NativeXHandler.e_didFeaturedOfferLoad += HandleHandleFeaturedOfferLoad;
	}
	
	//un subscribe when listener is not needed anymore
	void OnDisable()
	{
		NativeXHandler.e_didSDKinitialize -= HandleInitialize;
		NativeXHandler.e_balanceTransfered -= HandleBalanceTransfered;
		NativeXHandler.e_didInterstitialLoad -= HandleInterstitialLoad;
		NativeXHandler.e_actionCompleted -= HandleActionCompleted;
		NativeXHandler.e_actionFailed -= HandleActionFailed;
		NativeXHandler.e_didFeaturedOfferLoad -= HandleHandleFeaturedOfferLoad;
	}
	
	//handle NativeX event
	public void HandleInitialize(bool result)
	{
		connected = result;
		// Starts caching a featured offer as soon as the SDK answers, so a later FeaturedOffer
		// check can succeed without its own request.
		RequestFeaturedOffer();
	}

	//call to check for currency redemption
	public override void CheckForCurrency()
	{
		NativeXCore.redeemCurrency();
	}

	public void HandleBalanceTransfered(List<NativeXBalance> list)
	{
		bool awarded = false;
		// Only the two recognized Ids award coins, each through its own FEInfoBar call. Other Ids
		// are logged and skipped.
		foreach(NativeXBalance balance in list)
		{
			if(balance.Id == 2120)
			{
				FEInfoBar.AwardCoins(balance.Amount);
				awarded = true;
			}
			else if(balance.Id == 2522)
			{
				FEInfoBar.AwardCoins2(balance.Amount);
				awarded = true;
			}
			else
			{
				Debug.LogError("Unknown currency "+ balance.Id +", "+ balance.ExternalCurrencyId +", "+balance.getDisplayName());
			}
		}
		// OfferTaken is reported at most once per callback, however many balances were awarded.
		if(awarded)
		{
			Advertising.OfferTaken(this);
		}
	}

	//called when unity app is paused or resumed on mobile devices
	public void OnApplicationPause(bool pause)
	{
		// Redeeming on resume picks up rewards earned while the app was in the background. It is
		// skipped until the SDK has connected.
		if (!pause && connected) {
			//deal with rewards when app returns from background/interruption
			NativeXCore.redeemCurrency();
		}
	}

	public void HandleInterstitialLoad(bool loaded)
	{
		interstatialAvailiable = loaded;
		// Clearing the request flag lets the next IsAvailiable call ask again after a load that
		// failed.
		interstatialRequested = false;
	}

	public void HandleActionCompleted(string view )
	{
		// Completion and failure both drop the cached interstitial, so the next FullScreen check
		// requests a fresh one.
		showing = false;
		UtilsMonoSingleton<Advertising>.Instance.AdvertClosed(Advertising.CloseReasons.Unknown);
		interstatialAvailiable = false;
	}

	public void HandleActionFailed(string view )
	{
		showing = false;
		UtilsMonoSingleton<Advertising>.Instance.AdvertClosed(Advertising.CloseReasons.FailedToShow);
		interstatialAvailiable = false;
	}

	public void RequestFeaturedOffer()
	{
		// Prevents duplicate requests while one is in flight. Availability stays false until
		// HandleHandleFeaturedOfferLoad answers.
		if(featuredOfferRequested)
		{
			return;
		}
		NativeXCore.getAndCacheFeaturedOffer();
		featuredOfferRequested = true;
		featuredOfferAvailiable = false;
	}

	public void HandleHandleFeaturedOfferLoad(bool availiable)
	{
		featuredOfferAvailiable = availiable;
		featuredOfferRequested = false;
	}

	public override Advertising.States IsShowing()
	{
		// Any state other than showing is reported as Canceled.
		return showing ? Advertising.States.Showing : Advertising.States.Canceled;
	}

	public override bool IsASync()
	{
		return true;
	}
	
	/// <summary>
	/// Checking availability has a side effect. For FullScreen with nothing cached, the first call
	/// while online starts one request and returns false. Later calls return false until
	/// HandleInterstitialLoad reports a load, and then they return true. Callers that poll this
	/// method therefore drive the caching.
	/// </summary>
	public override bool IsAvailiable (Advertising.AdvertTypes type, string location)
	{
		switch(type)
		{
		case Advertising.AdvertTypes.FullScreen:
			if(CanDisplayAnyAdverts())
			{
				if(!interstatialAvailiable)
				{
					if(!interstatialRequested)
					{
						interstatialRequested = true;
						NativeXCore.getAndCacheInterstitial();
					}
					return false;
				}
				else
				{
					return true;
				}
			}
			return false;
		case Advertising.AdvertTypes.OfferWall:
			// The offer wall is on unless the server value NativeXOfferWallEnabled is set to 0.
			return ServerStats.GetInt("NativeXOfferWallEnabled",1) != 0 && CanDisplayAnyAdverts();
		case Advertising.AdvertTypes.FeaturedOffer:
			return featuredOfferAvailiable;
		}
		return false;
	}
	
	public override void Show (Advertising.AdvertTypes type, string location)
	{
		// Show repeats the availability check, which may itself start an interstitial request.
		if(!IsAvailiable(type, location))
		{
			return;
		}
		switch(type)
		{
		case Advertising.AdvertTypes.FullScreen:
			interstatialLocation = location;
			showing = true;
			NativeXCore.showCachedInterstitial();
			break;
		case Advertising.AdvertTypes.OfferWall:
			// A server value chooses between the web and the native offer wall; the web one is the
			// default.
			if(ServerStats.GetInt("UseNativeXWebOfferWall",1) != 0)
			{
				NativeXCore.showRewardWebOfferwall();
			}
			else
			{
				NativeXCore.showRewardOfferWall();
			}
			showing = true;
			break;
		case Advertising.AdvertTypes.FeaturedOffer:
			// The next featured offer is requested right after showing this one. The showing flag
			// is not set for featured offers.
			NativeXCore.showCachedFeaturedOffer();
			RequestFeaturedOffer();
			break;
		}
	}
}

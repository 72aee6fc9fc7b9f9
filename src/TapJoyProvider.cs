/*
 * Connects the Tapjoy plugin to AdvertProvider for the offer wall, the more-apps slot and
 * full-screen ads. StartUp creates the plugin prefab from Resources and a separate persistent
 * GameObject for this provider. Start connects with the app id and secret for Android or iOS.
 * Callbacks, subscribed while the component is enabled, track the connection, the full-screen
 * cache flags and the showing state. Earned tap points become coins by reading the balance and
 * spending all of it, and coins are awarded only when that spend succeeds.
 */
using UnityEngine;

public class TapJoyProvider : AdvertProvider
{
	const string appIDiOS = "TAPJOY_APP_ID_IOS";
	const string appSecretiOS = "TAPJOY_APP_SECRET_IOS";
	
	const string appIDAndroid = "TAPJOY_APP_ID_ANDROID";
	const string appSecretAndroid = "TAPJOY_APP_SECRET_ANDROID";
	
	private bool connected = false;
	
	private bool showing = false;
	
	/// <summary>
	/// The amount of a spend in flight, or 0 when none is pending.
	/// </summary>
	private int spending = 0;

	private bool interstatialAvailiable = false;

	private bool interstatialRequested = false;

	private bool interstatialShowing = false;

	private string interstatialLocation = string.Empty;


	public TapJoyProvider()
		: base()
	{
		
	}
	
	public override int idBit()
	{
		return 32;
	}
	
	public override string Name()
	{
		return "TapJoy";
	}
	
	public static TapJoyProvider StartUp()
	{

		// The plugin prefab instance stays in the scene; the variable is then reused for the
		// provider's own GameObject.
		GameObject handlerGO = (GameObject)GameObject.Instantiate(Resources.Load("TapjoyPluginPrefab"));

		handlerGO = new GameObject("TapJoyProvider");
		TapJoyProvider provider = handlerGO.AddComponent(typeof(TapJoyProvider)) as TapJoyProvider;
		GameObject.DontDestroyOnLoad(handlerGO);
		
		return provider;
	}

	// Use this for initialization
	public void Start ()
	{
		// Turn on debug logging to Unity log
		TapjoyPlugin.EnableLogging(true);

		// On any other platform no connect request is made, so connected stays false and every
		// availability check returns false.
		if (Application.platform == RuntimePlatform.Android)
		{
			TapjoyPlugin.RequestTapjoyConnect(appIDAndroid, appSecretAndroid);
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			TapjoyPlugin.RequestTapjoyConnect(appIDiOS, appSecretiOS);
		}
	}

	bool CanDisplayAnyAdverts()
	{
		bool result = false;
		result = ((Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
		          || (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork));
		return (result && connected);
	}

	public override bool MoreAppsAvailiable(string location)
	{
		// The server value defaults to 1, so Tapjoy fills the more-apps slot unless it is turned
		// off; ShowMoreApps then opens the offer wall.
		if(ServerStats.GetInt("ConsiderTapJoyAsMoreApps", 1) == 1)
		{
			return CanDisplayAnyAdverts();
		}
		return false;
	}

	public override void ShowMoreApps(string location)
	{
		if(ServerStats.GetInt("ConsiderTapJoyAsMoreApps", 1) == 1)
		{
			ShowOfferWall(location);
		}
	}

	public override bool OfferWallAvailiable(string location)
	{
		// The offer wall is off by default and is on only when the server sets
		// TapJoyOfferWallEnabled to a nonzero value.
		if(ServerStats.GetInt("TapJoyOfferWallEnabled", 0) != 0)
		{
			return CanDisplayAnyAdverts();
		}
		return false;
	}

	public override void ShowOfferWall(string location)
	{
		// Refreshes the balance before opening the offers view; showing is set at once, without
		// waiting for HandleViewOpened.
		TapjoyPlugin.GetTapPoints ();
		TapjoyPlugin.ShowOffers ();
		showing = true;
	}

	//Register for the events and subscribe event handlers
	void OnEnable () 
	{
		TapjoyPlugin.connectCallSucceeded += HandleTapjoyConnectSuccess;
		TapjoyPlugin.connectCallFailed += HandleTapjoyConnectFailed;
		TapjoyPlugin.getTapPointsSucceeded += HandleGetTapPointsSucceeded;
		TapjoyPlugin.getTapPointsFailed += HandleGetTapPointsFailed;
		TapjoyPlugin.spendTapPointsSucceeded += HandleSpendTapPointsSucceeded;
		TapjoyPlugin.spendTapPointsFailed += HandleSpendTapPointsFailed;
		TapjoyPlugin.awardTapPointsSucceeded += HandleAwardTapPointsSucceeded;
		TapjoyPlugin.awardTapPointsFailed += HandleAwardTapPointsFailed;
		TapjoyPlugin.tapPointsEarned += HandleTapPointsEarned;
		TapjoyPlugin.getFullScreenAdSucceeded += HandleGetFullScreenAdSucceeded;
		TapjoyPlugin.getFullScreenAdFailed += HandleGetFullScreenAdFailed;
		TapjoyPlugin.getDailyRewardAdSucceeded += HandleGetDailyRewardAdSucceeded;
		TapjoyPlugin.getDailyRewardAdFailed += HandleGetDailyRewardAdFailed;
		TapjoyPlugin.getDisplayAdSucceeded += HandleGetDisplayAdSucceeded;
		TapjoyPlugin.getDisplayAdFailed += HandleGetDisplayAdFailed;
		TapjoyPlugin.videoAdStarted += HandleVideoAdStarted;
		TapjoyPlugin.videoAdFailed += HandleVideoAdFailed;
		TapjoyPlugin.videoAdCompleted += HandleVideoAdCompleted;
		TapjoyPlugin.viewOpened += HandleViewOpened;
		TapjoyPlugin.viewClosed += HandleViewClosed;
		TapjoyPlugin.showOffersFailed += HandleShowOffersFailed;
	}


	void OnDisable () 
	{
		TapjoyPlugin.connectCallSucceeded -= HandleTapjoyConnectSuccess;
		TapjoyPlugin.connectCallFailed -=  HandleTapjoyConnectFailed;
		TapjoyPlugin.getTapPointsSucceeded -=  HandleGetTapPointsSucceeded;
		TapjoyPlugin.getTapPointsFailed -=  HandleGetTapPointsFailed;
		TapjoyPlugin.spendTapPointsSucceeded -=  HandleSpendTapPointsSucceeded;
		TapjoyPlugin.spendTapPointsFailed -=  HandleSpendTapPointsFailed;
		TapjoyPlugin.awardTapPointsSucceeded -=  HandleAwardTapPointsSucceeded;
		TapjoyPlugin.awardTapPointsFailed -=  HandleAwardTapPointsFailed;
		TapjoyPlugin.tapPointsEarned -=  HandleTapPointsEarned;
		TapjoyPlugin.getFullScreenAdSucceeded -=  HandleGetFullScreenAdSucceeded;
		TapjoyPlugin.getFullScreenAdFailed -=  HandleGetFullScreenAdFailed;
		TapjoyPlugin.getDailyRewardAdSucceeded -=  HandleGetDailyRewardAdSucceeded;
		TapjoyPlugin.getDailyRewardAdFailed -=  HandleGetDailyRewardAdFailed;
		TapjoyPlugin.getDisplayAdSucceeded -=  HandleGetDisplayAdSucceeded;
		TapjoyPlugin.getDisplayAdFailed -=  HandleGetDisplayAdFailed;
		TapjoyPlugin.videoAdStarted -=  HandleVideoAdStarted;
		TapjoyPlugin.videoAdFailed -=  HandleVideoAdFailed;
		TapjoyPlugin.videoAdCompleted -=  HandleVideoAdCompleted;
		TapjoyPlugin.viewOpened -=  HandleViewOpened;
		TapjoyPlugin.viewClosed -=  HandleViewClosed;
		TapjoyPlugin.showOffersFailed -=  HandleShowOffersFailed;
	}

	public void HandleTapjoyConnectSuccess()
	{
		connected = true;
		// Fetching the balance right after connecting leads to Spend through
		// HandleGetTapPointsSucceeded, which collects any points earned earlier.
		TapjoyPlugin.GetTapPoints ();
	}

	public void HandleTapjoyConnectFailed()
	{
		connected = false;
	}

	/// <summary>
	/// Spends the whole balance at once. A nonzero spending means a spend is in flight, so new
	/// requests are ignored until it succeeds or fails.
	/// </summary>
	private void Spend()
	{
		if(spending != 0)
		{
			return;
		}
		// Example: a balance of 50 sets spending to 50 and spends 50. A balance of 0 leaves
		// spending at 0, so the next call is not blocked.
		spending = TapjoyPlugin.QueryTapPoints();
		if(spending > 0)
		{
			TapjoyPlugin.SpendTapPoints (spending);
		}
	}

	private void HandleGetTapPointsSucceeded(int points)
	{
		Spend ();
	}

	public void HandleGetTapPointsFailed()
	{
	}
	
	public void HandleSpendTapPointsSucceeded(int points)
	{
		// Awards the amount recorded when the spend started, not the callback's argument; a spend
		// that is not pending awards nothing.
		if(spending <= 0) return;
		FEInfoBar.AwardCoins (spending);
		Advertising.OfferTaken (this);
		// The same amount is also reported through FuseAPI when FuseProvider is connected.
		if(FuseProvider.connected)
		{
			FuseAPI.RegisterTapjoyReward(spending);
		}
		spending = 0;
	}
	
	public void HandleSpendTapPointsFailed()
	{
		// Resetting allows the next balance callback to try the spend again.
		spending = 0;
	}
	
	public void HandleAwardTapPointsSucceeded()
	{

	}
	
	public void HandleAwardTapPointsFailed()
	{
		
	}

	public void HandleTapPointsEarned(int points)
	{
		// Shows the plugin's own earned alert, then spends the current balance.
		TapjoyPlugin.ShowDefaultEarnedCurrencyAlert();
		points = TapjoyPlugin.QueryTapPoints ();
		Spend ();
	}

	public void HandleGetFullScreenAdSucceeded()
	{
		interstatialAvailiable = true;
		// The request flag is cleared on success and on failure, so IsAvailiableFullScreen can ask
		// again after a failure.
		interstatialRequested = false;
	}
	
	public void HandleGetFullScreenAdFailed()
	{
		interstatialAvailiable = false;
		interstatialRequested = false;
	}

	public void HandleGetDailyRewardAdSucceeded()
	{
	}
	
	public void HandleGetDailyRewardAdFailed()
	{
	}

	public void HandleGetDisplayAdSucceeded()
	{
		// A display ad succeeding triggers a balance refresh, which may lead to a spend.
		TapjoyPlugin.GetTapPoints();
	}

	public void HandleGetDisplayAdFailed()
	{

	}


	public void HandleVideoAdStarted()
	{
	}
	
	public void HandleVideoAdFailed()
	{
	}
	
	public void HandleVideoAdCompleted()
	{
	}


	public void HandleViewOpened(TapjoyViewType viewType)
	{
		// Sound is stopped only for video ads; HandleViewClosed calls StopAllSound(false) for the
		// same view type.
		if (viewType == TapjoyViewType.VIDEO_AD)
		{
			TFSoundMgr.Instance.StopAllSound(true);
		}
		showing = true;
	}
	
	public void HandleViewClosed(TapjoyViewType viewType)
	{
		// Closing any view refreshes the balance so that rewards earned inside it are spent.
		TapjoyPlugin.GetTapPoints ();
		if (viewType == TapjoyViewType.VIDEO_AD)
		{
			TFSoundMgr.Instance.StopAllSound (false);
		}
		UtilsMonoSingleton<Advertising>.Instance.AdvertClosed(Advertising.CloseReasons.Unknown);
		// Drops the cached full-screen ad and then calls the availability check at once, so a new
		// one is requested if connected and online.
		interstatialAvailiable = false;
		IsAvailiableFullScreen ("default");
		showing = false;
	}

	public void HandleShowOffersFailed()
	{
		// A failure to show offers marks the plugin as disconnected. Every availability check then
		// returns false until connectCallSucceeded fires again.
		connected = false;
		UtilsMonoSingleton<Advertising>.Instance.AdvertClosed(Advertising.CloseReasons.FailedToShow);
		showing = false;
	}

	/// <summary>
	/// The location is ignored. The first call while online with nothing cached requests an ad and
	/// returns false, and later calls return true once HandleGetFullScreenAdSucceeded has run.
	/// </summary>
	public override bool IsAvailiableFullScreen (string location)
	{
		if(CanDisplayAnyAdverts())
		{
			if(!interstatialAvailiable)
			{
				if(!interstatialRequested)
				{
					interstatialRequested = true;
					TapjoyPlugin.GetFullScreenAd();
				}
				return false;
			}
			else
			{
				return true;
			}
		}
		return false;
	}
	
	public override void ShowFullScreen (string location)
	{
		if(!IsAvailiableFullScreen(location))
		{
			return;
		}
		// showing is not set here; HandleViewOpened sets it when the plugin opens the view.
		interstatialLocation = location;
		TapjoyPlugin.ShowFullScreenAd();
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
}

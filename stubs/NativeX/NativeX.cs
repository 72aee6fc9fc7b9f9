// Stands in for the NativeX plug-in (NativeXCore, NativeXHandler, NativeXAndroid, NativeXiOS,
// NativeXBalance). There is no ad network here: initialisation fails, no interstitial or featured
// offer loads, shows fail and there is no currency to redeem; answers come through NativeXHandler's
// events on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public class NativeXAndroid : MonoBehaviour
{
	public int appId;
	public string packageName;
	public string displayName;
	public string publisherUserId;
}

public class NativeXiOS : MonoBehaviour
{
	public int appId;
	public string appName;
	public string publisherUserId;
}

public class NativeXBalance
{
	public int Id;
	public int Amount;
	public string ExternalCurrencyId;
	public string DisplayName;

	public string getDisplayName()
	{
		return DisplayName;
	}
}

public class NativeXHandler : MonoBehaviour
{
	public static event Action<bool> e_didSDKinitialize;
	public static event Action<List<NativeXBalance>> e_balanceTransfered;
	public static event Action<bool> e_didInterstitialLoad;
	public static event Action<bool> e_didFeaturedOfferLoad;
	public static event Action<string> e_actionCompleted;
	public static event Action<string> e_actionFailed;

	internal static void Initialized(bool ok) { if (e_didSDKinitialize != null) e_didSDKinitialize(ok); }
	internal static void InterstitialLoaded(bool ok) { if (e_didInterstitialLoad != null) e_didInterstitialLoad(ok); }
	internal static void FeaturedOfferLoaded(bool ok) { if (e_didFeaturedOfferLoad != null) e_didFeaturedOfferLoad(ok); }
	internal static void ActionFailed(string view) { if (e_actionFailed != null) e_actionFailed(view); }
}

public static class NativeXCore
{
	public static void intitialization(NativeXAndroid android, NativeXiOS iOS)
	{
		SdkCallbacks.Later(() => NativeXHandler.Initialized(false));
	}

	public static void getAndCacheInterstitial()
	{
		SdkCallbacks.Later(() => NativeXHandler.InterstitialLoaded(false));
	}

	public static void getAndCacheFeaturedOffer()
	{
		SdkCallbacks.Later(() => NativeXHandler.FeaturedOfferLoaded(false));
	}

	/// <summary>No balance is ever waiting, so nothing is transferred.</summary>
	public static void redeemCurrency()
	{
	}

	public static void showCachedInterstitial()
	{
		SdkCallbacks.Later(() => NativeXHandler.ActionFailed("interstitial"));
	}

	public static void showCachedFeaturedOffer()
	{
		SdkCallbacks.Later(() => NativeXHandler.ActionFailed("featuredOffer"));
	}

	public static void showRewardOfferWall()
	{
		SdkCallbacks.Later(() => NativeXHandler.ActionFailed("offerWall"));
	}

	public static void showRewardWebOfferwall()
	{
		SdkCallbacks.Later(() => NativeXHandler.ActionFailed("webOfferWall"));
	}
}

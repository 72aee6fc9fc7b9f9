// Stands in for the Tapjoy plug-in (TapjoyPlugin, TapjoyViewType). There is no ad network here:
// the connect request fails, there is no full-screen ad, no offer wall and no currency (0 tap
// points); each request answers with its failed event on the next frame.
using System;

public enum TapjoyViewType
{
	VIDEO_AD
}

public static class TapjoyPlugin
{
	public static event Action connectCallSucceeded;
	public static event Action connectCallFailed;
	public static event Action<int> getTapPointsSucceeded;
	public static event Action getTapPointsFailed;
	public static event Action<int> spendTapPointsSucceeded;
	public static event Action spendTapPointsFailed;
	public static event Action awardTapPointsSucceeded;
	public static event Action awardTapPointsFailed;
	public static event Action<int> tapPointsEarned;
	public static event Action getFullScreenAdSucceeded;
	public static event Action getFullScreenAdFailed;
	public static event Action getDailyRewardAdSucceeded;
	public static event Action getDailyRewardAdFailed;
	public static event Action getDisplayAdSucceeded;
	public static event Action getDisplayAdFailed;
	public static event Action videoAdStarted;
	public static event Action videoAdFailed;
	public static event Action videoAdCompleted;
	public static event Action<TapjoyViewType> viewOpened;
	public static event Action<TapjoyViewType> viewClosed;
	public static event Action showOffersFailed;

	public static void EnableLogging(bool enable)
	{
	}

	public static void RequestTapjoyConnect(string appId, string secretKey)
	{
		SdkCallbacks.Later(() => { if (connectCallFailed != null) connectCallFailed(); });
	}

	public static void GetTapPoints()
	{
		SdkCallbacks.Later(() => { if (getTapPointsFailed != null) getTapPointsFailed(); });
	}

	/// <summary>The balance last fetched: there is none.</summary>
	public static int QueryTapPoints()
	{
		return 0;
	}

	public static void SpendTapPoints(int points)
	{
		SdkCallbacks.Later(() => { if (spendTapPointsFailed != null) spendTapPointsFailed(); });
	}

	public static void ShowDefaultEarnedCurrencyAlert()
	{
	}

	public static void ShowOffers()
	{
		SdkCallbacks.Later(() => { if (showOffersFailed != null) showOffersFailed(); });
	}

	public static void GetFullScreenAd()
	{
		SdkCallbacks.Later(() => { if (getFullScreenAdFailed != null) getFullScreenAdFailed(); });
	}

	public static void ShowFullScreenAd()
	{
		SdkCallbacks.Later(() => { if (getFullScreenAdFailed != null) getFullScreenAdFailed(); });
	}
}

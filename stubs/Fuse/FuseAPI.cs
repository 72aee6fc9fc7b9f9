// Stands in for the Fuse Powered SDK (FuseAPI, FuseAPI_Android). Its Fuse server has no
// configuration for the game: StartSession starts the session and the (empty) game configuration
// arrives (SessionStartReceived, GameConfigurationReceived on the next frame); a test's
// ConnectForTest gives the configuration values. There is never an ad (AdAvailabilityResponse(0, 0);
// ShowAd closes at once). What the game registers (events, levels, currency, purchases, Tapjoy
// rewards) is kept for tests to read.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FuseAPI : MonoBehaviour
{
	public enum PurchaseState
	{
		PURCHASED
	}

	public class RegisteredEvent
	{
		public string Name;
		public string ParameterName;
		public string ParameterValue;
		public Hashtable Values;
	}

	public class RegisteredPurchase
	{
		public PurchaseState State;
		public string PurchaseToken;
		public string ProductId;
		public string OrderId;
		public DateTime PurchaseTime;
		public string DeveloperPayload;
	}

	static Dictionary<string, string> config;
	static bool sessionStarted;

	public static readonly List<RegisteredEvent> Events = new List<RegisteredEvent>();
	public static readonly List<int> Levels = new List<int>();
	/// <summary>Currency balances last registered, by currency type.</summary>
	public static readonly Dictionary<int, int> Currencies = new Dictionary<int, int>();
	public static readonly List<RegisteredPurchase> Purchases = new List<RegisteredPurchase>();
	public static readonly List<int> TapjoyRewards = new List<int>();
	public static int NotificationsShown;

	public static event Action SessionStartReceived;
	public static event Action GameConfigurationReceived;
	public static event Action<int, int> AdAvailabilityResponse;
	public static event Action AdDisplayed;
	public static event Action AdClicked;
	public static event Action AdWillClose;
	public static event Action OverlayWillClose;

	/// <summary>Test only: the server's game configuration for the game is these values.</summary>
	public static void ConnectForTest(Dictionary<string, string> gameConfiguration)
	{
		config = gameConfiguration ?? new Dictionary<string, string>();
	}

	internal static void Reset()
	{
		config = null;
		sessionStarted = false;
		Events.Clear();
		Levels.Clear();
		Currencies.Clear();
		Purchases.Clear();
		TapjoyRewards.Clear();
		NotificationsShown = 0;
	}

	public static void StartSession(string gameId)
	{
		config = config ?? new Dictionary<string, string>();
		sessionStarted = true;
		SdkCallbacks.Later(() =>
		{
			if (SessionStartReceived != null) SessionStartReceived();
			if (GameConfigurationReceived != null) GameConfigurationReceived();
		});
	}

	public static string GetGameConfigurationValue(string key)
	{
		string value;
		if (sessionStarted && config.TryGetValue(key, out value))
			return value;
		return null;
	}

	public static void CheckAdAvailable()
	{
		SdkCallbacks.Later(() => { if (AdAvailabilityResponse != null) AdAvailabilityResponse(0, 0); });
	}

	public static void ShowAd()
	{
		SdkCallbacks.Later(() => { if (AdWillClose != null) AdWillClose(); });
	}

	public static void DisplayMoreGames()
	{
		SdkCallbacks.Later(() => { if (OverlayWillClose != null) OverlayWillClose(); });
	}

	public static void DisplayNotifications()
	{
		NotificationsShown++;
	}

	public static void RegisterEvent(string message)
	{
		Events.Add(new RegisteredEvent { Name = message });
	}

	public static void RegisterEvent(string name, string paramName, string paramValue, Hashtable variables)
	{
		Events.Add(new RegisteredEvent { Name = name, ParameterName = paramName, ParameterValue = paramValue, Values = variables });
	}

	public static void RegisterLevel(int level)
	{
		Levels.Add(level);
	}

	public static void RegisterCurrency(int type, int balance)
	{
		Currencies[type] = balance;
	}

	public static void RegisterTapjoyReward(int amount)
	{
		TapjoyRewards.Add(amount);
	}

	public static void RegisterInAppPurchase(PurchaseState state, string purchaseToken, string productId, string orderId, DateTime purchaseTime, string developerPayload)
	{
		Purchases.Add(new RegisteredPurchase { State = state, PurchaseToken = purchaseToken, ProductId = productId, OrderId = orderId, PurchaseTime = purchaseTime, DeveloperPayload = developerPayload });
	}
}

public class FuseAPI_Android : FuseAPI
{
}

/*
 * Chooses and shows adverts from a list of provider components, rotating through them per advert
 * type and location. Init seeds defaults, adds providers as server stats enable them, and derives
 * a per-device A/B number from the device identifier. Every show or availability call first passes
 * the location through ABTestLocation, which may prefix it with "B_" and yields a bitmask that is
 * tested against each provider's idBit. The chosen provider is kept in showingProvider, whose
 * state drives IsShowing and the already-showing guards, and providers report back through
 * AdvertClosed; a boot advert is cached, shown from Update, and can chain further boot adverts on
 * close.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Advertising : UtilsMonoSingleton<Advertising>
{
	/// <summary>
	/// Describes an app to recommend; GetRecommendation counts shows per appName and skips any
	/// whose "AdRecDone" flag Viewed has set.
	/// </summary>
	public class Recommendation
	{
		public string appName;

		public string publisher;

		public string actionUrl;

		public string appIconUrl;

		public string description;

		public float appPrice;

		private void Viewed()
		{
			TDPlayerPrefs.SetInt("AdRecDone" + this.appName, 1);
		}
	}

	/// <summary>
	/// Max doubles as the no-advert value that showingType starts with.
	/// </summary>
	public enum AdvertTypes
	{
		OfferWall,
		FullScreen,
		MoreApps,
		V4VC,
		FeaturedOffer,
		Recommendation,
		Max
	}

	public enum States
	{
		None,
		Showing,
		Canceled,
		Clicked
	}

	public enum CloseReasons
	{
		Unknown,
		Clicked,
		Canceled,
		FailedToShow
	}

	public enum Providers
	{
		AdColony,
		ChartBoost,
		Fuse,
		PlayHaven,
		RevMob,
		TapJoy,
		Flurry,
		NativeX,
		Local,
		HeyZap,
		NumProviders
	}

	public delegate void V4VCCallBack(object userData, bool success);

	/// <summary>
	/// Combined delegate of every callback passed to RegisterOfferTakenCallBack; while it is null,
	/// OfferTaken parks the provider in offerTaken instead.
	/// </summary>
	private static Action<AdvertProvider> offerTakenCallback;

	public bool userIsA;

	/// <summary>
	/// Sum of the device identifier's character codes, computed in Init; its bits pick the A/B
	/// variant of locations and the full-screen rate limit.
	/// </summary>
	public int UserTotal;

	/// <summary>
	/// Scanned round-robin by the show and availability methods in the order SortProviders leaves;
	/// only ResetOpenState removes an entry.
	/// </summary>
	private List<AdvertProvider> providers = new List<AdvertProvider>();

	private string showingLocation;

	/// <summary>
	/// The provider of the last advert chosen; IsShowing, TryClose and PostMetrics all read it.
	/// </summary>
	public AdvertProvider showingProvider;

	private Advertising.AdvertTypes showingType = Advertising.AdvertTypes.Max;

	public List<AdvertProvider> ignoreProviders = new List<AdvertProvider>();

	/// <summary>
	/// MinValue until the first advert, so MinutesSinceLastAdvert is then very large and the first
	/// full-screen advert passes the time limit.
	/// </summary>
	private DateTime lastAdvertTime = DateTime.MinValue;

	/// <summary>
	/// Zero means no start time is recorded; AdvertClosed reports a duration only when it is
	/// nonzero and then resets it.
	/// </summary>
	private static float lastShowTime;

	/// <summary>
	/// Holds at most one pending provider; a newer OfferTaken overwrites it, and ClearOfferTaken or
	/// a registration drops it.
	/// </summary>
	private static AdvertProvider offerTaken;

	private bool checkedForCurrency;

	public List<Advertising.Recommendation> recommendations = new List<Advertising.Recommendation>();

	private bool showingQuitMessage;

	/// <summary>
	/// Real time at which ShowBootAdd started caching the boot advert, or zero when no boot advert
	/// is pending; Update polls it.
	/// </summary>
	private float showBootOnceCached;

	public bool PauseTransition
	{
		get
		{
			return this.showingProvider != null && this.showingProvider.GetPauseTransition();
		}
	}

	/// <summary>
	/// Asks each provider to check for currency once per session; providers added after the first
	/// call are not asked.
	/// </summary>
	public void CheckForCurrency()
	{
		if (this.checkedForCurrency)
		{
			return;
		}
		foreach (AdvertProvider provider in this.providers)
		{
			provider.CheckForCurrency();
		}
		this.checkedForCurrency = true;
	}

	/// <summary>
	/// Delivers straight to registered callbacks; otherwise the provider waits in offerTaken until
	/// one registers.
	/// </summary>
	public static void OfferTaken(AdvertProvider provider)
	{
		if (Advertising.offerTakenCallback != null)
		{
			Advertising.offerTakenCallback(provider);
		}
		else
		{
			Advertising.offerTaken = provider;
		}
	}

	/// <summary>
	/// Simulates a taken offer after five seconds with a null provider; with no callback
	/// registered, the null leaves nothing pending.
	/// </summary>
	public void DebugOfferTaken()
	{
		base.StartCoroutine(this.DelayedOfferTaken(5f));
	}

	public IEnumerator DelayedOfferTaken(float delay)
	{
		yield return new WaitForSeconds(delay);
		Advertising.OfferTaken(null);
		yield break;
	}

	/// <summary>
	/// Adds the callback to the chain and, if an offer is pending, hands it to this new callback
	/// only, then clears it so it is delivered once.
	/// </summary>
	public static void RegisterOfferTakenCallBack(Action<AdvertProvider> callback)
	{
		Advertising.offerTakenCallback = (Action<AdvertProvider>)Delegate.Combine(Advertising.offerTakenCallback, callback);
		if (Advertising.offerTaken != null && callback != null)
		{
			callback(Advertising.offerTaken);
			Advertising.offerTaken = null;
		}
	}

	public static void ClearOfferTaken()
	{
		Advertising.offerTaken = null;
	}

	/// <summary>
	/// For an advert stuck in Showing: the provider is logged and removed from the list so scans
	/// skip it. A later ServerStatsRecieved may add a new instance of that type, because
	/// ContainsProvider no longer finds one.
	/// </summary>
	public void ResetOpenState()
	{
		if (this.IsShowing() != Advertising.States.Showing)
		{
			return;
		}
		if (this.showingProvider != null)
		{
			string eventName = "ResetAd_" + this.showingProvider.Name();
			Debug.Log(eventName);
			TFMetrics.LogEvent(eventName, false);
			this.providers.Remove(this.showingProvider);
			this.SortProviders();
			this.showingProvider = null;
		}
		else
		{
			Debug.Log("ResetAd_NoProvider");
			TFMetrics.LogEvent("ResetAd_NoProvider", false);
		}
	}

	/// <summary>
	/// Called by a provider when its advert closes. Boot adverts chain: a persisted counter is
	/// incremented and another is scheduled while it stays below server value NumBootAdverts
	/// (default 1). With NumBootAdverts 3, the first and second closes schedule more and the third
	/// stops; Update resets the counter when the first boot advert shows.
	/// </summary>
	public void AdvertClosed(Advertising.CloseReasons reason)
	{
		this.lastAdvertTime = DateTime.Now;
		if (Advertising.lastShowTime != 0f)
		{
			float duration = Time.realtimeSinceStartup - Advertising.lastShowTime;
			this.PostMetrics("AdDuration", duration);
			Advertising.lastShowTime = 0f;
		}
		if (this.showingLocation != null && this.showingLocation.Contains("Boot"))
		{
			int bootAdvertsShown = TDPlayerPrefs.GetInt("NumBootAdvertsShown", 0) + 1;
			TDPlayerPrefs.SetInt("NumBootAdvertsShown", bootAdvertsShown);
			if (bootAdvertsShown < ServerStats.GetInt("NumBootAdverts", 1))
			{
				Debug.Log("Show Boot " + bootAdvertsShown);
				base.StartCoroutine(this.ShowAnotherBootAdvert());
			}
		}
	}

	/// <summary>
	/// Waits a second, then shows another boot advert only while the splash screen is still open;
	/// requireASync limits it to async providers.
	/// </summary>
	public IEnumerator ShowAnotherBootAdvert()
	{
		yield return new WaitForSeconds(1f);
		if (!FirstScene.IsSplashClosed())
		{
			Debug.Log("Show Boot ShowAnotherBootAdvert");
			this.ShowFullScreen("Boot", true);
		}
		yield break;
	}

	/// <summary>
	/// Returns zero while an advert is up, so the rate limit treats it as just shown.
	/// </summary>
	public float MinutesSinceLastAdvert()
	{
		if (this.IsShowing() == Advertising.States.Showing)
		{
			return 0f;
		}
		return (float)(DateTime.Now - this.lastAdvertTime).TotalMinutes;
	}

	/// <summary>
	/// Type test over the list; ServerStatsRecieved uses it to add each provider type once although
	/// it runs on every stats update.
	/// </summary>
	public bool ContainsProvider<T>()
	{
		foreach (AdvertProvider provider in this.providers)
		{
			if (provider is T)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Priorities come from server stats keyed "&lt;Name&gt;Priority" (default 1000), not from the
	/// prefs Init seeds, and the list is then sorted ascending by SortValue. With
	/// PrioritiseAdvertisers 0 the order stays as added.
	/// </summary>
	public void SortProviders()
	{
		if (ServerStats.GetInt("PrioritiseAdvertisers", 1) == 0)
		{
			return;
		}
		foreach (AdvertProvider provider in this.providers)
		{
			provider.priority = ServerStats.GetInt(provider.Name() + "Priority", 1000);
		}
		this.providers.Sort((AdvertProvider p1, AdvertProvider p2) => p1.SortValue - p2.SortValue);
	}

	/// <summary>
	/// Runs once from Init and again on each server stats event. Local, AdColony, TapJoy and
	/// ChartBoost default to enabled, HeyZap and Flurry to disabled; an enabled provider is started
	/// once, and turning a flag off later does not remove an existing one.
	/// </summary>
	public void ServerStatsRecieved()
	{
		Debug.Log("Advertising.ServerStatsRecieved");
		if (ServerStats.GetInt("LocalAdsEnabled", 1) != 0 && !this.ContainsProvider<LocalProvider>())
		{
			this.providers.Add(LocalProvider.StartUp());
		}
		bool providerEnabled = (ServerStats.GetInt("AdColonyEnabled", 1) != 0);
		Debug.Log("EAAC=" + providerEnabled);
		if (providerEnabled && !this.ContainsProvider<AdColonyProvider>())
		{
			this.providers.Add(AdColonyProvider.StartUp());
		}
		providerEnabled = (ServerStats.GetInt("HeyZapEnabled", 0) != 0);
		Debug.Log("EAHZ=" + providerEnabled);
		if (providerEnabled && !this.ContainsProvider<HeyZapProvider>())
		{
			this.providers.Add(HeyZapProvider.StartUp());
		}
		providerEnabled = (ServerStats.GetInt("TapJoyEnabled", 1) != 0);
		Debug.Log("EATJ=" + providerEnabled);
		if (providerEnabled && !this.ContainsProvider<TapJoyProvider>())
		{
			this.providers.Add(TapJoyProvider.StartUp());
		}
		providerEnabled = (ServerStats.GetInt("FlurryAdvertsEnabled", 0) != 0);
		Debug.Log("EAFL=" + providerEnabled);
		if (providerEnabled && !this.ContainsProvider<FlurryAndroidProvider>())
		{
			this.providers.Add(FlurryAndroidProvider.StartUp());
		}
		providerEnabled = (ServerStats.GetInt("ChartBoostEnabled", 1) != 0);
		Debug.Log("EACB=" + providerEnabled);
		if (providerEnabled && !this.ContainsProvider<ChartBoostProvider>())
		{
			this.providers.Add(ChartBoostProvider.StartUp());
		}
		this.SortProviders();
	}

	/// <summary>
	/// Writes the default only when the key is absent, keeping any stored value.
	/// </summary>
	private void SetupParam(string name, int val)
	{
		TDPlayerPrefs.SetInt(name, TDPlayerPrefs.GetInt(name, val));
	}

	public override void Init()
	{
		// Provider setup runs only on a supported device (DeviceSupported returns null). Otherwise
		// nothing is added and UserTotal stays 0.
		if (TFMetrics.DeviceSupported() != null)
		{
			return;
		}
		// Each priority pref keeps its stored value and takes the default only if unset.
		TDPlayerPrefs.SetInt("ChartBoostPriority", TDPlayerPrefs.GetInt("ChartBoostPriority", 10));
		TDPlayerPrefs.SetInt("FusePriority", TDPlayerPrefs.GetInt("FusePriority", 15));
		TDPlayerPrefs.SetInt("HeyZapPriority", TDPlayerPrefs.GetInt("HeyZapPriority", 11));
		TDPlayerPrefs.SetInt("TapJoyPriority", TDPlayerPrefs.GetInt("TapJoyPriority", 20));
		// Fuse is added unconditionally, ahead of the server-driven providers.
		this.providers.Add(FuseProvider.StartUp());
		UtilsMonoSingleton<ServerStats>.Instance.serverStatsReceivedEvent += new ServerStats.ServerStatsReceived(this.ServerStatsRecieved);
		this.ServerStatsRecieved();
		// A non-empty "DA" string is the end of an advert-free period written by
		// PurchaseTemporaryDisableAdverts.
		string @string = TDPlayerPrefs.GetString("DA", string.Empty);
		if (@string.Length > 0)
		{
			this.disableAdvertsUntil = Convert.ToDateTime(@string);
		}
		else
		{
			this.disableAdvertsUntil = DateTime.MinValue;
		}
		this.SetupParam("ABL_LoadingFE", 1);
		this.SetupParam("AGMSLFSA_B", 5);
		this.SetupParam("AEn_MoreAppsMap", 2);
		this.SetupParam("AEn_EarnPetrolAdvertInShop", 64);
		this.SetupParam("AEn_earncoinsmainmenu", -65);
		this.SetupParam("AEn_mapofferwall2", -65);
		this.SetupParam("AEn_mapofferwall", -65);
		this.SetupParam("AEn_SponsorCoins", -65);
		this.SetupParam("AEn_ShopCoinsOfferWall", -65);
		string deviceUniqueIdentifier = SystemInfo.deviceUniqueIdentifier;
		this.UserTotal = 0;
		// Example: an identifier "ab" totals 97 + 98 = 195, which is odd, so userIsA is true and
		// ShowFullScreen uses the 15-second default limit.
		for (int i = 0; i < deviceUniqueIdentifier.Length; i++)
		{
			char c = deviceUniqueIdentifier[i];
			this.UserTotal += c;
		}
		this.userIsA = ((this.UserTotal & 1) != 0);
		RenrivanTF.PassCheckpoint("AB" + this.UserTotal.ToString());
	}

	/// <summary>
	/// Maps a location to its A/B form and outputs the provider mask from the server value "AEn_"
	/// plus that form, defaulting to all bits. Locations with '_' as first or second character skip
	/// the test and keep the full mask. A returned empty string means the location is switched off
	/// (mask 0), and callers return early.
	/// </summary>
	private string ABTestLocation(string location, out int providers)
	{
		providers = int.MaxValue;
		if (location == null || location.Length == 0)
		{
			return location;
		}
		if (location[0] == '_' || location[1] == '_')
		{
			return location;
		}
		int abMask = ServerStats.GetInt("ABL_" + location, 0);
		// The prefix applies only when UserTotal AND the mask is exactly 1: mask bit 0 set, total
		// odd, no other mask bit shared. With mask 1, odd totals get "B_Boot" and even ones stay
		// "Boot".
		if ((this.UserTotal & abMask) == 1)
		{
			location = "B_" + location;
		}
		// The mask is read after prefixing, so B users read "AEn_B_..." keys.
		providers = ServerStats.GetInt("AEn_" + location, int.MaxValue);
		if (providers == 0)
		{
			return string.Empty;
		}
		return location;
	}

	/// <summary>
	/// Returns the saved round-robin start for this type and location, reset to 0 when out of
	/// range; with PrioritiseAdvertisers 1, the default, it is always 0, so scans begin at the
	/// front of the sorted list.
	/// </summary>
	private int GetCurrent(Advertising.AdvertTypes type, string location)
	{
		int i = TDPlayerPrefs.GetInt("ADCurrent" + type.ToString() + "_" + location, 0);
		if (i >= this.providers.Count)
		{
			i = 0;
		}
		if (ServerStats.GetInt("PrioritiseAdvertisers", 1) == 1)
		{
			return 0;
		}
		return i;
	}

	private void SetCurrent(Advertising.AdvertTypes type, string location, int val)
	{
		TDPlayerPrefs.SetInt("ADCurrent" + type.ToString() + "_" + location, val);
	}

	/// <summary>
	/// Scans from the round-robin start and shows the first provider that the mask allows, that is
	/// async when requireASync is set, and that has a full-screen advert ready; the next index is
	/// saved whether or not one was shown.
	/// </summary>
	public void ShowFullScreen(string location, bool requireASync = false)
	{
		if (!this.InternetAvailiable())
		{
			return;
		}
		Debug.Log("ShowFullScreen " + location);
		int providerMask;
		location = this.ABTestLocation(location, out providerMask);
		if (location.Length == 0)
		{
			return;
		}
		if (this.providers.Count == 0)
		{
			return;
		}
		// The time limit and the purchased advert-free period apply only when the info bar exists
		// with petrol above zero. Limits are server values in seconds: an even UserTotal reads
		// "AGSSLFSA_B" (default 30, so 0.5 minutes), an odd one "AGSSLFSA" (default 15). Boot
		// locations count as 10 minutes elapsed, so they pass any limit up to 600 seconds.
		if (FEInfoBar.Exists() && FEInfoBar.GetPetrol() > 0)
		{
			float minutesSinceLast = this.MinutesSinceLastAdvert();
			if (location.Contains("Boot"))
			{
				minutesSinceLast = 10f;
			}
			int defaultLimitSeconds = 15;
			string name = "AGSSLFSA";
			if ((this.UserTotal & 1) == 0)
			{
				defaultLimitSeconds = 30;
				name = "AGSSLFSA_B";
			}
			float limitMinutes = ServerStats.GetInt(name, defaultLimitSeconds) / 60f;
			if (minutesSinceLast < limitMinutes || this.DisabledByLastPurchase())
			{
				return;
			}
		}
		if (this.IsShowing() == Advertising.States.Showing)
		{
			Debug.LogError("Advert ShowFullScreen called when already showing advert - " + location);
			return;
		}
		int start = this.GetCurrent(Advertising.AdvertTypes.FullScreen, location);
		int index = start;
		do
		{
			// showingProvider is assigned before the checks, so after a scan that shows nothing it
			// holds the last provider tried and IsShowing reports that provider's state.
			this.showingType = Advertising.AdvertTypes.FullScreen;
			this.showingProvider = this.providers[index];
			index++;
			if (index >= this.providers.Count)
			{
				index = 0;
			}
			if (!requireASync || this.showingProvider.IsASync())
			{
				if ((this.showingProvider.idBit() & providerMask) != 0 && this.showingProvider.IsAvailiable(Advertising.AdvertTypes.FullScreen, location))
				{
					this.showingLocation = location;
					this.lastAdvertTime = DateTime.Now;
					this.PostMetrics("AdShow", 0f);
					this.showingProvider.Show(Advertising.AdvertTypes.FullScreen, location);
					// Sorting after Show changes the list order, so the saved index is only
					// meaningful when prioritising is off.
					this.ReSortProviders();
					break;
				}
			}
		}
		while (index != start);
		this.SetCurrent(Advertising.AdvertTypes.FullScreen, location, index);
	}

	private void ReSortProviders()
	{
		// The bare test uses Unity's object-to-bool check, false for a null or destroyed provider.
		if (this.showingProvider)
		{
			this.showingProvider.SetLastUsed();
		}
		this.SortProviders();
	}

	/// <summary>
	/// Skipped until an advert has been chosen. The "B_" prefix is cut from showingLocation itself
	/// and reported as the variant flag, so metrics posted later for the same advert, such as
	/// AdDuration, see the plain name and report variant false.
	/// </summary>
	private void PostMetrics(string eventName, float duration = 0f)
	{
		if (this.showingProvider == null || this.showingLocation == null)
		{
			return;
		}
		bool isVariantB = this.showingLocation.StartsWith("B_");
		if (isVariantB)
		{
			this.showingLocation = this.showingLocation.Substring(2);
		}
		TFMetrics.LogAdvert(eventName, this.showingLocation, this.showingProvider.name, isVariantB, duration);
	}

	/// <summary>
	/// None until a provider has been chosen; afterwards the provider's own state, which may be
	/// Canceled or Clicked from its last advert.
	/// </summary>
	public Advertising.States IsShowing()
	{
		if (this.showingProvider == null)
		{
			return Advertising.States.None;
		}
		return this.showingProvider.IsShowing();
	}

	public void TryClose()
	{
		if (this.IsShowing() == Advertising.States.Showing)
		{
			this.showingProvider.TryClose();
		}
	}

	/// <summary>
	/// Returns the largest coin count any mask-allowed provider offers, visiting each provider once
	/// round the list, or 0 when the location is off or the list is empty. Example: offers of 0, 5
	/// and 3 give 5.
	/// </summary>
	public int IsV4VCAvailiable(string location, bool alsoTryNonV4VC = false, int expectedCoins = 0)
	{
		int providerMask;
		location = this.ABTestLocation(location, out providerMask);
		if (location.Length == 0)
		{
			return 0;
		}
		int start = this.GetCurrent(Advertising.AdvertTypes.V4VC, location);
		int index = start;
		int maxCoins = 0;
		if (this.providers.Count <= 0)
		{
			return 0;
		}
		while (true)
		{
			AdvertProvider advertProvider = this.providers[index];
			int coins = ((advertProvider.idBit() & providerMask) == 0) ? 0 : advertProvider.IsV4VCAvailiable(location, alsoTryNonV4VC, expectedCoins);
			if (coins > maxCoins)
			{
				maxCoins = coins;
			}
			index++;
			if (index >= this.providers.Count)
			{
				index = 0;
			}
			if (start == index)
			{
				break;
			}
		}
		return maxCoins;
	}

	/// <summary>
	/// Picks the first provider from the round-robin start whose offer equals expectedCoins; with
	/// expectedCoins 0 the first provider tried is used whatever it offers, even one the mask
	/// excludes. The index after the last provider tried is saved.
	/// </summary>
	public void ShowV4VC(string location, bool alsoTryNonV4VC, int expectedCoins, Advertising.V4VCCallBack callback, object userData = null)
	{
		Debug.LogError("ShowV4VC " + location);
		if (this.providers.Count <= 0)
		{
			return;
		}
		int providerMask;
		location = this.ABTestLocation(location, out providerMask);
		if (location.Length == 0)
		{
			return;
		}
		int start = this.GetCurrent(Advertising.AdvertTypes.V4VC, location);
		int index = start;
		if (this.IsShowing() == Advertising.States.Showing)
		{
			Debug.LogError("Advert ShowV4VC called when already showing advert - " + location);
			return;
		}
		while (true)
		{
			AdvertProvider advertProvider = this.providers[index];
			index++;
			if (index >= this.providers.Count)
			{
				index = 0;
			}
			int coins = (advertProvider.idBit() & providerMask) != 0 ? advertProvider.IsV4VCAvailiable(location, alsoTryNonV4VC, expectedCoins) : 0;
			if (coins == expectedCoins || expectedCoins == 0)
			{
				this.showingType = Advertising.AdvertTypes.V4VC;
				this.showingProvider = advertProvider;
				this.showingLocation = location;
				this.PostMetrics("AdShowV4VC", 0f);
				advertProvider.ShowV4VC(location, alsoTryNonV4VC, expectedCoins, callback, userData);
				break;
			}
			if (index == start)
			{
				break;
			}
		}
		this.SetCurrent(Advertising.AdvertTypes.V4VC, location, index);
	}

	/// <summary>
	/// Returns days since an advert of this type was last shown, capped at 9, or 0 when none is
	/// available now. Days are approximated as day of year plus year times 365; shown on day 100
	/// and asked on day 103 of one year gives 3, a 20-day gap gives 9.
	/// </summary>
	public int NumAvailiable(Advertising.AdvertTypes type, string location)
	{
		if (!this.IsAvailiable(type, location))
		{
			return 0;
		}
		int providerMask;
		location = this.ABTestLocation(location, out providerMask);
		int days = DateTime.UtcNow.DayOfYear + DateTime.UtcNow.Year * 365;
		int lastShownDay = TDPlayerPrefs.GetInt("LastShownDays" + type.ToString(), 0);
		days -= lastShownDay;
		// With no record yet, today's number is stored and 0 returned, so counting starts from the
		// first query.
		if (lastShownDay == 0 || days < 0)
		{
			TDPlayerPrefs.SetInt("LastShownDays" + type.ToString(), days);
			return 0;
		}
		if (days > 9)
		{
			days = 9;
		}
		return days;
	}

	public bool InternetAvailiable()
	{
		return Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork || Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork;
	}

	/// <summary>
	/// True if any mask-allowed provider reports this type ready at the location, checking each
	/// once from the round-robin start; offer walls also need server value SupportOfferWalls equal
	/// to 1.
	/// </summary>
	public bool IsAvailiable(Advertising.AdvertTypes type, string location)
	{
		if (!this.InternetAvailiable())
		{
			return false;
		}
		if (type == Advertising.AdvertTypes.OfferWall && ServerStats.GetInt("SupportOfferWalls", 1) != 1)
		{
			return false;
		}
		int providerMask;
		location = this.ABTestLocation(location, out providerMask);
		if (this.providers.Count == 0 || location.Length == 0)
		{
			return false;
		}
		int start = this.GetCurrent(type, location);
		int index = start;
		while (true)
		{
			AdvertProvider advertProvider = this.providers[index];
			if ((advertProvider.idBit() & providerMask) != 0 && advertProvider.IsAvailiable(type, location))
			{
				return true;
			}
			index++;
			if (index >= this.providers.Count)
			{
				index = 0;
			}
			if (start == index)
			{
				break;
			}
		}
		return false;
	}

	/// <summary>
	/// Round-robin show for the other advert types; FullScreen is only logged as an error and still
	/// proceeds. A shown advert stores today's day number, which NumAvailiable later subtracts.
	/// </summary>
	public void Show(Advertising.AdvertTypes type, string location)
	{
		if (!this.InternetAvailiable())
		{
			return;
		}
		if (type == Advertising.AdvertTypes.FullScreen)
		{
			Debug.LogError("Need to migrate ShowFullScreen into this function first!");
		}
		int providerMask;
		location = this.ABTestLocation(location, out providerMask);
		if (this.providers.Count == 0 || location.Length == 0)
		{
			return;
		}
		int start = this.GetCurrent(type, location);
		int index = start;
		if (this.IsShowing() == Advertising.States.Showing)
		{
			Debug.LogError("Advert Show called when already showing advert - " + location);
			return;
		}
		do
		{
			AdvertProvider advertProvider = this.providers[index];
			index++;
			if (index >= this.providers.Count)
			{
				index = 0;
			}
			if ((advertProvider.idBit() & providerMask) != 0 && advertProvider.IsAvailiable(type, location))
			{
				this.showingType = type;
				this.showingProvider = advertProvider;
				this.showingLocation = location;
				this.PostMetrics("AdShow" + type, 0f);
				advertProvider.Show(type, location);
				int today = DateTime.UtcNow.DayOfYear + DateTime.UtcNow.Year * 365;
				TDPlayerPrefs.SetInt("LastShownDays" + type.ToString(), today);
				break;
			}
		}
		while (index != start);
		this.SetCurrent(type, location, index);
	}

	/// <summary>
	/// Asks each mask-allowed provider, async ones only when requireASync is set, whether a
	/// full-screen advert is ready and ignores the answer; the query is what starts loading, as
	/// ChartBoostProvider requests an unknown location on its first query.
	/// </summary>
	public void CacheFullScreen(string location, bool requireASync = false)
	{
		if (!this.InternetAvailiable())
		{
			return;
		}
		int providerMask;
		location = this.ABTestLocation(location, out providerMask);
		if (location.Length == 0)
		{
			return;
		}
		foreach (AdvertProvider provider in this.providers)
		{
			if ((provider.idBit() & providerMask) != 0 && (!requireASync || provider.IsASync()))
			{
				provider.IsAvailiable(Advertising.AdvertTypes.FullScreen, location);
			}
		}
	}

	public bool ShowBootOnceCached()
	{
		return this.showBootOnceCached != 0f;
	}

	public void StopBootAdd()
	{
		this.showBootOnceCached = 0f;
	}

	/// <summary>
	/// Records the time and enables the component so Update polls, then asks async providers to
	/// cache a boot advert.
	/// </summary>
	public void ShowBootAdd()
	{
		Debug.Log("ShowBootAdd");
		if (FEInfoBar.ShouldShowInterstatials(false))
		{
			Debug.Log("ShowBootAdd Cache Boot");
			this.showBootOnceCached = Time.realtimeSinceStartup;
			base.enabled = true;
			this.CacheFullScreen("Boot", true);
		}
		else
		{
			Debug.Log("Skipping boot advert due to FEInfoBar.ShouldShowInterstatials");
		}
	}

	/// <summary>
	/// Polls only while a boot advert is pending. After more than three seconds it shows the boot
	/// advert once one is ready, resets the chain counter AdvertClosed uses, and disables itself;
	/// if an advert is already showing, the pending boot advert is dropped.
	/// </summary>
	private void Update()
	{
		if (this.showBootOnceCached != 0f)
		{
			if (Time.realtimeSinceStartup - this.showBootOnceCached > 3f && this.IsShowing() != Advertising.States.Showing && this.IsAvailiable(Advertising.AdvertTypes.FullScreen, "Boot"))
			{
				Debug.Log("Show Boot Update");
				TDPlayerPrefs.SetInt("NumBootAdvertsShown", 0);
				this.ShowFullScreen("Boot", true);
				this.showBootOnceCached = 0f;
				base.enabled = false;
			}
			if (this.IsShowing() == Advertising.States.Showing)
			{
				this.showBootOnceCached = 0f;
			}
		}
	}

	/// <summary>
	/// UTC end of a purchased advert-free period; MinValue means none.
	/// </summary>
	private DateTime disableAdvertsUntil;

	/// <summary>
	/// Persisted under "DA" so Init can restore it. Only ShowFullScreen consults it, and only
	/// inside its petrol check.
	/// </summary>
	public void PurchaseTemporaryDisableAdverts(int days)
	{
		this.disableAdvertsUntil = DateTime.UtcNow.AddDays((double)days);
		TDPlayerPrefs.SetString("DA", this.disableAdvertsUntil.ToString());
	}

	private bool DisabledByLastPurchase()
	{
		return DateTime.UtcNow < this.disableAdvertsUntil;
	}

	/// <summary>
	/// Picks the not-yet-viewed recommendation shown fewest times, stopping at the first
	/// never-shown one, and counts the pick as a show. Example: counts 2, 1, 1 pick the second; 2,
	/// 0, 1 stop at the second. Returns null if the list is empty or all are viewed.
	/// </summary>
	public Advertising.Recommendation GetRecommendation(string location)
	{
		int fewestShows = int.MaxValue;
		Advertising.Recommendation fewest = null;
		foreach (Advertising.Recommendation candidate in this.recommendations)
		{
			if (TDPlayerPrefs.GetInt("AdRecDone" + candidate.appName, 0) == 0)
			{
				int shows = TDPlayerPrefs.GetInt("AdRec_" + candidate.appName, 0);
				if (shows < fewestShows)
				{
					fewestShows = shows;
					fewest = candidate;
				}
				if (shows == 0)
				{
					break;
				}
			}
		}
		if (fewest != null)
		{
			TDPlayerPrefs.SetInt("AdRec_" + fewest.appName, TDPlayerPrefs.GetInt("AdRec_" + fewest.appName, 0) + 1);
		}
		return fewest;
	}
}

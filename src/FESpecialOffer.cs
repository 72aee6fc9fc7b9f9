/*
 * Decides when to offer a coin pack for sale, and shows it in a shared popup. There are three ways
 * in. IsAvailiable/GetOffer make a jump-count offer, NotEnoughCoins picks a pack that covers a
 * coin shortfall, and NotEnoughCoins2 does the same for the second coin type. Each stores its
 * choice in currentOffer before Show opens FEPopUp, and FEPopUp calls PrepareVisuals back with
 * that offer to fill the texts. A purchase runs OnBuy, DoPurchase, PurchaseComplete, the
 * FEQuestion callbacks and then CloseFinished. Counters, intervals and frequency dates persist in
 * TDPlayerPrefs, and ServerStats values override the default arrays.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FESpecialOffer : UtilsMonoSceneSingleton<FESpecialOffer>
{
	/// <summary>
	/// OnClose passes this to FEPopUp.Hide, and it reaches CloseFinished as userData, where it is
	/// invoked. Show clears it first, so a caller must assign it after calling Show.
	/// </summary>
	public static Action callOnClose = null;
	
	// ---------------------------------------------------------------------
	enum Offers
	{
		None,
		Coins1,
		Coins2,
		Coins3,
	}


	public CCText title;
	public CCText message;
	public CCText offer;
	public CCText overlayText;
	public CCText note;
	public float popupHeight = 0;
	public GameObject visibility;
	public GameObject coinsVisibility;
	public GameObject coins2Visibility;
	public CCText conditions;
	public TDQStretch graphic;
	private Offer currentOffer = null;
	private bool showing = false;
	private bool restoreInfoBarVisibility = false;

	/// <summary>
	/// Only this array's length is read here. It fixes the section count at 3, and every default
	/// array below is indexed by the same section number.
	/// </summary>
	TFLevelManager.AreaType[]		defaultAreas = { TFLevelManager.AreaType.group6, TFLevelManager.AreaType.group4, TFLevelManager.AreaType.group2 };
	int[]							defaultLevels = {3, 1, 1};
	int[]							defaultSeries = {1, 1, 2};
	
	/// <summary>
	/// Section i makes an offer only while the player holds fewer coins than this. The server key
	/// SpecialOffer{i}Coins overrides it.
	/// </summary>
	int[]							defaultCoins = { 1000, 3500, 5000 };	// if <x
	
	/// <summary>
	/// This is the starting number of jumps per section. It is stored per player and grows each
	/// time an offer is shown.
	/// </summary>
	int[]							defaultEveryN = { 5, 5, 5 };		// if >x
	float[]							defaultEveryInc = { 10, 10, 10 };	// after each N, increase by x%
	float[]							defaultEveryScale = { 1.5f, 1.8f, 2.0f };	// after each N, increase defaultEveryInc by this amount
	float[]							defaultEveryMax = { 100, 150, 200 };	// upper limit for defaultEveryInc

	/// <summary>
	/// These are the offer ids used before any IAP purchase. The IDP array below takes over once
	/// IAPPurchaseMade is set.
	/// </summary>
	Offers[]						defaultIDs = {Offers.Coins1, Offers.Coins1, Offers.Coins2};
	Offers[]						defaultIDPs = {Offers.Coins2, Offers.Coins2, Offers.Coins3};

	public override void Init()
	{
		visibility.SetActive(false);
	}

	// dirty flag for offers specified interval, setup default intervals
	public bool IsAvailiable(string location)
	{
		// Each of these gates makes the jump offer unavailable: splash still open, queued history
		// operations, interstitials not due, or adverts removed or disabled.
		if (FirstScene.IsSplashClosed() == false)
			return false;

		if (UtilsHistory.HistoryHasQueuedOperations() == true)
			return false;

		if (FEInfoBar.ShouldShowInterstatials(false) == false)
			return false;

		if (IAPItems.IsOwned(IAPItem.Items.NoAdverts) == true || FEInfoBar.AdvertsDisabled() == true)
			return false;

		// Clearing currentOffer first stops an older offer from surviving a failed check.
		// Shop-leave locations never get the jump offer.
		currentOffer = null;
		if(location.Equals("ShopLeaveCoins") == false && location.Equals("B_ShopLeaveCoins") == false)
		{
			currentOffer = GetOffer();
		}

		return currentOffer != null;
	}


	public void NotEnoughCoins(int coinsNeeded)
	{
		// Find best offer
		int min = int.MaxValue;
		// Timed coin offers are searched first, and the regular packs are only a fallback.
		List<IAPItem> timedOffers = IAPItems.Instance.GetTimedOffers(IAPItem.Items.Coins, "NC");
		IAPItem best = null;
		bool normalIAP = false;
		// The server value pads the shortfall, so the chosen pack must exceed need plus padding.
		coinsNeeded += ServerStats.GetInt("UpSellCoinPacksValue", 0);

		// This picks the smallest timed pack strictly larger than the need. For example, with need
		// 500 and packs 400, 1000 and 2500, best becomes 1000.
		foreach(IAPItem item in timedOffers)
		{
			if(item.NumItems > coinsNeeded && item.NumItems < min)
			{
				min = item.NumItems;
				best = item;
			}
		}

		// The upsell pass picks the next pack above the first choice, so 1000 becomes 2500. If
		// nothing is larger, best stays at the first choice.
		if(best != null && ServerStats.GetInt("UpSellCoinPacks", 1) == 1)	// Otherwise normal packs, choose one higher
		{
			int save = min;
			min = int.MaxValue;
			foreach(IAPItem item in timedOffers)
			{
				if(item.NumItems > save && item.NumItems < min)
				{
					min = item.NumItems;
					best = item;
				}
			}
		}

		// Normal packs are used when no timed pack fits, or when either the per-item or the global
		// timed window has not yet expired.
		if (best == null || CheckShouldShowConsideringFrequency("DA" + best.id) == false || CheckShouldShowConsideringFrequency("DAGlobal") == false)
		{
			timedOffers = IAPItems.Instance.GetItems(IAPItem.Items.Coins, 0);
			best = null;

			Debug.Log("Consider normal " + timedOffers.Count);
			foreach(IAPItem item in timedOffers)
			{
				Debug.Log(item.NumItems + " " + coinsNeeded + " " + min + " " + item.OverlayTextID);
				if(item.NumItems > coinsNeeded && item.NumItems < min)
				{
					// Only packs without overlay text qualify, which keeps sale-labelled packs out
					// of this fallback.
					if(item.OverlayTextID == null || item.OverlayTextID.Length == 0)
					{
						min = item.NumItems;
						Debug.Log("Found " + item.description);
						best = item;
					}
				}
			}

			if(ServerStats.GetInt("UpSellCoinPacks", 1) == 1)	// Otherwise normal packs, choose one higher
			{
				int save = min;
				min = int.MaxValue;
				foreach(IAPItem item in timedOffers)
				{
					if(item.NumItems > save && item.NumItems < min)
					{
						if(item.OverlayTextID == null || item.OverlayTextID.Length == 0)
						{
							min = item.NumItems;
							best = item;
						}
					}
				}
			}

			normalIAP = true;

			// If no normal pack exceeds the need, nothing is shown.
			if (best == null)
				return;
		}

		int num = 0;

		if (normalIAP == false)
		{
			// Timed offers are capped per item by a persisted shown count, at 100 unless the
			// server sets DAMaxShow{id}.
			num = TDPlayerPrefs.GetInt("DAShown" + best.id, 0);
			if (num >= ServerStats.GetInt("DAMaxShow" + best.id, 100))
				return;
		}

		// This records when each id may show again. Timed offers get a 48-hour global default,
		// while the other ids default to 0 hours unless the server sets {id}Length.
		UpdateFrequency("DA" + best.id);
		if (normalIAP == true)
		{
			UpdateFrequency("DAGlobalNormal");
		}
		else
		{
			UpdateFrequency("DAGlobal", 48);
		}

		if (normalIAP == false)
		{
			TDPlayerPrefs.SetInt("DAShown" + best.id, num + 1);
		}

		currentOffer = new Offer(best, TextIDs.NotEnoughCoins);
		Show("NotEnoughCoins");
	}


	public void NotEnoughCoins2(int coinsNeeded)
	{
		// Find best offer
		int min = int.MaxValue;
		List<IAPItem> timedOffers = IAPItems.Instance.GetItems(IAPItem.Items.Coins2, 0);
		IAPItem best = null;
		// The same smallest-pack-above-need search runs over the second coin type, with no timed
		// offers or frequency limits.
		coinsNeeded += ServerStats.GetInt("UpSellCoin2PacksValue", 0);

		foreach(IAPItem item in timedOffers)
		{
			if(item.NumItems > coinsNeeded && item.NumItems < min)
			{
				min = item.NumItems;
				best = item;
			}
		}

		if(ServerStats.GetInt("UpSellCoin2Packs", 1) == 1)	// Otherwise normal packs, choose one higher
		{
			// If the first pass found nothing, min is int.MaxValue, so this pass finds nothing
			// either and the method returns below.
			coinsNeeded = min;
			min = int.MaxValue;
			foreach(IAPItem item in timedOffers)
			{
				if(item.NumItems > coinsNeeded && item.NumItems < min)
				{
					min = item.NumItems;
					best = item;
				}
			}
		}

		if (best == null) return;

		currentOffer = new Offer(best, TextIDs.NotEnoughCoins2);
		Show("NotEnoughCoins2");
	}

	/// <summary>
	/// This stores the UTC time at which id may show again, as now plus the hours. With no
	/// DAGlobalLength on the server, DAGlobal blocks for 48 hours.
	/// </summary>
	void UpdateFrequency(string id, int defaultHours = 0)
	{
		int hours = ServerStats.GetInt(id + "Length", defaultHours);
		DateTime date = DateTime.UtcNow.AddHours(hours);
		TDPlayerPrefs.SetString(id, date.ToString());
	}
	
	/// <summary>
	/// An empty stored string means the id has never been recorded, so it may show. Otherwise this
	/// parses the string UpdateFrequency wrote and waits until that time passes.
	/// </summary>
	bool CheckShouldShowConsideringFrequency(string id)
	{
		string dates = TDPlayerPrefs.GetString(id, string.Empty);
		if (dates.Length > 0)
		{
			DateTime date = Convert.ToDateTime(dates);
			if (DateTime.UtcNow < date)
				return false;
		}
		return true;
	}

	void LogEvent(string type, double value)
	{
		// The event name joins "Special" with the offer's product id, so currentOffer must be set.
		TFMetrics.LogEvent("Special" + currentOffer.OfferID(), false, type, value);
	}

	public void Show(string location)
	{
		// This is cleared on every show so that a callback from an earlier popup does not run.
		callOnClose = null;

		if (UtilsHistory.HistoryHasQueuedOperations() == true)
		{
			return;
		}
		
		showing = true;

		visibility.SetActive(true);

		// The info bar's visibility is saved here so CloseFinished can restore it.
		restoreInfoBarVisibility = FEInfoBar.Instance.Visible;
		FEInfoBar.Instance.Visible = true;

		// currentOffer travels as userData, and PrepareVisuals casts it back.
		FEPopUp.Instance.Show(popupHeight, this.gameObject, PrepareVisuals, currentOffer);
	}

	void PrepareVisuals(object userData, bool show)
	{
		// The same callback is made on hide, and only the show call does work.
		if (show == false)
			return;

		currentOffer = (Offer)userData;

		// If jumps were counted since the last reset, the section's interval grows. For section 0
		// defaults, everyN goes from 5 to 15 with inc 15, then to 30 with inc 22.5 (truncated to
		// 22). inc is capped at 100.
		if (TDPlayerPrefs.GetInt("SpecialOfferNumJumps", 0) > 0)
		{
			int section = currentOffer.section;
			if (section >= 0)
			{
				string name = "SpecialOffer" + section + "EveryN";
				int every = ServerStats.GetInt(name, defaultEveryN[section]);
				every = TDPlayerPrefs.GetInt(name, every);

				// set everyN for next time
				string incName = "SpecialOffer" + section + "EveryInc";
				float inc = TDPlayerPrefs.GetFloat(incName, ServerStats.GetFloat(incName, defaultEveryInc[section]));

				every += (int)inc;
				TDPlayerPrefs.SetInt(name, every);

				string scaleName = "SpecialOffer" + section + "EveryScale";
				float scale = TDPlayerPrefs.GetFloat(scaleName, ServerStats.GetFloat(scaleName, defaultEveryScale[section]));

				inc *= scale;

				string maxName = "SpecialOffer" + section + "EveryMax";
				float maxIncrement = TDPlayerPrefs.GetFloat(maxName, ServerStats.GetFloat(maxName, defaultEveryMax[section]));
				inc = Mathf.Min(maxIncrement, inc);

				TDPlayerPrefs.SetFloat(incName, inc);

				Debug.Log(incName + " set to " + inc + "    " + name + " set to " + every);
			}
			// The jump count resets so the next offer counts from zero. This also happens for
			// shortfall offers, whose section is -1.
			TDPlayerPrefs.SetInt("SpecialOfferNumJumps", 0);	
		}

		IAPItem item = currentOffer.GetIAPItem();
		bool saleCriteria = false;
		if (item != null)
		{
			// A pack with overlay text counts as on sale, which chooses the description and shows
			// the conditions text.
			saleCriteria = item.OverlayTextID != null && item.OverlayTextID.Length > 0;
		}

		string offers = "SpecialOfferDetails";
		bool coins1 = true;
		switch (currentOffer.textid)
		{
			case TextIDs.NotEnoughCoins:
				title.Text = Language.Get("SpecialOfferTitle1");
				if (saleCriteria == true)
				{
					message.Text = Language.Get("SpecialOfferDescription1");
				}
				else
				{
					message.Text = Language.Get("SpecialOfferDescription5");
				}
				break;

			case TextIDs.YouNeedCoins:
				title.Text = Language.Get("SpecialOfferTitle2");
				message.Text = Language.Get("SpecialOfferDescription2");
				break;

			case TextIDs.NotEnoughCoins2:
				title.Text = Language.Get("SpecialOfferTitle4");
				message.Text = Language.Get("SpecialOfferDescription4");
				// Second-coin offers use their own details string and swap the coin icons.
				offers = "SpecialOfferDetails4";
				coins1 = false;
				break;
		}

		if (conditions != null)
		{
			conditions.gameObject.SetActive(saleCriteria);
		}

		coinsVisibility.SetActive(coins1);
		coins2Visibility.SetActive(!coins1);

		// The details string is formatted with the pack's coin count and price, which needs
		// GetIAPItem to have found an item.
		offer.Text = string.Format(Language.Get(offers), item.NumItems, item.price);

		overlayText.gameObject.SetActive(false);
	}

	public Advertising.States	 IsShowing()
	{
		Advertising.States state = Advertising.States.None;
		// This stays Showing until DelayAfterAdvert clears it, 0.6 seconds after the popup closes.
		if (showing)
			state = Advertising.States.Showing;
		return state;
	}

	private void OnClose()
	{
		// The close button logs the same event as buy, but with value 0.
		LogEvent("BuyPressed", 0);
		FEPopUp.Instance.Hide(CloseFinished, callOnClose);
	}

	private void OnBuy()
	{
		LogEvent("BuyPressed", 1);
		DoPurchase(currentOffer);
	}

	// helper
	private void CloseFinished(object userData)
	{
		// This is called after the popup hides, either from OnClose or after a successful
		// purchase.
		visibility.SetActive(false);

		FEInfoBar.Instance.Visible = restoreInfoBarVisibility;
		if (userData != null)
		{
			Action action = userData as Action;
			if (action != null)
			{
				if (action != null) action();
			}
		}

		// showing stays true during the delay, so advert checks keep seeing the popup as open.
		StartCoroutine(DelayAfterAdvert());
	}

	private IEnumerator DelayAfterAdvert()
	{
		// Small delay to give any shop purchase time to process before the adverts check to try to open a shop popup again
		yield return new WaitForSeconds(0.60f);

		showing = false;
	}

	public static void PurchaseMade(bool IAP)
	{
		// Any purchase resets the jump counter. An IAP purchase also switches GetOffer to the IDP
		// offer ids.
		TDPlayerPrefs.SetInt("SpecialOfferNumJumps", 0);
		if (IAP == true)
		{
			TDPlayerPrefs.SetInt("IAPPurchaseMade", 1);
		}
	}

	public static void JumpMade()
	{
		// Each jump advances the offer counter and a separate tally that PurchaseMade does not
		// reset.
		TDPlayerPrefs.SetInt("SpecialOfferNumJumps", TDPlayerPrefs.GetInt("SpecialOfferNumJumps", 0) + 1);

		TDPlayerPrefs.SetInt("SuggestBuyJumpTally", TDPlayerPrefs.GetInt("SuggestBuyJumpTally", 0) + 1);
	}

	bool IsInOfferSection(int section)
	{
		// Section i is reached after more than 20*i jumps. With 45 jumps, sections 0, 1 and 2 (45
		// > 40) all qualify.
		return TFPlayerStats.GetStat(TFPlayerStats.StatType.numJumps) > section * 20;
	}

	int GetOfferSection()
	{
		// Only the highest section reached is checked. If the player has at least that section's
		// coins, the result is -1 and lower sections are not tried.
		for(int i=defaultAreas.Length - 1;i>=0;i--)
		{
			if(IsInOfferSection(i))
			{
				int coins = ServerStats.GetInt("SpecialOffer" + i + "Coins", defaultCoins[i]);
				
				if(FEInfoBar.GetCoins() < coins)
				{
					return i;
				}
				else
				{
					return -1;
				}
			}
		}

		return -1;
	}

	Offer GetOffer()
	{
		int section = GetOfferSection();
		if(section < 0)
		{
			return null;
		}

		int every = ServerStats.GetInt("SpecialOffer" + section + "EveryN", defaultEveryN[section]);

		// The player's stored value wins over the server value. Writing it back keeps it fixed
		// once it is first read.
		every = TDPlayerPrefs.GetInt("SpecialOffer" + section + "EveryN", every);

		TDPlayerPrefs.SetInt("SpecialOffer" + section + "EveryN", every);

		// The comparison is strictly greater, so with everyN 5 the offer first appears once six
		// jumps are counted.
		if(TDPlayerPrefs.GetInt("SpecialOfferNumJumps", 0) > every) // dont trigger the first time
		{
			int offerid = ServerStats.GetInt("SpecialOffer" + section + "ID", (int)defaultIDs[section]);

			if(TDPlayerPrefs.GetInt("IAPPurchaseMade", 0) != 0)
			{
				offerid = ServerStats.GetInt("SpecialOffer" + section + "IDP", (int)defaultIDPs[section]);
			}

			Offer offer = new Offer((Offers)(offerid), TextIDs.YouNeedCoins);
			offer.section = section;
			
			Debug.Log("SpecialOfferNumJumps > " + every +" " + ((Offers)(offerid)) );
			// No offer is returned when the product id cannot be found in the IAP catalogue.
			if(offer.GetIAPItem() == null)
			{
				Debug.Log("Unable to find IAP " + offer.OfferID() );
				return null;
			}
			else
			{
				return offer;
			}
		}

		return null;
	}

	void DoPurchase(Offer offer)
	{
		IAPItem item = offer.GetIAPItem();

		// The Purchasing message shows with no buttons while the store processes. PurchaseComplete
		// closes it.
		FEQuestion.Instance.Ask(Language.Get("Purchasing"), string.Empty, null, null);

		item.Purchase(PurchaseComplete);
	}

	string purchaseDoneMessage;

	/// <summary>
	/// After a failed purchase, this shows the store's message with an Ok button.
	/// </summary>
	public void PurchasingDone(int answer, object userData)
	{
		FEQuestion.Instance.Ask(purchaseDoneMessage, Language.Get("Ok"), null, null);
	}

	public void PurchasingCompleted(int answer, object userData)
	{
		FEPopUp.Instance.Hide(CloseFinished);
	}

	/// <summary>
	/// On success the question closes and the popup hides through CloseFinished. On failure the
	/// message is kept for PurchasingDone.
	/// </summary>
	public void PurchaseComplete(bool success, string message, IAPItem item)
	{
		if (success == true)
		{
			TFMetrics.LogEvent("SpecialSuccess" + currentOffer.OfferID(), true);

			FEQuestion.Instance.Close(PurchasingCompleted);
		}
		else
		{
			TFMetrics.LogEvent("SpecialCancel" + currentOffer.OfferID(), true);

			purchaseDoneMessage = message;

			FEQuestion.Instance.Close(PurchasingDone, item);
		}
	}
	// ---------------------------------------------------------------------
	enum TextIDs
	{
		YouNeedCoins,
		NotEnoughCoins,
		NotEnoughCoins2
	};

	/// <summary>
	/// An Offer either wraps a known IAPItem, as in the shortfall paths, or holds an Offers value
	/// that is resolved to a product id on demand.
	/// </summary>
	class Offer
	{
		Offers offerid;
		public TextIDs textid;
		IAPItem item;
		/// <summary>
		/// This table is indexed by the Offers value minus one, so Coins1 reads index 0 and None
		/// has no entry.
		/// </summary>
		string[] offerIDs = {
			"C01A120007F7F6430001194CO7F00",
			"C01A120007F7F6430002710CO7F00",
			"C01A120007F7F643000EA60CO7F00"
		};
		/// <summary>
		/// This stays -1 unless GetOffer sets it, so PrepareVisuals grows intervals only for jump
		/// offers.
		/// </summary>
		public int section = -1;

		public Offer(Offers offer, TextIDs text)
		{
			offerid = offer;
			textid = text;
		}

		public Offer(IAPItem item, TextIDs text)
		{
			this.item = item;
			textid = text;
		}

		public IAPItem GetIAPItem()
		{
			if(item != null)
			{
				return item;
			}

			string id = OfferID();
			return IAPItems.Instance.FindItem(id, false);
		}

		public string OfferID()
		{
			if(item != null)
			{
				return item.id;
			}

			if(offerid == Offers.None)
			{
				return string.Empty;
			}

			// The server key uses the enum name, for example SpecialOfferIDCoins1, and otherwise
			// falls back to idPrefix plus the table entry.
			return ServerStats.GetString("SpecialOfferID" + offerid, IAPItem.idPrefix + offerIDs[((int)offerid) - 1]);
		}
	}
}

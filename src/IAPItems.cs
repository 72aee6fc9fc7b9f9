/*
 * Builds the shop's list of purchasable items. Init subscribes to server stats and starts
 * RetryFetch, which trims defaultItems using the server's RemoveIAP list, collects AddIAP IDs that
 * are not already known, builds fetchIDs and calls FetchPC. FetchPC starts Unibiller once the
 * FuseProvider game config has arrived. OnUnibillerInitialised turns each store product whose ID
 * is in fetchIDs into a validated IAPItem, adds the local reward items and fires itemsChanged.
 * Purchase callbacks map store IDs back to items, and restore results are forwarded through a
 * static action. Once validated holds items, later fetch requests do nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class IAPItems : UtilsMonoSceneSingleton<IAPItems>
{
	/// <summary>
	/// Edited in place by RemoveIAP, so removed defaults stay gone for the rest of the session.
	/// </summary>
	public List<IAPItem> defaultItems = new List<IAPItem>();
	public CCFont currencyFont;
	public delegate void ItemsChanged();
	/// <summary>
	/// Fired through CallItemsChanged, which first refreshes the petrol descriptions.
	/// </summary>
	public ItemsChanged itemsChanged = null;
	
	[System.NonSerialized]
	[HideInInspector]
	public List<IAPItem> validated = new List<IAPItem>();
	/// <summary>
	/// Set by RetryFetch. It is cleared by FetchError, by FetchPC when the game config is missing,
	/// and at the end of OnUnibillerInitialised.
	/// </summary>
	public bool fetchInProgress = false;
	static public System.Action<bool> unibillerOnTransactionsRestored = null;	// action if I can't include IAPMessenger
	
	public override void Init()
	{
		ServerStats.Instance.serverStatsReceivedEvent += ServerStatsReceived;
		RetryFetch();
	}
	
	public void CallItemsChanged()
	{
		UpdatePetrolDescriptions();
		
		if ( itemsChanged != null )
		{
			itemsChanged();
		}
	}
	
	public void ServerStatsReceived()
	{
		// Each server-stats arrival asks for a fetch; this does nothing while a fetch is running
		// or items are already validated.
		RetryFetch();
	}
	
	public TDBitmap earnPetrolBitmap;
	public TDBitmap sponsorBitmap;
	public TDBitmap earnCoinsBitmap;
	public string status;
	private List<string> addItemsList;
	private string[] fetchIDs;
	
	/// <summary>
	/// Set once the handlers are added and Unibiller.Initialise is called. Later fetches reuse the
	/// store's product list by calling OnUnibillerInitialised directly.
	/// </summary>
	private bool uniBillInitialized = false;
		
	public void RetryFetch()
	{
		if (fetchInProgress == true || validated.Count > 0)
		{
			// already have validated list must want a refresh
			return;
		}
		
		fetchInProgress = true;
		status = Language.Get("Store_Fetching");
		CallItemsChanged();
		
		// The value is a comma-separated list, matched case-insensitively against both the item ID
		// and the Android ID. An empty value skips removal.
		string removeItems = ServerStats.GetString("RemoveIAP", IAPItem.idPrefix + "P02A180007F7F64000003E8," + IAPItem.idPrefix + "P02A190007F7F6400001388," + IAPItem.idPrefix + "P02A1D0007F7F6400000064");
		if (removeItems.Length > 0)	// remove items from the default list
		{
			string[] removeList = removeItems.Split(',');
			List<string> removeStringList = new List<string>();

			foreach (string removeId in removeList)
			{
				if (removeId.Length > 0)
				{
					removeStringList.Add(removeId.ToUpper());
				}
			}
			
			// Matches are collected first because removing from defaultItems inside its own
			// foreach would break the enumeration.
			List<IAPItem> removeItemsList = new List<IAPItem>();
			foreach (IAPItem item in defaultItems)
			{
				if (removeStringList.Contains(item.id.ToUpper()) || removeStringList.Contains(item.GetAndroidID().ToUpper()))
				{
					removeItemsList.Add(item);
				}
			}
			
			foreach (IAPItem item in removeItemsList)
			{
				defaultItems.Remove(item);
			}
		}
		
		string addItems = ServerStats.GetString("AddIAP", string.Empty);
		addItemsList = new List<string>();
		if (addItems.Length > 0)	// add items to the fetch list
		{
			string[] addList = addItems.Split(',');
			// Keys are upper-cased IDs and, where different, Android IDs. Dictionary.Add throws on
			// a duplicate key, so these keys must be unique across the default items.
			Dictionary<string, IAPItem> defaultList = new Dictionary<string, IAPItem>();
			// check if current list contains addItem - no need to add to fetch list if so
			foreach (IAPItem item in defaultItems)
			{
				string addID = item.id.ToUpper();
				defaultList.Add(addID, item);
				if (item.androidID.Length > 0)
				{
					string androidID = item.androidID.ToUpper();
					// Skipping an Android ID equal to the ID stops the same key being added twice.
					if (addID.Equals(androidID, System.StringComparison.InvariantCultureIgnoreCase) == false)
					{
						defaultList.Add(androidID, item);
					}
				}
			}
			
			// look to add items from the new list if the new item is not already in the default list
			foreach (string addID in addList)
			{
				if (addID.Length > 0)
				{
					string stringID = addID.ToUpper();
					// For example, AddIAP "abc,xyz" with a default item "XYZ" adds only "ABC" to
					// the fetch list.
					if (defaultList.ContainsKey(stringID) == false)
					{
						addItemsList.Add(stringID);
					}
				}
			}
		}
			
		// combine the fetch IDs in array form - more quickly used for compare
		fetchIDs = new string[defaultItems.Count + addItemsList.Count];
		// Default items come first as Android IDs, followed by the added IDs; 3 defaults and 2
		// additions give 5 entries.
		for (int i = 0; i < defaultItems.Count; i++)
		{
			fetchIDs[i] = defaultItems[i].GetAndroidID();
		}	
		for (int i = 0; i < addItemsList.Count; i++)
		{
			fetchIDs[defaultItems.Count + i] = addItemsList[i];
		}
		
		if (Application.isEditor)
		{
			FetchPC();
		}
		else
		{
			FetchPC();
		}
	}
	
	/// <summary>
	/// Ends the fetch and shows the error. Because validated stays empty, the next RetryFetch tries
	/// again.
	/// </summary>
	private void FetchError(string error)
	{
		Debug.Log("Store fetch error " + error);
		status = error;
		fetchInProgress = false;
		CallItemsChanged();
	}
	
	void FetchPC()
	{
		Debug.Log("IAPItems - FetchPC");
		
		if (!uniBillInitialized)
		{
			// Without the config the fetch is abandoned and fetchInProgress cleared, so the next
			// server-stats event retries.
			if (FuseProvider.gameConfigReceived == true)	// only initialize if Fetched Fuse Server Settings
			{
				uniBillInitialized = true;
				
				Unibiller.onBillerReady += this.OnUnibillerInitialised;
				Unibiller.onTransactionsRestored += this.OnUnibillerTransactionsRestored;
				Unibiller.onPurchaseCancelled += this.OnUnibillerPurchaseCancelled;
				Unibiller.onPurchaseFailed += this.OnUnibillerPurchaseFailed;
				Unibiller.onPurchaseComplete += this.OnUnibillerPurchaseComplete;
				Debug.Log("IAPItems - Unibiller.Initialise");
				Unibiller.Initialise();
			}
			else
			{
				fetchInProgress = false;
			}
		}
		else
		{
			OnUnibillerInitialised(UnibillState.SUCCESS);
		}
	}
	
	public static string GetOwnedKey(IAPItem.Items item, TFPowerUpBase.powerUpType powerup)
	{
		if (item == IAPItem.Items.PowerUp)
		{
			// The enum's integer forms the key, and power-ups add the power-up name so each type
			// is owned separately.
			return "IAP" + (int)item + "_" + powerup + "Owned";
		}
		else
		{
			return "IAP" + (int)item + "Owned";
		}
	}
	
	public static bool IsOwned(IAPItem.Items item, TFPowerUpBase.powerUpType powerup=TFPowerUpBase.powerUpType.max)
	{
		// Only a stored 1 counts as owned; ClearOwned writes 0.
		int owned = TDPlayerPrefs.GetInt(GetOwnedKey(item, powerup));
		if (owned == 1)
		{
			return true;
		}
		
		return false;
	}
	
	public static void ClearOwned(IAPItem.Items item, TFPowerUpBase.powerUpType powerup=TFPowerUpBase.powerUpType.max)
	{
		TDPlayerPrefs.SetInt(GetOwnedKey(item, powerup),0);
	}
	
	
	/// <summary>
	/// This handler is called when a purchase is completed.
	/// </summary>
	/// <param name='product'>
	/// Product.
	/// </param>
	void OnUnibillerPurchaseComplete( PurchasableItem product )
	{
		// FindItem builds a new item when the ID is not validated, so the validity check decides
		// whether the purchase is passed on.
		string id = StripPreKey(product.Id);
		IAPItem iapItem = FindItem(id);
		if (iapItem != null && iapItem.valid == true)
		{
			iapItem.UnibillerPurchaseComplete(true, string.Empty, id);
		}
	}
	
	/// <summary>
	/// This handler is called when a transaction is cancelled.
	/// </summary>
	/// <param name='product'>
	/// Product.
	/// </param>
	void OnUnibillerPurchaseCancelled( PurchasableItem product )
	{
		string id = StripPreKey(product.Id);
		IAPItem iapItem = FindItem(id);
		if (iapItem != null && iapItem.valid == true)
		{
			// Cancelled and failed purchases use the same call as a success, with false and a
			// message.
			iapItem.UnibillerPurchaseComplete(false, Language.Get("PurchaseCanceled"), id);
		}
	}

	/// <summary>
	/// This handler is called when a purchase fails.
	/// </summary>
	/// <param name='product'>
	/// Product.
	/// </param>
	void OnUnibillerPurchaseFailed( PurchasableItem product )
	{
		string id = StripPreKey(product.Id);
		IAPItem iapItem = FindItem(id);
		if (iapItem != null && iapItem.valid == true)
		{
			iapItem.UnibillerPurchaseComplete(false, Language.Get("PurchaseFailed"), id);
		}
	}
	
    void OnUnibillerTransactionsRestored( bool success )
    {
		if (unibillerOnTransactionsRestored != null)
		{
			unibillerOnTransactionsRestored(success);
		}
    }
	
	/// <summary>
	/// Removes text inside parentheses, along with the brackets, counting nesting. "Gold (x (y))
	/// pack" becomes "Gold  pack"; a stray ')' drops the count below zero and text stays kept.
	/// </summary>
	string StripBrackets(string input)
	{
		if (input == null)
		{
			return null;
		}
		
		System.Text.StringBuilder sb = new System.Text.StringBuilder(input.Length+1);
		int bracketCount = 0;
		foreach (var ch in input)
		{
			if (ch == '(')
			{
				bracketCount++;
			}
			else if (ch == ')')
			{
				bracketCount--;
			}
			else
			{
				if (bracketCount <= 0)
				{
					sb.Append(ch);
				}
			}
		}
		return sb.ToString();
	}
	
	bool DoWeWantToFetch(string id)
	{
		for (int i = 0; i < fetchIDs.Length; i++)
		{
			// fetchIDs is built by RetryFetch, which must run before this; the match ignores case.
			if (fetchIDs[i].Equals(id, System.StringComparison.InvariantCultureIgnoreCase) == true)
			{
				return true;
			}
		}
		
		return false;
	}
	
	void OnUnibillerInitialised(UnibillState result)
	{
		// After a critical error nothing is validated but the fetch still ends. A later RetryFetch
		// then replays this method with SUCCESS.
		if (result != UnibillState.CRITICAL_ERROR)
		{
			foreach (var product in Unibiller.AllPurchasableItems)
			{
				string id = StripPreKey(product.Id);
				
				if (DoWeWantToFetch(id) == true)
				{				
				
					// The IAPItem constructor decides from the ID whether the product is usable.
					IAPItem item = new IAPItem(id, id);	// see if our products are available, if so, add to valid list
					if (item.valid == true)
					{
						IAPItem iapItem = null;
						// The store's title has any bracketed text removed before it is shown.
						item.name = StripBrackets(product.localizedTitle);
						if ((product.localizedDescription == null || product.localizedDescription.Length == 0) && iapItem != null)
						{
							item.description = iapItem.description;	// description is cleared on Android so we get it back from the default list
						}
						else
						{
							item.description = product.localizedDescription;
						}
						item.price = product.localizedPriceString;
						
						// When the new item has no sorting of its own, the default item with the
						// same ID supplies it.
						if (item.sorting == 0)
						{
							foreach (IAPItem defItem in defaultItems)
							{
								if (defItem.id == item.id)
								{
									item.sorting = defItem.sorting;
									break;
								}
							}
						}
						
						validated.Add(item);
					}
				}
				else
				{
					Debug.Log("Unibill We do NOT want it " + id);
				}
			}
	
			// Local reward items are merged in after the store products.
			CheckIfNeedToAddLocalItems();
		
			CallItemsChanged();
	    }		
		fetchInProgress = false;
		
		RegisterFuse();
	}
	
	void RegisterFuse()
	{
	}
	
	/// <summary>
	/// Uses an exact, case-sensitive match. A miss with create set returns a new item with an empty
	/// Android ID that is not added to validated; an empty ID returns null.
	/// </summary>
	public IAPItem FindItem(string id, bool create=true)
	{
		foreach (IAPItem item in validated)
		{
			if (string.Compare(item.id, id) == 0)
			{
				return item;
			}
		}
		
		if (create && id.Length > 0)
		{
			return new IAPItem(id, string.Empty);
		}
		
		return null;
	}
	
	IAPItem FindAndroidItem(string id, bool create=true)
	{
		foreach (IAPItem item in validated)
		{
			if (string.Compare(item.GetAndroidID(), id) == 0)
			{
				return item;
			}
		}
		
		if (create && id.Length > 0)
		{
			return new IAPItem(id, id);
		}
		
		return null;
	}
	
	
	/// <summary>
	/// "a.b.Abc" returns "Abc" in its original case, and IDs without a dot are upper-cased. A dot
	/// at position 0 counts as no dot.
	/// </summary>
	string StripPreKey(string id)
	{
		int dotPlace = id.LastIndexOf('.');
		if (dotPlace > 0)
		{
			return id.Substring(dotPlace + 1);
		}
		return id.ToUpper();
	}
	
	/// <summary>
	/// Each local item is created once and reused, so validated.Contains finds the same instance on
	/// later calls.
	/// </summary>
	IAPItem sponsorCoins;
	IAPItem earnCoins;
	IAPItem earnCoinsVideo;
	IAPItem introCoinOffer;
	
	/// <summary>
	/// Returns true when the validated list gained or lost any local item.
	/// </summary>
	public bool CheckIfNeedToAddLocalItems()
	{
		bool added = false;
		
		if (sponsorCoins == null)
		{
			sponsorCoins = new IAPItem( IAPItem.idPrefix + "C07A160007F7F6400000014", string.Empty );	// create a fake item for us to visually respresent the sponsor coins
			sponsorCoins.name = Language.Get("Sponsorship");
			sponsorCoins.price = Language.Get("Free");
			sponsorCoins.bitmap = sponsorBitmap;
			sponsorCoins.local = true;
			sponsorCoins.sorting = 20;
		}
		
		if (earnCoinsVideo == null)
		{
			earnCoinsVideo = new IAPItem( IAPItem.idPrefix + "C09A160007F7F6400000001", string.Empty );
			earnCoinsVideo.name = Language.Get("EarnCoinsVideoShopName");
			earnCoinsVideo.price = " ";
			earnCoinsVideo.bitmap = earnCoinsBitmap;
			earnCoinsVideo.local = true;
			earnCoinsVideo.sorting = 5;	// should be pretty high up
		}

		if (earnCoins == null)
		{
			earnCoins = new IAPItem( IAPItem.idPrefix + "C08A160007F7F6400000001", string.Empty );
			earnCoins.description = Language.Get("CoinsOfferWallDesc");
			earnCoins.name = Language.Get("CoinsOfferWallName");
			earnCoins.price = " ";
			earnCoins.bitmap = earnCoinsBitmap;
			earnCoins.local = true;
			earnCoins.sorting = 4;	// should be pretty high up
		}
		
		// The sponsorship item is listed only while the stored coin count is positive, and its
		// description is refreshed on every call.
		int sponsorBoost = TDPlayerPrefs.GetInt("SponsorshipCoins", 0);
		if (sponsorBoost > 0)
		{
			sponsorCoins.description = string.Format(Language.Get("SponsorCoinAward"), SpecialChars.MakeYellow(SpecialChars.CoinDyslexic() + sponsorBoost));
			if (!validated.Contains(sponsorCoins))
			{
				validated.Add(sponsorCoins);
				added = true;
			}
		}
		else if (validated.Contains(sponsorCoins))
		{
			validated.Remove(sponsorCoins);
			added = true;
		}
		
		// The reward amount doubles as the availability test: 0 or less hides the video item.
		int reward = Advertising.Instance.IsV4VCAvailiable("EarnCoinsInShop", false);
		if (reward > 0)
		{
			earnCoinsVideo.description = string.Format(Language.Get("EarnCoinsVideoShopDesc"), reward);
			earnCoinsVideo.expectedReward = reward;
			if (!validated.Contains(earnCoinsVideo))
			{
				validated.Add(earnCoinsVideo);
				added = true;
			}
		}
		else if (validated.Contains(earnCoinsVideo))
		{
			validated.Remove(earnCoinsVideo);
			added = true;
		}
		
		bool coinsOfferWall = Advertising.Instance.IsAvailiable(Advertising.AdvertTypes.OfferWall, "ShopCoinsOfferWall");

		if (coinsOfferWall == true)
		{
			if (!validated.Contains(earnCoins))
			{
				validated.Add(earnCoins);
				added = true;
			}
		}
		else if (validated.Contains(earnCoins))
		{
			validated.Remove(earnCoins);
			added = true;
		}
		
		return added;		
	}
	
	public IAPItem GetTimedOffer(IAPItem.Items type, string OverlayTextID)
	{
		// Only this lookup upper-cases the overlay ID; GetTimedOffers below compares it exactly as
		// given.
		OverlayTextID = OverlayTextID.ToUpper();
		
		foreach (IAPItem item in validated)
		{
			if (item.Item == type && item.OverlayTextID == OverlayTextID)
			{
				return item;
			}
		}

		return null;
	}
	
	public List<IAPItem> GetTimedOffers(IAPItem.Items type, string OverlayTextID)
	{
		List<IAPItem> list = new List<IAPItem>();
		foreach (IAPItem item in validated)
		{
			if (item.Item == type && item.OverlayTextID == OverlayTextID)
			{
				list.Add(item);
			}
		}
		
		return list;
	}
	
	public List<IAPItem> GetItems(IAPItem.Items type, int num=0)	// 0 returns all
	{
		List<IAPItem> list = new List<IAPItem>();
		
		foreach (IAPItem item in validated)
		{
			if (item.Item == type)
			{
				// For example, num 5 returns only five-unit items of the type.
				if (num == 0 || item.NumItems == num)	// if they don'y care about numItems or the right number of items add it to the list
				{
					list.Add(item);
				}
			}
		}
		
		return list;
	}
	
	public void UpdatePetrolDescriptions()
	{
		foreach (IAPItem item in validated)
		{
			// Only items with at least one drum of petrol get the petrol description, which uses
			// NumItems.
			int Drums = item.NumDrumsOfPetrol();
			if (Drums > 0)
			{
				item.description = string.Format(Language.Get("PetrolShopDesc"), item.NumItems);
			}
		}
	}
}

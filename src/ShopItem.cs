/*
 * Base class for shop entries arranged as a transform tree, where child objects carrying a
 * ShopItem are sub-entries that the recursive queries walk. Each price reads coins or coins2,
 * returns 0 once the entry is unlocked or not purchasable, and can be replaced by a ServerStats
 * value keyed by serverID. Ownership is stored in TDPlayerPrefs under "$" plus uniqueID unless the
 * entry is consumable. Awake fills title and description from Language, and subclasses change
 * behaviour through the virtual hooks.
 */
using UnityEngine;
using System;

public class ShopItem : MonoBehaviour, IComparable{
	public TDBitmap bitmap;
	public TDBitmap overlay;
	public Vector2 overlayPos;
	public float overlayScale;
	public int sortvalue;
	public string cashCost;
	public int coins;
	public int coins2;
	public bool isGap;
	public bool consumable;
	public DateTime timeLimit = DateTime.MinValue;
	public IAPItem item;
	public bool isPremium;
	
	public string purchaseButtonTextID = "ButtonLearn";
	public string ownedButtonTextID = "ButtonPractice";
	public string leaveAdvert = string.Empty;
	
	protected string description;
	protected string title;
	public string uniqueID;

	public string serverID = string.Empty;
	public string stampMessage = string.Empty;

	public int buyAchievement = -1;
	
	
	public virtual bool RequireConfirmation() { return true; }
	
	/// <summary>
	/// A free entry (both prices 0 or less) sums its children's counts; a priced one counts only
	/// itself, only when includeSelf, and only if either currency covers its price. Example: a free
	/// area with children costing 50 and 200 and 100 coins held returns 1.
	/// </summary>
	public virtual int GetNumForBadge(bool includeSelf = false) {
		int badge = 0;
		int freeCoins = FEInfoBar.Instance.Coins;
		if (CurrentCost <= 0 && CurrentCost2 <= 0) {
			foreach (Transform child in transform) {
				ShopItem item = child.GetComponent<ShopItem>();
				if (item != null) {
					badge += item.GetNumForBadge(true);
				}
			}
		} else if (includeSelf) {
			if ((CurrentCost > 0 && CurrentCost <= freeCoins) 
				|| (CurrentCost2 > 0 && CurrentCost2 <= FEInfoBar.Instance.Coins2)) {
				badge++;
			}
		}
		return badge;
	}
	
	public virtual ShopItem FindMostExpensiveItemWeCanBuy(ShopItem found) {
		int freeCoins = FEInfoBar.Instance.Coins;
		int foundCost = 0;
		if (found != null) foundCost = found.CurrentCost;
		int thisCost = CurrentCost;
		// Keeps the strictly higher affordable price; on a tie the earlier find stays. Only the
		// first currency is considered.
		if (foundCost < thisCost && thisCost <= freeCoins) {
			found = this;
		}
		
		// Children are searched whether or not this entry itself was picked.
		foreach (Transform child in transform) {
			ShopItem item = child.GetComponent<ShopItem>();
			if (item != null) {
				found = item.FindMostExpensiveItemWeCanBuy(found); 
			}
		}
		
		return found;
	}
	
	/// <summary>
	/// Same walk as GetNumForBadge, but it counts every priced child whether or not the player can
	/// afford it, and checks only the first currency.
	/// </summary>
	public virtual int GetNumItemsNotOwned(bool includeSelf = false) {
		int badge = 0;
		if (CurrentCost <= 0) {
			foreach (Transform child in transform) {
				ShopItem item = child.GetComponent<ShopItem>();
				if (item != null) {
					badge += item.GetNumItemsNotOwned(true);
				}
			}
		} else if (includeSelf) {
			if (CurrentCost > 0) {
				badge++;
			}
		}
		return badge;
	}
	
	public int CompareTo(object ox) {
		ShopItem other = ox as ShopItem;
		// Orders by sortvalue, then coins, then coins2, all ascending; the final title comparison
		// has its arguments swapped, so titles sort in descending order.
		int result = sortvalue - other.sortvalue;
		if (result == 0) {
			result = coins - other.coins;
			if (result == 0) {
				result = coins2 - other.coins2;
				if (result == 0) {
					result = System.String.Compare(other.title, title);
				}
			}
		}
		return result;
	}
	
	void Awake() {
		if (uniqueID != null && uniqueID.Length > 0) {
			string prefix = "Desc_" + uniqueID;
			// A key with the "Endless" suffix takes precedence over the plain description key.
			if (Language.Has(prefix + "Endless")) {
				description = Language.Get(prefix + "Endless");
			} else {
				description = Language.Get(prefix);
			}
			
		} else {
			description = string.Empty;
		}
		title = Language.Get("Title_" + uniqueID);
	}
	
	public int CurrentCost {
		get{
			if (IsUnlocked() || !IsAvailableToPurchase()) {
				return 0;
			}
			if (serverID.Length > 0) {
				// The server value is written back into coins, so later direct reads of coins see
				// it too.
				coins = ServerStats.GetInt(serverID + "Coins", coins);
			}
			return coins;
		}
	}

	
	public int CurrentCost2 {
		get{
			if (IsUnlocked() || !IsAvailableToPurchase()) {
				return 0;
			}
			if (serverID.Length > 0) {
				coins2 = ServerStats.GetInt(serverID + "Coins2", coins2);
			}
			return coins2;
		}
	}
	
	public virtual bool IsUnlocked() {
		// A consumable never counts as unlocked, so it keeps its price after each purchase.
		if (consumable) return false;
		return TDPlayerPrefs.GetInt("$" + uniqueID, 0) != 0;
	}
	
	
	public virtual bool IsAvailableToPurchase() {
		return true;
	}
	
	public virtual void Unlock() {
		if (!consumable) {
			TDPlayerPrefs.SetInt("$" + uniqueID, 1);
		}
		// The default of -1 means no achievement is set.
		if (buyAchievement > 0) {
			TFAchievementManager.SetProgress(buyAchievement, 100);
		}
	}
	
	public string Description {
		get {
			return description;
		}
		set {
			description = value;
		}
	}
	
	public string Title {
		get {
			return title;
		}
		set {
			title = value;
		}
	}
	
	public virtual string GetConfirmText() {
		return Title;
	}
		
	public virtual string GetConfirmMessage(bool or) {
		if (or) {
			return Language.Get("BuyForOr");
		}
		return Language.Get("BuyFor");
	}
	
	public virtual int FindFirstHighlight(FEShop shop, int index) {
		return index;
	}
	
	public virtual void EnterArea() {
		PlayItemSound();
	}
	
	public virtual void LeaveArea(ShopItem currentSelectedItem) {
		// Stops the sound of the currently selected item as well as this entry's own.
		currentSelectedItem.StopItemSound();
		StopItemSound();
	}
	
	public virtual void PlayItemSound() {
	}
	
	public virtual void StopItemSound() {
	}
	public virtual void UpdateItemPitch() {}
	
	/// <summary>
	/// Searches direct children only, returning the first whose uniqueID matches exactly, or null.
	/// </summary>
	public ShopItem FindID(string id) {
		foreach (Transform child in transform) {
			ShopItem item =  child.GetComponent<ShopItem>();
			if (item && (item.uniqueID.CompareTo(id) == 0)) {
				return item;
			}
		}
		return null;
	}
	
	public virtual string SuggestPurchaseString() {
		return string.Format(Language.Get("NowAfford"), GetConfirmText());
	}

	public virtual FEQuestion.Characters GetSuggestCharacter() {
		return FEQuestion.Characters.Sponser;
	}
	
	public virtual bool ShouldBeVisible() {
		return true;	
	}

}

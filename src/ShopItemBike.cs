/*
 * Bike entries for the shop. CreateBikeItems adds one child object per bike definition marked
 * available in the shop, records it in a static list, and has ShopItemBikePart add that bike's
 * part entries beneath it. UpdateState derives the title, prices and button text from ownership
 * and the current bike, and UpdateBikeItems re-runs it on every registered bike after the current
 * bike changes. Selecting the current bike opens its part area, while selecting another one makes
 * it current.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ShopItemBike : ShopItem {
	
	private static List<ShopItemBike> items = new List<ShopItemBike>();
	private static List<ShopItem> gapItems = new List<ShopItem>();
	private static AudioObject engineSound = null;
	
	public TFBikeDefinition definition;
	public List<ShopItemBikePart> parts = new List<ShopItemBikePart>();
	
	public static void CreateBikeItems(Transform parent) {
		// Builds only while the static list is empty; OnDestroy removes entries, so the list
		// empties once all bike objects are gone.
		if (items.Count > 0) return;
		
		foreach (ShopItemBike item in items) {
			item.gameObject.active = false;
			GameObject.Destroy(item.gameObject);
		}
		foreach (ShopItem item in gapItems) {
			item.gameObject.active = false;
			GameObject.Destroy(item.gameObject);
		}
		items.Clear();
		gapItems.Clear();
		
		int [] tierMax = new int[10];
		for (int t=0; t < tierMax.Length; t++) {
			tierMax[t] = -1;
		}
		int maxTier = 0;

		foreach (TFBikeDefinition bd in TFBikeManager.Instance.allBikes) {
			if (bd.availableInShop) {
				GameObject newItem = new GameObject(bd.name, new Type[]{ 
					typeof(ShopItemBike) 
				});
				newItem.transform.parent = parent;
				ShopItemBike item = newItem.GetComponent<ShopItemBike>();
				item.definition = bd;
				item.uniqueID = "Bike_" + bd.id;
				item.sortvalue = bd.sortValue;
				item.Description = Language.Get("Bike_" + bd.id + "Desc");
				// bd.tier indexes a ten-slot array, so tiers must lie between 0 and 9.
				if (bd.sortValue > tierMax[bd.tier]) {
					tierMax[bd.tier] = bd.sortValue;
					if (bd.tier > maxTier) {
						maxTier = bd.tier;
					}
				}
				item.bitmap = bd.shopIcon;
				item.UpdateState();
				// Set after UpdateState, so the server price lookup in CurrentCost applies only
				// from then on.
				item.serverID = "ShopBike" + bd.id;
				items.Add(item);
				
				ShopItemBikePart.CreateItems(item);
			}
		}
		
	}

	public override ShopItem FindMostExpensiveItemWeCanBuy(ShopItem found) {
		// An owned bike does not compete itself but searches its parts; an unowned bike competes
		// with its own price, and its parts are not searched.
		if (IsUnlocked()) {
			foreach (Transform child in transform) {
				ShopItem item = child.GetComponent<ShopItem>();
				if (item != null) {
					found = item.FindMostExpensiveItemWeCanBuy(found); 
				}
			}
			return found;
		}
		
		int freeCoins = FEInfoBar.Instance.Coins;
		int foundCost = 0;
		if (found != null) foundCost = found.CurrentCost;
		int thisCost = CurrentCost;
		if (foundCost < thisCost && thisCost <= freeCoins) {
			found = this;
		}
		
		return found;
	}

	public static void UpdateBikeItems() {
		foreach (ShopItemBike item in items) {
			item.UpdateState();
		}
	}
	
	public void OnDestroy() {
		items.Remove(this);;
	}
	
	public void UpdateState() {
		title = definition.Name;
		// Owned bikes, the current one included, keep both prices at 0; only unowned ones take
		// their prices from definition.stats.
		coins = 0;
		coins2 = 0;
		if (TFBikeManager.Instance.CurrentBike == definition) {
			ownedButtonTextID = "ButtonUpgrades";
		} else if (definition.IsOwned) {
			ownedButtonTextID = "ButtonUse";
		} else {
			coins = definition.stats.cost;
			coins2 = definition.stats.cost2;
			
			purchaseButtonTextID = "ButtonBuy";
		}
	}
	
	public override bool IsUnlocked() {
		return definition.IsOwned;
	}
	
	public override void Unlock() {
		// Metrics, ownership and refilled tanks happen only on the first purchase; the state
		// refresh runs each time.
		if (!definition.IsOwned) {
			TFMetrics.PurchaseBike(definition.id);
			definition.IsOwned = true;
			FEInfoBar.Instance.FillTanks();
		}
		UpdateState();
	}
	
	public override string GetConfirmMessage(bool or) {
		if (or) {
			return Language.Get("BuyForOr");
		}
		return Language.Get("BuyFor");
	}
	
	private void SelectedInShop(FEShop shop) {
		if (TFBikeManager.Instance.CurrentBike == definition) {
			// Re-selecting the current bike moves the shop into this bike's own area.
			shop.SetNextArea(this);
			shop.GoToNextArea();
		} else {
			if (TFBikeManager.Instance.CurrentBike != null && definition != null) {
				TFMetrics.SwapBike(TFBikeManager.Instance.CurrentBike.id, definition.id);
			}
			// Switching bikes changes which entry shows "ButtonUpgrades", so every bike entry is
			// refreshed before the shop redraws.
			TFBikeManager.Instance.CurrentBike = definition;
			UpdateBikeItems();
			shop.ItemsUpdated();
		}
	}

	public override int FindFirstHighlight(FEShop shop, int index) {
		int firstCoins = int.MaxValue;
		for (int i = 0; i < shop.items.Count; i++) {
			// Every entry in shop.items is treated as a part; the cheapest unowned part with a
			// positive price wins, ties keep the first, and index is returned unchanged when none
			// qualifies.
			ShopItemBikePart shopItemBikePart = shop.GetItem(i) as ShopItemBikePart;
			if (!shopItemBikePart.IsUnlocked() && shopItemBikePart.coins > 0 && shopItemBikePart.coins < firstCoins) {
				firstCoins = shopItemBikePart.coins;
				index = i;
			}
		}
		return index;
	}

	public override void PlayItemSound() {
	}
	
	public override void StopItemSound() {
	}
	
	static float engineRevs = 0.0f;
	static float targetRevs = 0.0f;
	
	private bool currentSound = false;
	private float GetIdlePitch() {
		float pitch = definition.GetIdlePitch();
		if (definition.bestMessage.Length == 0) {
		}
		return pitch;
	}
	
	public void UpdateEngineSound() {
	}
	
	public override string SuggestPurchaseString() {
        return string.Format(Language.Get("NowAffordBike"), GetConfirmText());
	}
	
	public override FEQuestion.Characters GetSuggestCharacter() {
		return FEQuestion.Characters.Mechanic;
	}

}

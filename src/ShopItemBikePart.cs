/*
 * Upgrade entries for one part of one bike, created as children of the bike entry. Each entry
 * shows a single level, showLevel, and SetDefaultLevel moves it to the level after the highest
 * owned one once that level is fitted. Prices come from the part definition and can be replaced by
 * a ServerStats value keyed by bike id, part id and level.
 */
using UnityEngine;
using System;

public class ShopItemBikePart : ShopItem {
	
	public static void CreateItems(ShopItemBike bikeItem) {
		// Earlier part entries for this bike are destroyed first, so calling this again rebuilds
		// the list; they are deactivated because Destroy only takes effect at the end of the
		// frame.
		foreach (ShopItemBikePart item in bikeItem.parts) {
			item.gameObject.active = false;
			GameObject.Destroy(item.gameObject);
		}
		bikeItem.parts.Clear();
		foreach (TFBikeDefinition.BikePart bp in bikeItem.definition.parts) {
			GameObject newItem = new GameObject("Part" + bp.id, new Type[]{ 
				typeof(ShopItemBikePart) 
			});
			newItem.transform.parent = bikeItem.transform;
			ShopItemBikePart item = newItem.GetComponent<ShopItemBikePart>();
			item.bikeItem = bikeItem;
			item.definition = bp;
			item.uniqueID = "Part_ID" + bp.id;
			item.title = Language.Get(item.uniqueID);
			item.description = Language.Get(item.uniqueID + "_Desc");
			item.sortvalue = bp.sort;
			item.bitmap = bp.bitmap;
			item.UpdateState();
			item.SetDefaultLevel();
			bikeItem.parts.Add(item);
		}
	}

	public ShopItemBike bikeItem;
	public TFBikeDefinition.BikePart definition;
	public int showLevel = 1;
	
	public override ShopItem FindMostExpensiveItemWeCanBuy(ShopItem found) {
		// The level is refreshed first so the price compared is that of the level currently on
		// offer.
		SetDefaultLevel();
		return base.FindMostExpensiveItemWeCanBuy(found);
	}
	
	public bool SetDefaultLevel() {
		int value = showLevel;
		// Example: MaxLevelOwned returns 2, level 2 is fitted and levels.Length is 4, so showLevel
		// becomes 3. If level 2 were owned but not fitted, showLevel would stay at 2 and offer
		// "ButtonFit".
		showLevel = definition.MaxLevelOwned(bikeItem.definition);
		if (definition.IsFitted(bikeItem.definition, showLevel) && definition.levels.Length > showLevel) {
			showLevel++;
		}
		UpdateState();
		// True when the shown level changed.
		return value != showLevel;
	}
	
	public void UpdateState() {
		// Only coins is reset; coins2 keeps whatever it held.
		coins = 0;
		if (definition.IsLevelOwned(bikeItem.definition, showLevel)) {
			if (definition.IsFitted(bikeItem.definition, showLevel)) {
				ownedButtonTextID = string.Empty;
			} else {
				ownedButtonTextID = "ButtonFit";
			}
		} else {
			coins = definition.Cost(showLevel);
			coins = ServerStats.GetInt("ShopB" + bikeItem.definition.id + "P" + definition.id + "L" + showLevel + "Coins", coins);
			purchaseButtonTextID = "ButtonUpgrade";
		}
	}
	
	public override bool IsUnlocked() {
		return definition.IsLevelOwned(bikeItem.definition, showLevel);
	}
	
	public override void Unlock() {
		TFMetrics.PurchaseBikePart(bikeItem.definition.id, definition.id, showLevel);
		definition.Unlock(bikeItem.definition, showLevel);
		UpdateState();
	}
	
	public override string GetConfirmText() {
		return string.Format(Language.Get("ConfirmPart"), Title, showLevel);
	}
	
	public override string GetConfirmMessage(bool or) {
		if (or) {
			return Language.Get("UpgradeForOr");
		}
		return Language.Get("UpgradeFor");
	}

	private void SelectedInShop(FEShop shop) {
		// coins still reflects the state from before fitting; a positive value triggers a
		// recompute of the shown level.
		definition.Fit(bikeItem.definition, showLevel);
		if (coins > 0) {
			SetDefaultLevel();
		}
		UpdateState();
		shop.ItemsUpdated();
	}

	public override string SuggestPurchaseString() {
        return string.Format(Language.Get("NowAffordBikePart"), GetConfirmText(), bikeItem.GetConfirmText());
	}
	
	public override FEQuestion.Characters GetSuggestCharacter() {
		return FEQuestion.Characters.Coach;
	}

}

/*
 * Area entry whose children are bike entries. Its highlight picks the current bike in shop.items,
 * or else the bike whose id is 5, or else keeps the given index. The lookups search direct
 * children only.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopItemBikesArea : ShopItem {

	public override int FindFirstHighlight(FEShop shop, int index) {
		int index2 = -1;
		for (int i = 0; i < shop.items.Count; i++) {
			ShopItemBike shopItemBike = shop.items[i] as ShopItemBike;
			if (shopItemBike != null) {
				// A match on the current bike ends the search; a match on id 5 is kept only as a
				// fallback if no earlier one was found.
				if (TFBikeManager.Instance.CurrentBike != null && shopItemBike.definition.id == TFBikeManager.Instance.CurrentBike.id) {
					index2 = i;
					break;
				} else if (shopItemBike.definition.id == 5 && index2 < 0) {
					index2 = i;
				}
			}
		}
		if (index2 >= 0) {
			index = index2;
		}
		return index;
	}
	
	public ShopItem FindBike(int id) {
		foreach (Transform child in transform) {
			ShopItemBike item = child.GetComponent<ShopItemBike>();
			if (item && (item.definition.id == id)) {
				return item;
			}
		}
		return null;
	}
	
	public List<ShopItem> FindTierBikes(int tier) {
		List<ShopItem> list = new List<ShopItem>();
		foreach (Transform child in transform) {
			ShopItemBike item = child.GetComponent<ShopItemBike>();
			if (item && (item.definition.tier == tier)) {
				list.Add(item);
			}
		}
		return list;
	}
}

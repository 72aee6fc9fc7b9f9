/*
 * Overwrites coins and coins2 on the ShopItem of the same object at Awake, but only for Santa;
 * Eddie and Rider leave the prices untouched.
 */
using UnityEngine;

/** This just changes the coins */
public class ShopItemModifyPrice : MonoBehaviour {

	public enum Products {
		Eddie,
		Rider,
		Santa
	}

	public Products product;
	public int coins = 0;
	public int coins2 = 0;

	void Awake() {
		if (product == Products.Santa) {
			ShopItem item = GetComponent<ShopItem>();
			if (item != null) {
				item.coins = coins;
				item.coins2 = coins2;
			}
		}
	}

}

/*
 * Shortcut entries that open the in-app purchase shop for coins, the second currency or petrol.
 * The second-currency entry is visible only when that currency is enabled, and the petrol entry
 * only while fuel is not infinite.
 */
using UnityEngine;

public class ShopItemGoTo : ShopItem {
	
	public enum Locations {
		CoinStore,
		PetrolStore,
		Coin2Store
	}
	
	public Locations location = default(Locations);
	
	private void SelectedInShop(FEShop shop) {
		switch (location) {
		case Locations.CoinStore:
			FEShop.OpenIAPShop(IAPItem.Areas.Coins);
			break;
		case Locations.Coin2Store:
			FEShop.OpenIAPShop(IAPItem.Areas.Coins2);
			break;
		case Locations.PetrolStore:
			FEShop.OpenIAPShop(IAPItem.Areas.Petrol);
			break;
		}
	}
	
	public override bool ShouldBeVisible() {
		switch (location) {
		case Locations.CoinStore:
			return true;
		case Locations.Coin2Store:
			return FEInfoBar.Coins2Enabled();
		case Locations.PetrolStore:
			return !FEInfoBar.HasInfiniteFuel();
		}
		return true;
	}
}

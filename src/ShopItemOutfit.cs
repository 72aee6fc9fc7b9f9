/*
 * Shop entries for rider outfits. Unlock flags ("OutfitUnlock" plus the outfit number) and the
 * equipped outfit ("CurrentOutfit") are stored in TDPlayerPrefs. A static list of live entries
 * backs GetItem. The static bonus helpers scale a score or coin amount by a percentage chosen from
 * the equipped outfit and the current bike id.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopItemOutfit : ShopItem {
	
	public TFBikeSetup.RiderOutfit outfit = default(TFBikeSetup.RiderOutfit);
	
	private static List<ShopItemOutfit> allOutfits = new List<ShopItemOutfit>();
	
	public void onDestroy() {
		allOutfits.Remove(this);
	}
	
	private void OnDestroy() {
		// Unity calls the private OnDestroy, which forwards to the public onDestroy to unregister
		// the entry.
		onDestroy();
	}
	
	public void Awake() {
		allOutfits.Add(this);
		UpdateState();
		string prefix = "Desc_" + uniqueID;
		if (Language.Has(prefix + "Endless")) {
			description = Language.Get(prefix + "Endless");
		} else {
			description = Language.Get(prefix);
		}
		title = Language.Get("Title_" + uniqueID);
	}
	
	public void UpdateState() {
		// The equipped outfit gets an empty owned-button text, other unlocked outfits get
		// "ButtonUse", and locked ones get "ButtonBuy".
		if (outfit == CurrentOutfit()) {
			ownedButtonTextID = string.Empty;
		} else if (IsUnlocked()) {
			ownedButtonTextID = "ButtonUse";
		} else {
			purchaseButtonTextID = "ButtonBuy";
		}
	}
	
	public static TFBikeSetup.RiderOutfit CurrentOutfit() {
		return (TFBikeSetup.RiderOutfit) TDPlayerPrefs.GetInt("CurrentOutfit", 0);
	}
	
	public static bool IsUnlocked(TFBikeSetup.RiderOutfit outfit) {
		if (outfit == TFBikeSetup.RiderOutfit.normal) return true;
		// The normal outfit and whichever outfit is equipped count as unlocked even without a
		// stored flag.
		if (outfit == CurrentOutfit()) return true;
		return TDPlayerPrefs.GetInt("OutfitUnlock" + ((int) outfit).ToString(), 0) != 0;
	}
	
	public override bool IsUnlocked() {
		return IsUnlocked(outfit);
	}
	
	public override void Unlock() {
		if (!IsUnlocked()) {
			TFMetrics.LogEvent("BuyOutfit" + outfit, false);
			TDPlayerPrefs.SetInt("OutfitUnlock" + ((int) outfit).ToString(), 1);
			// Buying an outfit also equips it.
			TDPlayerPrefs.SetInt("CurrentOutfit", (int)outfit);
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
		if (outfit != CurrentOutfit()) {
			TFMetrics.LogEvent("SwapToOutfit" + outfit, false);
			TDPlayerPrefs.SetInt("CurrentOutfit", (int) outfit);
			UpdateAllOutfitItems();
			shop.ItemsUpdated();
		}
	}
	
	public void UpdateAllOutfitItems() {
		// Equipping one outfit changes the button text of its siblings, so every outfit entry
		// under the same parent is refreshed.
		ShopItemOutfit [] items = transform.parent.GetComponentsInChildren<ShopItemOutfit>();
		foreach (ShopItemOutfit item in items) {
			item.UpdateState();
		}
	}
	
	public static string UpdateScore(ref int score, out int bonus) {
		bonus = 0;
		// Requires a current bike; its id selects the bonus.
		int bikeID = TFBikeManager.Instance.CurrentBike.id;
		float percent = GetBonusPercent(CurrentOutfit(), bikeID);
		if (percent > 0) {
			// Example: score 1000 with the secondary outfit on bike 2 gives a percent of 0.1, so
			// the bonus is 100, the score becomes 1100, and the bonus label is returned; without a
			// bonus the score is unchanged and an empty string is returned.
			bonus = Mathf.RoundToInt(score * percent);
			score += bonus;
			return Language.Get("OutfitBonus");
		}
		return string.Empty;
	}

	public static int CoinBonus(int coins) {
		int bonus = 0;
		int bikeID = TFBikeManager.Instance.CurrentBike.id;
		float percent = GetBonusPercent(CurrentOutfit(), bikeID);
		if (percent > 0) {
			bonus = Mathf.RoundToInt(coins * percent);
		}
		return bonus;
	}
	
	public static float GetBonusPercent(TFBikeSetup.RiderOutfit outfit, int bikeID) {
		// Secondary gives 10% on bikes 0 to 3, premium gives 20% on bike 5 and bikes 7 to 9, and
		// any other pairing gives 0.
		switch (outfit) {
		case TFBikeSetup.RiderOutfit.secondary:
			if (bikeID >= 0 && bikeID <= 3) {
				return 0.1f;
			}
			break;
		case TFBikeSetup.RiderOutfit.premium:
			if (bikeID == 5 || (bikeID >= 7 && bikeID <= 9)) {
				return 0.2f;
			}
			break;
		}
		return 0.0f;
	}
	
	/// <summary>
	/// Returns the first live entry for that outfit, or null if none is registered.
	/// </summary>
	public static ShopItemOutfit GetItem(TFBikeSetup.RiderOutfit outfit) {
		for (int i = 0; i < allOutfits.Count; i++) {
			if (allOutfits[i].outfit == outfit) {
				return allOutfits[i];
			}
		}
		return null;
	}
}

using UnityEngine;

/// <summary>
/// Asks the player to confirm buying a shop item, then pays for it through FEInfoBar's spending
/// rules and unlocks it. The answer is passed on as bought or not.
/// </summary>
public class FEShopAreYouSure : UtilsMonoSceneSingleton<FEShopAreYouSure>
{
	ShopItem item;
	System.Action<bool> purchased;

	public void Ask(ShopItem item, System.Action<bool> purchased)
	{
		this.item = item;
		this.purchased = purchased;
		int cost = item.CurrentCost;
		int cost2 = item.CurrentCost2;
		// With both prices the message offers either.
		bool or = cost > 0 && cost2 > 0;
		string message = string.Format(item.GetConfirmMessage(or), item.GetConfirmText(), SpecialChars.MakeYellow(cost.ToString()), SpecialChars.MakeRed(cost2.ToString()));
		UtilsMonoSceneSingleton<FEQuestion>.Instance.Ask(message, Language.Get("Cancel"), Language.Get(item.purchaseButtonTextID), Answered, null, true, item.GetSuggestCharacter());
	}

	void Answered(int answer, object userData)
	{
		// Answer 2 is the buy button.
		bool bought = answer == 2 && Purchase(item);
		System.Action<bool> done = purchased;
		purchased = null;
		if (done != null)
		{
			done(bought);
		}
	}

	/// <summary>
	/// Pays in coins, or in the second currency when the item has no coin price or only that can
	/// be afforded; a shortfall is refused by FEInfoBar, which offers the coin store.
	/// </summary>
	public static bool Purchase(ShopItem item)
	{
		int cost = item.CurrentCost;
		int cost2 = item.CurrentCost2;
		FEInfoBar infoBar = UtilsMonoSceneSingleton<FEInfoBar>.Instance;
		bool useCoins2 = cost <= 0 || (cost2 > 0 && cost > infoBar.Coins && cost2 <= infoBar.Coins2);
		bool paid;
		if (useCoins2)
		{
			paid = infoBar.CanWeAfford2(cost2) && infoBar.SpendCoins2(cost2);
		}
		else
		{
			paid = infoBar.CanWeAfford(cost) && infoBar.SpendCoins(cost);
		}
		if (paid)
		{
			item.Unlock();
			// Bikes and parts log their purchase in Unlock; stunts are logged here.
			ShopItemStunt stunt = item as ShopItemStunt;
			if (stunt != null)
			{
				TFMetrics.PurchaseStunt(stunt.stunt, stunt.stuntStage);
			}
		}
		return paid;
	}
}

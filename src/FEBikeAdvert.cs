/*
 * Offers an upgrade from the player's current bike to a better bike listed in the upgrades table.
 * CanShow must run first, because it finds the target bike and stores it in upgradeBike. Setup and
 * ButtonPressed both read that field. Setup fills in the texts and picks a two-button or
 * three-button layout, which also decides which button objects mean "buy". ButtonPressed charges
 * the matching currency and buys the bike, or logs a refusal and closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class FEBikeAdvert : FELoadingAdvert
{
	public TDQStretch bikePicFrom;
	public TDQStretch bikePicTo;
	
	public BikeUpgrade[] upgrades;
	public CCText onlyCost;
	
	public UtilsMultiTransform threeButtons;
	public UtilsMultiTransform twoButtons;
	public CCText buy1a;
	public CCText buy1b;
	public CCText buy2b;	
	
	public CCText advertText;

	GameObject buyButton;
	GameObject buyButton2; 
	
	protected TFBikeDefinition upgradeBike;
	protected System.Action close;
	
	[System.Serializable]
	public class BikeUpgrade
	{
		public int idFrom;
		public int idTo;
	}
	
	/// <summary>
	/// Makes sure add is in makeVisibleAtInteract once and remove is absent, so calling Setup again
	/// does not add duplicates.
	/// </summary>
	private void InteractAddRemove(UtilsMultiTransform add, UtilsMultiTransform remove)
	{
		if (makeVisibleAtInteract.Contains(remove))
		{
			makeVisibleAtInteract.Remove(remove);
		}
		
		if(!makeVisibleAtInteract.Contains(add))
		{			
			makeVisibleAtInteract.Add(add);
		}
	}

	public override void Init ()
	{
	}

	public override void Setup()
	{		
		bool cost2possible = false;
		
		// With both prices set, the three-button layout is used: buyButton pays cost and
		// buyButton2 pays cost2. Otherwise only buy1a's button can buy, and it is mapped to
		// buyButton2, which pays cost2.
		if(upgradeBike.stats.cost > 0 && upgradeBike.stats.cost2 > 0)
		{
		
			cost2possible = true;
			
			buyButton = buy1b.transform.parent.gameObject;
			buyButton2 = buy2b.transform.parent.gameObject;
			
			buy1b.Text = SpecialChars.CoinSoup() + SpecialChars.MakeYellow(upgradeBike.stats.cost.ToString());
			buy2b.Text = SpecialChars.CoinSoup() + SpecialChars.MakeRed(upgradeBike.stats.cost2.ToString());

			InteractAddRemove(threeButtons, twoButtons);
		}
		else
		{
			buy1a.Text = string.Empty;
			buyButton = null;
			buyButton2 = buy1a.transform.parent.gameObject;
			
			InteractAddRemove(twoButtons, threeButtons);
		}
		
		advertText.Text = Language.Get("Advert_Bike_" + upgradeBike.tier);
		
		// onlyCost always shows cost2, whichever layout is active.
		onlyCost.Text = string.Format(Language.Get("Advert_Cost"), SpecialChars.CoinDyslexic(false)+upgradeBike.stats.cost2.ToString());
		
		bikePicFrom.Bitmap = UtilsMonoSceneSingleton<TFBikeManager>.Instance.CurrentBike.shopIcon;
		bikePicTo.Bitmap = upgradeBike.shopIcon;
	}

	public override bool CanShow ()
	{
		TFBikeDefinition bike = UtilsMonoSceneSingleton<TFBikeManager>.Instance.CurrentBike;
		if(bike != null)
		{
			for(int i = 0 ; i < upgrades.Length ; i++)
			{
				// The first entry whose idFrom matches and whose target is unowned with a cost2
				// decides the result. Entries whose target fails that check are skipped, and the
				// search goes on.
				if(upgrades[i].idFrom == bike.id)
				{
					upgradeBike = UtilsMonoSceneSingleton<TFBikeManager>.Instance.GetBikeByID(upgrades[i].idTo);
					if(upgradeBike != null && upgradeBike.IsOwned == false && upgradeBike.stats.cost2 > 0)
					{
						// Averages MaxLevelOwned over the current bike's parts; the advert shows
						// only when the average is below 2. For example, parts at levels 1, 2 and
						// 2 average 1.67, so it shows.
						float max = 0;
						foreach(TFBikeDefinition.BikePart part in bike.parts)
						{
							max += part.MaxLevelOwned(bike);
						}
						max/= bike.parts.Length;
						return max < 2;
					}
				}
			}
		}
		return false;
	}
	
	public override void ButtonPressed(GameObject button, System.Action close)
	{
		this.close = close;
		if(button == buyButton)
		{
			// Both the affordability check and the spend must succeed before DoBuy runs; otherwise
			// the dialog stays open.
			if(UtilsMonoSceneSingleton<FEInfoBar>.Instance.CanWeAfford(upgradeBike.stats.cost, "NC"))
			{
				if(UtilsMonoSceneSingleton<FEInfoBar>.Instance.SpendCoins(upgradeBike.stats.cost))
				{
					DoBuy();
				}
			}
		}
		else if(button == buyButton2)
		{
			if(UtilsMonoSceneSingleton<FEInfoBar>.Instance.CanWeAfford2(upgradeBike.stats.cost2, "NK"))
			{
				if(UtilsMonoSceneSingleton<FEInfoBar>.Instance.SpendCoins2(upgradeBike.stats.cost2))
				{
					DoBuy();
				}
			}
		}
		else
		{
			// Any other button counts as a refusal. It is logged with value 0, while DoBuy logs
			// the same event name with 1.
			TFMetrics.LogEvent("BikeAdvert" + upgradeBike.id.ToString(), false, "Purchase", 0);
			close();
		}
	}
	
	private void DoBuy()
	{
		TFMetrics.LogEvent("BikeAdvert" + upgradeBike.id.ToString(), false, "Purchase", 1);

		UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayFESound("BuyBikeRev", 1,1);
		FESpecialOffer.PurchaseMade(false);
		
		// Metrics
		TFMetrics.PurchaseBike(upgradeBike.id);
		
		// The bike is marked owned only after the coins have been spent.
		upgradeBike.IsOwned = true;
		UtilsMonoSceneSingleton<FEInfoBar>.Instance.FillTanks();
		close();
	}
}

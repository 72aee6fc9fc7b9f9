/*
 * Petrol variant of the IAP advert that shows only when petrol is zero or less and the base item
 * is available. It adds a second buy button for the petrol pack with the fewest items. Its ignore
 * button opens the petrol IAP shop instead of closing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FEIAPAdvertPetrol : FEIAPAdvert {
	public CCText button2Cost;
	public CCText button2Desc;
	public GameObject buy2Button;
	public GameObject ignoreButton;

	IAPItem extraItem;	

	public override void Init() {
		base.Init();
	}

	/// <summary>
	/// Keeps the pack with the smallest NumItems; with packs of 10, 25 and 5 it picks 5, and ties
	/// keep the earlier pack. Once extraItem is set, no further lookup runs.
	/// </summary>
	public void LookForExtraIPA() {
		if( extraItem == null && UtilsMonoSceneSingleton<IAPItems>.Exists() ) {
			List<IAPItem> infiniteFuelItems = UtilsMonoSceneSingleton<IAPItems>.Instance.GetItems( IAPItem.Items.Petrol, 0 );
			extraItem = null;
			int lowestItems = int.MaxValue;
			foreach( IAPItem item in infiniteFuelItems ) {
				if( item.NumItems < lowestItems ) {
					extraItem = item;
					lowestItems = item.NumItems;
				}
			}
		}		
	}
	
	public override void Setup() {
        base.Setup();

        buy2Button.SetActive( extraItem != null );
		if( extraItem != null ) {
			button2Cost.Text = extraItem.price;
			button2Desc.Text = string.Format( Language.Get("AdvertNumFuel"),extraItem.NumItems );
		}
	}	
	
	public override bool CanShow() {
		// The lookup runs before the check, so Setup finds extraItem already resolved.
		LookForExtraIPA();
		return FEInfoBar.GetPetrol() <= 0 && base.CanShow();
	}
	
	public override void ButtonPressed( GameObject button, Action close ) {
		if( ignoreButton != null && button == ignoreButton ) {
			this.close = close;
			// When the shop closes, ShopClosed logs a declined purchase and closes the advert.
			FEShop.onIAPClosed = ShopClosed;
			FEShop.OpenIAPShop(IAPItem.Areas.Petrol);
		} else if( button == buy2Button ) {
            this.close = close;
			UtilsMonoSceneSingleton<FEQuestion>.Instance.Ask( Language.Get("Purchasing"), string.Empty, null, null );
			// Shares the base PurchaseComplete, so the metric logs the purchased pack's own item
			// type.
			extraItem.Purchase( PurchaseComplete );
		}
		else {
            base.ButtonPressed( button, close );
		}
	}
	
	private void ShopClosed() {
		TFMetrics.LogEvent( "IAPAdvert" + item.Item.ToString(), false, "Purchase", 0 );
		close();
	}
}

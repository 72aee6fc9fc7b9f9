/*
 * Loading-screen advert that offers one in-app purchase item. CanShow looks up and caches the
 * first matching item and shows only when it exists and is not owned; Setup writes its price into
 * both labels. The buy button opens a purchasing question and starts the purchase.
 * PurchaseComplete closes the question and then either closes the advert or shows the error
 * message. Any other button logs a declined purchase and closes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FEIAPAdvert : FELoadingAdvert {
	public IAPItem.Items type = IAPItem.Items.InfiniteFuel;
	public int numItems;
	
	public CCText onlyCost;
	public CCText buttonCost;
	
	public GameObject buyButton;

	protected List<IAPItem> items;
	protected IAPItem item;
	/// <summary>
	/// Close callback stored when buying and invoked only after the purchasing question has closed.
	/// </summary>
	protected Action close;

	public override void Init() {
	
	}
		
	public override void Setup() {	
		if( item != null ) {
			// Setup expects CanShow to have set item first.
			onlyCost.Text = string.Format( Language.Get("Advert_Cost"), item.price );
		}
		buttonCost.Text = item.price;
	}	

	public override bool CanShow() {
		if( item == null && UtilsMonoSceneSingleton<IAPItems>.Exists() ) {
			items = UtilsMonoSceneSingleton<IAPItems>.Instance.GetItems( type, numItems );
			// With no matches, item stays null, so a later CanShow call retries the lookup.
			if( items.Count > 0 ) {
				item = items[0];
			}
		}
		return item != null && !item.Owned;
	}
	
	public override void ButtonPressed( GameObject button, Action close ) {
		if( button == buyButton ) {
			this.close = close;
			UtilsMonoSceneSingleton<FEQuestion>.Instance.Ask( Language.Get("Purchasing"), string.Empty, null, null );
			item.Purchase( PurchaseComplete );
		}
		else {
			// The final value is 0 for a declined or failed purchase and 1 for a success.
			TFMetrics.LogEvent( "IAPAdvert" + item.Item.ToString(), false, "Purchase", 0 );
			close();
		}
	}
	
	public void PurchaseComplete( bool success, string message, IAPItem item ) {
		if( success ) {
			UtilsMonoSceneSingleton<FEQuestion>.Instance.Close( PurchasingClosed, null );
			TFMetrics.LogEvent( "IAPAdvert" + item.Item.ToString(), false, "Purchase", 1 );
		}
		else {
			UtilsMonoSceneSingleton<FEQuestion>.Instance.Close( ShowError, message );
			TFMetrics.LogEvent( "IAPAdvert" + item.Item.ToString(), false, "Purchase", 0 );
		}
	}
	
	private void ShowError( int answer, System.Object userData ) {
		// The failure message reaches here as userData through the question's Close.
		UtilsMonoSceneSingleton<FEQuestion>.Instance.Ask( userData as string, Language.Get("ButtonOk"), null, null, null, true, FEQuestion.Characters.None );
	}
	
	private void PurchasingClosed( int answer, System.Object userData ) {
		close();
	}
}

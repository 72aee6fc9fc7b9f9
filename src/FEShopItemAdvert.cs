using UnityEngine;

/// <summary>
/// Offers a locked shop item for one or two currencies. Setup chooses the button layout from the
/// item's costs and records which button buys with which currency. ButtonPressed charges the
/// matching currency and unlocks the item, or logs a decline and closes. Setup and ButtonPressed
/// both read item, so it must be set first; CanShow is false while item is null or already
/// unlocked.
/// </summary>
public class FEShopItemAdvert : FELoadingAdvert
{
    public CCText onlyCost;
    public UtilsMultiTransform threeButtons;
    public UtilsMultiTransform twoButtons;
    public CCText buy1a;
    public CCText buy1b;
    public CCText buy2b;
    GameObject buyButton;
    GameObject buyButton2;

    protected ShopItem item;
    protected System.Action close;

    /// <summary>
    /// Swaps which layout makeVisibleAtInteract holds, never adding either one twice.
    /// </summary>
    void InteractAddRemove(UtilsMultiTransform add, UtilsMultiTransform remove)
    {
        if(makeVisibleAtInteract.Contains(remove))
        {
            makeVisibleAtInteract.Remove(remove);
        }
        if(!makeVisibleAtInteract.Contains(add))
        {
            makeVisibleAtInteract.Add(add);
        }
    }

    public override void Init()
    {
    }
    
    public override void Setup()
    {
        FEInfoBar.Instance.Visible = true;
        bool buildTwo = false;
        // When both costs are positive, the layout has one button per currency. Otherwise only the
        // second-currency button is wired and buyButton stays null.
        if(item.CurrentCost > 0 && item.CurrentCost2 > 0)
        {
            buildTwo = true;
            buyButton = buy1b.transform.parent.gameObject;
            buyButton2 = buy2b.transform.parent.gameObject;
            buy1b.Text = SpecialChars.CoinSoup() + SpecialChars.MakeYellow(item.CurrentCost.ToString());
            buy2b.Text = SpecialChars.CoinSoup()+SpecialChars.MakeRed(item.CurrentCost2.ToString());
            InteractAddRemove(threeButtons, twoButtons);
        }
        else
        {
            buy1a.Text = string.Empty;
            buyButton = null;
            buyButton2 = buy1a.transform.parent.gameObject;
            InteractAddRemove(twoButtons, threeButtons);
        }

        // The cost line always shows CurrentCost2, whichever layout was chosen.
        onlyCost.Text = string.Format(Language.Get("Advert_Cost"),SpecialChars.CoinDyslexic(false)+item.CurrentCost2);
    }

    public override bool CanShow()
    {
        return item != null && !item.IsUnlocked();
    }

    public override void ButtonPressed(GameObject button, System.Action close)
    {
        this.close = close;
        if(button == buyButton)
        {
            // SpendCoins runs only after CanWeAfford passes. If either fails, nothing happens and
            // the advert stays open.
            if(FEInfoBar.Instance.CanWeAfford(item.CurrentCost, "NC") && FEInfoBar.Instance.SpendCoins(item.CurrentCost))
            {
                DoBuy();
            }
        }
        else if(button == buyButton2)
        {
            if(FEInfoBar.Instance.CanWeAfford2(item.CurrentCost2, "NK") && FEInfoBar.Instance.SpendCoins2(item.CurrentCost2))
            {
                DoBuy();
            }
        }
        else
        {       
            // Any other button counts as a decline, logged with value 0 against DoBuy's 1.
            TFMetrics.LogEvent("SIAdvert"+item.uniqueID, false, "Purchase", 0.0);
            close();
			return;
        }
    }

    void DoBuy()
    {
        TFMetrics.LogEvent("SIAdvert"+item.uniqueID, false, "Purchase", 1.0);
        FESpecialOffer.PurchaseMade(false);
        item.Unlock();
        close();
    }
}

/*
 * Advert for a locked rider outfit that boosts the current bike; CanShow picks the outfit and
 * Setup draws it.
 */
using UnityEngine;

public class FEOutfitAdvert : FEShopItemAdvert
{
    public TDQStretch outfitPic;
    public CCText advertText;

    protected TFBikeSetup.RiderOutfit suggestedOutfit;
    protected ShopItemOutfit outfitItem;

    public override void Setup()
    {
        base.Setup();
        // The key uses the outfit's enum value, so value 3 gives Desc_Outfit3Endless. Only CanShow
        // assigns outfitItem here, so CanShow must have succeeded first.
        string outfitDesc = "Desc_Outfit" + ((int)outfitItem.outfit).ToString() + "Endless";
        advertText.Text = "+ " + Language.Get(outfitDesc);
        outfitPic.Bitmap = outfitItem.bitmap;
    }

    public override bool CanShow()
    {
        // Checks outfits from premium up to max in enum order and suggests the first locked one
        // with a positive bonus for the current bike.
        for (int i = (int)TFBikeSetup.RiderOutfit.premium; i < (int)TFBikeSetup.RiderOutfit.max; i++)
        {
            TFBikeSetup.RiderOutfit outfit = (TFBikeSetup.RiderOutfit)i;
            Debug.Log(outfit + "=" + ShopItemOutfit.IsUnlocked(outfit));
            if (!ShopItemOutfit.IsUnlocked(outfit))
            {
                TFBikeDefinition bike = UtilsMonoSceneSingleton<TFBikeManager>.Instance.CurrentBike;
                
                float percent = ShopItemOutfit.GetBonusPercent(outfit, bike.id);
                Debug.Log(outfit+" percent="+percent);

                // The first locked outfit with a positive bonus ends the search. If GetItem
                // returns null for it, false is returned without trying later outfits.
                if (percent > 0)
                {
                    item = outfitItem = ShopItemOutfit.GetItem(outfit);
                    Debug.Log(outfit+" item="+outfitItem);

                    return item != null;
                }
            }
        }
        // Cleared when no outfit qualifies.
        item = null;
        return false;
    }
}

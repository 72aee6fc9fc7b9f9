using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// This script provides the different conditions for a bike when attempting to start a race.
/// Do we have the required bike? If not what should happen?  Prompt for missing parts for the bike? etc.
/// </summary>
public class TFLevelConditionBike : TFLevelConditionBase
{
    /// <summary>
    /// Simple struct for describing a Bike Part with a level a player needs to get that part up too.
    /// </summary>
    [Serializable]
    public class BikePartLevel
    {
        public TFBikeDefinition.BikePart.Parts part;
        public int level;
        public int bikeID;
    }

    public int bikeTier; // Required bike tier
    public int upsellBikeID; // The ID of the bike to upsell
    public BikePartLevel[] minimumConditions; // Minimum part levels that need to be fitted

    private ShopItemBike bikeItem = null; // Used for sound initiated for bike upsell 

    public bool betterBikeAllowed = true; // Determines if a better bike is acceptable
    public bool betterStatsAllowed = true; //  Determinds if better part stats are acceptable
    public string switchBikeMessageID = string.Empty; // ID of messages for switch currently owned bike
    public string buyBikeMessageID = string.Empty; // Error message ID for missing bike
    public string buyPartMessageID = string.Empty; // Error message ID for missing part
    public string upsellBikeMessageID = string.Empty; // if non-empty, the ID of the bike upsell message
    public string switchPartMessageID = string.Empty; // ID of messages for switch currently owned part
    public string cantAffordMessageID = string.Empty; // if non-null, the ID of the message to display if you can't buy this item
    public string specialOfferID = string.Empty; // if non-empty, also want to check if we have a special offer button

    private bool CantAfford(ShopItem item)
    {
        if (cantAffordMessageID != null && cantAffordMessageID.Length > 0)
        {
            UtilsMonoSceneSingleton<FEQuestion>.Instance.Ask(Language.Get(cantAffordMessageID), Language.Get("Ok"), string.Empty, new FEQuestion.QuestionCallBack(OpenCoinShop), item, true, FEQuestion.Characters.Coach);
            return false;
        }
        return true;
    }

    private void OpenCoinShop(int answer, object userData)
    {
        UtilsMonoSceneSingleton<FEInfoBar>.Instance.ConsiderShowingPreSponsorAdvert("SponsorPreOfferWall", Advertising.AdvertTypes.OfferWall);
    }

    /// <summary>
    /// Returns null when the level may start, otherwise shop data describing what is needed. When
    /// openData is null the data is built here and the player is also asked a question; data passed
    /// in is filled in and returned without asking.
    /// </summary>
    protected override FEShop.OpenShopData CheckCanStartLevel(UIUser user, FEShop.OpenShopData openData)
    {
        FEQuestion.Characters obsessedChar = FEQuestion.Characters.Mechanic;

        bool selfCreated = false;
        if (openData == null)
        {
            selfCreated = true;
            openData = new FEShop.OpenShopData();
        }

        string statusMessage = string.Empty;
        TFBikeDefinition bikeDef = null;
        openData.root = FEShop.ShopAreas.Bikes;
        openData.bike = bikeDef;
        openData.user = user;
        openData.orThisEnabled = false;
        // Fails when the current bike is below the tier, or above it when a better bike is not
        // allowed.
        if (UtilsMonoSceneSingleton<TFBikeManager>.Instance.CurrentBike.tier < bikeTier || (!betterBikeAllowed && UtilsMonoSceneSingleton<TFBikeManager>.Instance.CurrentBike.tier > bikeTier))
        {
            // What is the missing bike
            openData.needed = new List<ShopItem>();
            List<ShopItem> items = FEShop.GetTierBikes(bikeTier);
            // The "or this" choice is offered only when the tier has more than one bike.
            openData.orThisEnabled = (items.Count > 1);
            foreach (ShopItem item in items)
            {
                ShopItemBike itemObj = item as ShopItemBike;
                // The first bike is the default, but an owned bike later in the list replaces it,
                // so with several owned bikes the last one is shown.
                if (bikeDef == null || itemObj.definition.IsOwned)
                {
                    bikeDef = itemObj.definition;
                    openData.bike = bikeDef;
                }
                openData.needed.Add(item);
            }
            openData.neededCallback = new FEShop.NeededPurchasedDelegate(UtilsMonoSceneSingleton<FELevelSelectMapScreen>.Instance.ContinueToLevel);
            openData.neededUserData = user;
            string getMessage;
            // An owned bike only needs switching; a missing one needs buying, so the can't-afford
            // handler is attached only in that case.
            if (bikeDef.IsOwned)
            {
                getMessage = switchBikeMessageID;
            }
            else
            {
                getMessage = buyBikeMessageID;
                openData.cantAfford = new FEShop.OpenShopData.CantAffordNeededItemDelegate(CantAfford);
            }

            statusMessage = string.Format(Language.Get(getMessage), bikeDef.Name);
            // Whatever Security has to say ;-)
            if (getMessage.StartsWith("Security"))
            {
                obsessedChar = FEQuestion.Characters.Bouncer;
            }
        }
        else if (UtilsMonoSceneSingleton<TFBikeManager>.Instance.CurrentBike.tier == bikeTier)
        {
            // What parts do we have the wrong level for??
            bikeDef = UtilsMonoSceneSingleton<TFBikeManager>.Instance.CurrentBike;
            openData.bike = bikeDef;
            TFBikeDefinition.BikePart missingPart = null;
            int missingLevel = 0;
            TFBikeDefinition.BikePart selfPart = null;
            int selfLevel = 0;
            List<FEShop.OpenShopPart> allParts = new List<FEShop.OpenShopPart>();
            List<FEShop.OpenShopPart> missingParts = new List<FEShop.OpenShopPart>();
            if (minimumConditions != null)
            {
                foreach (BikePartLevel part in minimumConditions)
                {
                    // A negative bikeID applies the condition to every bike; otherwise only to the
                    // matching bike.
                    if (part.bikeID < 0 || part.bikeID == bikeDef.id)
                    {
                        TFBikeDefinition.BikePart shopPart = UtilsMonoSceneSingleton<TFBikeManager>.Instance.CurrentBike.GetPartByID(part.part);
                        int fittedLevel = shopPart.FittedLevel(UtilsMonoSceneSingleton<TFBikeManager>.Instance.CurrentBike);
                        int ownedLevel = shopPart.MaxLevelOwned(UtilsMonoSceneSingleton<TFBikeManager>.Instance.CurrentBike);
                        FEShop.OpenShopPart needed = new FEShop.OpenShopPart();
                        needed.part = shopPart;
                        needed.level = part.level;
                        needed.betterAllowed = betterStatsAllowed;
                        // A part passes at the exact level, or above it when better stats are
                        // allowed.
                        if (fittedLevel == part.level || (betterStatsAllowed && fittedLevel > part.level))
                        {
                            allParts.Add(needed);
                        }
                        else
                        {
                            if (ownedLevel >= part.level)
                            {
                                // Only the first part of each kind is kept for the status message;
                                // every failing part still goes into missingParts.
                                if (selfPart == null)
                                {
                                    selfPart = shopPart;
                                    selfLevel = part.level;
                                }
                            }
                            else if (missingPart == null)
                            {
                                missingPart = shopPart;
                                missingLevel = part.level;
                            }
                            missingParts.Add(needed);
                        }
                    }
                }
            }
            // Parts that already pass are appended after the failing ones so the shop shows the
            // full list, failing ones first.
            if (missingParts.Count > 0)
            {
                foreach (FEShop.OpenShopPart part in allParts)
                {
                    missingParts.Add(part);
                }
                openData.parts = missingParts;
                // A part that must be bought takes priority in the message over one that only
                // needs switching.
                if (missingPart != null)
                {
                    string name = Language.Get("Part_ID" + missingPart.id);
                    string level = string.Format(Language.Get("PartLevel"), missingLevel);
                    statusMessage = string.Format(Language.Get(buyPartMessageID), SpecialChars.MakeRed(name), level);
                }
                else if (selfPart != null)
                {
                    string name = Language.Get("Part_ID" + selfPart.id);
                    string level = string.Format(Language.Get("PartLevel"), selfLevel);
                    statusMessage = string.Format(Language.Get(switchPartMessageID), SpecialChars.MakeRed(name), level);
                }
            }
        }
		
        // An empty status message means every condition passed.
        if (statusMessage.Length > 0)
        {
            if (selfCreated)
            {
                if (upsellBikeMessageID.Length > 0)
                {
                    // If we have a bike up-sell opportunity, this is like a level master to tell us that in
                    // addition to all the other stuff needed, its probably worth upselling to a better bike ...
                    UtilsMonoSceneSingleton<FEQuestion>.Instance.Ask(statusMessage, Language.Get("ButtonOk"), string.Empty, new FEQuestion.QuestionCallBack(this.ShowUpsell), openData, true, obsessedChar);
                }
                else
                {
                    // Otherwise its a bike or part or collection of parts we need to buy, so take them into the shop ...
                    UtilsMonoSceneSingleton<FEQuestion>.Instance.Ask(statusMessage, Language.Get("Cancel"), Language.Get("Mechanic_Go_To_Shop"), new FEQuestion.QuestionCallBack(FEShop.GoToShop), openData, true, obsessedChar);
                }
            }
            return openData;
        }
        return null;
    }

    private void ShowUpsell(int answer, object userData)
    {
        TFBikeDefinition bikeDef = UtilsMonoSceneSingleton<TFBikeManager>.Instance.GetBikeByID(upsellBikeID);
        string upsellBikeName = bikeDef.Name;
        // Kept in a field so Update can drive its engine sound until the question is answered.
        bikeItem = FEShop.GetBike(upsellBikeID) as ShopItemBike;

        bikeItem.PlayItemSound();
        UtilsMonoSceneSingleton<FEQuestion>.Instance.Ask(Language.Get(upsellBikeMessageID), Language.Get("Cancel"), Language.Get("ButtonUpgrade"), upsellBikeName, new FEQuestion.QuestionCallBack(AnswerUpsell), userData, true, FEQuestion.Characters.Custom, false, bikeItem.bitmap);
    }

    /// <summary>
    /// Keep updating the bike engine sound as necessary.
    /// </summary>
    private void Update()
    {
        if (bikeItem != null)
        {
            bikeItem.UpdateEngineSound();
        }
    }

    /// <summary>
    /// Answer 2 is the Cancel button and 3 is Upgrade; any other answer only stops the sound.
    /// </summary>
    private void AnswerUpsell(int answer, object userData)
    {
        if (bikeItem != null)
        {
            bikeItem.StopItemSound();
            bikeItem = null;
        }
        
        switch (answer)
        {
            case 2: // Cancel
                FEShop.GoToShop(2, userData); // "Buy new bike" portal - will be empty parts list
                break;
            case 3: // Upgrade
                FEShop.OpenShopData openData = userData as FEShop.OpenShopData;
                // Clears the part list so the shop opens on the upsell bike alone instead of the
                // missing parts.
                openData.parts = null;
                openData.root = FEShop.ShopAreas.Bikes;
                openData.bike = UtilsMonoSceneSingleton<TFBikeManager>.Instance.GetBikeByID(upsellBikeID);
                openData.orThisEnabled = false;
                openData.needed = new List<ShopItem>();
                openData.needed.Add(FEShop.GetBike(upsellBikeID));
                FEShop.GoToShop(2, openData); // "Buy new bike" portal with preview pointing at this bike
                break;
        }
    }
}

using System;
using System.Globalization;
using UnityEngine;
using static TestScene;

// The front end's shop, the start check that leads to it, daily reward, stadium entry from the
// map, upsell and the level map groups, with the rules they rest on.
[Collection("Engine")]
public class ShopTests
{
	readonly UIUser user;

	public ShopTests()
	{
		Fresh("fe");
		user = Dialogs();
	}

	static T Item<T>(Component parent, string id, int coins) where T : ShopItem
	{
		GameObject go = Child(parent.gameObject, id);
		go.SetActive(false);
		T item = go.AddComponent<T>();
		item.uniqueID = id;
		item.coins = coins;
		return item;
	}

	// The shop screen: home > bikes, stunts (a rotation), outfits, and the store area; the list of
	// an area's items at the world origin.
	static FEShop Shop()
	{
		GameObject screen = new GameObject("Shop");
		screen.SetActive(false);
		FEShop shop = screen.AddComponent<FEShop>();
		Fill(shop, "pages");
		shop.pages.gameObject.AddComponent<BoxCollider>().size = new Vector3(400, 400, 1);
		shop.homeArea = Child<ShopItem>(screen, "Home");
		shop.bikesArea = Child<ShopItemBikesArea>(shop.homeArea.gameObject, "Bikes");
		shop.stuntsArea = Child<ShopItem>(shop.homeArea.gameObject, "Stunts");
		ShopItemStunt rotation = Item<ShopItemStunt>(shop.stuntsArea, "Stunt_Backflip", 200);
		rotation.stunt = TFStunts.Stunts.max;
		rotation.rotation = TFBikeRotation.RotationType.backward;
		ShopItem outfits = Child<ShopItem>(shop.homeArea.gameObject, "Outfits");
		Item<ShopItemOutfit>(outfits, "Outfit1", 400).outfit = TFBikeSetup.RiderOutfit.secondary;
		shop.iapArea = Child<ShopItem>(screen, "Store");
		foreach (ShopItem item in screen.GetComponentsInChildren<ShopItem>(true))
		{
			item.gameObject.SetActive(true);
		}
		screen.SetActive(true);
		return shop;
	}

	// The list is dragged (a page is 100 pixels up) to the item's page.
	static void DragTo(FEShop shop, ShopItem item)
	{
		Touch(0, 0);
		Touch(0, 100 * (shop.items.IndexOf(item) - shop.pages.curPage));
		Lift();
		EngineLoop.Step(30);
	}

	void Buy(FEShop shop, ShopItem item)
	{
		DragTo(shop, item);
		shop.SendMessage("OnBuy", user);
		Answer(2);
	}

	static void Open(FEShop.ShopAreas area)
	{
		FEShop.OpenShopData data = new FEShop.OpenShopData();
		data.root = area;
		FEShop.GoToShop(data);
		EngineLoop.Step(30);
	}

	// With coins, a bike, a level of its engine, a rotation stunt and an outfit are bought in
	// the shop, each dragged to in its area's list; each is paid for and unlocked, the bike becomes
	// the current one and the part is fitted.
	[Fact]
	public void ShopBuysABikeAPartAStuntAndAnOutfitWithCoins()
	{
		TouchInput();
		TFBikeDefinition bike = Bike(1, 1, false);
		FEShop shop = Shop();
		FEInfoBar.AwardCoins(2000);
		int coins = Bar.Coins;

		Open(FEShop.ShopAreas.Bikes);
		ShopItem bikeItem = FEShop.GetBike(1);
		Buy(shop, bikeItem);
		Assert.True(bike.IsOwned);
		Assert.Same(bike, UtilsMonoSceneSingleton<TFBikeManager>.Instance.CurrentBike);
		Assert.Equal(coins - 500, Bar.Coins);

		// Choosing the current bike again opens its upgrades.
		shop.SendMessage("OnBuy", user);
		ShopItemBikePart engine = FEShop.GetBike(1).GetComponentsInChildren<ShopItemBikePart>()[0];
		Assert.Equal(2, engine.showLevel);
		Buy(shop, engine);
		Assert.Equal(2, bike.parts[0].FittedLevel(bike));
		Assert.Equal(coins - 800, Bar.Coins);

		Open(FEShop.ShopAreas.Stunts);
		Buy(shop, shop.items[0]);
		Assert.True(TFStunts.IsRotationUnlocked(TFBikeRotation.RotationType.backward));

		Open(FEShop.ShopAreas.Home);
		DragTo(shop, shop.items.Find(i => i.name == "Outfits"));
		shop.SendMessage("OnBuy", user);
		ShopItemOutfit outfit = shop.currentItem as ShopItemOutfit;
		Buy(shop, outfit);
		Assert.Equal(TFBikeSetup.RiderOutfit.secondary, ShopItemOutfit.CurrentOutfit());
		Assert.Equal(coins - 1400, Bar.Coins);
		NoErrors();
	}

	// The shop as opened for a level that needs something: its data names what is needed.
	static TFLevelConditionBike NeedTier2Bike(TFLevelArea area)
	{
		TFLevelConditionBike condition = LevelOf(area, 1).gameObject.AddComponent<TFLevelConditionBike>();
		condition.bikeTier = 2;
		condition.buyBikeMessageID = "NeedBike";
		condition.switchBikeMessageID = "SwitchBike";
		return condition;
	}

	// A tier-1 level that needs the given parts at level 2.
	static TFLevelConditionBike NeedLevel2Parts(TFLevelArea area, params TFBikeDefinition.BikePart.Parts[] parts)
	{
		TFLevelConditionBike condition = LevelOf(area, 1).gameObject.AddComponent<TFLevelConditionBike>();
		condition.bikeTier = 1;
		condition.buyPartMessageID = "NeedPart";
		condition.minimumConditions = Array.ConvertAll(parts, p => new TFLevelConditionBike.BikePartLevel { part = p, level = 2, bikeID = -1 });
		return condition;
	}

	// A group picked on the map zooms in on it and shows an icon per level; an open level's icon
	// makes that level current and saves it as current and in progress (current again when the
	// manager starts anew), a locked one does not start, and the map remembers the group and zoom.
	[Fact]
	public void MapGroupShowsItsLevelsAndStartsAnOpenOne()
	{
		TFLevelArea area = Area(1, TFLevelManager.AreaType.group1, 50, 60, 70);
		LevelOf(area, 1).SetUnlocked(true);
		LevelOf(area, 2).SetUnlocked(true);
		LevelOf(area, 2).ClearNewlyUnlocked();
		LevelOf(area, 1).ClearNewlyUnlocked();
		Ride(Bike(0, 1, true));
		FELevelSelectMapScreen screen = Map(1, TFLevelManager.AreaType.group1);
		UtilsHistory.Instance.GoTo("LevelSelectMap");
		EngineLoop.Step(30);
		FEMapGroup group = screen.GetComponentInChildren<FEMapGroup>();
		Assert.Equal(1, TDPlayerPrefs.GetInt("MapSeries", 0));   // entering recalls the group shown last (S1 group1 at first)

		group.SendMessage("OnRelease", user);
		EngineLoop.Step(30);
		FELevelGroup levels = UtilsMonoSceneSingleton<FELevelGroup>.Instance;
		Assert.Same(group, levels.currentGroup);
		Assert.True(screen.scrollMap.CurrentZoomInState);
		FELevelIcon[] icons = levels.GetComponentsInChildren<FELevelIcon>();
		Assert.Equal(3, icons.Length);
		Assert.Equal(1, TDPlayerPrefs.GetInt("MapSeries"));
		Assert.Equal((int)TFLevelManager.AreaType.group1, TDPlayerPrefs.GetInt("MapArea"));
		Assert.Equal(1, TDPlayerPrefs.GetInt("MapZoom"));

		icons[2].SendMessage("OnRelease", user);
		Assert.Equal(string.Empty, TDPlayerPrefs.GetString("LevelInProgress"));
		icons[1].SendMessage("OnRelease", user);
		Assert.Equal("S1group1L2", TDPlayerPrefs.GetString("LevelInProgress"));
		Assert.Equal("S1group1L2", TDPlayerPrefs.GetString("CurrentLevel"));
		Assert.Same(LevelOf(area, 2), Levels.CurrentLevel);
		Assert.Equal(TFLevelManager.AreaType.group1, Levels.CurrentArea);

		screen.scrollMap.ZoomOut();
		EngineLoop.Step(1);
		Assert.False(icons[0].gameObject.activeSelf);
		UnityEngine.Object.DestroyImmediate(Levels.gameObject);
		Assert.Same(LevelOf(area, 2), Levels.CurrentLevel);
	}

	// The map is entered after the device's region changed from en-US to de-DE: the date of the
	// last entry, saved in the old format, is still read.
	[Fact]
	public void MapEntry_AfterARegionChange_ReadsTheLastEntryDate()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		try
		{
			TDPlayerPrefs.SetString("DateLastBackToMapToday", "11/30/2026 7:00:00 PM");
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			Area(1, TFLevelManager.AreaType.group1, 50);
			Map(1, TFLevelManager.AreaType.group1);
			UtilsHistory.Instance.GoTo("LevelSelectMap");
			EngineLoop.Step(30);
			Assert.DoesNotContain(Errors, e => e.StartsWith("FormatException"));
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
	}

	// A group whose first level is shut is not zoomed into.
	[Fact]
	public void LockedMapGroup_IsNotZoomedInto()
	{
		Area(1, TFLevelManager.AreaType.group2, 50, 60);
		FELevelSelectMapScreen screen = Map(1, TFLevelManager.AreaType.group2);

		screen.GetComponentInChildren<FEMapGroup>().SendMessage("OnRelease", user);
		EngineLoop.Step(30);
		Assert.Null(UtilsMonoSceneSingleton<FELevelGroup>.Instance.currentGroup);
		Assert.False(screen.scrollMap.CurrentZoomInState);
	}

	// The map camera stays within the bounds of the groups.
	[Fact]
	public void ScrollMap_StaysWithinTheGroupBounds()
	{
		FEScrollMap map = new GameObject("ScrollMap").AddComponent<FEScrollMap>();
		map.minX = 0;
		map.maxX = 10;
		map.minY = -5;
		map.maxY = 5;
		map.Position = new Vector3(30, -20, -10);
		Assert.Equal(new Vector3(10, -5, -10), map.Position);
		map.Position = new Vector3(4, 2, -10);
		Assert.Equal(new Vector3(4, 2, -10), map.Position);

		map.ZoomIn(true);
		Assert.Equal(map.zoomedInSize, map.GetComponent<Camera>().orthographicSize);
		map.ZoomOut();
		EngineLoop.Step(30);
		Assert.Equal(map.zoomedOutSize, map.GetComponent<Camera>().orthographicSize);
	}

	// The stadium group on the map starts the arena level, whose custom jump is set up on the
	// stadium overlay: two more busses and a pane of glass (one only: seven busses a pane), then
	// play builds the jump.
	[Fact]
	public void StadiumOnTheMap_OpensTheCustomJumpScreen()
	{
		TFLevelArea arena = Area(5, TFLevelManager.AreaType.arena, 50);
		arena.seriesTargets = new[] { 1000, 2000, 3000 };
		arena.seriesRewards = new[] { 100, 200, 300 };
		LevelOf(arena, 1).SetUnlocked(true);
		LevelOf(arena, 1).gameObject.AddComponent<TFLevelConfigurable>();
		TFFillGapWithObjects fill = LevelOf(arena, 1).gameObject.AddComponent<TFFillGapWithObjects>();
		fill.objectPrefab = new System.Collections.Generic.List<GameObject> { new GameObject("Bus") };
		fill.overrideObstacleWidths = new[] { 12f };
		TFPlaceObjectInLevel glass = LevelOf(arena, 1).gameObject.AddComponent<TFPlaceObjectInLevel>();
		glass.objectPrefab = new GameObject("Glass");
		glass.position = new Vector3(0, 5, 0);
		Ride(Bike(0, 1, true));
		Map(5, TFLevelManager.AreaType.arena).GetComponentInChildren<FEMapGroup>().singleLevel = true;
		Shop();
		UtilsMonoSceneSingleton<TFSoundMgr>.Instance.audioListener = Child<AudioListener>(null, "AudioListener");
		FELevelStadium stadium = Stadium();
		GameObject overlay = stadium.gameObject;
		GameObject powerUps = new GameObject("PowerUpSelect");

		FELevelSelectMapScreen.GoToStadium();
		EngineLoop.Step(30);
		Assert.Same(LevelOf(arena, 1), Levels.CurrentLevel);
		Assert.Same(overlay, UtilsMonoSingleton<UtilsHistory>.Instance.CurrentHistory());
		Assert.Equal(FEArenaParam.Area.Arena_0, Levels.CurrentArea);

		// Entered, the screen offers a custom jump of the fewest busses.
		FEStadiumParam[] param = stadium.stadiumObjects;
		Assert.Equal("EncoreTitle", stadium.title.Text);
		Assert.Equal(8, param[0].NumItems);
		Assert.False(param[0].decButton.ButtonEnabled);
		param[0].SendMessage("OnInc", user);
		param[0].SendMessage("OnInc", user);
		param[2].SendMessage("OnInc", user);
		param[2].SendMessage("OnInc", user);
		Assert.Equal("X10", param[0].text.Text);
		Assert.Equal(1, param[2].NumItems);
		Assert.False(param[2].incButton.ButtonEnabled);

		// Play builds the level with them and moves on to power-up select.
		overlay.SendMessage("OnPlay", user);
		EngineLoop.Step(30);
		TFStadiumLevelDefinition jump = LevelOf(arena, 1).GetComponent<TFStadiumLevelDefinition>();
		Assert.Equal(10, jump.GetNumObjects(FEStadiumParam.Stats.Busses));
		Assert.Equal(1, jump.GetNumObjects(FEStadiumParam.Stats.PanesOfGlass));
		float[] gaps;
		Assert.Equal(fill.SizeNeededForNumObjects(10, out gaps), LevelOf(arena, 1).jumpDistance);
		Assert.Single(LevelOf(arena, 1).GetComponents<TFPlaceObjectInLevel>(), p => p.enabled);
		Assert.Equal((ulong)(10 | 1 << 9), FELevelStadium.PackedSettings);
		Assert.Same(powerUps, UtilsMonoSingleton<UtilsHistory>.Instance.CurrentHistory());
		NoErrors();
	}

	// A level that needs a better bike upsells one; taking the offer opens the shop on it, and
	// buying it starts the level.
	[Fact]
	public void UpsellOpensTheShopOnTheBike_AndBuyingItStartsTheLevel()
	{
		TFLevelArea area = Area(1, TFLevelManager.AreaType.group2, 50);
		TFLevelConditionBike condition = NeedTier2Bike(area);
		condition.upsellBikeID = 2;
		condition.upsellBikeMessageID = "Upsell";
		TFBikeDefinition better = Bike(2, 2, false);
		Ride(Bike(0, 1, true));
		FEShop shop = Shop();
		FEInfoBar.AwardCoins(1000);
		Map(1).StartLevel(user, 1, TFLevelManager.AreaType.group2, 1, false);

		Answer(1);
		Answer(3);
		EngineLoop.Step(30);
		Assert.Same(FEShop.GetBike(2), shop.currentItem);

		shop.SendMessage("OnBuy", user);
		Answer(2);
		Assert.True(better.IsOwned);
		Assert.Same(better, UtilsMonoSceneSingleton<TFBikeManager>.Instance.CurrentBike);
		Assert.Equal("S1group2L1", TDPlayerPrefs.GetString("LevelInProgress"));
	}

	// Short of coins the purchase is refused: nothing is spent or unlocked, and the coin store opens
	// in the shop; leaving the store goes back to the bikes and tells whoever waited on it.
	[Fact]
	public void ShortOfCoins_TheBuyIsRefusedAndTheCoinStoreOpens()
	{
		TFBikeDefinition bike = Bike(1, 1, false, 1000000);
		FEShop shop = Shop();
		int coins = Bar.Coins;
		bool storeClosed = false;
		FEShop.onIAPClosed = () => storeClosed = true;
		Open(FEShop.ShopAreas.Bikes);

		shop.SendMessage("OnBuy", user);
		Answer(2);
		Assert.False(bike.IsOwned);
		Assert.Equal(coins, Bar.Coins);
		Assert.DoesNotContain(FEShop.GetBike(1), shop.items);

		shop.SendMessage("OnBack", user);
		Assert.True(storeClosed);
		Assert.Contains(FEShop.GetBike(1), shop.items);
	}

	// A needed bike the player cannot afford goes to the level's can't-afford handler instead of
	// the purchase question.
	[Fact]
	public void NeededItemTooDear_GoesToTheCantAffordHandler()
	{
		TFLevelArea area = Area(1, TFLevelManager.AreaType.group2, 50);
		NeedTier2Bike(area).cantAffordMessageID = "CantAffordBike";
		TFBikeDefinition better = Bike(2, 2, false, 1000000);
		Ride(Bike(0, 1, true));
		FEShop shop = Shop();
		Map(1).StartLevel(user, 1, TFLevelManager.AreaType.group2, 1, false);
		Answer(2);
		EngineLoop.Step(30);
		Assert.Same(FEShop.GetBike(2), shop.currentItem);

		shop.SendMessage("OnBuy", user);
		EngineLoop.Step(30);
		Assert.Equal("CantAffordBike", UtilsMonoSceneSingleton<UIQuestion>.Instance.questionText.Text);
		Assert.False(better.IsOwned);
	}

	// The player is told once when an item becomes affordable, not again for the same item.
	[Fact]
	public void PurchasePrompt_TellsOncePerAffordableItem()
	{
		Bike(1, 1, false, 100);
		Shop();
		FEInfoBar.AwardCoins(100);
		UIQuestion question = UtilsMonoSceneSingleton<UIQuestion>.Instance;

		FEShop.ConsiderPurchasePrompt();
		EngineLoop.Step(30);
		Assert.Equal("NowAfford", question.questionText.Text);
		Answer(1);
		question.questionText.Text = string.Empty;
		FEShop.ConsiderPurchasePrompt();
		EngineLoop.Step(30);
		Assert.Equal(string.Empty, question.questionText.Text);
	}

	// The daily reward pays out through the award pop-up once; pressed again the same day it
	// gives nothing.
	[Fact]
	public void DailyReward_PaysOnceADay()
	{
		GameObject results = new GameObject("Results");
		results.SetActive(false);
		FEResultsScreen resultsScreen = results.AddComponent<FEResultsScreen>();
		GameObject award = new GameObject("Award");
		award.SetActive(false);
		FEMissionAward missionAward = award.AddComponent<FEMissionAward>();
		Fill(missionAward, "titleText", "messageText", "coinsText");
		resultsScreen.missionAward = missionAward;
		results.SetActive(true);
		GameObject button = new GameObject("DailyReward");
		button.SetActive(false);
		FEDailyRewardBtn daily = button.AddComponent<FEDailyRewardBtn>();
		Fill(daily, "lockedSprite", "availableText");
		button.SetActive(true);
		EngineLoop.Step(1);
		int coins = Bar.Coins;

		button.SendMessage("OnRelease", user);
		EngineLoop.Step(30);
		Assert.True(award.activeSelf);
		award.SendMessage("OnRelease", user);
		EngineLoop.Step(30);
		Assert.False(award.activeSelf);
		Assert.Equal(coins + 1, Bar.Coins);
		Assert.NotEqual("none", TDPlayerPrefs.GetString("lastDailyReward", "none"));
		Assert.True(daily.lockedSprite.activeSelf);

		button.SendMessage("OnRelease", user);
		EngineLoop.Step(30);
		Assert.False(award.activeSelf);
		Assert.Equal(coins + 1, Bar.Coins);
	}

	// The stunt school level that teaches a rotation is found and loaded; a stunt no level teaches
	// is refused.
	[Fact]
	public void StuntSchool_LoadsTheLevelTeachingTheStunt()
	{
		TFLevelArea school = Area(1, TFLevelManager.AreaType.challenges, 50, 60);
		TFStuntSchool teaches = LevelOf(school, 2).gameObject.AddComponent<TFStuntSchool>();
		teaches.showRotation = true;
		teaches.rotationType = TFBikeRotation.RotationType.backward;
		Shop();

		Assert.False(FEShopStunt.GoToStuntSchool(new TFStunts.StuntDef(TFBikeRotation.RotationType.forward)));
		Assert.True(FEShopStunt.GoToStuntSchool(new TFStunts.StuntDef(TFBikeRotation.RotationType.backward)));
		Assert.Same(LevelOf(school, 2), Levels.CurrentLevel);
		Assert.Equal(FELoadingScreen.Loaders.StuntSchool, UtilsMonoSceneSingleton<FELoadingScreen>.Instance.loader);
	}

	// A part bought at the level needed but swapped back for a lower one is asked to be
	// switched, not bought.
	[Fact]
	public void LevelNeedingAPartOwnedButNotFitted_AsksToSwitchIt()
	{
		TFLevelArea area = Area(1, TFLevelManager.AreaType.group2, 50);
		NeedLevel2Parts(area, TFBikeDefinition.BikePart.Parts.Engine).switchPartMessageID = "SwitchPart";
		TFBikeDefinition bike = Bike(0, 1, true);
		Ride(bike);
		Shop();
		bike.parts[0].Unlock(bike, 2);
		bike.parts[0].Fit(bike, 1);
		Map(1).StartLevel(user, 1, TFLevelManager.AreaType.group2, 1, false);
		Assert.Equal("SwitchPart", UtilsMonoSceneSingleton<UIQuestion>.Instance.questionText.Text);
	}

	// A level needing two upgraded parts is refused with the shop data for the first in the
	// bike's upgrades; the shop opens on it, moves on to the one still needed once it is bought and
	// fitted, and buying that starts the level.
	[Fact]
	public void LevelNeedingParts_ShopShowsEachNeededPartUntilTheLevelStarts()
	{
		TFLevelArea area = Area(1, TFLevelManager.AreaType.group2, 50);
		NeedLevel2Parts(area, TFBikeDefinition.BikePart.Parts.Engine, TFBikeDefinition.BikePart.Parts.Tyres);
		TFBikeDefinition bike = Bike(0, 1, true);
		Ride(bike);
		FEShop shop = Shop();
		FEInfoBar.AwardCoins(1000);
		Map(1).StartLevel(user, 1, TFLevelManager.AreaType.group2, 1, false);
		Assert.Equal(string.Empty, TDPlayerPrefs.GetString("LevelInProgress"));
		FEShop.OpenShopData need = TFLevelConditionBase.CanStartLevel(null, new FEShop.OpenShopData()); // data filled in, nothing asked
		Assert.Equal(TFBikeDefinition.BikePart.Parts.Engine, need.parts[0].part.id);
		Assert.Equal(300, need.parts[0].part.Cost(2));
		Answer(2);
		EngineLoop.Step(30);

		ShopItemBikePart part = shop.currentItem as ShopItemBikePart;
		Assert.Equal(TFBikeDefinition.BikePart.Parts.Engine, part.definition.id);
		shop.SendMessage("OnBuy", user);
		Answer(2);
		Assert.Equal(0.5f, UtilsMonoSceneSingleton<TFBikeManager>.Instance.GetNormalizedStats().power); // 1.5 of the 3 with every part at the top
		part = shop.currentItem as ShopItemBikePart;
		Assert.Equal(TFBikeDefinition.BikePart.Parts.Tyres, part.definition.id);
		Assert.Equal(string.Empty, TDPlayerPrefs.GetString("LevelInProgress"));

		shop.SendMessage("OnBuy", user);
		Answer(2);
		Assert.Equal(2, bike.parts[1].FittedLevel(bike));
		Assert.Equal("S1group2L1", TDPlayerPrefs.GetString("LevelInProgress"));
	}
}

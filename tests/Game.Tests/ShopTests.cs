using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

// The front end's shop (J17), daily reward (J21), stadium entry from the map (J22), upsell (J33)
// and the level map groups (J3), with the rules they rest on. The scene objects are built as the
// front-end scene holds them.
[Collection("Engine")]
public class ShopTests
{
	readonly List<string> errors = new List<string>();

	public ShopTests()
	{
		EngineLoop.Reset();
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(Path.GetTempPath(), "fe-" + Guid.NewGuid().ToString("N")));
		TDPlayerPrefs.filename = Path.Combine(Application.persistentDataPath, "TDPlayerPrefs.dat");
		TDPlayerPrefs.DeleteAll();
		TFLevelManager.SetConsecutiveModeProgress(0);
		Application.RegisterLogCallback((c, s, t) => { if (t == LogType.Exception) errors.Add(c + "\n" + s); });
		Rig();
	}

	// ---- the scene: GUI camera, input user, pop-up stack, question dialog, info bar ----

	static T Child<T>(GameObject parent, string name) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go.AddComponent<T>();
	}

	static UIUser user;

	static void Rig()
	{
		GameObject cam = new GameObject("GUI_Camera");
		cam.AddComponent<Camera>().orthographic = true;
		cam.AddComponent<UtilsPrefabSingleton>();
		GameObject u = new GameObject("UIUser");
		user = u.AddComponent<UIUser>();
		u.AddComponent<UtilsPrefabSingleton>();

		GameObject popUps = new GameObject("PopUp");
		popUps.AddComponent<UtilsScene>();
		UIPopUp popUp = popUps.AddComponent<UIPopUp>();
		popUp.topBoarder = Child<TDQuad>(popUps, "Top");
		popUp.bottomBoarder = Child<TDQuad>(popUps, "Bottom");
		popUp.topAlpha = Child<TDQuad>(popUps, "TopAlpha");
		popUp.bottomAlpha = Child<TDQuad>(popUps, "BottomAlpha");
		popUp.popUpBackgroundCamera = Child<Camera>(popUps, "PopUpCamera");

		GameObject question = new GameObject("Question");
		question.AddComponent<UtilsShowHide>();
		UIQuestion q = question.AddComponent<UIQuestion>();
		q.questionText = Child<CCText>(question, "Text");
		q.button1Text = Child<CCText>(question, "B1");
		q.button2AText = Child<CCText>(question, "B2A");
		q.button2BText = Child<CCText>(question, "B2B");
		q.button3AText = Child<CCText>(question, "B3A");
		q.button3BText = Child<CCText>(question, "B3B");
		q.button3CText = Child<CCText>(question, "B3C");
		q.customIcon = Child<TDQStretch>(question, "Icon");
		q.coinQuad = Child<TDQStretch>(question, "Coin");
		q.charactersParent = new GameObject("Characters");
		q.charactersParent.transform.parent = question.transform;
		q.hideButtons = new[] { new GameObject("One"), new GameObject("Two"), new GameObject("Three") };

		GameObject bar = new GameObject("InfoBar");
		bar.SetActive(false);
		FEInfoBar infoBar = bar.AddComponent<FEInfoBar>();
		infoBar.coinsCount = Child<CCText>(bar, "Coins");
		infoBar.cashCount = Child<CCText>(bar, "Cash");
		infoBar.petrolCount = Child<CCText>(bar, "Petrol");
		infoBar.activeInactiveObject = new GameObject("Active");
		infoBar.petrolSegments = new List<RageSpline>();
		infoBar.petrolSegmentContainer = new GameObject("Tank");
		infoBar.petrolSegmentContainer2 = new GameObject("Tank2");
		infoBar.secondTank = new GameObject("SecondTank");
		infoBar.coinsContainer = new GameObject("CoinsBox");
		infoBar.coins2Container = new GameObject("CashBox");
		infoBar.fuelContainer = new GameObject("FuelBox");
		infoBar.contactContainer = new GameObject("ContactBox");
		infoBar.fromGainCoins = Child<ParticleSystem>(bar, "FromGainCoins");
		infoBar.gainCoins = Child<ParticleSystem>(bar, "GainCoins");
		infoBar.spendCoins = Child<ParticleSystem>(bar, "SpendCoins");
		infoBar.fromGainCash = Child<ParticleSystem>(bar, "FromGainCash");
		infoBar.gainCash = Child<ParticleSystem>(bar, "GainCash");
		infoBar.spendCash = Child<ParticleSystem>(bar, "SpendCash");
		infoBar.gainPetrol = Child<ParticleSystem>(bar, "GainPetrol");
		infoBar.spendPetrol = Child<ParticleSystem>(bar, "SpendPetrol");
		bar.SetActive(true);
	}

	static FEInfoBar Bar { get { return UtilsMonoSceneSingleton<FEInfoBar>.Instance; } }

	static void Answer(int answer)
	{
		EngineLoop.Step(30);
		UIQuestion q = UtilsMonoSceneSingleton<UIQuestion>.Instance;
		q.SendMessage("OnAnswer" + answer);
		EngineLoop.Step(30);
	}

	// ---- bikes, levels and the shop tree ----

	static TFBikeDefinition Bike(int id, int tier, int cost, bool owned)
	{
		TFBikeDefinition b = new GameObject("Bike" + id).AddComponent<TFBikeDefinition>();
		b.id = id;
		b.tier = tier;
		b.sortValue = id;
		b.stats = new TFBikeDefinition.BikeStats { power = 1, grip = 1, suspension = 1, weight = 1, cost = cost };
		b.parts = new TFBikeDefinition.BikePart[2];
		for (int p = 0; p < 2; p++)
		{
			b.parts[p] = new TFBikeDefinition.BikePart { id = (TFBikeDefinition.BikePart.Parts)p, sort = p, levels = new[] {
				new TFBikeDefinition.BikeStats(), new TFBikeDefinition.BikeStats { power = 0.5f, cost = 300 } } };
		}
		b.IsOwned = owned;
		return b;
	}

	static TFLevelArea Area(int series, TFLevelManager.AreaType type, int levels)
	{
		GameObject s = GameObject.Find("Series" + series);
		if (s == null)
		{
			s = new GameObject("Series" + series);
			s.AddComponent<TFLevelSeries>().seriesNum = series;
		}
		GameObject a = new GameObject(type.ToString());
		a.transform.parent = s.transform;
		TFLevelArea area = a.AddComponent<TFLevelArea>();
		area.areaType = type;
		for (int i = 0; i < levels; i++)
		{
			GameObject l = new GameObject("Level" + (i + 1));
			l.SetActive(false);
			l.transform.parent = a.transform;
			l.AddComponent<TFLevelDefinition>().LevelNumber = i + 1;
			l.SetActive(true);
		}
		return UtilsMonoSceneSingleton<TFLevelManager>.Instance.GetArea(series, type);
	}

	static T Item<T>(Component parent, string id, int coins) where T : ShopItem
	{
		GameObject go = new GameObject(id);
		go.SetActive(false);
		go.transform.parent = parent.transform;
		T item = go.AddComponent<T>();
		item.uniqueID = id;
		item.coins = coins;
		return item;
	}

	// The shop screen: home > bikes, stunts (a rotation), outfits, and the store area.
	static FEShop Shop()
	{
		GameObject screen = new GameObject("Shop");
		FEShop shop = screen.AddComponent<FEShop>();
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
		return shop;
	}

	static void Buy(FEShop shop, ShopItem item)
	{
		shop.SelectItem(shop.items.IndexOf(item));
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

	// J17: with coins, a bike, a level of its engine, a rotation stunt and an outfit are bought in
	// the shop; each is paid for and unlocked, the bike becomes the current one and the part is
	// fitted.
	[Fact]
	public void J17_ShopBuysABikeAPartAStuntAndAnOutfitWithCoins()
	{
		TFBikeDefinition bike = Bike(1, 1, 500, false);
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
		shop.SelectItem(shop.items.FindIndex(i => i.name == "Outfits"));
		shop.SendMessage("OnBuy", user);
		ShopItemOutfit outfit = shop.currentItem as ShopItemOutfit;
		Buy(shop, outfit);
		Assert.Equal(TFBikeSetup.RiderOutfit.secondary, ShopItemOutfit.CurrentOutfit());
		Assert.Equal(coins - 1400, Bar.Coins);
		Assert.Empty(errors);
	}

	// The shop as opened for a level that needs something: its data names what is needed.
	static TFLevelConditionBike NeedTier2Bike(TFLevelArea area)
	{
		TFLevelConditionBike condition = area.GetLevel(1).gameObject.AddComponent<TFLevelConditionBike>();
		condition.bikeTier = 2;
		condition.buyBikeMessageID = "NeedBike";
		condition.switchBikeMessageID = "SwitchBike";
		return condition;
	}

	static FELevelSelectMapScreen MapScreen()
	{
		GameObject map = new GameObject("LevelSelectMap");
		new GameObject("Backdrop").transform.parent = map.transform;
		map.transform.GetChild(0).gameObject.SetActive(false);
		map.SetActive(false);
		FELevelSelectMapScreen screen = map.AddComponent<FELevelSelectMapScreen>();
		screen.scrollMap = new GameObject("ScrollMap").AddComponent<FEScrollMap>();
		screen.mainRoute = new GameObject("Route").AddComponent<RageSpline>();
		screen.mapPoints = new FELevelSelectMapScreen.MapPoint[0];
		screen.shopButton = map.AddComponent<FEMapShopButton>();
		screen.shopButton.badge = Child<FEBadge>(map, "Badge");
		return screen;
	}

	static FEMapGroup Group(FELevelSelectMapScreen screen, int series, TFLevelManager.AreaType area, float x)
	{
		FEMapGroup group = new GameObject("Group" + series + area).AddComponent<FEMapGroup>();
		group.transform.parent = screen.transform;
		group.transform.position = new Vector3(x, 0, 0);
		group.series = series;
		group.area = area;
		return group;
	}

	static void Ride(TFBikeDefinition bike)
	{
		UtilsMonoSceneSingleton<TFBikeManager>.Instance.CurrentBike = bike;
	}

	// J3: a group picked on the map zooms in on it and shows an icon per level; an open level's icon
	// starts that level, a locked one does not, and the map remembers the group and zoom.
	[Fact]
	public void J3_MapGroupShowsItsLevelsAndStartsAnOpenOne()
	{
		TFLevelArea area = Area(1, TFLevelManager.AreaType.group1, 3);
		area.GetLevel(1).SetUnlocked(true);
		area.GetLevel(2).SetUnlocked(true);
		area.GetLevel(2).ClearNewlyUnlocked();
		area.GetLevel(1).ClearNewlyUnlocked();
		Ride(Bike(0, 1, 0, true));
		FELevelSelectMapScreen screen = MapScreen();
		FEMapGroup group = Group(screen, 1, TFLevelManager.AreaType.group1, 20);
		screen.gameObject.SetActive(true);
		Assert.NotNull(UtilsMonoSceneSingleton<FELevelSelectMapScreen>.Instance);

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

		screen.scrollMap.ZoomOut();
		EngineLoop.Step(1);
		Assert.False(icons[0].gameObject.activeSelf);
	}

	// A group whose first level is shut is not zoomed into.
	[Fact]
	public void LockedMapGroup_IsNotZoomedInto()
	{
		Area(1, TFLevelManager.AreaType.group2, 2);
		FELevelSelectMapScreen screen = MapScreen();
		FEMapGroup group = Group(screen, 1, TFLevelManager.AreaType.group2, 0);
		screen.gameObject.SetActive(true);
		Assert.NotNull(UtilsMonoSceneSingleton<FELevelSelectMapScreen>.Instance);

		group.SendMessage("OnRelease", user);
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

	// J22: the stadium group on the map starts the arena level, whose custom jump is set up on the
	// stadium overlay.
	[Fact]
	public void J22_StadiumOnTheMap_OpensTheCustomJumpScreen()
	{
		TFLevelArea arena = Area(5, TFLevelManager.AreaType.arena, 1);
		arena.GetLevel(1).SetUnlocked(true);
		arena.GetLevel(1).gameObject.AddComponent<TFLevelConfigurable>();
		Ride(Bike(0, 1, 0, true));
		FELevelSelectMapScreen screen = MapScreen();
		Group(screen, 5, TFLevelManager.AreaType.arena, 0).singleLevel = true;
		screen.gameObject.SetActive(true);
		GameObject overlay = new GameObject("LevelMapStadiumOverlay");
		Assert.NotNull(UtilsMonoSceneSingleton<FELevelSelectMapScreen>.Instance);

		FELevelSelectMapScreen.GoToStadium();
		EngineLoop.Step(30);
		Assert.Same(arena.GetLevel(1), UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentLevel);
		Assert.Same(overlay, UtilsMonoSingleton<UtilsHistory>.Instance.CurrentHistory());
		Assert.Equal(FEArenaParam.Area.Arena_0, UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentArea);
	}

	// J33: a level that needs a better bike upsells one; taking the offer opens the shop on it, and
	// buying it starts the level.
	[Fact]
	public void J33_UpsellOpensTheShopOnTheBike_AndBuyingItStartsTheLevel()
	{
		TFLevelArea area = Area(1, TFLevelManager.AreaType.group2, 1);
		TFLevelConditionBike condition = NeedTier2Bike(area);
		condition.upsellBikeID = 2;
		condition.upsellBikeMessageID = "Upsell";
		TFBikeDefinition better = Bike(2, 2, 500, false);
		Ride(Bike(0, 1, 0, true));
		FEShop shop = Shop();
		FEInfoBar.AwardCoins(1000);
		MapScreen().gameObject.SetActive(true);
		UtilsMonoSceneSingleton<FELevelSelectMapScreen>.Instance.StartLevel(user, 1, TFLevelManager.AreaType.group2, 1, false);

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
		TFBikeDefinition bike = Bike(1, 1, 1000000, false);
		FEShop shop = Shop();
		int coins = Bar.Coins;
		bool storeClosed = false;
		FEShop.onIAPClosed = () => storeClosed = true;
		Open(FEShop.ShopAreas.Bikes);

		Buy(shop, FEShop.GetBike(1));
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
		TFLevelArea area = Area(1, TFLevelManager.AreaType.group2, 1);
		NeedTier2Bike(area).cantAffordMessageID = "CantAffordBike";
		TFBikeDefinition better = Bike(2, 2, 1000000, false);
		Ride(Bike(0, 1, 0, true));
		FEShop shop = Shop();
		MapScreen().gameObject.SetActive(true);
		UtilsMonoSceneSingleton<FELevelSelectMapScreen>.Instance.StartLevel(user, 1, TFLevelManager.AreaType.group2, 1, false);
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
		Bike(1, 1, 100, false);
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

	// J21: the daily reward pays out through the award pop-up once; pressed again the same day it
	// gives nothing.
	[Fact]
	public void J21_DailyReward_PaysOnceADay()
	{
		GameObject results = new GameObject("Results");
		results.SetActive(false);
		FEResultsScreen resultsScreen = results.AddComponent<FEResultsScreen>();
		GameObject award = new GameObject("Award");
		award.SetActive(false);
		FEMissionAward missionAward = award.AddComponent<FEMissionAward>();
		missionAward.titleText = Child<CCText>(award, "Title");
		missionAward.messageText = Child<CCText>(award, "Message");
		missionAward.coinsText = Child<CCText>(award, "Coins");
		resultsScreen.missionAward = missionAward;
		results.SetActive(true);
		GameObject button = new GameObject("DailyReward");
		button.SetActive(false);
		FEDailyRewardBtn daily = button.AddComponent<FEDailyRewardBtn>();
		daily.lockedSprite = new GameObject("Locked");
		daily.availableText = Child<CCText>(button, "Available");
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
		TFLevelArea school = Area(1, TFLevelManager.AreaType.challenges, 2);
		TFStuntSchool teaches = school.GetLevel(2).gameObject.AddComponent<TFStuntSchool>();
		teaches.showRotation = true;
		teaches.rotationType = TFBikeRotation.RotationType.backward;
		Shop();

		Assert.False(FEShopStunt.GoToStuntSchool(new TFStunts.StuntDef(TFBikeRotation.RotationType.forward)));
		Assert.True(FEShopStunt.GoToStuntSchool(new TFStunts.StuntDef(TFBikeRotation.RotationType.backward)));
		Assert.Same(school.GetLevel(2), UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentLevel);
		Assert.Equal(FELoadingScreen.Loaders.StuntSchool, UtilsMonoSceneSingleton<FELoadingScreen>.Instance.loader);
	}

	// A level needing two upgraded parts opens the shop on the first in the bike's upgrades; after
	// it is bought the shop moves on to the one still needed, and buying that starts the level.
	[Fact]
	public void LevelNeedingParts_ShopShowsEachNeededPartUntilTheLevelStarts()
	{
		TFLevelArea area = Area(1, TFLevelManager.AreaType.group2, 1);
		TFLevelConditionBike condition = area.GetLevel(1).gameObject.AddComponent<TFLevelConditionBike>();
		condition.bikeTier = 1;
		condition.buyPartMessageID = "NeedPart";
		condition.minimumConditions = new[] {
			new TFLevelConditionBike.BikePartLevel { part = TFBikeDefinition.BikePart.Parts.Engine, level = 2, bikeID = -1 },
			new TFLevelConditionBike.BikePartLevel { part = TFBikeDefinition.BikePart.Parts.Tyres, level = 2, bikeID = -1 } };
		TFBikeDefinition bike = Bike(0, 1, 0, true);
		Ride(bike);
		FEShop shop = Shop();
		FEInfoBar.AwardCoins(1000);
		MapScreen().gameObject.SetActive(true);
		UtilsMonoSceneSingleton<FELevelSelectMapScreen>.Instance.StartLevel(user, 1, TFLevelManager.AreaType.group2, 1, false);
		Answer(2);
		EngineLoop.Step(30);

		ShopItemBikePart part = shop.currentItem as ShopItemBikePart;
		Assert.Equal(TFBikeDefinition.BikePart.Parts.Engine, part.definition.id);
		shop.SendMessage("OnBuy", user);
		Answer(2);
		part = shop.currentItem as ShopItemBikePart;
		Assert.Equal(TFBikeDefinition.BikePart.Parts.Tyres, part.definition.id);
		Assert.Equal(string.Empty, TDPlayerPrefs.GetString("LevelInProgress"));

		shop.SendMessage("OnBuy", user);
		Answer(2);
		Assert.Equal(2, bike.parts[1].FittedLevel(bike));
		Assert.Equal("S1group2L1", TDPlayerPrefs.GetString("LevelInProgress"));
	}
}

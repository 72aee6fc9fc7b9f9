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
		b.parts = new[] { new TFBikeDefinition.BikePart { id = TFBikeDefinition.BikePart.Parts.Engine, levels = new[] {
			new TFBikeDefinition.BikeStats(), new TFBikeDefinition.BikeStats { power = 0.5f, cost = 300 } } } };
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
		return area;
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
		ShopItemBikePart engine = shop.currentItem as ShopItemBikePart;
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
}

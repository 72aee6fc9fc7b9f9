using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using static TestScene;

// Interstitials, earning coins and fuel, in-app purchase and restore, through the
// game's own classes with no outside ad ever ready (only the game's own special offer) and billing
// answering unpaid.
[Collection("Engine")]
public class AdsAndPurchaseTests : IDisposable
{
	const string CoinsId = "SDC01A100007F7F64000003E8";
	const string NoAdsId = "SDC0EA100007F7F6400000001";
	const string Store = "com.example.";
	const string OfferId = "SDC01A120007F7F6430001194CO7F00";
	const string PayerOfferId = "SDC01A120007F7F6430002710CO7F00";

	public void Dispose()
	{
		SocialRig.Server.Dispose();
	}

	static void Start(Action seed = null)
	{
		// The store of an earlier test is gone with its scene: its Unibill handlers are dropped.
		foreach (FieldInfo f in typeof(Unibiller).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
			if (typeof(Delegate).IsAssignableFrom(f.FieldType))
				f.SetValue(null, null);
		SocialRig.Fresh("ads", seed);
		new GameObject("InitAdvertising").AddComponent<InitAdvertising>();
		EngineLoop.Step(3);
	}

	// The special offer pop-up as the front end holds it, and the loading screen (loaded by the
	// front end) with its in-house adverts.
	static FESpecialOffer SpecialOffer()
	{
		new GameObject("MainMenu").AddComponent<UtilsLoadScene>().scenes = new[] { "Loading" };
		EngineLoop.Step(3);
		GameObject ls = new GameObject("Loading");
		ls.SetActive(false);
		FELoadingScreen loading = ls.AddComponent<FELoadingScreen>();
		loading.adverts = Child<FELoadingAdverts>(ls, "Adverts");
		loading.adverts.adverts = new FELoadingAdvert[0];
		ls.SetActive(true);
		OfferPopUp();
		return UtilsMonoSceneSingleton<FESpecialOffer>.Instance;
	}

	// The store with the special offer's two packs, once their prices have come.
	static void OfferPacks()
	{
		GameObject shop = new GameObject("IAPItems");
		shop.SetActive(false);
		shop.AddComponent<IAPItems>().defaultItems = new List<IAPItem> { new IAPItem(OfferId, ""), new IAPItem(PayerOfferId, "") };
		shop.SetActive(true);
		Assert.True(SocialRig.Until(() => IAPItems.Instance.validated.Count(i => !i.local) == 2));
	}

	[Fact]
	public void OnlyTheLocalOfferShowsOnALoadAndNoInterstitialAfterNoAds()
	{
		Start(() =>
		{
			Unibiller.AddProductForTest(Store + OfferId, "Product A (Game)", "", "$1.99", consumable: true);
			Unibiller.AddProductForTest(Store + PayerOfferId, "Product B (Game)", "", "$3.99", consumable: true);
			TDPlayerPrefs.SetInt("FBLoginAsked", 1);   // answered on the first run
			RideLevelTests.Jumps(9);                  // played before: past the first offer section's 5 jumps
		});
		FESpecialOffer offer = SpecialOffer();
		for (int i = 0; i < 4; i++)
			FEInfoBar.ConsiderFailJumpAdvert();
		Assert.Equal(4, TDPlayerPrefs.GetInt("FailedScreensInARow", 0));
		FEInfoBar.ConsiderFailJumpAdvert();   // the fifth fail asks for an advert: none is ready
		EngineLoop.Step(3);
		Assert.Equal(0, TDPlayerPrefs.GetInt("FailedScreensInARow", -1));
		Assert.Equal(Advertising.States.None, Advertising.Instance.IsShowing());
		Assert.Equal(0, TDPlayerPrefs.GetInt("NumBootAdvertsShown", 0));

		// The boot scene closes the splash once the front end asks (it takes the log for itself).
		new GameObject("FirstScene").AddComponent<FirstScene>();
		Application.RegisterLogCallback((c, s, t) => { if (t == LogType.Exception) Errors.Add(c + "\n" + s); });
		FirstScene.CloseSplashScreen();
		OfferPacks();
		Bar.SpendCoins(100);                  // under the 1000 coins of the first offer section
		Bar.Visible = true;                   // as the map screen left it
		for (int load = 0; load < 3; load++)  // the third load asks for the loading-screen advert
			Bar.ConsiderLoadingAdvert(false);
		EngineLoop.Step(15);
		Assert.Equal(Advertising.States.Showing, Advertising.Instance.IsShowing());
		LocalProvider local = Assert.IsType<LocalProvider>(Advertising.Instance.showingProvider);
		Assert.True(Advertising.Instance.PauseTransition);   // the load waits for the offer
		Assert.True(offer.visibility.activeSelf);
		Assert.True(Bar.Visible);             // over the pop-up, showing the coins
		Assert.Equal(0, TDPlayerPrefs.GetInt("SpecialOfferNumJumps", -1));
		Assert.Equal(15, TDPlayerPrefs.GetInt("SpecialOffer0EveryN", 0));   // the next offer needs more jumps

		Unibiller.MarkBoughtForTest(Store + OfferId);   // the player buys the offered pack
		offer.SendMessage("OnBuy");
		EngineLoop.Step(90);
		Assert.Equal(900 + 4500, FEInfoBar.GetCoins());
		Assert.True(FEInfoBar.AdvertsDisabled());
		Assert.False(offer.visibility.activeSelf);
		Assert.Equal(Advertising.States.None, Advertising.Instance.IsShowing());
		Assert.False(Advertising.Instance.PauseTransition);
		Assert.False(Bar.Visible);            // hidden by the local advert for the rest of the load
		local.OnExit();
		Assert.True(Bar.Visible);

		// Spent again and past the next section's jumps: only the bought NoAds keeps the offer away.
		Bar.SpendCoins(5000);
		RideLevelTests.Jumps(16);
		Dialogs();                            // back in the front end, with the pop-up and the packs
		OfferPopUp();
		OfferPacks();
		for (int load = 0; load < 2; load++)  // not even counted towards the next advert
			Bar.ConsiderLoadingAdvert(false);
		Assert.Equal(0, TDPlayerPrefs.GetInt("AdvertJumpTally", -1));
		Assert.False(Advertising.Instance.IsAvailiable(Advertising.AdvertTypes.FullScreen, "LoadingFE"));
		for (int i = 0; i < 5; i++)
			FEInfoBar.ConsiderFailJumpAdvert();
		Advertising.Instance.ShowBootAdd();
		EngineLoop.Step(3);
		Assert.Equal(0, TDPlayerPrefs.GetInt("FailedScreensInARow", -1));
		Assert.False(Advertising.Instance.ShowBootOnceCached());
		Assert.Equal(Advertising.States.None, Advertising.Instance.IsShowing());
		NoErrors();
	}

	[Fact]
	public void NoVideoOfferedWithoutAnAdButSponsorshipCoinsPay()
	{
		// A five-day coin gift waits in the sponsorship pot.
		Start(() => TDPlayerPrefs.SetString("CoinAwardNoteTime", DateTime.UtcNow.AddDays(-6).ToString()));
		Assert.Equal(1500, TDPlayerPrefs.GetInt("SponsorshipCoins", 0));
		int coins = FEInfoBar.GetCoins();

		GameObject earn = new GameObject("EarnCoins");
		earn.SetActive(false);
		EarnButton button = earn.AddComponent<EarnButton>();
		button.location = "earncoinsmainmenu";
		button.rewardType = EarnButton.RewardTypes.Coins;
		GameObject label = new GameObject("Label");
		label.transform.parent = earn.transform;
		earn.SetActive(true);
		Assert.False(label.activeSelf);        // hidden: no rewarded video is ready
		earn.SendMessage("OnRelease", null);
		EngineLoop.Step(3);
		Assert.Equal(coins, FEInfoBar.GetCoins());

		IAPItems shop = IAPItems.Instance;
		shop.CheckIfNeedToAddLocalItems();
		IAPItem sponsor = shop.validated.Single();    // no video, no offer wall: only the sponsorship
		Assert.Equal(IAPItem.Items.SponsorCoins, sponsor.Item);
		bool? done = null;
		sponsor.Purchase((ok, message, item) => done = ok);
		EngineLoop.Step(3);
		Assert.True(done);
		Assert.Equal(coins + 1500, FEInfoBar.GetCoins());
		Assert.Equal(0, TDPlayerPrefs.GetInt("SponsorshipCoins", -1));
		NoErrors();
	}

	[Fact]
	public void PurchaseGrantsOnlyWhenPaidAndRestoreGivesBackNoAds()
	{
		Start(() =>
		{
			Unibiller.AddProductForTest(Store + CoinsId, "Product C (Game)", "", "$0.99", consumable: true);
			Unibiller.AddProductForTest(Store + NoAdsId, "Product D", "", "$1.99");
		});
		GameObject go = new GameObject("IAPItems");
		go.SetActive(false);
		go.AddComponent<IAPItems>().defaultItems = new List<IAPItem> { new IAPItem(CoinsId, ""), new IAPItem(NoAdsId, "") };
		go.SetActive(true);
		IAPItems shop = IAPItems.Instance;
		Assert.True(SocialRig.Until(() => shop.validated.Count(i => !i.local) == 2));
		IAPItem coinsItem = shop.FindItem(CoinsId, false);
		Assert.Equal(("Product C ", "$0.99", 1000), (coinsItem.name, coinsItem.price, coinsItem.NumItems));
		int coins = FEInfoBar.GetCoins();
		List<bool> results = new List<bool>();

		coinsItem.Purchase((ok, message, item) => results.Add(ok));   // the store answers unpaid
		EngineLoop.Step(3);
		Assert.Equal(coins, FEInfoBar.GetCoins());
		Assert.False(FEInfoBar.AdvertsDisabled());

		Unibiller.MarkBoughtForTest(Store + CoinsId);                 // the player pays
		coinsItem.Purchase((ok, message, item) => results.Add(ok));
		EngineLoop.Step(3);
		Assert.Equal(new[] { false, true }, results);
		Assert.Equal(coins + 1000, FEInfoBar.GetCoins());
		Assert.True(FEInfoBar.AdvertsDisabled());
		Assert.Single(FuseAPI.Purchases);

		// Restore on a reinstall: the no-adverts product comes back, the spent coins do not.
		Unibiller.MarkBoughtForTest(Store + NoAdsId);
		GameObject restore = new GameObject("Restore");
		restore.AddComponent<IAPRestorePurchases>();
		EngineLoop.Step(1);
		restore.SendMessage("OnRelease", null);
		EngineLoop.Step(30);
		Assert.True(IAPItems.IsOwned(IAPItem.Items.NoAdverts));
		Assert.Equal(coins + 1000, FEInfoBar.GetCoins());
		Assert.Equal(new[] { Store + CoinsId, Store + CoinsId }, Unibiller.PurchasesStarted);
		NoErrors();
	}
}

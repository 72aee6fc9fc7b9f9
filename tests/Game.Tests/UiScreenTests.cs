using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

// The top info bar's wallet (J18) and petrol refill (J19), and the question dialog over the pop-up
// stack, which the UI screens share.
[Collection("Engine")]
public class UiScreenTests
{
	public UiScreenTests()
	{
		EngineLoop.Reset();
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(Path.GetTempPath(), "uis-" + Guid.NewGuid().ToString("N")));
		TDPlayerPrefs.filename = Path.Combine(Application.persistentDataPath, "TDPlayerPrefs.dat");
		TDPlayerPrefs.DeleteAll();
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	// The info bar as the front-end scene holds it, with the GUI camera prefab.
	static FEInfoBar InfoBar()
	{
		GameObject cam = new GameObject("GUI_Camera");
		cam.AddComponent<Camera>().orthographic = true;
		cam.AddComponent<UtilsPrefabSingleton>();
		GameObject go = new GameObject("InfoBar");
		go.SetActive(false);
		FEInfoBar bar = go.AddComponent<FEInfoBar>();
		bar.coinsContainer = Child(go, "Coins");
		bar.coins2Container = Child(go, "Cash");
		bar.contactContainer = Child(go, "Contact");
		bar.activeInactiveObject = Child(go, "Active");
		bar.coinsCount = Child(go, "CoinsCount").AddComponent<CCText>();
		bar.cashCount = Child(go, "CashCount").AddComponent<CCText>();
		bar.fromGainCoins = Child(go, "FromGainCoins").AddComponent<ParticleSystem>();
		bar.gainCoins = Child(go, "GainCoins").AddComponent<ParticleSystem>();
		bar.spendCoins = Child(go, "SpendCoins").AddComponent<ParticleSystem>();
		bar.fromGainCash = Child(go, "FromGainCash").AddComponent<ParticleSystem>();
		bar.gainCash = Child(go, "GainCash").AddComponent<ParticleSystem>();
		bar.spendCash = Child(go, "SpendCash").AddComponent<ParticleSystem>();
		go.SetActive(true);
		return bar;
	}

	[Fact]
	public void J18_CoinsAreSpentAndAwardedAndWhatCannotBeAffordedIsRefused()
	{
		FEInfoBar bar = InfoBar();
		EngineLoop.Step(1);
		Assert.Same(bar, FEInfoBar.Instance);

		Assert.True(bar.SpendCoins(300));
		Assert.Equal(700, FEInfoBar.GetCoins());
		Assert.False(bar.SpendCoins(701));
		Assert.Equal(700, FEInfoBar.GetCoins());
		FEInfoBar.AwardCoins(50);
		Assert.Equal(750, TDPlayerPrefs.GetInt("Coins"));
		Assert.True(bar.CanWeAfford(750));
		// The counter counts up to the new balance.
		EngineLoop.Step(60);
		Assert.Equal("750", bar.coinsCount.Text);
	}

	[Fact]
	public void J19_PetrolRefillsOneUnitPerIntervalPassed()
	{
		TDPlayerPrefs.SetInt("Petrol", 5);
		TDPlayerPrefs.SetString("LastFillTimeS", DateTime.UtcNow.AddSeconds(-700).ToString());
		InfoBar();
		// The bar starts as the app gains focus, which tops the tank up for the time away.
		Assert.NotNull(FEInfoBar.Instance);
		EngineLoop.Step(1);

		// 700 s at 300 s a unit gives two units; the 100 s left count towards the next one.
		Assert.Equal(7, FEInfoBar.GetPetrol());
		Assert.InRange(FEInfoBar.SecondsUntilNextFuel(), 190, 200);
	}

	[Fact]
	public void PetrolStopsAtAFullTank()
	{
		TDPlayerPrefs.SetInt("Petrol", 9);
		TDPlayerPrefs.SetString("LastFillTimeS", DateTime.UtcNow.AddSeconds(-3000).ToString());
		InfoBar();
		Assert.NotNull(FEInfoBar.Instance);
		EngineLoop.Step(1);

		Assert.Equal(10, FEInfoBar.GetPetrol());
		// A full tank restarts the clock, so time spent full earns nothing.
		Assert.InRange(FEInfoBar.SecondsUntilNextFuel(), 295, 300);
	}

	static TDQuad Quad(GameObject parent, string name)
	{
		return Child(parent, name).AddComponent<TDQuad>();
	}

	// The pop-up stack and the question dialog as the common scene holds them.
	static UIQuestion Question()
	{
		GameObject ui = new GameObject("UIUser");
		ui.AddComponent<UIUser>();
		ui.AddComponent<UtilsPrefabSingleton>();
		GameObject pop = new GameObject("PopUp");
		pop.SetActive(false);
		UIPopUp popUp = pop.AddComponent<UIPopUp>();
		pop.AddComponent<UtilsScene>();
		popUp.topBoarder = Quad(pop, "Top");
		popUp.bottomBoarder = Quad(pop, "Bottom");
		popUp.topAlpha = Quad(pop, "TopAlpha");
		popUp.bottomAlpha = Quad(pop, "BottomAlpha");
		popUp.popUpBackgroundCamera = Child(pop, "PopUpCamera").AddComponent<Camera>();
		pop.SetActive(true);
		GameObject q = new GameObject("Question");
		q.SetActive(false);
		UIQuestion question = q.AddComponent<UIQuestion>();
		q.AddComponent<UtilsShowHide>();
		question.charactersParent = Child(q, "Characters");
		Child(question.charactersParent, "Coach");
		question.questionText = Child(q, "Text").AddComponent<CCText>();
		question.button1Text = Child(q, "B1").AddComponent<CCText>();
		question.button2AText = Child(q, "B2A").AddComponent<CCText>();
		question.button2BText = Child(q, "B2B").AddComponent<CCText>();
		question.button3AText = Child(q, "B3A").AddComponent<CCText>();
		question.button3BText = Child(q, "B3B").AddComponent<CCText>();
		question.button3CText = Child(q, "B3C").AddComponent<CCText>();
		question.customIcon = Child(q, "Icon").AddComponent<TDQStretch>();
		question.coinQuad = Child(q, "Coin").AddComponent<TDQStretch>();
		question.hideButtons = new[] { Child(q, "One"), Child(q, "Two"), Child(q, "Three") };
		q.SetActive(true);
		return question;
	}

	[Fact]
	public void QuestionShowsItsButtonsAndCallsBackWithTheAnswer()
	{
		InfoBar();
		UIQuestion question = Question();
		UIUser user = UtilsPrefabSingleton.instances["UIUser"].GetComponent<UIUser>();
		user.LayerMask = 1 << 3;
		EngineLoop.Step(1);
		List<string> answers = new List<string>();

		UIQuestion.Instance.Ask("Go?", "No", "Yes", (answer, data) => answers.Add(answer + " " + data), "ride", true, UIQuestion.Characters.Coach);
		EngineLoop.Step(20);
		Assert.True(question.IsVisible());
		Assert.Equal("Yes", question.button2BText.Text);
		Assert.True(question.hideButtons[1].activeSelf);
		Assert.False(question.hideButtons[2].activeSelf);
		Assert.Equal(CCText.AlignmentMode.Left, question.questionText.Alignment);
		// Only the pop-up layers take input while it is up.
		Assert.Equal((1 << LayerMask.NameToLayer("maskPopUp")) | (1 << LayerMask.NameToLayer("unmaskedPopUp")), (int)user.LayerMask);

		question.OnAnswer2();
		EngineLoop.Step(20);
		Assert.Equal(new[] { "2 ride" }, answers);
		Assert.False(question.IsVisible());
		Assert.Null(UIPopUp.GetCurrentPopupDetails());
		Assert.Equal(1 << 3, (int)user.LayerMask);
	}
}

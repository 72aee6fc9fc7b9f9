using System;
using System.Collections.Generic;
using UnityEngine;
using static TestScene;

// The top info bar's wallet and petrol refill, and the question dialog over the pop-up
// stack, which the UI screens share.
[Collection("Engine")]
public class UiScreenTests
{
	public UiScreenTests()
	{
		Fresh("uis");
	}

	[Fact]
	public void CoinsAreSpentAndAwardedAndWhatCannotBeAffordedIsRefused()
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
	public void PetrolRefillsOneUnitPerIntervalPassed()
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

	// The bar's fuel-gain sound plays the fuel-can sound while the gain particles emit. (The bar
	// itself never starts it: the game runs with infinite fuel, so no gain is shown.)
	[Fact]
	public void PetrolGainParticlesEmitting_PlayTheFuelCanSound()
	{
		Child<TFSoundMgr>(null, "SoundMgr");
		ParticleSystem gain = Child<ParticleSystem>(null, "GainPetrol");
		Child<PetrolAudio>(null, "GainFuelAudio").petrolGainedParticles = gain;
		gain.Play();
		EngineLoop.Step(2);

		Assert.Contains("FuelCan", AudioController.Instance.PlayedAudioIDs);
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

	[Fact]
	public void QuestionShowsItsButtonsAndCallsBackWithTheAnswer()
	{
		UIUser user = Dialogs();
		UIQuestion question = UIQuestion.Instance;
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
		Assert.False(question.IsOpen());
		Assert.Null(UIPopUp.GetCurrentPopupDetails());
		Assert.Equal(1 << 3, (int)user.LayerMask);
	}
}

using System;
using System.IO;
using UnityEngine;
using HutongGames.PlayMaker;

// Levels, bikes, player stats and achievements: the LevelDefinitions scene as it holds them
// (series > areas > levels, and the bikes), driven through the map, the level conditions, the
// results screen and the achievement components.
[Collection("Engine")]
public class ProgressTests
{
	public ProgressTests()
	{
		EngineLoop.Reset();
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(Path.GetTempPath(), "lvl-" + Guid.NewGuid().ToString("N")));
		TDPlayerPrefs.filename = Path.Combine(Application.persistentDataPath, "TDPlayerPrefs.dat");
		TDPlayerPrefs.DeleteAll();
		TFLevelManager.SetConsecutiveModeProgress(0);
	}

	internal static TFLevelArea Area(int series, TFLevelManager.AreaType type, params int[] targets)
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
		for (int i = 0; i < targets.Length; i++)
		{
			GameObject l = new GameObject("Level" + (i + 1));
			l.SetActive(false);
			l.transform.parent = a.transform;
			TFLevelDefinition ld = l.AddComponent<TFLevelDefinition>();
			ld.LevelNumber = i + 1;
			ld.targetScore = targets[i];
			l.SetActive(true);
		}
		return area;
	}

	// A bike with the four upgradeable parts; level 2 of a part adds power and costs 300 coins.
	internal static TFBikeDefinition Bike(int id, int tier, bool owned)
	{
		TFBikeDefinition b = new GameObject("Bike" + id).AddComponent<TFBikeDefinition>();
		b.id = id;
		b.tier = tier;
		b.stats = new TFBikeDefinition.BikeStats { power = 1, grip = 1, suspension = 1, weight = 1, cost = 500 };
		b.parts = new TFBikeDefinition.BikePart[4];
		for (int p = 0; p < 4; p++)
		{
			b.parts[p] = new TFBikeDefinition.BikePart { id = (TFBikeDefinition.BikePart.Parts)p, levels = new[] {
				new TFBikeDefinition.BikeStats(), new TFBikeDefinition.BikeStats { power = 0.5f, cost = 300 } } };
		}
		b.IsOwned = owned;
		return b;
	}

	static T Child<T>(GameObject parent, string name) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go.AddComponent<T>();
	}

	// The front end's input user, pop-up stack and question dialog.
	static void Dialogs()
	{
		GameObject cam = new GameObject("GUI_Camera");
		cam.AddComponent<Camera>().orthographic = true;
		cam.AddComponent<UtilsPrefabSingleton>();
		GameObject u = new GameObject("UIUser");
		u.AddComponent<UIUser>();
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
		q.hideButtons = new[] { new GameObject("One"), new GameObject("Two"), new GameObject("Three") };

		GameObject bar = new GameObject("InfoBar");
		bar.SetActive(false);
		FEInfoBar infoBar = bar.AddComponent<FEInfoBar>();
		infoBar.coinsCount = Child<CCText>(bar, "Coins");
		infoBar.cashCount = Child<CCText>(bar, "Cash");
		infoBar.petrolCount = Child<CCText>(bar, "Petrol");
		infoBar.activeInactiveObject = new GameObject("Active");
		infoBar.petrolSegments = new System.Collections.Generic.List<RageSpline>();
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

	// The level map screen with a group for each area given, as the front end scene holds them.
	static FELevelSelectMapScreen Map(params TFLevelManager.AreaType[] areas)
	{
		Dialogs();
		GameObject map = new GameObject("LevelSelectMap");
		new GameObject("Backdrop").transform.parent = map.transform;
		map.transform.GetChild(0).gameObject.SetActive(false);
		FELevelSelectMapScreen screen = map.AddComponent<FELevelSelectMapScreen>();
		screen.scrollMap = new GameObject("ScrollMap").AddComponent<FEScrollMap>();
		screen.mainRoute = new GameObject("Route").AddComponent<RageSpline>();
		screen.mapPoints = new FELevelSelectMapScreen.MapPoint[0];
		screen.shopButton = map.AddComponent<FEMapShopButton>();
		foreach (TFLevelManager.AreaType area in areas)
		{
			FEMapGroup group = new GameObject("Group" + area).AddComponent<FEMapGroup>();
			group.transform.parent = map.transform;
			group.series = 1;
			group.area = area;
		}
		return UtilsMonoSceneSingleton<FELevelSelectMapScreen>.Instance;
	}

	static TFLevelManager Levels()
	{
		return UtilsMonoSceneSingleton<TFLevelManager>.Instance;
	}

	static TFLevelDefinition L(TFLevelArea area, int level)
	{
		return Levels().GetLevel(1, area.areaType, level);
	}

	static void Ride(TFBikeDefinition bike)
	{
		UtilsMonoSceneSingleton<TFBikeManager>.Instance.CurrentBike = bike;
	}

	// J3: a level picked on the map becomes the current level, is saved as current and in progress,
	// and is current again when the manager starts anew.
	[Fact]
	public void PickingALevelOnTheMap_MakesItCurrentAndSavesIt()
	{
		TFLevelArea area = Area(1, TFLevelManager.AreaType.group1, 50, 60, 70);
		Ride(Bike(0, 1, true));
		Map(TFLevelManager.AreaType.group1).StartLevel(null, 1, TFLevelManager.AreaType.group1, 2, false);

		Assert.Same(L(area, 2), Levels().CurrentLevel);
		Assert.Equal(TFLevelManager.AreaType.group1, Levels().CurrentArea);
		Assert.Equal("S1group1L2", TDPlayerPrefs.GetString("CurrentLevel"));
		Assert.Equal("S1group1L2", TDPlayerPrefs.GetString("LevelInProgress"));

		UnityEngine.Object.DestroyImmediate(Levels().gameObject);
		Assert.Same(L(area, 2), Levels().CurrentLevel);
	}

	// The area button picks the first open level not yet completed.
	[Fact]
	public void AreaButton_PicksTheFirstOpenLevelNotCompleted()
	{
		TFLevelArea area = Area(1, TFLevelManager.AreaType.group1, 50, 60, 70);
		Levels().UnlockLevel(1, TFLevelManager.AreaType.group1, 1);
		Levels().UnlockLevel(1, TFLevelManager.AreaType.group1, 2);
		Ride(Bike(0, 1, true));
		Levels().SetCurrentLevel(1, TFLevelManager.AreaType.group1, 1);
		Levels().SaveScore(true, true, 55, 1f, 1f);

		Levels().SetLevelToNextInArea(1, TFLevelManager.AreaType.group1);
		Assert.Same(L(area, 2), Levels().CurrentLevel);
		Assert.Equal(1f, Levels().GetNumLevelsCompleted(1, TFLevelManager.AreaType.group1));
		Assert.Equal(0, Levels().GetNumLevels(2, TFLevelManager.AreaType.group1));
	}

	// The level's scene is added to the loaded ones; once loaded only that level's goals listen,
	// and the goals of a level stopped before listen again when it is played.
	[Fact]
	public void LoadedLevel_ListensOnlyToItsOwnGoals()
	{
		TFLevelArea area = Area(1, TFLevelManager.AreaType.group1, 50, 60);
		TFChallengeBeatPB first = L(area, 1).gameObject.AddComponent<TFChallengeBeatPB>();
		TFChallengeBeatPB second = L(area, 2).gameObject.AddComponent<TFChallengeBeatPB>();
		L(area, 1).levelScene = "Foreground";
		Levels().SetCurrentLevel(1, TFLevelManager.AreaType.group1, 1);
		AsyncOperation load = Levels().LoadLevel();
		EngineLoop.Step(2);
		Assert.True(load.isDone);

		Levels().LevelLoaded();
		Assert.False(second.enabled);
		Assert.Same(first, L(area, 1).GetGoals()[0]);
		Levels().SetCurrentLevel(1, TFLevelManager.AreaType.group1, 2);
		Levels().LevelLoaded();
		Assert.False(first.enabled);
		Assert.Same(second, L(area, 2).GetGoals()[0]);
	}

	// A whole area played level after level: each score moves the run on, the next load plays the
	// next level, and the last one keeps the run's total.
	[Fact]
	public void ConsecutiveRun_PlaysEachLevelInTurn_AndKeepsTheTotal()
	{
		TFLevelArea area = Area(1, TFLevelManager.AreaType.group1, 50, 60);
		Ride(Bike(0, 1, true));
		Levels().StartConsecutiveMode(1, TFLevelManager.AreaType.group1);
		Levels().SaveScore(true, true, 60, 1f, 1f);
		Assert.Equal(2, TFLevelManager.GetConsecutiveModeProgress());
		Levels().LoadLevel();
		Assert.Same(L(area, 2), Levels().CurrentLevel);

		Levels().SaveScore(true, true, 70, 1f, 1f);
		Assert.Equal(0, TFLevelManager.GetConsecutiveModeProgress());
		Assert.Equal(130, TDPlayerPrefs.GetInt(Levels().GetConsecutiveScoreTotalKey(1, TFLevelManager.AreaType.group1)));
	}

	// J4: a star on level 1 opens level 2 (the default previous-level rule); the map plays the
	// unlock on the level's icon, and the unlock keys are written.
	[Fact]
	public void AStarOnALevel_UnlocksTheNextOne_OnTheMap()
	{
		TFLevelArea area = Area(1, TFLevelManager.AreaType.group1, 50, 60);
		L(area, 1).SetUnlocked(true);
		Ride(Bike(0, 1, true));
		Map(TFLevelManager.AreaType.group1);

		Levels().CheckUnlocks();
		Assert.False(Levels().AreUnlocksPending());
		Levels().SetCurrentLevel(1, TFLevelManager.AreaType.group1, 1);
		Levels().SaveScore(true, true, 51, 1f, 1f);
		Levels().CheckUnlocks();
		Assert.Equal(1, Levels().GetNumPendingUnlocks());

		Levels().ShowUnlock();
		Assert.True(L(area, 2).GetNewlyUnlocked());
		EngineLoop.Step(60);
		Assert.True(Levels().IsLevelUnLocked(1, TFLevelManager.AreaType.group1, 2));
		Assert.False(Levels().IsLevelNewlyUnLocked(1, TFLevelManager.AreaType.group1, 2));
		Assert.Equal(2, TDPlayerPrefs.GetInt("NumUnlockedLevels"));
		Assert.Equal("S1group1L2", TFLevelManager.GetLastLevelUnlocked());
		Assert.True(Levels().UnlockingFinished());
		Assert.False(Levels().UnlockingFinished());
	}

	// An area that needs a number of stars stays shut one star short.
	[Fact]
	public void StarUnlock_NeedsTheFullNumberOfStars()
	{
		TFLevelArea area = Area(1, TFLevelManager.AreaType.group1, 50);
		TFLevelArea next = Area(1, TFLevelManager.AreaType.group2, 50);
		L(next, 1).gameObject.AddComponent<TFLevelUnlockNumLevelsStars>().numLevelStarsNeeded = 3;
		Ride(Bike(0, 1, true));
		Levels().SetCurrentLevel(1, TFLevelManager.AreaType.group1, 1);

		Levels().SaveScore(true, true, 120, 1f, 1f);
		Assert.Equal(2f, Levels().GetNumLevelStars());
		Levels().CheckUnlocks();
		Assert.False(Levels().AreUnlocksPending());

		Levels().SaveScore(true, true, 151, 1f, 1f);
		Assert.Equal(3f, Levels().GetNumLevelStars());
		Levels().CheckUnlocks();
		Assert.True(Levels().AreUnlocksPending());
	}

	// J5: a level that needs an upgraded engine is refused with the shop data for the part; with the
	// part bought and fitted the level starts.
	[Fact]
	public void LevelNeedingAnUpgradedPart_StartsOnceThePartIsFitted()
	{
		TFLevelArea area = Area(1, TFLevelManager.AreaType.group2, 50);
		TFLevelConditionBike condition = L(area, 1).gameObject.AddComponent<TFLevelConditionBike>();
		condition.bikeTier = 1;
		condition.buyPartMessageID = "NeedPart";
		condition.minimumConditions = new[] { new TFLevelConditionBike.BikePartLevel { part = TFBikeDefinition.BikePart.Parts.Engine, level = 2, bikeID = -1 } };
		TFBikeDefinition bike = Bike(0, 1, true);
		Ride(bike);
		FELevelSelectMapScreen screen = Map(TFLevelManager.AreaType.group2);

		screen.StartLevel(null, 1, TFLevelManager.AreaType.group2, 1, false);
		Assert.Equal(string.Empty, TDPlayerPrefs.GetString("LevelInProgress"));
		FEShop.OpenShopData need = TFLevelConditionBase.CanStartLevel(null);
		Assert.Equal(TFBikeDefinition.BikePart.Parts.Engine, need.parts[0].part.id);
		Assert.Equal(300, need.parts[0].part.Cost(2));

		bike.GetPartByID(TFBikeDefinition.BikePart.Parts.Engine).Unlock(bike, 2);
		Assert.Equal(0.5f, UtilsMonoSceneSingleton<TFBikeManager>.Instance.GetNormalizedStats().power); // 1.5 of the 3 with every part at the top
		screen.CheckCanStartLevelAgain(null);
		Assert.Equal("S1group2L1", TDPlayerPrefs.GetString("LevelInProgress"));
	}

	// J13: the run's coins are paid out when the results are left, and the score is kept as the
	// level's personal best with the bike it was made on.
	[Fact]
	public void Results_PayTheRunsCoins_AndSaveThePersonalBest()
	{
		TFLevelArea area = Area(1, TFLevelManager.AreaType.group1, 50);
		Ride(Bike(0, 1, true));
		Levels().SetCurrentLevel(1, TFLevelManager.AreaType.group1, 1);
		FEResultsScreen results = ResultsScreen();
		results.CoinPickedUp();
		results.CoinPickedUp();
		int coins = FEInfoBar.GetCoins();

		results.SetResults(true, true, 1f, 140f, null, 140f, new System.Collections.Generic.List<TFJumpStats.ScoreElement>(), true, 0, 0);
		Levels().SaveScore(true, true, 140, 6f, 2.5f);
		results.AwardCoins();

		Assert.Equal(coins + 2, FEInfoBar.GetCoins());
		Assert.Equal(140, L(area, 1).GetScore());
		Assert.Equal(140, TDPlayerPrefs.GetInt("S1group1L1Sco"));
		Assert.Equal(0, L(area, 1).GetPBBikeID());
		Assert.Equal(2.5f, L(area, 1).GetPBRamp());
		Assert.True(Levels().IsLevelCompleted(1, TFLevelManager.AreaType.group1, 1));
	}

	static FEResultsScreen ResultsScreen()
	{
		GameObject go = new GameObject("ScoreHUD2");
		go.AddComponent<FEScreenTransition>();
		FEResultsScreen r = go.AddComponent<FEResultsScreen>();
		r.screenFSM = go.AddComponent<PlayMakerFSM>();
		foreach (string f in new[] { "scoreLandingTar", "scoreCurrentTar", "scoreTarget", "scoreCoinsTar", "bonusCoinsTar" })
			r.screenFSM.FsmVariables.Add(new FsmFloat(f));
		foreach (string b in new[] { "newPersonalBest", "showStars", "showMultiplier", "scoreValid" })
			r.screenFSM.FsmVariables.Add(new FsmBool(b));
		r.starsFsm = new GameObject("Stars").AddComponent<PlayMakerFSM>();
		foreach (string f in new[] { "score1Star", "score2Star", "score3Star" })
			r.starsFsm.FsmVariables.Add(new FsmFloat(f));
		r.challengeButton = new GameObject("Challenge");
		return UtilsMonoSceneSingleton<FEResultsScreen>.Instance;
	}

	// J15: a level goal is bought with coins from its pop-up; with the coins short the purchase is
	// refused. A bought goal counts as done for the level and in the player's stats.
	[Fact]
	public void LevelGoal_BoughtWithCoins_OnlyWhenTheyAreEnough()
	{
		TFLevelArea area = Area(1, TFLevelManager.AreaType.group1, 50);
		TFChallengeBeatPB goal = L(area, 1).gameObject.AddComponent<TFChallengeBeatPB>();
		goal.numberPBsToBeat = 1;
		L(area, 1).UpdateLevelGoals();
		Ride(Bike(0, 1, true));
		Levels().SetCurrentLevel(1, TFLevelManager.AreaType.group1, 1);
		Dialogs();
		FEHUDPopUps popUps = GoalPopUp();
		FEHUDRequirement requirement = new GameObject("Requirement").AddComponent<FEHUDRequirement>();
		requirement.tick = new GameObject("Tick");
		requirement.cross = new GameObject("Cross");
		requirement.frameGlow = Child<TDQMaterial>(requirement.gameObject, "Glow");
		requirement.timeBar = Child<FESliderBar>(requirement.gameObject, "Time");
		requirement.payoffEmitter = Child<ParticleSystem>(requirement.gameObject, "Payoff");
		new GameObject("SpecialOffer").AddComponent<FESpecialOffer>().visibility = new GameObject("Offer");
		requirement.SetGoal(goal);
		popUps.PopulatePopUp(new FEHUDPopUps.PopUpDef { id = "Challenge_PB", text = goal.GetString(), requirement = requirement });
		int cost = ServerStats.GetInt("BuyGoalCostStart", 250) + Mathf.RoundToInt(1 * ServerStats.GetFloat("BuyGoalCostMultiplier", 15f));

		TDPlayerPrefs.SetInt("Coins", cost - 1);
		BuyGoal(popUps);
		Assert.False(L(area, 1).LevelGoalCompleted());
		Assert.Equal(cost - 1, FEInfoBar.GetCoins());

		TDPlayerPrefs.SetInt("Coins", cost + 10);
		BuyGoal(popUps);
		Assert.True(L(area, 1).LevelGoalCompleted());
		Assert.Equal(10, FEInfoBar.GetCoins());
		Assert.Equal(1f, TFPlayerStats.GetStat(TFPlayerStats.StatType.levelGoals));
	}

	static void BuyGoal(FEHUDPopUps popUps)
	{
		popUps.SendMessage("OnBuyGoal", UIUser.users[0]);
		EngineLoop.Step(30);
		UtilsMonoSceneSingleton<UIQuestion>.Instance.SendMessage("OnAnswer2");
		EngineLoop.Step(30);
	}

	// The in-game goal pop-up as the HUD scene holds it.
	static FEHUDPopUps GoalPopUp()
	{
		GameObject go = new GameObject("HUDPopUps");
		go.SetActive(false);
		FEHUDPopUps p = go.AddComponent<FEHUDPopUps>();
		foreach (string name in new[] { "challenge", "coach", "coachFlip", "closeButton", "overlayGraphics", "needToBuyStuntText", "buyStunt", "challengeOkButton" })
			typeof(FEHUDPopUps).GetField(name).SetValue(p, new GameObject(name));
		p.challengeText = Child<CCText>(go, "ChallengeText");
		p.completeGoal = Child<UtilsMultiTransform>(go, "CompleteGoal").gameObject;
		p.stuntSchool = Child<UtilsMultiTransform>(go, "StuntSchool").gameObject;
		p.completeGoal.GetComponent<UtilsMultiTransform>().transforms = new[] { go.transform };
		p.stuntSchool.GetComponent<UtilsMultiTransform>().transforms = new[] { go.transform };
		go.SetActive(true);
		return UtilsMonoSceneSingleton<FEHUDPopUps>.Instance;
	}

	// A lower score keeps the best. A better one replaces it and tells the level's beat-your-best
	// goal, which here wants the best beaten on upgraded parts.
	[Fact]
	public void LowerScore_KeepsTheBest_BetterOneOnUpgradedPartsMeetsThePBGoal()
	{
		TFLevelArea area = Area(1, TFLevelManager.AreaType.group1, 50);
		TFChallengeBeatPB goal = L(area, 1).gameObject.AddComponent<TFChallengeBeatPB>();
		goal.numberPBsToBeat = 1;
		goal.pbChallengeType = TFChallengeBeatPB.BeatPBType.SameBikeUpgradedParts;
		TFBikeDefinition bike = Bike(0, 1, true);
		Ride(bike);
		Levels().SetCurrentLevel(1, TFLevelManager.AreaType.group1, 1);
		EngineLoop.Step(1);

		Levels().SaveScore(true, true, 100, 1f, 1f);
		Levels().SaveScore(true, true, 80, 1f, 1f);
		Levels().SaveScore(false, true, 300, 1f, 1f);
		Assert.Equal(100, L(area, 1).GetScore());
		Levels().SaveScore(true, true, 110, 1f, 1f);
		Assert.Equal(110, L(area, 1).GetScore());
		Assert.False(goal.HasBeenCompleted());

		bike.parts[0].Unlock(bike, 2);
		Levels().SaveScore(true, true, 120, 1f, 1f);
		Assert.Equal(2, L(area, 1).GetPBBikeParts()[0]);
		Assert.True(goal.HasBeenCompleted());
	}

	// J29: an achievement that follows a stat rises with the stat, never falls, and reaches Google
	// Play (signed in) step by step until complete.
	[Fact]
	public void StatAchievement_FollowsTheStat_OnToGooglePlay()
	{
		PlayGameServices.SetAccountForTest("p1", "Ann", new GPGAchievementMetadata { achievementId = "gpg7", numberOfSteps = 4 });
		PlayGameServices.authenticate();
		new GameObject("GooglePlay").AddComponent<TFGooglePlayServices>();
		new GameObject("Achievements").AddComponent<TFAchievementManager>().googlePlayIDs = new[] { "", "", "", "", "", "", "", "gpg7" };
		GameObject go = new GameObject("Achievement7");
		go.AddComponent<TFAchievement>().id = 7;
		TFPlayerStatAchievement follow = go.AddComponent<TFPlayerStatAchievement>();
		follow.stat = TFPlayerStats.StatType.goodJumps;
		follow.amountRequired = 4;
		EngineLoop.Step(2);

		TFPlayerStats.IncreaseStat(TFPlayerStats.StatType.goodJumps, 1);
		EngineLoop.Step(2);
		Assert.Equal(25f, TDPlayerPrefs.GetFloat("AchievementPercent7"));
		Assert.Equal(1f, PlayGameServices.getAllAchievementMetadata()[0].completedSteps);
		TFAchievementManager.SetProgress(7, 10f);
		Assert.Equal(25f, TDPlayerPrefs.GetFloat("AchievementPercent7"));

		TFPlayerStats.IncreaseStat(TFPlayerStats.StatType.goodJumps, 3);
		EngineLoop.Step(2);
		Assert.Equal(100f, TDPlayerPrefs.GetFloat("AchievementPercent7"));
		Assert.Equal(0, PlayGameServices.getAllAchievementMetadata()[0].state);
	}

	// Best and top stats keep the highest value; a stat counted per type counts in the total too.
	[Fact]
	public void Stats_BestKeepsHighest_TypedCountsAddToTotal()
	{
		TFPlayerStats.IncreaseStat(TFPlayerStats.StatType.bestDistance, 120);
		TFPlayerStats.IncreaseStat(TFPlayerStats.StatType.bestDistance, 80);
		Assert.Equal(120f, TFPlayerStats.GetStat(TFPlayerStats.StatType.bestDistance));
		TFPlayerStats.IncreaseStat(TFPlayerStats.StatType.pickups, 1, 2);
		TFPlayerStats.IncreaseStat(TFPlayerStats.StatType.pickups, 1, 3);
		Assert.Equal(1f, TFPlayerStats.GetStat(TFPlayerStats.StatType.pickups, 2));
		Assert.Equal(2f, TFPlayerStats.GetStat(TFPlayerStats.StatType.pickups));
	}
}

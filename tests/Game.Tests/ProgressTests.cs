using UnityEngine;
using static TestScene;

// Levels, bikes, player stats and achievements: the LevelDefinitions scene as it holds them
// (series > areas > levels, and the bikes), driven through the map, the level conditions, the
// results screen and the achievement components.
[Collection("Engine")]
public class ProgressTests
{
	public ProgressTests()
	{
		Fresh("lvl");
	}

	// The area button picks the first open level not yet completed.
	[Fact]
	public void AreaButton_PicksTheFirstOpenLevelNotCompleted()
	{
		TFLevelArea area = Area(1, TFLevelManager.AreaType.group1, 50, 60, 70);
		Levels.UnlockLevel(1, TFLevelManager.AreaType.group1, 1);
		Levels.UnlockLevel(1, TFLevelManager.AreaType.group1, 2);
		Ride(Bike(0, 1, true));
		Levels.SetCurrentLevel(1, TFLevelManager.AreaType.group1, 1);
		Levels.SaveScore(true, true, 55, 1f, 1f);

		Levels.SetLevelToNextInArea(1, TFLevelManager.AreaType.group1);
		Assert.Same(LevelOf(area, 2), Levels.CurrentLevel);
		Assert.Equal(1f, Levels.GetNumLevelsCompleted(1, TFLevelManager.AreaType.group1));
		Assert.Equal(0, Levels.GetNumLevels(2, TFLevelManager.AreaType.group1));
	}

	// The level's scene is added to the loaded ones; once loaded only that level's goals listen,
	// and the goals of a level stopped before listen again when it is played.
	[Fact]
	public void LoadedLevel_ListensOnlyToItsOwnGoals()
	{
		TFLevelArea area = Area(1, TFLevelManager.AreaType.group1, 50, 60);
		TFChallengeBeatPB first = LevelOf(area, 1).gameObject.AddComponent<TFChallengeBeatPB>();
		TFChallengeBeatPB second = LevelOf(area, 2).gameObject.AddComponent<TFChallengeBeatPB>();
		LevelOf(area, 1).levelScene = "Foreground";
		Levels.SetCurrentLevel(1, TFLevelManager.AreaType.group1, 1);
		AsyncOperation load = Levels.LoadLevel();
		EngineLoop.Step(2);
		Assert.True(load.isDone);

		Levels.LevelLoaded();
		Assert.False(second.enabled);
		Assert.Same(first, LevelOf(area, 1).GetGoals()[0]);
		Levels.SetCurrentLevel(1, TFLevelManager.AreaType.group1, 2);
		Levels.LevelLoaded();
		Assert.False(first.enabled);
		Assert.Same(second, LevelOf(area, 2).GetGoals()[0]);
	}

	// A whole area played level after level: each score moves the run on, the next load plays the
	// next level, and the last one keeps the run's total.
	[Fact]
	public void ConsecutiveRun_PlaysEachLevelInTurn_AndKeepsTheTotal()
	{
		TFLevelArea area = Area(1, TFLevelManager.AreaType.group1, 50, 60);
		Ride(Bike(0, 1, true));
		Levels.StartConsecutiveMode(1, TFLevelManager.AreaType.group1);
		Levels.SaveScore(true, true, 60, 1f, 1f);
		Assert.Equal(2, TFLevelManager.GetConsecutiveModeProgress());
		Levels.LoadLevel();
		Assert.Same(LevelOf(area, 2), Levels.CurrentLevel);

		Levels.SaveScore(true, true, 70, 1f, 1f);
		Assert.Equal(0, TFLevelManager.GetConsecutiveModeProgress());
		Assert.Equal(130, TDPlayerPrefs.GetInt(Levels.GetConsecutiveScoreTotalKey(1, TFLevelManager.AreaType.group1)));
	}

	// A star on level 1 opens level 2 (the default previous-level rule); the map plays the
	// unlock on the level's icon, and the unlock keys are written.
	[Fact]
	public void AStarOnALevel_UnlocksTheNextOne_OnTheMap()
	{
		TFLevelArea area = Area(1, TFLevelManager.AreaType.group1, 50, 60);
		LevelOf(area, 1).SetUnlocked(true);
		Ride(Bike(0, 1, true));
		Dialogs();
		Map(1, TFLevelManager.AreaType.group1);

		Levels.CheckUnlocks();
		Assert.False(Levels.AreUnlocksPending());
		Levels.SetCurrentLevel(1, TFLevelManager.AreaType.group1, 1);
		Levels.SaveScore(true, true, 51, 1f, 1f);
		Levels.CheckUnlocks();
		Assert.Equal(1, Levels.GetNumPendingUnlocks());

		Levels.ShowUnlock();
		Assert.True(LevelOf(area, 2).GetNewlyUnlocked());
		EngineLoop.Step(60);
		Assert.True(Levels.IsLevelUnLocked(1, TFLevelManager.AreaType.group1, 2));
		Assert.False(Levels.IsLevelNewlyUnLocked(1, TFLevelManager.AreaType.group1, 2));
		Assert.Equal(2, TDPlayerPrefs.GetInt("NumUnlockedLevels"));
		Assert.Equal("S1group1L2", TFLevelManager.GetLastLevelUnlocked());
		Assert.True(Levels.UnlockingFinished());
		Assert.False(Levels.UnlockingFinished());
	}

	// An area that needs a number of stars stays shut one star short.
	[Fact]
	public void StarUnlock_NeedsTheFullNumberOfStars()
	{
		Area(1, TFLevelManager.AreaType.group1, 50);
		TFLevelArea next = Area(1, TFLevelManager.AreaType.group2, 50);
		LevelOf(next, 1).gameObject.AddComponent<TFLevelUnlockNumLevelsStars>().numLevelStarsNeeded = 3;
		Ride(Bike(0, 1, true));
		Levels.SetCurrentLevel(1, TFLevelManager.AreaType.group1, 1);

		Levels.SaveScore(true, true, 120, 1f, 1f);
		Assert.Equal(2f, Levels.GetNumLevelStars());
		Levels.CheckUnlocks();
		Assert.False(Levels.AreUnlocksPending());

		Levels.SaveScore(true, true, 151, 1f, 1f);
		Assert.Equal(3f, Levels.GetNumLevelStars());
		Levels.CheckUnlocks();
		Assert.True(Levels.AreUnlocksPending());
	}

	// A star reward without a level pays its coins once: after a restart the rule is not due again.
	[Fact]
	public void StarReward_WithoutALevel_PaysOnlyOnce()
	{
		Area(1, TFLevelManager.AreaType.group1, 50);
		Ride(Bike(0, 1, true));
		InfoBar();
		Levels.SetCurrentLevel(1, TFLevelManager.AreaType.group1, 1);
		Levels.SaveScore(true, true, 151, 1f, 1f);
		TFLevelUnlockNumLevelsStars reward = new GameObject("ThreeStarsReward").AddComponent<TFLevelUnlockNumLevelsStars>();
		reward.numLevelStarsNeeded = 3;
		reward.coinReward = 100;
		Levels.CheckUnlocks();
		Levels.ShowUnlock();
		Assert.Equal(100, TDPlayerPrefs.GetInt("SponsorshipCoins"));

		Object.DestroyImmediate(reward.gameObject);
		new GameObject("ThreeStarsReward").AddComponent<TFLevelUnlockNumLevelsStars>().numLevelStarsNeeded = 3;
		Levels.CheckUnlocks();
		Assert.False(Levels.AreUnlocksPending());
	}

	// A goal of any two power-ups is met by a magnet and a rocket used in the run.
	[Fact]
	public void DualPowerUpGoal_OfAnyTwo_IsMetByTwoPowerUpsUsed()
	{
		TFLevelArea area = Area(1, TFLevelManager.AreaType.group1, 50);
		TFChallengeUseDualPowerUpInJump goal = LevelOf(area, 1).gameObject.AddComponent<TFChallengeUseDualPowerUpInJump>();
		goal.powerUp1 = TFPowerUpBase.powerUpType.max;
		goal.powerUp2 = TFPowerUpBase.powerUpType.max;
		Ride(Bike(0, 1, true));
		Levels.SetCurrentLevel(1, TFLevelManager.AreaType.group1, 1);
		TFPowerUpManager powerUps = RideGameTests.PowerUps();
		EngineLoop.Step(1);

		powerUps.UsePowerUp(TFPowerUpBase.powerUpType.magnet);
		Assert.False(goal.HasBeenCompleted());
		powerUps.UsePowerUp(TFPowerUpBase.powerUpType.rocket);
		Assert.True(goal.HasBeenCompleted());
	}

	// The run's coins are paid out when the results are left, and the score is kept as the
	// level's personal best with the bike it was made on.
	[Fact]
	public void Results_PayTheRunsCoins_AndSaveThePersonalBest()
	{
		TFLevelArea area = Area(1, TFLevelManager.AreaType.group1, 50);
		Ride(Bike(0, 1, true));
		Levels.SetCurrentLevel(1, TFLevelManager.AreaType.group1, 1);
		FEResultsScreen results = ResultsScreen();
		results.CoinPickedUp();
		results.CoinPickedUp();
		int coins = FEInfoBar.GetCoins();

		results.SetResults(true, true, 1f, 140f, null, 140f, new System.Collections.Generic.List<TFJumpStats.ScoreElement>(), true, 0, 0);
		Levels.SaveScore(true, true, 140, 6f, 2.5f);
		results.AwardCoins();

		Assert.Equal(coins + 2, FEInfoBar.GetCoins());
		Assert.Equal(140, LevelOf(area, 1).GetScore());
		Assert.Equal(140, TDPlayerPrefs.GetInt("S1group1L1Sco"));
		Assert.Equal(0, LevelOf(area, 1).GetPBBikeID());
		Assert.Equal(2.5f, LevelOf(area, 1).GetPBRamp());
		Assert.True(Levels.IsLevelCompleted(1, TFLevelManager.AreaType.group1, 1));
	}

	// A level goal is bought with coins from its pop-up; with the coins short the purchase is
	// refused. A bought goal counts as done for the level and in the player's stats.
	[Fact]
	public void LevelGoal_BoughtWithCoins_OnlyWhenTheyAreEnough()
	{
		TFLevelArea area = Area(1, TFLevelManager.AreaType.group1, 50);
		TFChallengeBeatPB goal = LevelOf(area, 1).gameObject.AddComponent<TFChallengeBeatPB>();
		goal.numberPBsToBeat = 1;
		LevelOf(area, 1).UpdateLevelGoals();
		Ride(Bike(0, 1, true));
		Levels.SetCurrentLevel(1, TFLevelManager.AreaType.group1, 1);
		UIUser user = Dialogs();
		FEHUDPopUps popUps = GoalPopUp();
		FEHUDRequirement requirement = new GameObject("Requirement").AddComponent<FEHUDRequirement>();
		Fill(requirement, "tick", "cross", "frameGlow", "timeBar", "payoffEmitter");
		new GameObject("SpecialOffer").AddComponent<FESpecialOffer>().visibility = new GameObject("Offer");
		requirement.SetGoal(goal);
		popUps.PopulatePopUp(new FEHUDPopUps.PopUpDef { id = "Challenge_PB", text = goal.GetString(), requirement = requirement });
		int cost = ServerStats.GetInt("BuyGoalCostStart", 250) + Mathf.RoundToInt(1 * ServerStats.GetFloat("BuyGoalCostMultiplier", 15f));

		TDPlayerPrefs.SetInt("Coins", cost - 1);
		BuyGoal(popUps, user);
		Assert.False(LevelOf(area, 1).LevelGoalCompleted());
		Assert.Equal(cost - 1, FEInfoBar.GetCoins());

		TDPlayerPrefs.SetInt("Coins", cost + 10);
		BuyGoal(popUps, user);
		Assert.True(LevelOf(area, 1).LevelGoalCompleted());
		Assert.Equal(10, FEInfoBar.GetCoins());
		Assert.Equal(1f, TFPlayerStats.GetStat(TFPlayerStats.StatType.levelGoals));
	}

	static void BuyGoal(FEHUDPopUps popUps, UIUser user)
	{
		popUps.SendMessage("OnBuyGoal", user);
		Answer(2);
	}

	// The in-game goal pop-up as the HUD scene holds it.
	static FEHUDPopUps GoalPopUp()
	{
		GameObject go = new GameObject("HUDPopUps");
		go.SetActive(false);
		FEHUDPopUps p = go.AddComponent<FEHUDPopUps>();
		Fill(p, "challenge", "coach", "coachFlip", "closeButton", "overlayGraphics", "needToBuyStuntText", "buyStunt", "challengeOkButton", "challengeText", "completeGoal", "stuntSchool");
		p.completeGoal.AddComponent<UtilsMultiTransform>().transforms = new[] { go.transform };
		p.stuntSchool.AddComponent<UtilsMultiTransform>().transforms = new[] { go.transform };
		go.SetActive(true);
		return UtilsMonoSceneSingleton<FEHUDPopUps>.Instance;
	}

	// A lower score keeps the best. A better one replaces it and tells the level's beat-your-best
	// goal, which here wants the best beaten on upgraded parts.
	[Fact]
	public void LowerScore_KeepsTheBest_BetterOneOnUpgradedPartsMeetsThePBGoal()
	{
		TFLevelArea area = Area(1, TFLevelManager.AreaType.group1, 50);
		TFChallengeBeatPB goal = LevelOf(area, 1).gameObject.AddComponent<TFChallengeBeatPB>();
		goal.numberPBsToBeat = 1;
		goal.pbChallengeType = TFChallengeBeatPB.BeatPBType.SameBikeUpgradedParts;
		TFBikeDefinition bike = Bike(0, 1, true);
		Ride(bike);
		Levels.SetCurrentLevel(1, TFLevelManager.AreaType.group1, 1);
		EngineLoop.Step(1);

		Levels.SaveScore(true, true, 100, 1f, 1f);
		Levels.SaveScore(true, true, 80, 1f, 1f);
		Levels.SaveScore(false, true, 300, 1f, 1f);
		Assert.Equal(100, LevelOf(area, 1).GetScore());
		Levels.SaveScore(true, true, 110, 1f, 1f);
		Assert.Equal(110, LevelOf(area, 1).GetScore());
		Assert.False(goal.HasBeenCompleted());

		bike.parts[0].Unlock(bike, 2);
		Levels.SaveScore(true, true, 120, 1f, 1f);
		Assert.Equal(2, LevelOf(area, 1).GetPBBikeParts()[0]);
		Assert.True(goal.HasBeenCompleted());
	}

	// An achievement that follows a stat rises with the stat, never falls, and reaches Google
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

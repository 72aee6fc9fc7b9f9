/*
 * Shows the end-of-run results. SetResults takes the jump outcome and score elements, writes
 * targets into PlayMaker FSM variables and works out coins. DisplayResults then navigates to the
 * score HUD, and OnEnter starts the tally. Coins gathered during the run build up through
 * CoinPickedUp, and AwardCoins pays them out and zeroes them when the screen is left. For the
 * send-challenge, shop and endless prerace scenes the results stay alive: the FEScreenTransition
 * component is enabled, and on return OnEnter only switches the TV back on instead of replaying
 * the tally.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using HutongGames.PlayMaker;

public class FEResultsScreen : UtilsMonoSceneSingleton<FEResultsScreen>
{
	#region Variables

	/// <summary>
	/// Set true when OnEnter shows results with an FSM present, and false again when leaving for a
	/// non-transition scene. Read through DisplayingResults.
	/// </summary>
	bool displayingResults;

	public TFResultsScreenChallenges challenges;
	public PlayMakerFSM screenFSM;
	public PlayMakerFSM starsFsm;
	public TFScoreHudBtns	scoreHudBtns;	
	public FEScoresList scoresList;
	public CCText title;
	public FETVRender tv;
	public GameObject continueArrow;
	public GameObject continueMap;
	public GameObject challengeButton;
	public GameObject continueButton;
	public FEBadge shopBadge;
	public FEBadge challengesBadge;
	public FERechallengeDialog rechallengeDialog;
	public FEMissionAward missionAward;
	public FEHUD2Leaderboard hud2Leaderboard;
	
	public CCText bestScore = null;
	bool goingToChallengeScreen = false;

	FEScreenTransition transition;

	/// <summary>
	/// Static, so subscribers are shared by every instance. It is invoked with the running coin
	/// count after each pickup and after Reset.
	/// </summary>
	public static Action<int> coinsPickedUpChanged = null;

	List<TFJumpStats.ScoreElement>	scoreElements;

	/// <summary>
	/// Coins gathered this run. CoinPickedUp adds to it, SetResults recalculates it, and AwardCoins
	/// pays it out and clears it.
	/// </summary>
	int			CoinsToAward;
	float		xpToAward;

	float		stuntScore;
	/// <summary>
	/// Rounded copy of the last SetResults total. It feeds the best-distance stat, the series
	/// screen, the checkpoint name and the video metadata.
	/// </summary>
	public int		totalScore;

	bool		scoreValid = false;

	bool		failedThisJump;

	#endregion

	#region class methods
	
	public override void Init()
	{
		displayingResults = false;
		// When the scene was not loaded through UtilsLoadScene, it fills itself with test results
		// once the LevelDefinitions scene has loaded.
		if(!UtilsLoadScene.LoadedByUtilsLoadScene(name))
		{
			UtilsScene.CallWhenLoaded("LevelDefinitions",EnterScreenFromEditor);
		}
	}

	/// <summary>
	/// Re-enables the leaderboard that OnEnter disabled for a fresh result, then records this run's
	/// total as best distance if it beats the stored one.
	/// </summary>
	public void CanInteract()
	{
		if(UtilsMonoSceneSingleton<FEResultsScreen>.Instance.hud2Leaderboard != null)
		{
			UtilsMonoSceneSingleton<FEResultsScreen>.Instance.hud2Leaderboard.CanInteract(true);
		}

		int bestDistance = (int)TFPlayerStats.GetStat(TFPlayerStats.StatType.bestDistance);
		// Records the new best only when beaten. For a best stat such as bestDistance,
		// IncreaseStat keeps the higher of the stored value and the score; it does not add.
		if(bestDistance < totalScore)
		{
			TFPlayerStats.IncreaseStat(TFPlayerStats.StatType.bestDistance,totalScore);
		}
	}

	/// <summary>
	/// Returns the larger of the stored best distance and this run's total without writing the
	/// stat; stored 900 with a total of 1200 returns 1200.
	/// </summary>
	public int GetBestScore()
	{
		int bestDistance = (int)TFPlayerStats.GetStat(TFPlayerStats.StatType.bestDistance);
		if(bestDistance < totalScore)
		{
			return totalScore;
		}
		return bestDistance;
	}

	/// <summary>
	/// Builds ten placeholder elements. baseScore runs 0 to 900 in steps of 100 and the multiplier
	/// cycles 1, 2, 3, so element 4 scores 400 x 2. The results are set as a landed, completed jump
	/// with a new personal best.
	/// </summary>
	void EnterScreenFromEditor(object userData)
	{
		float[] pickUpScore = new float[3];

		List<TFJumpStats.ScoreElement>	scoreElements = new List<TFJumpStats.ScoreElement>();

		for(int i=0;i<10;i++)
		{
			TFJumpStats.ScoreElement element = new TFJumpStats.ScoreElement();
			element.bitmap = null;
			element.baseScore = 100*i;
			element.multiplier = i%3+1;
			element.name = "Test Element "+i;
			scoreElements.Add(element);
		}
		SetResults(true, true, 7.0f, 3000.0f, pickUpScore, 8000, scoreElements, true, 30, 100);
		
		DisplayResults();
	}

	/// <summary>
	/// Zeroes the coin count and tells listeners, so any counter they show drops to 0.
	/// </summary>
	public void Reset()
	{
		CoinsToAward = 0;

		// anyone interested??
		if(coinsPickedUpChanged != null)
		{
			coinsPickedUpChanged(CoinsToAward);
		}
	}

	/// <summary>
	/// Each pickup adds one coin, or two when the CoinDoubler purchase is owned, and listeners get
	/// the new total.
	/// </summary>
	public void CoinPickedUp()
	{
		CoinsToAward++;

		if(IAPItems.IsOwned(IAPItem.Items.CoinDoubler))
			CoinsToAward++;

		// anyone interested??
		if(coinsPickedUpChanged!=null)
		{
			coinsPickedUpChanged(CoinsToAward);
		}
	}

	public int GetNumCoinsPickedUp()
	{
		return CoinsToAward;
	}

	public bool IsScoreValid()
	{
		return scoreValid;
	}

	public bool GetFailedThisJump()
	{
		return failedThisJump;
	}

	/// <summary>
	/// Must run before OnEnter, which hands the stored score elements to the scores list and
	/// animates toward the FSM targets set here. The caller's list is copied, so adding to it or
	/// removing from it later doesn't reach this screen.
	/// </summary>
	public void SetResults(bool jumpLanded, bool levelTaskCompleted, float landingScore, float stuntScore, float[] pickUpScore, float totalScore, List<TFJumpStats.ScoreElement>	scoreElements, bool newPB, int bonusScore, int prevBestScore)
	{
		this.scoreElements = new List<TFJumpStats.ScoreElement>();
		int bonusPointsForChallenges = 0;

		if(bestScore)
			bestScore.Text = prevBestScore.ToString();

		foreach(TFJumpStats.ScoreElement element in scoreElements)
		{
			bonusPointsForChallenges += element.baseScore * element.multiplier;
			this.scoreElements.Add(element);
		}

		this.stuntScore = stuntScore;

		// Stars appear only for a landed jump that completed the level task, and never in the
		// Skater area. Any other outcome marks the jump as failed.
		bool showStars;
		if(jumpLanded && levelTaskCompleted)
		{
			if(UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentArea == TFLevelManager.AreaType.Skater)
			{
				showStars = false;
			}
			else
			{
				showStars = true;
			}
			failedThisJump = false;
		}
		else
		{
			failedThisJump = true;
			showStars = false;
		}

		FsmFloat	landingScoreFsm = screenFSM.FsmVariables.GetFsmFloat("scoreLandingTar");
		FsmFloat	scoreFsm = screenFSM.FsmVariables.GetFsmFloat("scoreCurrentTar");
		FsmFloat	totalScoreFsm = screenFSM.FsmVariables.GetFsmFloat("scoreTarget");
		FsmFloat	score1Star;
		FsmFloat	score2Star;
		FsmFloat	score3Star;
		FsmBool		newPersonalBest = screenFSM.FsmVariables.GetFsmBool("newPersonalBest");
		FsmBool		showStarsFsm = screenFSM.FsmVariables.GetFsmBool("showStars");
		FsmBool		showMultiplier = screenFSM.FsmVariables.GetFsmBool("showMultiplier");
		FsmBool		scoreValidFsm = screenFSM.FsmVariables.GetFsmBool("scoreValid");

		newPersonalBest.Value = jumpLanded && newPB && levelTaskCompleted;

		showMultiplier.Value = jumpLanded;
		scoreValid = jumpLanded && levelTaskCompleted;
		landingScoreFsm.Value = landingScore;
		scoreFsm.Value = 0;
		scoreFsm.Value = totalScore;
		scoreValid = true;

		// With bonusScore zeroed here, stuntScore is left unchanged and scoreTarget receives the
		// full total.
		bonusScore = 0;
		this.stuntScore -= bonusScore;

		scoreValidFsm.Value = scoreValid;
		totalScoreFsm.Value = totalScore - bonusScore;
		showStarsFsm.Value = showStars;
		score1Star = starsFsm.FsmVariables.GetFsmFloat("score1Star");
		score2Star = starsFsm.FsmVariables.GetFsmFloat("score2Star");
		score3Star = starsFsm.FsmVariables.GetFsmFloat("score3Star");

		TFLevelManager levelMgr = UtilsMonoSceneSingleton<TFLevelManager>.Instance;
		TFLevelDefinition levelDef = levelMgr.CurrentLevel;

		if(levelTaskCompleted && showStars)
		{
			score1Star.Value = levelDef.GetTarget(1);
			score2Star.Value = levelDef.GetTarget(2);
			score3Star.Value = levelDef.GetTarget(3);
		}
		else
		{
			// Without stars, the thresholds sit just above the total (500 gives 501, 502 and 503),
			// so the score reaches none of them.
			score1Star.Value = totalScore + 1;
			score2Star.Value = totalScore + 2;
			score3Star.Value = totalScore + 3;
		}

		int tvBonusCoins = 0;

		// The coins are the pickup count unchanged. The outfit bonus from ShopItemOutfit.CoinBonus
		// is added only to the bonusCoinsTar display value, not to CoinsToAward.
		CoinsToAward = CalculateCoinsToAward(totalScore, newPB, jumpLanded, levelTaskCompleted,out tvBonusCoins);
		xpToAward = CalculateXPToAward(totalScore, newPB, stuntScore);

		FsmFloat coinsToAward = screenFSM.FsmVariables.GetFsmFloat("scoreCoinsTar");
		coinsToAward.Value = CoinsToAward;
		FsmFloat tvBonusFsm = screenFSM.FsmVariables.GetFsmFloat("bonusCoinsTar");
		tvBonusFsm.Value = CoinsToAward + tvBonusCoins;
		FsmFloat stuntScoreTar = screenFSM.FsmVariables.GetFsmFloat("bonusScoreTar");
		// Only written when the FSM defines this variable.
		if(stuntScoreTar != null)
			stuntScoreTar.Value = totalScore;

		// Mathf.RoundToInt sends halves to the nearest even integer, so 1234.5 becomes 1234.
		this.totalScore = Mathf.RoundToInt(totalScore);

		// The challenge button is shown for every result except in the Skater, freestyle and
		// group7 areas.
		bool showChallengeButton = newPB;
		showChallengeButton = true;
		if(showChallengeButton)
		{
			if (UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentArea == TFLevelManager.AreaType.Skater ||
				UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentArea == TFLevelManager.AreaType.freestyle ||
				UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentArea == TFLevelManager.AreaType.group7)
			{
				showChallengeButton = false;
			}
		}
		challengeButton.SetActive(showChallengeButton);
	}
	
	private float CalculateXPToAward(float score, bool newPB, float jumpDistance)
	{
		return 0.0f;
	}

	/// <summary>
	/// Returns the coins already picked up as the award and reports through tvBonusCoins the outfit
	/// bonus for that count. The score and flags are not consulted.
	/// </summary>
	private int CalculateCoinsToAward(float score, bool newPB,bool jumpLanded, bool levelTaskCompleted, out int tvBonusCoins)
	{
		tvBonusCoins = ShopItemOutfit.CoinBonus(CoinsToAward);
		return CoinsToAward;
	}

	public void DisplayResults()
	{
		UtilsMonoSingleton<UtilsHistory>.Instance.GoTo("ScoreHUD2");
	}

	/// <summary>
	/// Stops any video recording, credits the coins to the info bar and zeroes the count, so a
	/// second call awards nothing until more coins are picked up.
	/// </summary>
	public void AwardCoins()
	{
		if(Everyplay.SharedInstance)
		{
			Everyplay.SharedInstance.StopRecording();
		}
		
		FEInfoBar.AwardCoins(CoinsToAward);
		CoinsToAward = 0;
	}

	public bool AwardXP(Action onComplete)
	{
		return false;
	}
	
	/// <summary>
	/// Turns the transition off once entering has finished, so it runs only when something enables
	/// it again.
	/// </summary>
	void OnScreenTransitionEnterComplete()
	{
		if(transition != null)
		{
			transition.enabled = false;
		}
	}
	
	/// <summary>
	/// Re-entry from a transition screen only switches the TV on, sets backToScreen and re-enables
	/// challenges. The score tally is not replayed and the run-end steps (unlocks, series,
	/// checkpoint) don't repeat.
	/// </summary>
	void OnEnter()
	{
		if(challengesBadge != null)
		{
			challengesBadge.Number = UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentLevel.challenges.Count;
		}

		FsmBool backToScreen = screenFSM.FsmVariables.GetFsmBool("backToScreen");
		backToScreen.Value = false;
		
		FsmBool showScoreHUD = screenFSM.FsmVariables.GetFsmBool("showScoreHUD");
		showScoreHUD.Value = false;

		if(IsTransitionScreen( UtilsMonoSingleton<UtilsHistory>.Instance.HidingScene.name))
		{
			tv.SwitchOn(0);
			if(screenFSM)
			{
				backToScreen.Value = true;
				displayingResults = true;
			}
			UtilsMonoSceneSingleton<TFChallengeMgr>.Instance.FindAndEnableActiveChallenges();
		}
		else
		{
			// The leaderboard stays non-interactive until CanInteract is called.
			if(hud2Leaderboard != null)
			{
				hud2Leaderboard.CanInteract(false);
			}
			UtilsMonoSceneSingleton<FECommonBackground>.Instance.ScaleOn(null);

			UtilsMonoSceneSingleton<TFLevelManager>.Instance.CheckUnlocks();

			if(scoreHudBtns)
			{
				scoreHudBtns.DisplayBtns();
			}
	
			if(screenFSM)
			{
				UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayFESound("Stats_InOut",1.0f,1.0f);
				showScoreHUD.Value = true;
				// showScoreHUD is reused here to clear a different FSM flag,
				// scoreFinishedAddingElements.
				showScoreHUD = screenFSM.FsmVariables.GetFsmBool("scoreFinishedAddingElements");
				showScoreHUD.Value = false;
				FEInfoBar.Instance.Visible = true;
				displayingResults = true;
			}
	
			// Without a scores list, the tally jumps straight to the stunt score through
			// ShowTotalScore.
			if(scoresList)
			{
				scoresList.BeginShowingScores(scoreElements);
			}
			else
			{
				ShowTotalScore();
			}

			if(UtilsMonoSceneSingleton<FESeriesScreen>.InstantiateIfSceneExists())
			{
				UtilsMonoSceneSingleton<FESeriesScreen>.Instance.RunEnded(totalScore);
			}

			// The name uses the remainder of the total divided by 500, times 500. A total of 1234
			// gives 234 * 500, so the name is Distance117000.
			RenrivanTF.PassCheckpoint("Distance"+((totalScore%500)*500));
		}

		challenges.SetChallengeStrings();

		if(shopBadge)
		{
			float numForBadge = FEShop.GetNumForBadge();
			shopBadge.Number = (int)numForBadge;
		}
	    if (title)
			title.Text = TFLevelManager.GetLevelName(UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentLevel);
		if (continueButton)
			continueButton.SetActive(true);
	}
	/// <summary>
	/// Overwrites the scoreCurrentTar value, which SetResults set to the total, with the stored
	/// stunt score.
	/// </summary>
	public void ShowTotalScore()
	{
		if(screenFSM)
		{
			Debug.Log("ShowScore");

			FsmFloat scoreFsm = screenFSM.FsmVariables.GetFsmFloat("scoreCurrentTar");
			scoreFsm.Value = this.stuntScore;
		}
	}

	// Use this for initialization
	void Awake()
	{
		// The transition starts disabled. OnBeginLeave, OnChallenge and the shop button enable it
		// when leaving for the challenge or shop screens, and OnScreenTransitionEnterComplete
		// turns it off again.
		transition = GetComponent<FEScreenTransition>();
		transition.enabled = false;
	}
		
	/// <summary>
	/// Coins are paid first, so they are credited whichever way the screen is left. Leaving for a
	/// transition screen keeps the score HUD and displayingResults as they are; any other
	/// destination hides the HUD.
	/// </summary>
	public void OnBeginLeave()
	{
		// give the coins...
		AwardCoins();

		tv.SwitchOff();

		if(IsTransitionScreen(UtilsMonoSingleton<UtilsHistory>.Instance.ShowingScene.name))
		{
			transition.enabled = true;
		}
		else if(screenFSM)
		{
			UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayFESound("Stats_InOut",1.0f,1.0f);
			screenFSM.SendEvent("GameMgrhideScoreHUD");
			displayingResults = false;
		}
	}
	
	public bool DisplayingResults()
	{
		return displayingResults;
	}

	/// <summary>
	/// Stops recording and tags the recording with the level name, this run's total and the level's
	/// attempt count.
	/// </summary>
	void StopVideo()
	{
		if(Everyplay.SharedInstance)
		{
			Everyplay.SharedInstance.StopRecording();
	
			TFLevelManager levelMgr = UtilsMonoSceneSingleton<TFLevelManager>.Instance;
			TFLevelArea area = UtilsMonoSceneSingleton<TFLevelManager>.Instance.GetArea(levelMgr.CurrentSeriesNum,levelMgr.CurrentArea);
	
			Everyplay.SharedInstance.SetMetadata("level_name",TFLevelManager.GetLevelName(levelMgr.CurrentLevel));
			Everyplay.SharedInstance.SetMetadata("score", totalScore);
			Everyplay.SharedInstance.SetMetadata("attempts",levelMgr.CurrentLevel.GetNumAttempts());
		}
	}

	public void OnReplayVideo(UIUser user)
	{
		StopVideo();

		if(Everyplay.SharedInstance)
		{
			Everyplay.SharedInstance.PlayLastRecording();
		}
	}

	public void OnChallenge(UIUser user)
	{
		transition.enabled = true;
		
		FESendChallengeScreen challengeToSend = UtilsMonoSceneSingleton<FESendChallengeScreen>.Instance;
		
		challengeToSend.Open (DLeaderboard.GetLeaderboard("leaderboard1"), FESendChallengeScreen.Modes.SendChallenge);
	}
	
	public FEMissionAward GetAwardPopUp()
	{
		return missionAward;
	}
	
	public void OnRetry()
	{
		UtilsMonoSceneSingleton<TFGameMgr>.Instance.LeaveLevel();
		UtilsMonoSceneSingleton<TFLevelManager>.Instance.GoToEndlessLevel(0.4f,0.7f);
	}
	
	/// <summary>
	/// Matches the name exactly against the three scenes that keep the results alive. A null name
	/// throws on CompareTo.
	/// </summary>
	private bool IsTransitionScreen(string sceneName)
	{
		if(sceneName.CompareTo("SendChallenge") == 0 || sceneName.CompareTo("Shop") == 0 || sceneName.CompareTo("EndlessPrerace") == 0)
		{
			return true;
		}
		return false;
	}
	#endregion
}

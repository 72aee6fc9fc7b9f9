/*
 * Routes popup requests to either the challenge panel or the coach panel, fills in their text and
 * buttons, and shows them through FEPopUp, or through FEPauseHUD when the game should pause.
 * ShowPopUp picks a type from the id prefix. If a different type is already open, it hides that
 * one first, and PopUpHideFinished then fills and shows the new one once the hide completes; the
 * same type is just refilled in place. currentPopUp holds Max while nothing is open, and
 * CloseFinished resets it, unpauses if a pause was asked for, and notifies FEHUDRequirements.
 * OnAnswer re-enables stunt input and runs the OK callback, and the buy-goal and stunt-school
 * flows ask a question before ending in OnAnswer.
 */
using UnityEngine;
using System;

/// <summary>
/// Handles the stuff thats on the popup. hides and shows it and places the background on top of the pause.
/// More like and intermediary between the FEPopUp and everything else.
/// </summary>

public class FEHUDPopUps : UtilsMonoSceneSingleton<FEHUDPopUps>
{
	/// <summary>
	/// Reads Max while no popup is open.
	/// </summary>
	public PopUpTypes CurrentType { get { return currentPopUp; } }
	
	public GameObject challenge;
	public CCText challengeText;
	
	
	public GameObject coach;
	public GameObject coachFlip;
	
	public GameObject completeGoal;
	public GameObject stuntSchool;

	public CCText coachText;
	public CCText coachTextTop;
	public CCText coachOkActionText;
	
	public GameObject overlayGraphics;
	
	public GameObject needToBuyStuntText;
	public GameObject buyStunt;
	public CCText buyStuntAmount;
	
	
	public GameObject closeButton;
	
	/// <summary>
	/// PopulatePopUp gives coachText the narrow width when an overlay graphic is shown and the wide
	/// width otherwise.
	/// </summary>
	public float coachNarrowWidth = 15.14f;
	public float coachWideWidth = 24f;

	/// <summary>
	/// Max is the "nothing shown" state; ShowPopUp checks it to decide whether the current popup
	/// must be hidden first.
	/// </summary>
	private PopUpTypes currentPopUp = PopUpTypes.Max;
	/// <summary>
	/// Passed unchanged to both FEPopUp.Show and FEPauseHUD.Toggle.
	/// </summary>
	public float popUpHeight = 950f;
	/// <summary>
	/// The id selects the popup type and the overlay graphic by prefix. A requirement whose goal
	/// has a required stunt makes the stunt school button appear.
	/// </summary>
	public class PopUpDef 
	{
		public string text;
		public string id;
		public FEHUDRequirement requirement;
	}
	
	/// <summary>
	/// GetType tests these names in declaration order and returns the first prefix match. Max is
	/// both the loop bound and the "none" value.
	/// </summary>
	public enum PopUpTypes
	{
		Challenge,
		Coach_Rotate,
		CoachL_Rotate,
		Coach,
		
		Max,
	}
	
	PopUpDef currentDef;
	bool showCloseButton;
	System.Action onClickOK;
	
	/// <summary>
	/// Accumulated with |= in ShowPopUp, so once any request asks to pause it stays set until
	/// CloseFinished clears it.
	/// </summary>
	bool pauseGame;
	
    /// <summary>
    /// Set on every ShowPopUp and cleared by OnAnswer; while set, OnShowHide makes stunt input
    /// follow popup visibility.
    /// </summary>
    public bool dissableStuntInputOnHide;
	
	public PlayMakerFSM rampHintStateMachine;
	public bool showHint;
	public float timeToFirstHint = 2f;
	public float timeToRepeatHint = 4f;
	public float timeSinceLastHint;
	
	public GameObject challengeOkButton;
	public GameObject coachOkButton;
	
	public override void Init()
	{
		UtilsShowHide.MoveToLayer(challenge.transform, LayerMask.NameToLayer("hidden"));
		UtilsShowHide.MoveToLayer(coach.transform, LayerMask.NameToLayer("hidden"));
	}
	
	/// <summary>
	/// The explicit _Multi checks come first because an id such as "Coach_Multi2" does not start
	/// with "Coach_Rotate", so the loop alone would match it to plain Coach. Unknown ids log an
	/// error and return Max.
	/// </summary>
	PopUpTypes GetType(string popUpID)
	{
		if (popUpID.StartsWith("Coach_Multi"))
		{
			return PopUpTypes.Coach_Rotate;
		}
		if (popUpID.StartsWith("CoachL_Multi"))
		{
			return PopUpTypes.CoachL_Rotate;
		}
		
		for(int i=0; i<(int)PopUpTypes.Max; ++i)
		{
			PopUpTypes type = (PopUpTypes)i;
			string start = type.ToString();
			
			if (popUpID.StartsWith(start))
			{
				return type;
			}
		}
		
		Debug.LogError(popUpID + " does not start with a PopUpType");
		return PopUpTypes.Max;
	}
	
	public void ShowPopUp(PopUpDef def, System.Action onClickOK)
	{
		ShowPopUp(def, onClickOK, false);
	}
	
	public void ShowPopUp(PopUpDef def, System.Action onClickOK, bool pauseGame)
	{
        dissableStuntInputOnHide = true;
		
		this.onClickOK = onClickOK;
		
		// A later request without a pause cannot cancel a pause asked for earlier.
		this.pauseGame |= pauseGame;
		
		PopUpTypes type = GetType(def.id);
		
		if (currentPopUp != PopUpTypes.Max)
		{
			if (currentPopUp != type)
			{
				// def travels as the hide's user data and reaches PopUpHideFinished.
				FEPopUp.Instance.Hide(new FEPopUp.HideCompleted(PopUpHideFinished), def);
			}
			else
			{
				// The same type stays on screen and is only refilled; no hide or show animation
				// runs and currentPopUp is unchanged.
				PopulatePopUp(def);
			}
		}
		else
		{
			PopUpHideFinished(def);
		}
	}
	
	public void Close(System.Action hideComplete)
	{	
		// Nothing is open, so the callback runs immediately instead of waiting for a hide.
		if (currentPopUp == PopUpTypes.Max)
		{
			if (hideComplete != null)
			{
				hideComplete();
			}
			return;
		}
		
		// hideComplete is carried as user data into CloseFinished.
		FEPopUp.Instance.Hide(new FEPopUp.HideCompleted(CloseFinished), hideComplete);
	}
	
	void CloseFinished(System.Object userData)
	{
		currentPopUp = PopUpTypes.Max;
		
		System.Action onHideComplete = userData as System.Action;
		
		// Unpauses only if this class asked for the pause and the game is still paused.
		if (pauseGame && FEPauseHUD.Instance.IsPaused())
		{
			bool show = true;
			FEPauseHUD.Instance.HiddenSoUnpause(show);
		}
		
		pauseGame = false;
		
		FEHUDRequirements.Instance.PopUpClosed();
		
		if (onHideComplete != null)
		{
			onHideComplete();
		}
		
	}
	
	/// <summary>
	/// Runs after the previous popup has hidden, or directly from ShowPopUp when nothing was open.
	/// </summary>
	void PopUpHideFinished(System.Object userData)
    {
		PopUpDef def = userData as PopUpDef;
		
		currentPopUp = GetType(def.id);
		
		GameObject popUp = PopulatePopUp(def);
		
		// Pauses together with showing the popup only if a pause is wanted and the game is not
		// already paused; otherwise it shows through FEPopUp. Both paths report back to
		// OnShowHide.
		if (pauseGame && !FEPauseHUD.Instance.IsPaused())
		{
			FEPauseHUD.Instance.Toggle(popUp, popUpHeight, new System.Action<System.Object, bool>(OnShowHide));
		}
		else
		{
			FEPopUp.Instance.Show(popUpHeight, popUp, OnShowHide);
		}
    }
	
	/// <summary>
	/// While the flag is set, stunt input is enabled when the popup shows and disabled when it
	/// hides.
	/// </summary>
	void OnShowHide(System.Object o, bool show)
	{
		
	    if (dissableStuntInputOnHide)
		{	
			Debug.Log("TFGameMgr.Instance.StuntInput.enabled= "+show);
			TFGameMgr.Instance.StuntInput.enabled = show;
		}
	}
	
	public void PlayPressRequirementHint(bool show)
	{
		showHint = show;
		if (rampHintStateMachine)
		{
			if (show)
			{
				rampHintStateMachine.gameObject.SetActive(true);
				// Primes the counter so the first hint comes after timeToFirstHint. With 4 and 2,
				// the counter starts at 2 and passes 4 after 2 more seconds.
				timeSinceLastHint = timeToRepeatHint - timeToFirstHint;
				enabled = true;
			}
			else
			{
				// A hint that is playing gets the HideRampHint event and is allowed to finish;
				// Update then disables this component and the hint object once it is idle.
				if (PlayingHint())
				{
					rampHintStateMachine.SendEvent("HideRampHint");
				}
				else
				{
					enabled = false;
					rampHintStateMachine.gameObject.SetActive(false);	
				}
			}
		}
	}
	
	bool PlayingHint()
	{
		// Counts as playing only when the active state name is longer than 4 characters and does
		// not begin with "Idle". A null name, or a name like "Idle" itself, counts as not playing.
		if (rampHintStateMachine && rampHintStateMachine.ActiveStateName != null && rampHintStateMachine.ActiveStateName.Length > 4)
		{
			if (rampHintStateMachine.ActiveStateName.Substring(0, 4).CompareTo("Idle") != 0)
			{
				return true;	
			}
		}
		
		return false;
	}
	
	void Update()
	{
		// The counter only grows while no hint is playing and is zeroed during playback, so the
		// repeat interval is measured from the end of the previous hint.
		if (showHint)
		{
			if (!PlayingHint())
			{	
				timeSinceLastHint += Time.deltaTime;
			}
			else
			{
				timeSinceLastHint = 0.0f;		
			}
			
			if (timeSinceLastHint > timeToRepeatHint)
			{
				if (rampHintStateMachine)
				{
					rampHintStateMachine.SendEvent("ShowRampHint");
				}
				
				timeSinceLastHint = 0f;
			}
		}
		else
		{
			// With hints off, waits for a playing hint to end, then turns off both this
			// component's Update and the hint object.
			if (!PlayingHint())
			{
				enabled = false;
				rampHintStateMachine.gameObject.SetActive(false);
			}
		}
	}


    /// <summary>
    /// Resets the close button and the press hint, then sets up the panel for the type. It returns
    /// the challenge or coach panel, or null for Max. The shared buttons are laid out after the
    /// switch for every type.
    /// </summary>
    public GameObject PopulatePopUp( PopUpDef def )
    {
		currentDef = def;
		
		showCloseButton = false;
		
		GameObject activePopUp = null;
		
		PopUpTypes type = GetType(def.id);
		
		PlayPressRequirementHint(false);
 
		bool hasOverlayGraphics = false;
		bool needMoreStunt = false;
		
		Vector3 coachScale = Vector3.one;
				
		switch(type)
		{
		    case PopUpTypes.Challenge :
				activePopUp = challenge;
				
				if (def.id.CompareTo("Challenge_Level1Pre2") == 0)
				{
					FEHUDRequirements.Instance.ShowRequirements(true);	
					// This one popup shows the requirements with no OK button and starts the
					// repeating ramp hint instead.
					challengeOkButton.SetActiveRecursively(false);
					PlayPressRequirementHint(true);
				}
				else
				{
					if (def.id.CompareTo("Challenge_Level2Pre1") == 0)
					{
						FEHUDRequirements.Instance.ShowRequirements(true);	
					}
					else if (def.id.CompareTo("Challenge_Level4Pre1") == 0)
					{	
						// Assumes a TFRampAdjust exists in the scene, and sets its hint timings to
						// 2 and 4 seconds.
						TFRampAdjust rampAdjust = GameObject.FindObjectOfType(typeof(TFRampAdjust)) as TFRampAdjust;
						rampAdjust.timeToShowHint = 2f;
						rampAdjust.timeToShowRepeatHint = 4f;
					}
					
					challengeOkButton.SetActiveRecursively(true);
				}
				
				challengeText.Text = SpecialChars.ParseMarkup(def.text);	
		    break;
			
			case PopUpTypes.Coach_Rotate:
			case PopUpTypes.CoachL_Rotate:
			case PopUpTypes.Coach :
				hasOverlayGraphics = true;
			
				bool rotate = type == PopUpTypes.Coach_Rotate || type == PopUpTypes.CoachL_Rotate;
				
				bool stuntHelp = false;

				// Check if this pop up's id is a stunt help one.
				if (!rotate)
				{	
					// Stunt-help lookup applies only to non-rotating coach popups, and it also
					// sets needMoreStunt through the out parameter.
					stuntHelp = FEStuntHelp.Instance.SetUpStuntHelpPopUp(def.id, out needMoreStunt);
					if (stuntHelp)
					{
						FEStuntHelp.Instance.IsOnPopUp = true;
					}
				}
				
				if (coachOkButton)
				{
					// When the language table has a "<id>Continue" entry, the OK button is swapped
					// for that action text. The close button then appears only if the server stat
					// equals 1; its default is 0.
					if (Language.Has(def.id+"Continue"))
					{
						coachOkButton.SetActive(false);
						coachOkActionText.gameObject.SetActive(true);
						
						coachOkActionText.Text = Language.Get(def.id+"Continue");
						const int DEFAULT_CLOSE_BUTTON_ON_GOALS = 0;
						showCloseButton = ServerStats.GetInt("ShowCloseButtonOnGoalPopups", DEFAULT_CLOSE_BUTTON_ON_GOALS) == 1;
					}
					else
					{
						coachOkButton.SetActive(true);
						coachOkActionText.gameObject.SetActive(false);
					}
				}
				
				FEHUDRequirements.Instance.ShowRequirements(false);
				
				activePopUp = coach;

				// Rotating and stunt-help popups use the top text field, and the others use
				// coachText.
				bool popupWithOnlyText = (rotate || stuntHelp);
				coachTextTop.gameObject.SetActive(popupWithOnlyText);
				coachText.gameObject.SetActive(! popupWithOnlyText);
				
				if (rotate)
				{
					coachTextTop.Text = SpecialChars.ParseMarkup(def.text);
					FEStuntHelp.Instance.gameObject.SetActive(false);
				}
				else if (stuntHelp)
				{
					coachTextTop.Text = SpecialChars.ParseMarkup(def.text);
					FEStuntHelp.Instance.gameObject.SetActive(true);
				}
				else
				{
					coachText.Text = SpecialChars.ParseMarkup(def.text);
				}
						
				bool found = false;
				
				string overlayName = "NotVisible"; 
				
				if (rotate)
				{
					overlayName = def.id;	
				}
				else if (stuntHelp)
				{
					overlayName = "Coach_Stunts";
				}
				
				foreach(Transform child in overlayGraphics.transform)
				{
					// A child is shown when overlayName starts with the child's name. For example,
					// id "Coach_Multi2" would show a child named "Coach_Multi".
					bool show = overlayName.StartsWith(child.gameObject.name);
					child.gameObject.SetActive(show);
					
					found |= show;
				} 
				
				if (found)
				{
					coachText.Width = coachNarrowWidth;
				}
				else
				{
					coachText.Width = coachWideWidth;
				}
				
				// Ids that do not start with "CoachL" get an x scale of -1, which mirrors
				// coachFlip and both goal buttons horizontally.
				bool levelL = def.id.StartsWith("CoachL");
				
				if (!levelL)
				{
					coachScale = new Vector3(-1f, 1f, 1f);
				}
				
			break;
		}

		closeButton.gameObject.SetActive(showCloseButton);
		
		overlayGraphics.gameObject.SetActive(hasOverlayGraphics);
		
		// This stays false in this method, so completeGoal is deactivated and both buttons move to
		// slot 0.
		bool showCompleteGoalButton = false;
		
		bool showStuntSchool = false;
		
		// The stunt school button appears only when the whole chain down to a required stunt is
		// present.
		if (def.requirement != null && def.requirement.Goal != null && def.requirement.Goal.RequiredStunt() != null)
		{
			showStuntSchool = true;
		}
		
		int showAll = 0;
		
		if (showCompleteGoalButton && showStuntSchool)
		{
			showAll = 1;
		}
		
		completeGoal.GetComponent<UtilsMultiTransform>().MoveTo(showAll);
		stuntSchool.GetComponent<UtilsMultiTransform>().MoveTo(showAll);
		
		completeGoal.active = showCompleteGoalButton;
		stuntSchool.active = showStuntSchool;
		
		coachFlip.transform.localScale = coachScale;
		
		completeGoal.transform.localScale = coachScale;
		stuntSchool.transform.localScale = coachScale;
		
		// needMoreStunt is set only by the stunt-help lookup, so challenge and rotating popups
		// always hide the buy-stunt items.
		needToBuyStuntText.SetActive(needMoreStunt);
		buyStunt.SetActive(needMoreStunt);
		
		return activePopUp;
    }
	
	/// <summary>
	/// Called from the coach popup when we have done the requirements to close it.
	/// </summary>
	public void SwipePerformed()
	{
		OnAnswer();
	}
	
	public void SwipeAdvance(TFStunts.Stunts stage2Stunt)
	{
		FEStuntHelp.Instance.UpdateStuntHelpPopUp(stage2Stunt);
	}
	
	void OnDisableStuntInput(UIUser user)
	{
		TFGameMgr.Instance.StuntInput.enabled = false;
	}
	
	void OnEnableStuntInput(UIUser user)
	{
		TFGameMgr.Instance.StuntInput.enabled = true;
	}
	
	/// <summary>
	/// Clears the flag first so that the later hide no longer switches stunt input off through
	/// OnShowHide. It then restores the input state, stops the hint and runs the caller's OK
	/// action; closing is left to that action.
	/// </summary>
	void OnAnswer()
	{	
        dissableStuntInputOnHide = false;
		
        Debug.Log("TFGameMgr.Instance.stuntInput.enabled= true");
        TFGameMgr.Instance.StuntInput.enabled = true;
        TFGameMgr.Instance.StuntInput.RestoreState();
		
		PlayPressRequirementHint(false);
		
		if (onClickOK != null)
		{
			onClickOK();
		}
	}
	
	void OnBuyGoal(UIUser user)
	{
		if (currentDef == null || currentDef.requirement == null)
		{
			return;
		}
		
		// If ConvertToCoins2 gives a positive amount, the red chip price and the extended Ask
		// overload are used; otherwise the yellow coin price is used.
		int coins = Cost();
		
		int chipCoins = ConvertToCoins2(coins);
		
		if (chipCoins > 0)
		{
			string coloredCoinString = SpecialChars.MakeRed(SpecialChars.CoinDyslexic()+chipCoins.ToString());
			string question = string.Format(Language.Get("BuyGoal"), coloredCoinString);
			
			FEQuestion.Instance.Ask(question, Language.Get("Cancel"), Language.Get("ButtonOk"), string.Empty, 
				new FEQuestion.QuestionCallBack(OnAnswerBuyGoal),
				null, true, FEQuestion.Characters.Bouncer, true);
		}
		else
		{
			string coloredCoinString = SpecialChars.MakeYellow(SpecialChars.CoinDyslexic()+coins.ToString());
			string question = string.Format(Language.Get("BuyGoal"), coloredCoinString);
			
			FEQuestion.Instance.Ask(question, Language.Get("Cancel"), Language.Get("ButtonOk"), 
				new FEQuestion.QuestionCallBack(OnAnswerBuyGoal),
				null, true, FEQuestion.Characters.Bouncer);
		}
	}
	static public int ConvertToCoins2(int coins)
	{
		// Will return 0 for "do normal exchange (possibly exchanging nothing)"
		// Will return actual coin value for "do coins purchase"
		
		int minCoins = ServerStats.GetInt("GoalCoinsBecomeChips", 500);
		// With the defaults, a cost of 670 exceeds 500 and gives 670 / 181 = 3 by integer
		// division. A cost of exactly 500 gives 0 because the test is strict.
		int coinsPerChip = ServerStats.GetInt("GoalCoinsPerChip", 181);
		if (coins > minCoins)
		{
			return coins / coinsPerChip;
		}
		// Else return 0 value;
		return 0; // Will always be used to mean "do normal purchase"
	}
	/// <summary>
	/// Sums LevelNumber, (LevelSeries - 1) * 50 and 5 * (integer LevelArea - 5), with area values 1
	/// and 5 swapped in series 1. For example, level 3, series 1, area value 6 gives 1, swapped to
	/// 5, so 3 + 0 + 25 = 28; with defaults that is 250 + round(28 * 15) = 670.
	/// </summary>
	private int Cost()
	{
		TFLevelDefinition current = TFLevelManager.Instance.CurrentLevel;
		
		int rave10s = current.LevelNumber;
		
		rave10s += (current.LevelSeries - 1) * 10 * 5;
		
		int areaNum = (int)current.LevelArea-5;
		
		if (current.LevelSeries == 1)
		{
			if (areaNum == 5)
			{
				areaNum = 1;
			}
			else if (areaNum == 1)
			{
				areaNum = 5;
			}
		}
		
		rave10s += 5*areaNum;
		
		int coins = ServerStats.GetInt("BuyGoalCostStart", 250) +
			Mathf.RoundToInt(rave10s * ServerStats.GetFloat("BuyGoalCostMultiplier", 15f));
		
		return coins;
	}
	
	void OnAnswerBuyGoal(int answer, System.Object userData)
	{
		// Acts only on answer 2. The price is recomputed here rather than remembered from
		// OnBuyGoal.
		if (answer == 2)
		{
			int coins = Cost();
			
			int chipCoins = ConvertToCoins2(coins);
			
			if (chipCoins > 0)
			{
				// The chip path checks and spends through the "2" currency methods with "NK", and
				// the coin path through the plain methods with "NC". The goal is marked bought
				// only after spending succeeds.
				if (FEInfoBar.Instance.CanWeAfford2(chipCoins, "NK") && FEInfoBar.Instance.SpendCoins2(chipCoins))
				{
					currentDef.requirement.Goal.BoughtChallenge();
					
					TFMetrics.LogEvent("BuyGoal", false, "Coins2", chipCoins);
					
					OnAnswer();
				}
			}
			else
			{
				if (FEInfoBar.Instance.CanWeAfford(coins, "NC") && FEInfoBar.Instance.SpendCoins(coins))
				{
					currentDef.requirement.Goal.BoughtChallenge();
					OnAnswer();
					TFMetrics.LogEvent("BuyGoal", false, "Coins", coins);
				}
			}
		}
	}
	
	void OnStuntSchool(UIUser user)
	{
		if (currentDef == null || currentDef.requirement == null)
		{
			return;
		}
		
		TFChallengeBase base1 = currentDef.requirement.Goal;
		
		TFStunts.StuntDef stunt = base1.RequiredStunt();
		
		if (stunt == null)
		{
			return;
		}
		
		string question = string.Format(Language.Get("GoToStuntSchoolQn"), SpecialChars.MakeRed(TFStunts.GetStuntString(stunt)));
		
		FEQuestion.Instance.Ask(question, Language.Get("Cancel"), Language.Get("ButtonOk"), 
			new FEQuestion.QuestionCallBack(OnAnswerGoToStuntSchool),
			user, true, FEQuestion.Characters.Coach);
	}
	
	void OnAnswerGoToStuntSchool(int answer, System.Object userData)
	{
		if (answer == 2)
		{
			// The level exit is deferred: DoStuntSchoolQuit is left for FEHUDRequirements to run
			// on close, and the current level, area and series are saved in TFStuntTutorial before
			// OnAnswer closes the popup.
			FEHUDRequirements.Instance.onCloseAction = DoStuntSchoolQuit;
			
			TFLevelDefinition current = TFLevelManager.Instance.CurrentLevel;
			TFStuntTutorial.continueLevel = current.LevelNumber;
			TFStuntTutorial.continueArea = current.LevelArea;
			TFStuntTutorial.continueSeries = current.LevelSeries;
			
			TFStuntTutorial.continueUser = userData as UIUser;
			
			OnAnswer();
		}
	}
	
	/// <summary>
	/// Reads the required stunt again from currentDef, which must still hold the goal, then leaves
	/// consecutive mode, resets timeScale, awards consolation coins if due, queues the stunt for
	/// the main menu and loads through "Loading".
	/// </summary>
	void DoStuntSchoolQuit()
	{
		TFChallengeBase base1 = currentDef.requirement.Goal;
		
		TFStunts.StuntDef stunt = base1.RequiredStunt();
		
		if (stunt == null)
		{
			return;
		}
		
		TFLevelManager.Instance.QuitConsecutiveMode();
		Time.timeScale = 1;
		
		if (TFJumpStats.Instance.IsPlayerDueAward())
		{
			FEInfoBar.AwardConsolationCoins();
		}
		TFGameMgr.Instance.LeaveLevel();
		FEMainMenuScreen.SetGoToStuntSchool(stunt);
		FELoadingScreen.Instance.loader = FELoadingScreen.Loaders.MainMenu;
		UtilsMonoSingleton<UtilsHistory>.Instance.GoTo("Loading", 0, 0.5f);
	}
	
	void OnBuyStunt()
	{
		TFStunts.Stunts stunt;
		bool front;
		
		// The stunt and its front flag are parsed from the popup id itself.
		TFStunts.GetStuntFromID(currentDef.id, out stunt, out front);

		TFStunts.StuntDef stuntDef = new TFStunts.StuntDef(stunt, front);
		
		ShopItem item = FEShop.GetStunt(stuntDef);
		
		FEShopAreYouSure.Instance.Ask(item, new System.Action<bool>(OnPurchase));
	}
	
	public void OnPurchase(bool bought)
	{
		// Refills the popup whether or not the purchase went through, so the buy-stunt items
		// reflect the new state.
		PopulatePopUp(currentDef);
	}
}

/*
 * Runs the in-jump stunt and rotation tutorial as a state machine and manages its intro, summary
 * and purchase popups. ShowStuntTutorial or ShowRotationTutorial arms it. Update then waits for
 * the jump to reach tutorialJumpHeight, freezes time and shows a HUD prompt. Callbacks such as
 * TutorialStuntPerformed, RotationPerformed, StuntReleased and SecondStageEntered advance the
 * state, hide the HUD and request a resume. Time only resumes once the HUD reports its
 * out-transition finished. IsStuntAllowed, AreStuntsAllowed and similar queries let other code
 * gate input on the current state, and Continue reports when a popup has been closed or a purchase
 * answered.
 */
using UnityEngine;

public class TFStuntTutorial : UtilsMonoSceneSingleton<TFStuntTutorial>
{
	/// <summary>
	/// Update's switch only advances waitingForHeight and waitingForStuntReleasePoint; the other
	/// states are left by the public callbacks. waitingForSecondSwipe is used only when
	/// includeStage2 is set, and waitingForStuntRelease only when it is not.
	/// </summary>
	private enum TutorialState
	{
		waitingForHeight,
		waitingForSwipe,
		waitingForStuntReleasePoint,
		waitingForStuntRelease,
		waitingForSecondSwipe,
		finished
	}
	
	/// <summary>
	/// Height passed to TFJumpStats.HasJumpReachedHeight; once the jump reaches it, Update freezes
	/// time and shows the first prompt.
	/// </summary>
	private const float tutorialJumpHeight = 2.5f;
	
	// level select info that is used to continue to the proper level
	public static TFLevelManager.AreaType continueArea;
    public static int continueLevel = 0;
	public static int continueSeries;
	public static UIUser continueUser;
	public static bool didEnterStuntSchoolFromClickingOnLevel = false;
	
	// start off the tutorial
	private TutorialState state = TutorialState.waitingForHeight;	
	private bool bShowStuntTutorial = false;
	private bool showRotation = false;

	private TFStunts.Stunts tutorialStunt;
	private TFStunts bikeStunts = null;
	private TFStuntInput stuntInput = null;
	private TFBikeRotation rotation = null;
	/// <summary>
	/// Saved by PauseGame and written back by DoUnPauseGame.
	/// </summary>
	private float prevTimescale;	
	/// <summary>
	/// Counted with Time.deltaTime, which scales with timeScale, so it does not grow while the game
	/// is frozen.
	/// </summary>
	private float timeInStunt = 0.0f;
	private bool includeStage2 = false;
	private bool gamePaused = false;
	private TFStuntHUD stuntHUD = null;
	private UtilsCamera utilsCamera;
	private TFBikeJump bikeJump;
	private float defaultRampHeight;
	private float defaultThrottlerPercentage;
	/// <summary>
	/// Set by UnPauseGame; Update restores the time scale only once stuntHUD reports its transition
	/// out finished.
	/// </summary>
	private bool waitingForTransitionOut = false;
	private TFStuntSchoolPopUps stuntPopUps = null;
	private bool displayingTutorial = false;
	private bool continuePressed = false;
	private TFBikeRotation.RotationType rotationType;
	/// <summary>
	/// Countdown in seconds. ShowIntro sets it to 2, and Update shows the intro popup when it drops
	/// to zero or below; with timeScale at 0 it would not advance.
	/// </summary>
	private float timeToShowIntro = 0.0f;
	
	/// <summary>
	/// Static shop item set by SetStuntInfo and offered by AskPurchaseStunt.
	/// </summary>
	private static ShopItem stuntShopItem = null;

	void GameMgrWakeScenes()
	{
		utilsCamera = FindObjectOfType(typeof(UtilsCamera)) as UtilsCamera;
		bikeStunts = FindObjectOfType(typeof(TFStunts)) as TFStunts;
		stuntInput = FindObjectOfType(typeof(TFStuntInput)) as TFStuntInput;
		rotation = FindObjectOfType(typeof(TFBikeRotation)) as TFBikeRotation;
		bikeJump = FindObjectOfType(typeof(TFBikeJump)) as TFBikeJump;
		stuntPopUps = FindObjectOfType(typeof(TFStuntSchoolPopUps)) as TFStuntSchoolPopUps;
		
		// Resources.FindObjectsOfTypeAll also returns inactive objects, which FindObjectOfType
		// skips; stuntHUD stays null when none is found.
		Object[] foundObjects = Resources.FindObjectsOfTypeAll(typeof(TFStuntHUD));
		
		if (foundObjects.Length > 0)
		{
			stuntHUD = foundObjects[0] as TFStuntHUD;
		}
	}
	
	void Start()
	{
		// The tutorial starts disarmed until ShowStuntTutorial or ShowRotationTutorial is called.
		HideStuntTutorial();
		Reset();
	}
	
	void Update()
	{
		if (timeToShowIntro > 0.0f)
		{
			timeToShowIntro -= Time.deltaTime;
			
			if (timeToShowIntro <= 0.0f)
			{
				stuntPopUps.ShowPopUp(TFStuntSchoolPopUps.StuntSchoolPopUp.introduction);
			}
		}
		
		// Play resumes only after the prompt has finished animating away.
		if (waitingForTransitionOut == true && stuntHUD.TransitionOutFinished() == true)
		{
			DoUnPauseGame();
			waitingForTransitionOut = false;
		}
		
		if (bShowStuntTutorial == true)
		{
			switch (state)
			{
			case TutorialState.waitingForHeight:
				if (bikeJump != null && bikeJump.HasJumpStarted() == true)
				{
					if (UtilsMonoSceneSingleton<TFJumpStats>.Instance.HasJumpReachedHeight(tutorialJumpHeight) == true)
					{
						// The HUD is shown before PauseGame, and PauseGame saves the running scale
						// before zeroing it. The stage number is ignored in rotation mode.
						DisplayHUD(1);
						PauseGame();
						state = TutorialState.waitingForSwipe;
					}
				}
				break;
			
			case TutorialState.waitingForStuntReleasePoint:
				timeInStunt += Time.deltaTime;
				
				// A release needs both CanExitStunt and at least 1.2 s of unfrozen game time in
				// the stunt. A second stage prompts stage 2; otherwise -1 asks for a full-screen
				// tap.
				if (bikeStunts.CanExitStunt() == true && timeInStunt >= 1.2f)
				{
					if (includeStage2 == true)
					{
						state = TutorialState.waitingForSecondSwipe;
						DisplayHUD(2);
					}
					else
					{
						state = TutorialState.waitingForStuntRelease;
						DisplayHUD(-1);
					}
					PauseGame();
				}
				break;


			}
		}
	}
	
	public override void Init()
	{	
	}
	
	/// <summary>
	/// stuntStage 1 or 2 selects the swipe area and text for that stage, and -1 means tap anywhere.
	/// Rotation mode ignores it and asks stuntInput for rotation areas.
	/// </summary>
	private void DisplayHUD(int stuntStage)
	{
		UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayFESound("AlertPopup", 1.0f, 1.0f);
		
		bool isTapOnly;
		string text;
		
		if (showRotation == true)
		{	
			bool clockwise = true;
			bool canRotate = true;
			Rect touchArea = new Rect();
			Rect glowArea = new Rect();
			
			// get areas that the user should use
			stuntInput.GetRotationAreas(out touchArea, out clockwise, out glowArea, out canRotate);
			
			isTapOnly = false;
			
			text = stuntInput.GetRotationText();
			
			stuntHUD.DisplayRotationHud(touchArea, glowArea, clockwise, canRotate, text, rotationType);
		}
		else
		{
			bool clockwise = true;
			Rect touchArea = new Rect();
			
			float xSize = utilsCamera.ActualSize.x;
			float ySize = utilsCamera.ActualSize.y;
			
			if (stuntStage == -1)
			{
				// For example, an ActualSize of 20 by 10 gives x -10, y 5, width 20 and height 10,
				// matching the whole camera size.
				touchArea.Set(-xSize / 2.0f, ySize / 2.0f, xSize, ySize);
				isTapOnly = true;
			}
			else
			{
				stuntInput.GetStuntSwipeArea(tutorialStunt, stuntStage, out touchArea, out clockwise);
				isTapOnly = false;
			}
			
			if (isTapOnly == true)
			{
				text = stuntInput.GetTapText();
			}
			else
			{
				text = stuntInput.GetStuntText(tutorialStunt, stuntStage);
			}
			
			stuntHUD.DisplayStuntHud(touchArea, isTapOnly, clockwise, text);
		}
	}
	
	private void HideHUD()
	{
		stuntHUD.Hide();
	}
	
	private void PauseGame()
	{
		prevTimescale = Time.timeScale;
		Time.timeScale = 0.0f;
		gamePaused = true;
	}
	
	/// <summary>
	/// This only requests a resume, so gamePaused and HasStoppedTime stay true until Update calls
	/// DoUnPauseGame.
	/// </summary>
	private void UnPauseGame()
	{
		waitingForTransitionOut = true;
	}
	
	private void DoUnPauseGame()
	{
		Time.timeScale = prevTimescale;
		gamePaused = false;
	}
	
	/*********************************************************************************************/
	// PUBLIC FUNCTIONS
	
	public void Reset()
	{
		// Clears state, pause, timers and popup flags, but keeps bShowStuntTutorial, the chosen
		// stunt and the rotation type.
		state = TutorialState.waitingForHeight;
		gamePaused = false;
		timeInStunt = 0.0f;
		waitingForTransitionOut = false;
		displayingTutorial = false;
		continuePressed = false;
	}
	
	public bool HasStoppedTime()
	{
		return gamePaused;
	}
	
	public bool AreStuntsAllowed()
	{
		if (bShowStuntTutorial == true)
		{
			// Stunts are blocked while the jump is still rising to the prompt height and while a
			// performed stunt has not yet reached its release point.
			if (state == TutorialState.waitingForHeight || state == TutorialState.waitingForStuntReleasePoint)
			{
				return false;
			}
		}
		
		return true;
	}
		
	public bool IsInTutorial()
	{
		return bShowStuntTutorial;
	}
	
	public void ShowStuntTutorial(TFStunts.Stunts stunt, bool showStage2)
	{
		showRotation = false;
		
		tutorialStunt = stunt;
		includeStage2 = showStage2;
		bShowStuntTutorial = true;
		state = TutorialState.waitingForHeight;
	}

	public void ShowRotationTutorial(TFBikeRotation.RotationType type)
	{
		showRotation = true;
		
		tutorialStunt = TFStunts.Stunts.max;
		includeStage2 = false;
		bShowStuntTutorial = true;
		state = TutorialState.waitingForHeight;
		
		rotationType = type;
	}
	
	public void HideStuntTutorial()
	{
		includeStage2 = false;
		bShowStuntTutorial = false;
		Reset();
	}
	
	public bool IsStuntAllowed(TFStunts.Stunts stunt)
	{
		// handles second stunt as well. Reset to waitingForStuntReleasePoint to check for similar
		// situation for stage 1 -> stage 2 release point
		if (bShowStuntTutorial == false || (stunt == tutorialStunt
		&& (state == TutorialState.waitingForSwipe || state == TutorialState.waitingForSecondSwipe)))
		{
			return true;
		}
		
		return false;
	}
	
	public void TutorialStuntPerformed()
	{
		HideHUD();
	
		// wait for actual release now
		// Unpause time now that the resulting stunt has been planned
		state = TutorialState.waitingForStuntReleasePoint;
		UnPauseGame();
	}
	
	public void RotationPerformed(TFBikeRotation.RotationType type)
	{
		if (showRotation == true)
		{
			// An either tutorial accepts any direction. Only a prompt in waitingForSwipe is
			// answered, and the tutorial goes straight to finished because rotations have no
			// release stage.
			if (type == rotationType || rotationType == TFBikeRotation.RotationType.either)
			{
				if (state == TutorialState.waitingForSwipe)
				{
					HideHUD();
				
					state = TutorialState.finished;
					
					UnPauseGame();
				}
			}
		}
	}
	
	public void StuntReleased()
	{
		HideHUD();
	
		state = TutorialState.finished;
		
		// Unpause time now that the stunt has been done
		UnPauseGame();
	}
	
	public void SecondStageEntered()
	{		
		HideHUD();
		
		state = TutorialState.finished;
		
		// continue until the end of the jump
		UnPauseGame();
	}
	
	public bool WaitingForStuntRelease()
	{
		if (bShowStuntTutorial == true && state == TutorialState.waitingForStuntRelease)
		{
			return true;
		}
		
		return false;
	}
	
	public bool IsWaitingForSecondStageInput()
	{
		// No bShowStuntTutorial check; after HideStuntTutorial this is false because Reset sets
		// state to waitingForHeight.
		return (state == TutorialState.waitingForSecondSwipe);
	}
	
    public bool IsWaitingForRotation(TFBikeRotation.RotationType type)
	{
		if (showRotation == true)
		{
			if (rotationType == type || rotationType == TFBikeRotation.RotationType.either)
			{
				if (state == TutorialState.waitingForSwipe)
				{
					return true;
				}
			}
		}
		
		return false;
	}
	
	public bool IsRotationTutorial(TFBikeRotation.RotationType type)
	{
		if (showRotation == true)
		{
			if (rotationType == type || rotationType == TFBikeRotation.RotationType.either)
			{
				return true;
			}
		}
		
		return false;
	}
	
	//allows rotation to be unlocked
	public void TutorialCompleted()
	{
		if (showRotation == true && TFStunts.IsRotationUnlocked(rotationType) == false)
		{
			// For either, the locked check is made on either itself, and both directions are then
			// unlocked.
			if (rotationType == TFBikeRotation.RotationType.either)
			{
				TFStunts.UnlockRotation(TFBikeRotation.RotationType.backward);
				TFStunts.UnlockRotation(TFBikeRotation.RotationType.forward);
			}
			else
			{
				TFStunts.UnlockRotation(rotationType);
			}
		}
	}
	
	public void SetDefaultRampHeight(float defaultHeight)
	{
		defaultRampHeight = defaultHeight;
	}
	
	public float GetDefaultRampHeight()
	{
		return defaultRampHeight;
	}
	
	public void SetDefaultThrottlePercentage(float throttle)
	{
		// given a number, but we want as a percentage, which for now just means reducing by 100
		defaultThrottlerPercentage = (throttle / 100.0f);
	}
	
	public float GetDefaultThrottlePercentage()
	{
		return defaultThrottlerPercentage;
	}
	
	
	public void ShowIntro()
	{
		// Repeated calls while a popup is up do not restart the 2 s delay; Update shows the popup.
		if(displayingTutorial == false)
		{
			displayingTutorial = true;
			continuePressed = false;
			timeToShowIntro = 2.0f;
		}
	}
	
	
	public void HideIntro()
	{
		if(displayingTutorial == true)
		{
			// PopupClosed sets continuePressed when the hide completes.
			stuntPopUps.HidePopUp(new FEPopUp.HideCompleted(PopupClosed));
			displayingTutorial = false;
		}
	}
	
	public void ShowSummary()
	{
		//do we own the stunt?
		bool ownsStunt = false;
		bool ownsFirstPartOfStunt = false;
		bool ownsSecondPartOfStunt = false;
		
		// With stage 2: stage 2 unlocked gives the summary; stage 1 unlocked but not stage 2 gives
		// the purchase prompt; stage 1 locked gives needStageOne. Without stage 2: stage 1 locked
		// gives the purchase prompt, otherwise the summary.
		if(!showRotation)
		{
			if(includeStage2)
			{	
				if(TFStunts.IsStuntUnlocked(tutorialStunt, 2))
				{
					ownsStunt = true;
				}
				else if(TFStunts.IsStuntUnlocked(tutorialStunt, 1) && !TFStunts.IsStuntUnlocked(tutorialStunt, 2))
				{
					ownsFirstPartOfStunt = true;
				} 
				else if(!TFStunts.IsStuntUnlocked(tutorialStunt, 1))
				{
					ownsSecondPartOfStunt = true;
				}
			}
			else
			{
				//only has one piece
				if(!TFStunts.IsStuntUnlocked(tutorialStunt, 1))
				{
					ownsFirstPartOfStunt = true;
				}
				else
				{
					ownsStunt = true;
				}
			}
		}
		else
		{
			//no purchasing rotations
			ownsStunt = true;
		}
		
		if(ownsStunt == true)
		{
			if(displayingTutorial == false)
			{
				stuntPopUps.ShowPopUp(TFStuntSchoolPopUps.StuntSchoolPopUp.summary);
				displayingTutorial = true;
				continuePressed = false;
			}
		}
		else if(ownsSecondPartOfStunt == true) 
		{
			if(displayingTutorial == false)
			{		
				stuntPopUps.ShowPopUp(TFStuntSchoolPopUps.StuntSchoolPopUp.needStageOne);
				displayingTutorial = true;
				continuePressed = false;
			}
		}
		else if(ownsFirstPartOfStunt == true)
		{
			//you own the stunt but have not unlocked, so we should offer you the ability to purchase the other half
			AskPurchaseStunt();
			displayingTutorial = true;
			continuePressed = false;
		}
	}
	
	public static void SetStuntInfo(ShopItem shopItem)
	{
		stuntShopItem = shopItem;
	}
	
	public void AskPurchaseStunt()
	{
		UtilsMonoSceneSingleton<FEInfoBar>.Instance.Visible = true;
		int bikeCoins = FEInfoBar.GetCoins();
		
		UtilsMonoSceneSingleton<FEShopAreYouSure>.Instance.Ask(stuntShopItem, OnPurchase);
	}
	
	public void OnPurchase(bool bought)
	{
		// Either answer lets the flow continue.
		continuePressed = true;
	}
	
	public void HideSummary()
	{
		if(displayingTutorial == true)
		{
			stuntPopUps.HidePopUp(new FEPopUp.HideCompleted(PopupClosed));
			displayingTutorial = false;
		}		
	}
	
	
	public void PopupClosed(object userData)
	{
		continuePressed = true;
	}
	
	/// <summary>
	/// True once a popup hide has completed or a purchase was answered; Reset, ShowIntro and
	/// ShowSummary clear it.
	/// </summary>
	public bool Continue()
	{
		return continuePressed;
	}
	
	public string GetIntroText()
	{
		if(showRotation)
		{
			if(rotationType == TFBikeRotation.RotationType.forward)
			{
				return Language.Get("Stunt_School_Intro_Rotation_forward");
			}
			else if(rotationType == TFBikeRotation.RotationType.either)
			{
				return Language.Get("Stunt_School_Intro_Rotation_either");
			}
			else
			{
				return Language.Get("Stunt_School_Intro_Rotation_backward");
			}
		}
		else
		{
			return string.Format(Language.Get("Stunt_School_Intro_Trick"), TFStunts.GetStuntString(tutorialStunt, includeStage2));
		}		
	}
	
	public string GetSummaryText(TFStuntSchoolPopUps.StuntSchoolPopUp popUpType)
	{
		if(showRotation)
		{
			if(rotationType == TFBikeRotation.RotationType.forward)
			{
				return Language.Get("Stunts_School_Summary_Rotation_forward");
			}
			else if(rotationType == TFBikeRotation.RotationType.either)
			{
				return Language.Get("Stunts_School_Summary_Rotation_either");
			}
			else
			{
				return Language.Get("Stunts_School_Summary_Rotation_backward");
			}
		}
		else
		{
			// An introduction type in stunt mode matches neither branch and gets null.
			if(popUpType == TFStuntSchoolPopUps.StuntSchoolPopUp.summary)
			{
				return string.Format(Language.Get("Stunts_School_Summary_Trick"), TFStunts.GetStuntString(tutorialStunt, includeStage2));
			}
			else if(popUpType == TFStuntSchoolPopUps.StuntSchoolPopUp.needStageOne)
			{
				// The second argument is the stage-1-only stunt name, wrapped by
				// SpecialChars.MakeRed.
				return string.Format(Language.Get("Stunts_School_Summary_NeedStageOne"), TFStunts.GetStuntString(tutorialStunt, includeStage2), SpecialChars.MakeRed(TFStunts.GetStuntString(tutorialStunt, false)));
			}
		}
		
		return null;
	}
	
	public string GetScoreText()
	{
		if(showRotation)
		{
			return string.Format(Language.Get("Stunt_School_Intro_Points_Rotation"), rotation.GetStuntsPointsPerRotation());
		}
		else
		{		
			return string.Format(Language.Get("Stunt_School_Intro_Points"), bikeStunts.GetInitialStuntPoints(tutorialStunt, includeStage2), bikeStunts.GetStuntsPointsPerSecond(tutorialStunt));
		}
	}
		
	public string GetDragText()
	{
		if(showRotation)
		{
			return string.Empty;//no drag for rotations
		}
		else
		{		
			// Read as a multiplier around 1. For example, 1.25 becomes 25 with the increase text,
			// 0.8 becomes 80 with the decrease text, and exactly 1 gives no text.
			float dragChange = bikeStunts.GetDragChange(tutorialStunt, includeStage2);
			
			if(dragChange > 1)
			{
				dragChange -= 1;
				dragChange *= 100;
				int rounded = Mathf.RoundToInt(dragChange);
				return string.Format(Language.Get("Stunt_School_Intro_Drag_Increase"), rounded);
			}
			else if(dragChange < 1)
			{
				dragChange *= 100;
				int rounded = Mathf.RoundToInt(dragChange);
				return string.Format(Language.Get("Stunt_School_Intro_Drag_Decrease"), rounded);
			}
			else
			{
				return string.Empty;//no drag changes
			}
		}
	}
	
	
	public TFStunts.Stunts GetTutorialStunt()
	{
		return	tutorialStunt;
	}
}

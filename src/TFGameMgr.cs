/*
 * Runs one level's play session as a state machine over GameState. It loads the level scenes,
 * finds the scene's bike, rider, HUD and level components, holds the bike through the countdown
 * and releases it with the chosen revs. It then watches the run for crashes, stalls or a stop and
 * scores the result. Loading goes LoadLevel, DoLoadHUD, DependantScenesLoaded, FinishLoad, then
 * SetupParams, which caches the components and ends with a first DoRestart and CompleteRestart.
 * FixedUpdate steps DoStateMachine, while SetState runs each state's entry actions, can chain into
 * a follow-on state and broadcasts a PlayMaker event for the state it ends in. Restarts restore a
 * stored initial state and derive bike forces from the fitted bike's normalized stats, and an
 * optional simulation mode plays runs without input and samples the bike each step.
 */
using UnityEngine;
using System.Collections;
using System;
using HutongGames.PlayMaker;
using System.Collections.Generic;
using System.Linq;

public class TFGameMgr : UtilsMonoSceneSingleton<TFGameMgr>
{
	public UnityEngine.Camera currentGameCamera;
	public UnityEngine.Camera duringJumpCamera;
	public CCText distanceFBPost;
	public RenderCamera renderCameraPos;
	public UtilsShowHide showHide;
	public TakeScreenShot takeScreenShot;

	private const float maxTimeInJump = 30.0f;

	public Color ambientLight = Color.white;

	public UnityEngine.PhysicMaterial bounceMaterial;
	/// <summary>
	/// CompleteRestart clamps the bike's suspension to minSuspension..maxSuspension, rescales it to
	/// 0..1 and maps it linearly onto minBounce..maxBounce for bounceMaterial.bounciness. For
	/// example, range 0..10 with bounce 0.2..0.6 turns suspension 5 into 0.5 and bounciness 0.4,
	/// and suspension 12 into 1 and 0.6.
	/// </summary>
	public float minSuspension;		// map this range
	public float maxSuspension;		//
	public float minBounce;			//directly to
	public float maxBounce;			// bounciness
	/// <summary>
	/// Set when LeaveLevel arrives while loading is paused. The load is finished instead, and
	/// CompleteRestart then skips its history jump and calls LeaveLevel itself, clearing this flag.
	/// DoRestart also skips power-up selection while the flag is set.
	/// </summary>
	private bool leaveLevelWhenLoadFinished = false;
	/// <summary>
	/// Latches true once the level has been left, so repeated LeaveLevel calls return early;
	/// LoadLevel clears it. It starts true, so a LeaveLevel before any load returns at once.
	/// </summary>
	public bool leftLevel = true;
	/// <summary>
	/// Eight slots that SetupParams fills by finding objects named with the suffixes 1 to 8. A slot
	/// stays null where no such object exists, and GetScoreSpawnPoint expects an index from 0 to 7.
	/// </summary>
	private GameObject[] scoreSpawnPoint = new GameObject[8];

	/// <summary>
	/// Declaration order is relied on: IsUserInputRequiredPriorToJumping treats each state declared
	/// before performingStunt as pre-jump. SetState also broadcasts "GameMgr" plus the state's
	/// name, so reordering or renaming members changes behaviour and the PlayMaker event names.
	/// </summary>
	public enum GameState
	{
		loading ,				// level loading
		waitForGrounded,		// waiting for bike to land from transition
		prestart,				// bike has landed after level load
		startup,				// after the prestart gameplay when pressing ok button
		waitingForLights,		// sets up revs etc
		performingStunt,		// shows the leveltype stunt
		slowing,				// braking to a stop
		stopping,				// has hit the brakes
		falling,				// riderbout to hit the deck
		crashed,				// after it has fallen over
		delayBeforeBuyBackIn,	// short dramatic pause after crashing
		buyBackIn,				// allow user to power up to buy back in
		waitForBuyBackInClosed,	// waits for purchase screen to appear before going to buy trial bike
		buyTrialBike,			// allow user to buy a trial bike
		doRestart,				// go for another attempt
		waitForGroundedRestart,	// wait for grounded before full restart
		jumpCompleted,			// ends jump and records points
		showGoals,				// toggles goal hud
		hideGoals,				// toggles goal hud
		waitingForDramaticPause,// add short paues before coach speaks
		waitingToContinue,		// coach has told user off
		leaveEndGameScreen,		// fade off requirements out
		leaveMidGame,			// leave game before finishing level
		restartPowerUpSelect,	// pick powerups for restart
		simulate,				// we are running a simulation
		endOfSimulation,		// stop and hold bike and reset sim rotine to do another one
		exitGame,				// we are about to leave - don't start another run
	}
	private GameState gameState = GameState.loading;
	/// <summary>
	/// Time.time of the latest real transition; the falling state's 5 s cap and the 2 s pause
	/// before buy-back are measured from it.
	/// </summary>
	private float stateStartTime = 0;
	/// <summary>
	/// Countdown for the simulate state. RunNewSimulation sets it to 2 s, and the bike is released
	/// once it drops below zero.
	/// </summary>
	private float releaseTimer = 2.0f;

	private TFRevCounter revCounter = null;
	/// <summary>
	/// When the run starts, idealRevs comes from the player's revs. With useBell it is bellPower
	/// raised to -(d*d/bellWidth), where d is the distance from perfectRevs; for example,
	/// perfectRevs 0.8, start 0.6, width 0.2 and power 2 give 2^-0.2, about 0.87. Without the bell,
	/// the start revs are used unchanged.
	/// </summary>
	public float perfectRevs = 0.8f;
	public bool useBell = false;
	public float bellWidth = 0.2f;
	public float bellPower = 2.0f;
	public CarControl newBike = null;
	/// <summary>
	/// Top speeds in mph for start revs of 0 and 1. SetState lerps between them by the start revs
	/// and converts to m/s for maxSpeedClamp; for example, 30 and 80 at revs 0.5 give 55 mph, about
	/// 24.6 m/s. DoRestart overwrites maxAccelSpeed from the fitted bike's power.
	/// </summary>
	public float maxAccelSpeed = 80.0f;
	public float minAccelSpeed = 30.0f;
	private float mpstomph = 2.23693629f;	// metres per second to  miles per hour
	/// <summary>
	/// Floor below which UpdateRevs does not damp idealRevs while the bike is over its speed clamp.
	/// </summary>
	public float minRevs = 0.5f;
	/// <summary>
	/// Amount per second taken off idealRevs while over maxSpeedClamp; for example, 0.2 with a 0.02
	/// s step is 0.004 per step.
	/// </summary>
	public float maxSpeedDampenRate = 0.2f;
	/// <summary>
	/// Speed clamp in m/s along the bike's forward axis, recomputed on each entry to
	/// performingStunt.
	/// </summary>
	private float maxSpeedClamp = 100.0f;
	/// <summary>
	/// Seconds of timeInJump after release during which boostForce is pushed onto the bike each
	/// fixed step.
	/// </summary>
	public float boostDuration = 0.1f;
	private CarTelemetry telemetry = null;
	private TFLevelCreatorBase levelCreator = null;
	private TFBikeJump bikeJump = null;
	private TFRider rider = null;
	private TFRagdollFireParticles fireParticles = null;
	private TFRiderAnims riderAnims = null;
	private TFRiderFace riderExpression = null;
	private TFBikeBoost bikeBoost = null;
	private TFBikePetrol bikePetrol = null;
	private TFSlowMo slowMo = null;
	private FEPauseHUD pauseHud = null;
	private FEHUDButtons hudBtns = null;
	private FEHUDBoostBar boostBar = null;
	private EndlessGoalsBoost goalsBoost = null;
	private FEInputAreas inputAreas = null;
	private GameObject rocks = null;
	private GameObject pigeons = null;
	private GameObject scooterSteve = null;
	private RampHighlight rampHighlight = null;
	private TFRampAdjust rampAdjust = null;
	private TFMessage mphMessage = null;
	private CameraFlashes cameraFlashes = null;
	private TFOcean ocean = null;
	private TFBikeSetup bikeSetup = null;
	private TFBikeEngineSoundsAndSkids bikeEngine = null;
	private Crowd crowdBleacher = null;
	private TFHandleBars handleBars = null;
	private ScoreGUIFlash scoreGuiFlash = null;
	private PlayMakerFSM scoreFsm = null;

	/// <summary>
	/// Braking tuning for the slowing and stopping states. brakeMultiplier scales the speed excess,
	/// and UpdateTimeSinceBothWheelsOnFloor ramps scaleBreaks from 0 to 1 over timeToFullBreaking
	/// once both wheels have been down for startBreakingDelay seconds.
	/// </summary>
	public float brakeMultiplier = 1.0f;
	public float timeToFullBreaking = 0.01f;
	public float startBreakingDelay = 0.01f;
	/// <summary>
	/// Speed in mph that the slowing state brakes toward; it is converted to m/s with mpstomph
	/// before being compared with the rigidbody speed.
	/// </summary>
	public float minSlowingSpeed;
	/// <summary>
	/// Braking ramp from 0 to 1, recomputed on each step of slowing and stopping. With a
	/// non-negative startBreakingDelay it is zero whenever either tested wheel is off the ground.
	/// </summary>
	private float scaleBreaks = 0;

	private FEHUDCountdown hudCountdown = null;
	/// <summary>
	/// Set together by SetTrialBike. When both hold a bike, DoRestart fits the trial bike, and a
	/// failed run offers it for purchase before the crashed state.
	/// </summary>
	private bool useTrialBike = false;
	private ShopItemBike trialBikeDef = null;
	/// <summary>
	/// World x bounds read from named scene markers in SetupParams; they stay 0 when no marker is
	/// found.
	/// </summary>
	private float minX = 0;
	private float maxX = 0;

	/// <summary>
	/// Chosen in SetupParams from the TFTarget objects by type: target is a Stop target and
	/// slowingTarget a Slow target. With several of one type, the last one returned wins.
	/// </summary>
	private TFTarget target = null;
	private TFSlowMo slowMoPoint = null;
	private TFTarget slowingTarget = null;
	private TFStartingBlock startingBlock = null;
	private TFStuntInput stuntInput = null;
	private TFStuntTutorial stuntTutorial = null;

	/// <summary>
	/// Seconds since release, advanced only in performingStunt and only while IsPaused is false. It
	/// gates the launch boost and the tutorial stall check.
	/// </summary>
	private float timeInJump = 0;
	/// <summary>
	/// Most that motorInput can change per second in UpdateRevs; for example, 0.6 at a 0.02 s step
	/// moves it 0.012 toward idealRevs.
	/// </summary>
	public float motorInputDampening = .6f;
	private TFSimulation sim = null;

	private FECommonBackground commonBackground = null;
	private PlayMakerFSM cameraFsm = null;
	/// <summary>
	/// Variables of the PlayMaker FSM on the object named "Main Camera", bound in SetupParams; they
	/// stay null if no such FSM is found.
	/// </summary>
	private FsmBool showingPopUps = null;

	/// <summary>
	/// restarting is passed to the level announcer on prestart and cleared by LeaveLevel. The two
	/// camera floats are set to 1.0 and 1.5 at each setup.
	/// </summary>
	private FsmBool restarting = null;
	private FsmFloat camDurationAheadZoomedOut = null;
	private FsmFloat camMaxAheadPercent = null;

	public CarVisuals carVisuals;

	/// <summary>
	/// Revs of the current simulated run, set by RunNewSimulation. They are applied as both release
	/// revs and motor input when the simulate timer runs out.
	/// </summary>
	private float simulateRevs = 0;
	/// <summary>
	/// Seconds spent in leaveEndGameScreen; past 1 s the HUD is hidden and DoRestart(true) runs.
	/// RestartLevel zeroes it, and BackgroundShown sets it above the threshold so the state moves
	/// on at the next step.
	/// </summary>
	private float transitionOutTime = 0;

	/// <summary>
	/// playerStartRevs is the motorInput at the moment performingStunt is entered, and it scales
	/// the launch boost. idealRevs is the target that UpdateRevs eases motorInput toward and
	/// adjusts during the run.
	/// </summary>
	private float playerStartRevs = 0;
	private float idealRevs = 0;

	// Store the values at level start
	private TFStoreInitialState initialState;
	/// <summary>
	/// Forward speed kept as the baseline for UpdateRevs' acceleration estimate. It is left
	/// unchanged on steps where idealRevs is raised, and zeroed on restart.
	/// </summary>
	private float lastSpeed = 0.0f;

    /// <summary>
    /// Added as a component in SetupParams and tracks the bike. Record feeds its samples to the
    /// current path, and leaveEndGameScreen moves them to the previous path.
    /// </summary>
    private TFReplay replay;
    private TFAimPath previousPath = null;
    private TFAimPath currentPath = null;
    
	public bool useMinAcceleration = false;

	/// <summary>
	/// Latch that makes the crash handling in DoStateMachine run once per run. HasBikeBailed sets
	/// it; restarts, new simulated runs and setup clear it.
	/// </summary>
	private bool riderBailed = false;
	private FEHUDAngles angles = null;
	/// <summary>
	/// Height over the surface last read in UpdateRiderExpression, updated only while the bike is
	/// off the ground; GetRealHeightOffTheGround returns this cached value.
	/// </summary>
	private float realBikeHeight = 0;
	/// <summary>
	/// Looked up again on each full DoRestart and cleared by LeaveLevel; buy-back is offered only
	/// while it is non-null.
	/// </summary>
	private TFEndlessTerrainMgr endlessTerrain = null;

	/// <summary>
	/// Recomputed by DoRestart from the bike stats, then applied in performingStunt as an x-axis
	/// acceleration scaled by the start revs.
	/// </summary>
	public float boostForce;
	public GameObject boostForceLocation;
	public float boostTorque;

	/// <summary>
	/// Transform of the "EndRunUp" object when one exists; reaching it makes SetBikeJumpInProgress
	/// call HitEndOfRunUp.
	/// </summary>
	public UnityEngine.Transform endOfRunUpMarket;

	/// <summary>
	/// Static hooks: RagdollLandedEvent fires when the falling state ends, StartRunEvent when a
	/// player run is released, and ResetLevelEvent during DoRestart. Being static, their
	/// subscriptions are not tied to one manager instance.
	/// </summary>
	public static RagdollLanded RagdollLandedEvent = null;
	public delegate void RagdollLanded();
	
	public static StartRun StartRunEvent = null;
	public delegate void StartRun();
	
	public static ResetLevel ResetLevelEvent = null;
	public delegate void ResetLevel();
	
	/// <summary>
	/// One-shot hook registered by PauseLoad. When the dependent scenes finish, it is called
	/// instead of FinishLoad and then cleared, leaving the load paused until ContinueLoad or
	/// LeaveLevel finishes it.
	/// </summary>
	public System.Action pauseLoad = null;
	public bool loadingPaused = false;

	/// <summary>
	/// Index of the next entry of the level's popUps for ShowNextPopUp. The one-off challenge
	/// pop-ups set it to the array length, past the last entry.
	/// </summary>
	public int popUpNum = 0;

	/// <summary>
	/// Per-bike tuning ranges. DoRestart multiplies each bound by 1.0 in the stunt tutorial or 1.5
	/// otherwise, then interpolates between the bounds with the fitted bike's normalized stats.
	/// </summary>
	public float bikeRangeMinMotorForceFactor;
	public float bikeRangeMaxMotorForceFactor;
	public float bikeRangeMinBrakeForceFactor;
	public float bikeRangeMaxBrakeForceFactor;
	public float bikeRangeMinMaxAccelSpeed;
	public float bikeRangeMaxMaxAccelSpeed;
	public float bikeRangeMinBoostForce;
	public float bikeRangeMaxBoostForce;

	public TFRevCounter RevCounter
	{
		get { return revCounter; }
	}

	public TFLevelCreatorBase LevelCreator
	{
		get { return levelCreator; }
	}

	public TFBikeJump BikeJump
	{
		get { return bikeJump; }
	}

	public TFRider Rider
	{
		get { return rider; }
	}

	public TFRagdollFireParticles FireParticles
	{
		get { return fireParticles; }
	}

	public TFBikePetrol BikePetrol
	{
		get { return bikePetrol; }
	}

	public FEHUDButtons HUDBtns
	{
		get { return hudBtns; }
	}

	public FEHUDBoostBar BoostBar
	{
		get { return boostBar; }
	}

	public EndlessGoalsBoost GoalsBoost
	{
		get { return goalsBoost; }
	}

	public TFOcean Ocean
	{
		get { return ocean; }
	}

	public float MinX
	{
		get { return minX; }
	}

	public float MaxX
	{
		get { return maxX; }
	}

	public TFStuntInput StuntInput
	{
		get { return stuntInput; }
	}

	public FEHUDAngles Angles
	{
		get { return angles; }
	}
	
	public void DisconnectCameraFromRider()
	{
		rider.DisconnectCameraFromRider();
	}

	// is this state requiring any user input prior to beginning the jump
	// so that simulations can skip any states requiring input
	public bool IsUserInputRequiredPriorToJumping()
	{
		// Relies on the enum order: states from loading up to waitingForLights count as needing
		// input, and performingStunt and everything after it do not.
		if ((int)gameState < (int)GameState.performingStunt)
			return true;
		else
			return false;
	}

	private void LoadHUD()
	{
		StartCoroutine(DoLoadHUD());
	}

	/// <summary>
	/// Loads the level through TFLevelManager and waits on the returned AsyncOperation. It then
	/// reports the level loaded and waits for the "AllLoaded" scene set before
	/// DependantScenesLoaded continues.
	/// </summary>
	private IEnumerator DoLoadHUD()
	{
		AsyncOperation async = TFLevelManager.Instance.LoadLevel();
		yield return async;
		TFLevelManager.Instance.LevelLoaded();

		UtilsScene.CallWhenLoaded(new string[] { "AllLoaded" }, DependantScenesLoaded, null);
	}

	/// <summary>
	/// Either hands control to a registered pause hook, which runs once and is cleared, or finishes
	/// loading straight away.
	/// </summary>
	public void DependantScenesLoaded(object userData)
	{
		if (pauseLoad != null)
		{
			loadingPaused = true;
			pauseLoad();
			pauseLoad = null;
		}
		else
		{
			loadingPaused = false;
			FinishLoad();
		}
	}

	/// <summary>
	/// SetupParams ends with DoRestart(false), which reaches CompleteRestart and sets
	/// waitForGrounded. The SetState here runs afterwards, so outside simulation the level starts
	/// in prestart.
	/// </summary>
	public void FinishLoad()
	{
		loadingPaused = false;
		SetupParams();
		if (doSimulation)
			SetState(GameState.waitForGrounded);
		else
			SetState(GameState.prestart);
	}

	public override void Init()
	{
	}

	private void EnterScreenFromEditor(object userData)
	{
		LoadLevel();
	}

	public bool doSimulation = false;

	/// <summary>
	/// Runs only in simulation mode. It reuses the first TFSimulation found in the scene or creates
	/// a "Simulation" object with one, then initialises it before any run.
	/// </summary>
	private void Start()
	{
		if(doSimulation)
		{
			UnityEngine.Object[] objs = UnityEngine.Object.FindSceneObjectsOfType(typeof(TFSimulation));
			if(objs.Length > 0)
				sim = (objs[0] as TFSimulation);
			if(!sim)
			{
				GameObject simObj = new GameObject("Simulation");
				sim = simObj.AddComponent(typeof(TFSimulation)) as TFSimulation;
			}
			sim.Init();
		}
	}

	/// <summary>
	/// Judged only by whether showHide reports hidden; LoadLevel shows it before loading begins.
	/// </summary>
	public bool LevelLoaded()
	{
		return !showHide.IsHidden;
	}

	/// <summary>
	/// Starts a load: it marks the level as entered, shows the level objects and enters loading,
	/// which DoStateMachine ignores. Once "AllLoaded" is ready, it schedules LoadHUD.
	/// </summary>
	public void LoadLevel()
	{
		Debug.Log("TFGameMgr Load Level");
		// ensure its all on
		leftLevel = false;
		showHide.Show();
		SetState(GameState.loading);
		UtilsScene.CallWhenLoaded(new string[] { "AllLoaded" }, StartLoadHUD, null);
	}

	public void UnloadLevel()
	{
		showHide.Hide(true);
	}

	// for when user exits the game
	public void LeaveLevel()
	{
		// A second call returns at once; only LoadLevel clears leftLevel.
		if (leftLevel)
		{
			Debug.Log("TFGameMgr LeaveLevel called more than once (ok if in shop and you have gone back to mainmenu after a level)");
			return;
		}

		// if we left during load
		if (loadingPaused)
		{
			// Leaving while the load is paused does not tear the level down here. The load is
			// finished instead, and CompleteRestart calls back into LeaveLevel once it sees the
			// flag set below.
			Debug.Log("TFGameMgr LeaveLevel - unpause loading");
			loadingPaused = false;
			leaveLevelWhenLoadFinished = true;
			FinishLoad();
			return;
		}

		// no more startup bursts
		leftLevel = true;

		restarting.Value = false;

		// Reset all the parts that TDConfig changes
		initialState.Restore();

		StopPowerUps();
		// RestartLevel from the pause screen may have frozen time, so normal time is restored
		// before the level goes away.
		Time.timeScale = 1;

		// reset to saved bike
		TFBikeManager.Instance.SetBikeToSavedBike();
		TDPlayerPrefsTimer.Paused = false;

		// stop revs and hold bike
        if (revCounter)
        {
            revCounter.ClearPrevRevs();
        }

        if (levelCreator)
            levelCreator.ResetBikeVelocity(bikeJump.gameObject);

		TFGameMgr.Instance.SetTrialBike(null);		// make sure this doesn't hang around

		// Outside the tutorial, SetState drops this request while the state is leaveEndGameScreen,
		// so the state can remain leaveEndGameScreen.
		SetState(GameState.leaveMidGame);
		hudBtns.HideHudButtons();
		TFGameHUD.Hide();
		endlessTerrain = null;

		UnloadLevel();

		// The level objects are hidden first, then TFLevelManager unloads the level.
		TFLevelManager.Instance.UnloadLevel();
	}

	/// <summary>
	/// Takes effect for a load whose dependent scenes have not finished yet; a later call is only
	/// consumed by the next DependantScenesLoaded.
	/// </summary>
	public void PauseLoad(Action onLoaded)
	{
		pauseLoad = onLoaded;
	}

	/// <summary>
	/// True from PauseLoad until the load is resumed, including the time before the pause hook has
	/// actually fired.
	/// </summary>
	public bool IsLoadingPaused()
	{
		return (loadingPaused || pauseLoad != null);
	}

	/// <summary>
	/// Clears the hook. If the load has already stopped at the pause point it finishes now;
	/// otherwise DependantScenesLoaded will finish it without pausing.
	/// </summary>
	public void ContinueLoad()
	{
		Debug.Log("ContinueLoad");
		pauseLoad = null;
		if (loadingPaused)
			FinishLoad();
	}

	private void StartLoadHUD(object userData)
	{
		Invoke("LoadHUD", 0.0f);
	}

	/// <summary>
	/// Binds the manager to the freshly loaded scenes: it caches the scene components it drives and
	/// resets the HUD, aim paths and ramp highlight. It also reads the level's x bounds, stores the
	/// initial state and finishes with a first restart. Components used later without null checks,
	/// such as hudBtns, bikeJump, stuntTutorial and startingBlock, have to be present in the loaded
	/// scenes.
	/// </summary>
	private void SetupParams()
	{
		TFGameHUD.Show();

		Input.multiTouchEnabled = true;

		revCounter = (UnityEngine.Object.FindObjectOfType(typeof(TFRevCounter))) as TFRevCounter;
		handleBars = (UnityEngine.Object.FindObjectOfType(typeof(TFHandleBars))) as TFHandleBars;
		hudCountdown = (UnityEngine.Object.FindObjectOfType(typeof(FEHUDCountdown))) as FEHUDCountdown;
		newBike = (UnityEngine.Object.FindObjectOfType(typeof(CarControl))) as CarControl;
		telemetry = (UnityEngine.Object.FindObjectOfType(typeof(CarTelemetry))) as CarTelemetry;
		bikeJump = (UnityEngine.Object.FindObjectOfType(typeof(TFBikeJump))) as TFBikeJump;
		stuntInput = (UnityEngine.Object.FindObjectOfType(typeof(TFStuntInput))) as TFStuntInput;
		stuntTutorial = (UnityEngine.Object.FindObjectOfType(typeof(TFStuntTutorial))) as TFStuntTutorial;
		rider = (UnityEngine.Object.FindObjectOfType(typeof(TFRider))) as TFRider;
		riderAnims = (UnityEngine.Object.FindObjectOfType(typeof(TFRiderAnims))) as TFRiderAnims;
		bikeSetup = (UnityEngine.Object.FindObjectOfType(typeof(TFBikeSetup))) as TFBikeSetup;
		bikeEngine = (UnityEngine.Object.FindObjectOfType(typeof(TFBikeEngineSoundsAndSkids))) as TFBikeEngineSoundsAndSkids;
		bikeBoost = (UnityEngine.Object.FindObjectOfType(typeof(TFBikeBoost))) as TFBikeBoost;
		bikePetrol = (UnityEngine.Object.FindObjectOfType(typeof(TFBikePetrol))) as TFBikePetrol;
		fireParticles = (UnityEngine.Object.FindObjectOfType(typeof(TFRagdollFireParticles))) as TFRagdollFireParticles;
		riderExpression = (UnityEngine.Object.FindObjectOfType(typeof(TFRiderFace))) as TFRiderFace;
		mphMessage = (UnityEngine.Object.FindObjectOfType(typeof(TFMessage))) as TFMessage;
		cameraFlashes = (UnityEngine.Object.FindObjectOfType(typeof(CameraFlashes))) as CameraFlashes;
		carVisuals = (UnityEngine.Object.FindObjectOfType(typeof(CarVisuals))) as CarVisuals;
		slowMo = (UnityEngine.Object.FindObjectOfType(typeof(TFSlowMo))) as TFSlowMo;
		pauseHud = (UnityEngine.Object.FindObjectOfType(typeof(FEPauseHUD))) as FEPauseHUD;
		hudBtns = (UnityEngine.Object.FindObjectOfType(typeof(FEHUDButtons))) as FEHUDButtons;
		hudBtns.SetupHUDBtns(pauseHud);
		// Unity's overloaded null test also treats a destroyed object as null, so a boost bar left
		// over from a previous level's scenes is looked up again.
		if (boostBar == null)
		{
			boostBar = (UnityEngine.Object.FindObjectOfType(typeof(FEHUDBoostBar))) as FEHUDBoostBar;
		}
		if (boostBar)
		{
			boostBar.HideBoostBar(true);
		}

		goalsBoost = (UnityEngine.Object.FindObjectOfType(typeof(EndlessGoalsBoost))) as EndlessGoalsBoost;
		inputAreas = (UnityEngine.Object.FindObjectOfType(typeof(FEInputAreas))) as FEInputAreas;

		// get pickups
		rocks = GameObject.Find("Rocks");
		pigeons = GameObject.Find("Pigeons");

		// Runs before the score item lookup because GameObject.Find returns only active objects;
		// the endless item is activated and the story item deactivated first.
		ShowGameScoreItem();

		// get scoreitem game object
		GameObject scoreItem = GameObject.Find(GetScoreItemName());
		scooterSteve = bikeJump.gameObject;
		if (scoreItem != null)
		{
			scoreFsm = scoreItem.GetComponent<PlayMakerFSM>();
		}

		// Slot i gets the object whose name ends in i + 1; for example, slot 0 looks for "Score
		// Spawn Point 1".
		for (int tI = 0; tI < scoreSpawnPoint.Length; tI++)
		{
			scoreSpawnPoint[tI] = GameObject.Find("Score Spawn Point " + ((tI + 1) + ""));
		}

		commonBackground = (UnityEngine.Object.FindObjectOfType(typeof(FECommonBackground))) as FECommonBackground;

		rampHighlight = (UnityEngine.Object.FindObjectOfType(typeof(RampHighlight))) as RampHighlight;
		if (rampHighlight)
		{
			rampHighlight.Reset();
		}

		scoreGuiFlash = (UnityEngine.Object.FindObjectOfType(typeof(ScoreGUIFlash))) as ScoreGUIFlash;

		// get targets (landing and slowing areas)
		UnityEngine.Object[] targets = UnityEngine.Object.FindObjectsOfType(typeof(TFTarget));
		foreach (UnityEngine.Object t in targets)
		{
			TFTarget theTarget = t as TFTarget;
			if (theTarget.targetType == TFTarget.TargetTypes.Slow)
			{
				slowingTarget = theTarget;
			}
			else if (theTarget.targetType == TFTarget.TargetTypes.Stop)
			{
				target = theTarget;
			}
		}

		// Looked up again by the same type as slowMo and kept separately as the reference point
		// for touch-down and crash statistics.
		slowMoPoint = UnityEngine.Object.FindObjectOfType(typeof(TFSlowMo)) as TFSlowMo;

		// Cleared first so that a scene without a "Main Camera" FSM leaves it null. The first
		// matching FSM is used, and its look-ahead values are reset to 1.0 and 1.5.
		cameraFsm = null;
		targets = UnityEngine.Object.FindSceneObjectsOfType(typeof(PlayMakerFSM));
		foreach (var t in targets)
		{
			PlayMakerFSM p = t as PlayMakerFSM;
			if (p.name.CompareTo("Main Camera") == 0)
			{
				cameraFsm = p;

				showingPopUps = cameraFsm.FsmVariables.GetFsmBool("ShowingPreGamePopUps");
				restarting = cameraFsm.FsmVariables.GetFsmBool("Restarting");
				camDurationAheadZoomedOut = cameraFsm.FsmVariables.GetFsmFloat("DurationAheadZoomedOut");
				camMaxAheadPercent = cameraFsm.FsmVariables.GetFsmFloat("MaxAheadPercent");
				camDurationAheadZoomedOut.Value = 1.0f;
				camMaxAheadPercent.Value = 1.5f;

				break;
			}
		}
		
		// Both aim paths start hidden and fully transparent. Record shows the current path once
		// the replay has points, and leaveEndGameScreen turns the last shot into the previous
		// path.
		targets = UnityEngine.Object.FindSceneObjectsOfType(typeof(TFAimPath));
		foreach (var t in targets)
		{
		    TFAimPath tfAimPath = t as TFAimPath;
		    if (tfAimPath.name.CompareTo("PreviousPath") == 0)
		    {
		        previousPath = tfAimPath;
		        previousPath.Visible = false;
		        previousPath.alpha = 0.0f;
		    }
		    else if (tfAimPath.name.CompareTo("CurrentPath") == 0)
		    {
		        currentPath = tfAimPath;
		        currentPath.Visible = false;
		        currentPath.alpha = 0.0f;
		    }
		}

		crowdBleacher = (UnityEngine.Object.FindObjectOfType(typeof(Crowd))) as Crowd;
		startingBlock = (UnityEngine.Object.FindObjectOfType(typeof(TFStartingBlock))) as TFStartingBlock;

		// -1 asks the platform for its default frame rate.
		Application.targetFrameRate = -1;
		timeInJump = 0;
		riderBailed = false;

	    // A new TFReplay component is added on each SetupParams call; it records the bike and is
	    // given the camera FSM.
	    replay = gameObject.AddComponent<TFReplay>();
		replay.trackObject = newBike.gameObject;
		replay.cameraFsm = cameraFsm;

		if (stuntTutorial)
		{
			stuntTutorial.HideStuntTutorial();
		}

		levelCreator = (UnityEngine.Object.FindObjectOfType(typeof(TFLevelCreatorBase))) as TFLevelCreatorBase;
		if (levelCreator)
		{
			levelCreator.SetupLevel();
			levelCreator.SetupLevelRampAdjust();
		}

		UtilsMonoSingleton<TFPickFile>.Instance.LoadPickupFile(false);

		// Snapshot taken after the level creator has built the level; LeaveLevel, the doRestart
		// state and DoRestart all restore it.
		initialState = gameObject.AddComponent<TFStoreInitialState>();
		initialState.Store();
		if (doSimulation)
		{
			SetState(GameState.waitForGrounded);
		}

		// Setup Arch Adjustment
		rampAdjust = (UnityEngine.Object.FindObjectOfType(typeof(TFRampAdjust))) as TFRampAdjust;
		// Hint timings for the ramp adjuster: 8 for the first hint and 5 for repeats.
		if (rampAdjust)
		{
			rampAdjust.timeToShowHint = 8;
			rampAdjust.timeToShowRepeatHint = 5;
		}

		// angles stays null when no "Angles" object exists.
		GameObject angleGui = GameObject.Find("Angles");
		angles = angleGui != null ? angleGui.GetComponent<FEHUDAngles>() : null;

        ocean = UnityEngine.Object.FindObjectOfType(typeof(TFOcean)) as TFOcean;

		// Wakes the other scenes, then tells PlayMaker FSMs that start-up values can be read, both
		// before the first restart below.
		UtilsScene.BroadcastMessageToAllScenes("GameMgrWakeScenes");
		
		PlayMakerFSM.BroadcastEvent("GameMgrscenesLoaded");  // let them know they can do any start up params now

		GameObject eorumObj = GameObject.Find("EndRunUp");
		if (eorumObj)
		{
			endOfRunUpMarket = eorumObj.transform;
		}

		// Fallback chain CameraMinX, MinX, CloudMinX. Because GetXPosition returns 0 for a missing
		// object, a marker placed exactly at x = 0 is treated as missing too. maxX uses the same
		// chain below.
		minX = GetXPosition("CameraMinX");
		if (minX == 0)
		{
			minX = GetXPosition("MinX");
			if (minX == 0)
			{
				if (maxX == 0)
					Debug.LogError("Can't find CameraMinX or MinX to take X position of.");
				minX = GetXPosition("CloudMinX");
			}
		}
		maxX = GetXPosition("CameraMaxX");
		if (maxX == 0)
		{
			maxX = GetXPosition("MaxX");
			if (maxX == 0)
			{
				if (maxX == 0)
					Debug.LogError("Can't find CameraMaxX or MaxX to take X position of.");
				maxX = GetXPosition("CloudMaxX");
			}
		}

		TFLoad.ReleaseAllFinished();

		// First restart of the level, without power-up selection, so CompleteRestart runs
		// immediately.
		DoRestart(false);
	}

	/// <summary>
	/// Returns the x position of the first active object with this name, or 0 when none is found.
	/// </summary>
	float GetXPosition(string name)
	{
		GameObject go = GameObject.Find(name);
		if(go)
		{
			return go.transform.position.x;
		}
		return 0.0f;
	}
	public bool controlRevsDuringApproach = false;

	/// <summary>
	/// Enters startup, whose entry code starts the countdown or the tutorial intro and moves
	/// straight on to waitingForLights.
	/// </summary>
	private void StartRevingGameplay(float delay)
	{
		SetState(GameState.startup);
	}

	/// <summary>
	/// Read from the current level on each access; nothing is cached.
	/// </summary>
	public bool LevelRequiresRampAdjust
	{
		get { return UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentLevel.alterRampAngle; }
	}

	/// <summary>
	/// Offers the buy-goal pop-up when a goal has failed more than a stored count, only past the
	/// first series or beyond group5, and spaced out by a doubling skip counter. showingPopUps is
	/// cleared first and set again only when the pop-up is shown.
	/// </summary>
	public void ShowPreGameHint()
	{
		showingPopUps.Value = false;

		TFChallengeBase challenge = FEHUDRequirements.HaveFailedGoalMoreThan(TDPlayerPrefs.GetInt("DomGoalFailSuggestCount", 1));
		if (challenge != null)
		{
			//dont show this advert for first two series because tf will lend them these challenges during these series
			if (UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentSeriesNum > 1 || (int)UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentArea > (int)TFLevelManager.AreaType.group5)
			{
				// With the default of 2, the first eligible call shows the pop-up and sets both
				// counters to 4. The next four eligible calls count the skip down to 0, and the
				// call after that shows it again and raises the default to 8.
				int skip = TDPlayerPrefs.GetInt("DomGoalFailSuggestSkip", 0);
				if (skip > 0)
				{
					skip--;
					TDPlayerPrefs.SetInt("DomGoalFailSuggestSkip", skip);
				}
				else
				{
					//double number of skips
					skip = TDPlayerPrefs.GetInt("DomGoalFailSuggestSkipDefault", 2);
					skip *= 2;
					TDPlayerPrefs.SetInt("DomGoalFailSuggestSkipDefault", skip);
					TDPlayerPrefs.SetInt("DomGoalFailSuggestSkip", skip);

					FEHUDPopUps.PopUpDef popUpDef = new FEHUDPopUps.PopUpDef();
					popUpDef.id = "Challenge_BuyGoal";
					popUpDef.text = Language.Get(popUpDef.id);
					UtilsMonoSceneSingleton<FEHUDPopUps>.Instance.ShowPopUp(popUpDef, ShownChallenge_BuyGoal);
					showingPopUps.Value = true;		// wait for popups
					popUpNum = UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentLevel.popUps.Length;

					hudBtns.HideHudButtons();

					//We clear this so that this silly popup isn't shown again!
					TDPlayerPrefs.SetString("LastGoalFailKey", string.Empty);
				}
			}
		}
	}

	/// <summary>
	/// Callback for the buy-goal pop-up: it records that the pop-up was shown and closes the
	/// pop-ups, which leads to PopUpsClosed.
	/// </summary>
	public void ShownChallenge_BuyGoal()
	{
		TDPlayerPrefs.SetInt("ShownChallenge_BuyGoal", 1);
		UtilsMonoSceneSingleton<FEHUDPopUps>.Instance.Close(PopUpsClosed);
	}

	/// <summary>
	/// Acts only for a level with a goal and at least one pop-up. A level that already has stars
	/// shows the angle-adjust unlock once; otherwise the level's own pop-ups run in sequence when
	/// the level has no stars or the HidePopUps option is off.
	/// </summary>
	public void ShowPreGamePopUps()
	{
		showingPopUps.Value = false;
		if (UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentLevel.HasLevelGoal() && UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentLevel.popUps != null && UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentLevel.popUps.Length > 0)
		{
			if (UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentLevel.GetNumStars() != 0 && TDPlayerPrefs.GetInt("ShownChallenge_AngleAdjustUnlocked", 0) == 0)
			{
				FEHUDPopUps.PopUpDef popUpDef = new FEHUDPopUps.PopUpDef();
				popUpDef.id = "Challenge_AngleAdjustUnlocked";
				popUpDef.text = Language.Get(popUpDef.id);
				UtilsMonoSceneSingleton<FEHUDPopUps>.Instance.ShowPopUp(popUpDef, ShownChallenge_AngleAdjustUnlocked);
				showingPopUps.Value = true;		// wait for popups
				popUpNum = UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentLevel.popUps.Length;

				hudBtns.HideHudButtons();
			}
			else if (UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentLevel.GetNumStars() == 0 || FEToggleOption.GetOption("HidePopUps", 1) == false)
			{
				// The camera FSM variable waits while this is true; PopUpsClosed clears it.
				showingPopUps.Value = true;		// wait for popups
				popUpNum = 0;
				ShowNextPopUp();

				hudBtns.HideHudButtons();
			}
		}
	}

	public void ShownChallenge_AngleAdjustUnlocked()
	{
		TDPlayerPrefs.SetInt("ShownChallenge_AngleAdjustUnlocked", 1);
		UtilsMonoSceneSingleton<FEHUDPopUps>.Instance.Close(PopUpsClosed);
	}

	public void ShowRequirements()
	{
		if (UtilsMonoSceneSingleton<FEHUDRequirements>.InstantiateIfSceneExists())
		{
			UtilsMonoSceneSingleton<FEHUDRequirements>.Instance.ShowRequirements();
		}
	}

	/// <summary>
	/// Passes itself as the pop-up's callback, so each pop-up triggers the next. For example, with
	/// two entries, the first and second calls show entries 0 and 1, and the third closes the
	/// pop-ups into PopUpsClosed.
	/// </summary>
	public void ShowNextPopUp()
	{
		if (popUpNum >= UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentLevel.popUps.Length)
			UtilsMonoSceneSingleton<FEHUDPopUps>.Instance.Close(PopUpsClosed);
		else
		{
			FEHUDPopUps.PopUpDef popUpDef = new FEHUDPopUps.PopUpDef();
			popUpDef.id = UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentLevel.popUps[popUpNum++];
			popUpDef.text = Language.Get(popUpDef.id);
			UtilsMonoSceneSingleton<FEHUDPopUps>.Instance.ShowPopUp(popUpDef, ShowNextPopUp);
		}
	}

	/// <summary>
	/// HUD buttons come back only outside the stunt tutorial.
	/// </summary>
	public void PopUpsClosed()
	{
		showingPopUps.Value = false;
		if( !stuntTutorial.IsInTutorial() )
		{
			hudBtns.ShowHudButtons();
		}
	}

	public void ShowRampAdjustHint(bool show)
	{
		if (rampAdjust)
		{
			rampAdjust.RampAdjustHint = show;
		}
	}

	public void CancelRampAdjustHint()
	{
		if (rampAdjust)
		{
			rampAdjust.CancelRampAdjustHint();
		}
	}

	public void ShowBackToSteve(bool show)
	{
		if(UtilsMonoSceneSingleton<FEBackToSteve>.InstantiateIfSceneExists())
		{
			UtilsMonoSceneSingleton<FEBackToSteve>.Instance.ShowHide(show);
		}
	}

	public void AllowRampAdjust(bool show)
	{
		if (rampAdjust)
		{
			rampAdjust.AllowRampAdjust(show);
		}
	}

	/// <summary>
	/// Toggles the pause HUD back after the coach dialog, undoing the lock applied when the dialog
	/// opened.
	/// </summary>
	private void CoachHintClosed(int answer, object userData)
	{
		pauseHud.Toggle();		// unlock pause button action
	}

	/// <summary>
	/// Sized to the replay capacity. leaveEndGameScreen swaps it with the replay's buffer so the
	/// last shot can be drawn as the previous path.
	/// </summary>
	private Vector2[] lastShotPoints = new Vector2[TFReplay.maxEntries];
	
	/// <summary>
	/// Left empty: the state machine is stepped from FixedUpdate instead, in time with physics.
	/// </summary>
	private void Update()
	{
	}

	/// <summary>
	/// Per-physics-step body of the game flow. It first runs a one-off crash check that can cut
	/// into any state except loading, then the work of the current state, which mostly polls the
	/// bike and calls SetState when its exit condition holds.
	/// </summary>
	private void DoStateMachine()
	{
		if (gameState == GameState.loading)
			return;

		// see if we have crashed
		if (riderBailed == false && HasBikeBailed())
		{
			// An over-run is counted when a crashing bike has already reached the stop target
			// without a high-velocity landing.
			if( target && newBike.GetBikeState() == BikeState.crashing && HasBikeReachedTarget(target.transform.position) && !bikeJump.HighVelocityLanding())
			{
				UtilsMonoSceneSingleton<TFJumpStats>.Instance.IncConsecutiveOverruns();
			}

			if(bikeEngine!=null)
			{
				bikeEngine.StopBikeEngine();
			}

			if(carVisuals!=null)
			{
				carVisuals.EnableSmoke(false);
				carVisuals.EnableRocket(false);
			}
			
			if(slowMo != null)
			{
				slowMo.SetHasCrashed(true);
			}

			if(levelCreator)
				levelCreator.StopSlowMo();

			if(bikeJump)
				bikeJump.SetCrashedPosition();

			if(rampHighlight)
				rampHighlight.PlayerCrashed();

			if(crowdBleacher != null)
				crowdBleacher.RiderCrashed();

			if(UtilsMonoSceneSingleton<TFSoundMgr>.Instance.IsSoundPlaying("StartRide"))
			{
				UtilsMonoSceneSingleton<TFSoundMgr>.Instance.StopSound("StartRide", true);
			}

			UtilsMonoSceneSingleton<TFSoundMgr>.Instance.Landed();
			UtilsMonoSingleton<TFLevelAnnouncer>.Instance.Crash();

			// Counts a crash just short of the slow-mo point at near-full revs as a short fall.
			CrashedStatsUpdate();

			//Force an end run for when small crashes happen
			TFLevelManager.Instance.CurrentLevel.EndRun();


			// HUD buttons switch to their crashed layout, and the boost bar is shown again before
			// the move to falling.
			hudBtns.RiderCrashed();
			if (boostBar)
			{
				boostBar.HideBoostBar(false);
			}
			
			SetState(GameState.falling);

			// The stunt dialog appears when the crash bone is "stuntCrash"; otherwise the rotation
			// dialog appears after more than one rotation swipe. Either dialog hides the HUD and
			// locks the pause button until CoachHintClosed.
			if (TFLevelManager.Instance.CurrentLevel.DisplayStuntHelpDlg() && rider.GetCollisionBoneName() == "stuntCrash")
			{
				hudBtns.HideHudButtons();
				if (!pauseHud.IsPaused())
				{
					pauseHud.Toggle();		// lock pause button action
				}

				UtilsMonoSceneSingleton<FEQuestion>.Instance.Ask(Language.Get("TapToExitStunt"), Language.Get("Ok"), null, CoachHintClosed, null, true, FEQuestion.Characters.Coach);
			}
			else if (TFLevelManager.Instance.CurrentLevel.DisplayRotationHelpDlg() && rider.GetCollisionBoneName() != "stuntCrash" && GetNumRotationSwipes(TFBikeRotation.RotationType.none) > 1)
			{
				hudBtns.HideHudButtons();
				if (!pauseHud.IsPaused())
				{
					pauseHud.Toggle();		// lock pause button action
				}

				UtilsMonoSceneSingleton<FEQuestion>.Instance.Ask(Language.Get("SwipeOnceToRotate"), Language.Get("Ok"), null, CoachHintClosed, null, true, FEQuestion.Characters.Coach);
			}
		}//	if player has crashed

		switch (gameState)
		{
		// Waits until both tested wheels touch the ground. A simulation resets the bike onto the
		// starting block and begins its next run, while normal play moves to prestart.
		case GameState.waitForGrounded:
			if (newBike && IsBikeGrounded())
			{
				timeInJump = 0;

				if (doSimulation)
				{		
				    if (levelCreator)
				        levelCreator.ResetBike(false);
					startingBlock.SetAtStartPosition();
					// another run
					DoAnotherSimulationIfSimulating();
				}	// doSimulation
				else
				{
					// move to next state
					SetState(GameState.prestart);
					bikeJump.Reset();   // reset only when not simulating as the simulation resets the bike when it sets up a new run
				}	// !doSimulation
			}	// if( bike grounded )
		break;

		case GameState.prestart:
			break;

		case GameState.startup:
			break;

		case GameState.waitingForLights:
			//		if( in tutorial )
			//			Wait for user input
			//		else
			//			Wait for lights to change
			bool done = false;
			// In the tutorial, release waits for the tutorial's Continue; otherwise it waits for
			// the countdown to stop counting.
			if (stuntTutorial.IsInTutorial() && stuntTutorial.Continue())
			{
				if (stuntTutorial.Continue())
				{
					done = true;
				}
			}
			else if (!stuntTutorial.IsInTutorial())
			{
				done = !hudCountdown.IsCounting();
			}
			// Release sequence: the rev counter lets go, the level records a play, and recording
			// and music start. The bike is then released with the current revs, and
			// performingStunt is entered before the level's run and attempt count start.
			if (done)
			{
				// release rev counter and hide it
				revCounter.PullAwayEndless();
				TFLevelManager.Instance.CurrentLevel.LevelPlayed();

				if (Everyplay.SharedInstance != null)
				{
					Everyplay.SharedInstance.StartRecording();
				}
				UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayMusic("StartRide");
				if (TFLevelManager.Instance.CurrentLevel.GetAmbientStartSound() != null)
				{
					UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayOneShotAmbientSound(TFLevelManager.Instance.CurrentLevel.GetAmbientStartSound());
				}

				if (riderAnims != null)
				{
					riderAnims.StopAnim();
				}

				if (revCounter != null)
				{
					// Unless revs stay under control during the approach, the rev counter is
					// hidden and ramp adjustment is handed to the player at release.
					if( !controlRevsDuringApproach )
					{
						revCounter.HideRevs(true, 0f);
						if(UtilsMonoSceneSingleton<FEBackToSteve>.InstantiateIfSceneExists())
						{
							UtilsMonoSceneSingleton<FEBackToSteve>.Instance.ShowHide(false);
						}
						AllowRampAdjust(true);
					}
					if (newBike != null)
					{
						newBike.ReleaseBike(GetRevs());
					}
					if (startingBlock != null)
					{
						startingBlock.Remove();
					}

					UtilsMonoSingleton<TFLevelAnnouncer>.Instance.ReleaseRevs(GetRevs());
				}

				var eventName = "GameMgrbikeMoving";
				PlayMakerFSM.BroadcastEvent(eventName);

				rider.SetCheckingForCollision(true);
				SetState(GameState.performingStunt);
				TFLevelManager.Instance.CurrentLevel.StartRun(false);
				TFLevelManager.Instance.CurrentLevel.IncNumAttempts();

				// Records the run's start position, and starts the petrol and buy-back counters
				// for the run.
				bikeJump.SetRunStartPosition();
				bikePetrol.StartRun();
				TFBuyBackIn.StartRun();

				if (StartRunEvent != null)
					StartRunEvent();

				//Set the camera back to it's view when driving
				if (levelCreator)
					levelCreator.SetCameraView();
			}
			else
			{
				// While the bike is still held, the bike and the rider animation follow the rev
				// counter on each step.
				if (newBike != null)
				{
					newBike.SetRevs(GetRevs());
				}
				if (riderAnims != null)
				{
					riderAnims.SetRevs(GetRevs());
				}
			}
			break;

		// Simulated runs skip the countdown: once releaseTimer runs out, the bike is let go with
		// simulateRevs.
		case GameState.simulate:
			releaseTimer -= Time.deltaTime;
			if (releaseTimer < 0)
			{
				rider.SetCheckingForCollision(true);
				newBike.ReleaseBike(simulateRevs);
				newBike.motorInput = simulateRevs;
				if (startingBlock != null)
				{
					startingBlock.Remove();
				}
				SetState(GameState.performingStunt);
			}
			break;

		// A run ends early, though not while the bike is boosting, when the bike is stuck after
		// more than 2 s of travel or is grounded with no petrol. Running out of petrol on the
		// ground leads to slowing; any other early end leads to the buy-back pause.
		case GameState.performingStunt:
			//		see if user has crashed
			//		see if bike is stuck for over 2 sec
			//			go to stuck bike state

			bool recordPoint = true;

			if ( !bikeBoost.IsBoosting() )
			{
				if ((IsBikeStuck() && bikeJump.TravelTime > 2f) ||
					(bikePetrol.PetrolExpired() && IsBikeGrounded() ))
				{
					if (newBike != null)
					{
						newBike.ApplyBrakes();
						newBike.brakeInput = 1.0f;
						newBike.motorInput = 0.0f;
					}

					TFLevelManager.Instance.CurrentLevel.EndRun();
					if( bikePetrol.PetrolExpired() && IsBikeGrounded() )
					{
						SetState(GameState.slowing);
					}
					else
					{
						SetState(GameState.delayBeforeBuyBackIn);
					}

					recordPoint = false;
				}
			}

			// recordPoint is false only on the step the run ended, which skips the run-up check
			// and the rev update.
			if (recordPoint)
			{
				SetBikeJumpInProgress();
				recordPoint = true;
			}

			// Launch boost: for boostDuration seconds after release, and only when a
			// boostForceLocation is assigned, an x acceleration of boostForce times the start revs
			// is applied on each step. For example, 20 at revs 0.8 gives 16 m/s².
			if (timeInJump < boostDuration && boostForceLocation != null)
			{
				Rigidbody body = newBike.rigidbody;
	
				body.AddForce(new Vector3(boostForce * (playerStartRevs), 0, 0), ForceMode.Acceleration);          
			}

			// The tutorial has its own ending: reaching the slowing target brakes and enters
			// slowing, and a stall after 0.5 s is reported to the rider as bikeStuck.
			if (UtilsMonoSceneSingleton<TFStuntTutorial>.Instance.IsInTutorial())
			{

	            if (bikeJump.TriggerRampMusic())
	            {
	                UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayMusic("HitRamp", true);
	            }
				if (slowingTarget && HasBikeReachedTarget(slowingTarget.transform.position))
				{
					if (newBike != null)
					{
						newBike.ApplyBrakes();
					}

					SetState(GameState.slowing);
				}
				else
				{
					SetBikeJumpInProgress();

					// Warn the tutorial there is a problem
					if (timeInJump > 0.5f && IsBikeStuck())
					{
						rider.CollisionTriggered("bikeStuck", null);
					}
				}
			}	// in tutorial

	        Record();
			if(!IsPaused())
				timeInJump += Time.deltaTime;		// need a timer because active slowMo doesn't works by also stopping things
			// Kept at zero throughout the run, so the braking ramp of slowing and stopping starts
			// from nothing.
			timeSinceBothWheelsOnFloor = 0;

			if( recordPoint )
				UpdateRevs();
			
			UpdateRiderExpression();

		break;

		// Brakes toward minSlowingSpeed in proportion to the speed excess. For example, 10 mph is
		// about 4.47 m/s, so at 10 m/s the excess is 5.53, which is clamped to 1 and scaled by
		// scaleBreaks.
		case GameState.slowing:

			UpdateTimeSinceBothWheelsOnFloor();

			float velocity = Vector3.Magnitude( newBike.rigidbody.velocity );
			float minVelocity = minSlowingSpeed / mpstomph;
			float brakeMagnitude = velocity - minVelocity;

			// In the tutorial, braking stops below the minimum speed. The state moves to stopping
			// only once the stop target is reached and the rear wheel has left the ramp highlight.
			if( stuntTutorial.IsInTutorial() )
			{
				if (brakeMagnitude > 0 && scaleBreaks > 0)
				{
					brakeMagnitude*=brakeMultiplier;
					newBike.motorInput = 0.0f;
					newBike.brakeInput = Mathf.Min( 1.0f, brakeMagnitude ) * scaleBreaks;
				}
				else
				{
					newBike.brakeInput = 0.0f;
					newBike.motorInput = 0.0f;
				}

				if( HasBikeReachedTarget( target.transform.position ) )
				{
					bikeJump.TargetMarkerReached();
					if (HasBikeLeftRampHighlight()) {
						SetState(GameState.stopping);
					}
				}
				else if( IsBikeStuck() || !newBike.IsBikeMovingFwd() )
				{
					rider.CollisionTriggered("bikeStuck", null);
				}
			}
			else
			{
				// Outside the tutorial the absolute excess is used, so braking continues below the
				// minimum speed as well. Only a stall ends the state, with the same buy-back,
				// trial bike, crashed order as delayBeforeBuyBackIn.
				brakeMagnitude*=brakeMultiplier;
				newBike.motorInput = 0.0f;
				newBike.brakeInput = newBike.brakeInput = Mathf.Min( 1.0f, Mathf.Abs(brakeMagnitude) ) * scaleBreaks;

				if( IsBikeStuck() )
				{
					if (!doSimulation && endlessTerrain && TFBuyBackIn.CanBuyBackIn())
					{
						SetState(GameState.buyBackIn);
					}
					else if(useTrialBike && trialBikeDef)
					{
						SetState(GameState.buyTrialBike);
					}
					else
					{
						SetState(GameState.crashed);
					}
				}
			}

			Record();
			UpdateRiderExpression();

			break;

		// Holds the brakes at scaleBreaks until the bike reports a successful stop. A successful
		// stop scores the run outside simulations and the tutorial, then moves on to
		// jumpCompleted.
		case GameState.stopping:

			Record();

			UpdateTimeSinceBothWheelsOnFloor();

			if (HasBikeStoppedSucessfuly())
			{
				if( !doSimulation )
				{
					hudBtns.HideHudButtons();

					if( stuntTutorial.IsInTutorial() )
					{
						stuntTutorial.ShowSummary();
						stuntTutorial.TutorialCompleted();
					}
					else
					{
						UtilsMonoSceneSingleton<TFJumpStats>.Instance.ResetConsecutiveOverRuns();
						float height = 0;
						if( rampAdjust )
						height = rampAdjust.Height;
						// Scored as a success with the current revs and the ramp height, or a
						// height of 0 without a ramp adjuster.
						UtilsMonoSceneSingleton<TFJumpStats>.Instance.SetScores(true, GetRevs(), height);
					}
				}
				if (rampHighlight)
				{
					rampHighlight.SetStopped();
				}
				SetState(GameState.jumpCompleted);

				if (riderExpression != null)
				{
					riderExpression.StopPanickedTongue();
				}

				if (rider != null)
				{
					rider.SetCheckingForCollision(false);
				}
			}
			else if( IsBikeStuck() )
			{
				// Force backup scenario
				rider.CollisionTriggered("bikeStuck", null);
			}
			else
			{
				// provides backup if main collider is too large
				newBike.motorInput = 0.0f;
				newBike.brakeInput = scaleBreaks;
				UpdateRiderExpression();
			}
			break;

		case GameState.waitForBuyBackInClosed:
			if(!pauseHud.IsPaused())
			{
				SetState(GameState.buyTrialBike);
			}
			break;

		// After a buy-back, the bike waits to be grounded, then restarts from the crash point with
		// a forward boost. The level run is started with true instead of the false used at a
		// normal release.
		case GameState.waitForGroundedRestart:
			if( IsBikeGrounded())
			{
				if (TFLevelManager.Instance.CurrentLevel.GetAmbience() != null)
				{
					UtilsMonoSceneSingleton<TFSoundMgr>.Instance.StartInGameSounds(TFLevelManager.Instance.CurrentLevel.GetAmbience(), TFLevelManager.Instance.CurrentLevel.alterAmbienceWithHeight, this.newBike, TFLevelManager.Instance.CurrentLevel.GetReduceAmbienceInAir());
				}

                UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayMusic("StartRide");

				// goto the normal start position
				bikeJump.RestartFromCrash();
				ApplyBikeBoost();

				// move bike
				newBike.ReleaseBike(GetRevs());

				TFLevelManager.Instance.CurrentLevel.StartRun(true);

				hudBtns.ShowHudButtons();

				SetState(GameState.performingStunt);
				bikePetrol.StartRun();
			}
			break;

		// wasSimulating is taken before DoAnotherSimulationIfSimulating may clear doSimulation, so
		// the last simulated run does not play the player animations.
		case GameState.jumpCompleted:
			bool wasSimulating = doSimulation;

			// do one last record point
			Record();

			DoAnotherSimulationIfSimulating();

			if (!wasSimulating)
			{
				// play success or failure animations
				if (stuntTutorial.IsInTutorial())
				{
					riderAnims.PlayAnim(TFRiderAnims.RiderAnims.success);
				}
				else
				{
					riderAnims.PlayAnim(TFRiderAnims.RiderAnims.failure);
				}

				if (levelCreator)
				{
					levelCreator.SetupLevelForCelebration();
				}

				SetState(GameState.showGoals);
			}
			break;

		case GameState.showGoals:
			//should only be used when !stuntTutorial.IsInTutorial() and game goals are being displayed
			break;

		case GameState.hideGoals:
			//should only be used when !stuntTutorial.IsInTutorial() and game goals are being displayed
			break;

		case GameState.waitingForDramaticPause:
			SetState(GameState.waitingToContinue);
			break;

		// Tutorial exit: once Continue is pressed, the next screen is chosen and the loading
		// screen is sent to the main menu. exitGame then blocks another run, and LeaveLevel ends
		// this one.
		case GameState.waitingToContinue:
			if(stuntTutorial.Continue())
			{
				if(!TFStuntTutorial.didEnterStuntSchoolFromClickingOnLevel)
					FEMainMenuScreen.SetGoToStuntShop();
				else
					TFLevelManager.SetLevelInProgressState(TFLevelManager.LevelInProgressStates.Scored);

				UtilsMonoSceneSingleton<FELoadingScreen>.Instance.loader = FELoadingScreen.Loaders.MainMenu;
				UtilsMonoSingleton<UtilsHistory>.Instance.GoTo("Loading", 0, 0.5f);

				SetState(GameState.exitGame);		// don't start another run

				LeaveLevel();		// this kills this run
			}
			break;

		// Simulations move on at once; otherwise the rider ragdoll must stop falling, or 5 s must
		// pass since falling began.
		case GameState.falling:

			// wait till either the rider has stopped moving
			// or we have waited for 5 seconds

			bool waitForGroundedRagdoll = false;
			if( doSimulation )
				waitForGroundedRagdoll = true;

			if( !waitForGroundedRagdoll )
			{
				if( rider.HasRagdollStoppedFalling() || Time.time - stateStartTime > 5.0f )
				{
					waitForGroundedRagdoll = true;
				}
			}

			if(waitForGroundedRagdoll)
			{
				if (!doSimulation)
					hudBtns.HideHudButtons();
				SetState(GameState.delayBeforeBuyBackIn);

				if (RagdollLandedEvent != null)
					RagdollLandedEvent();
			}
			break;

		case GameState.delayBeforeBuyBackIn:
			{
				// After 2 s the game offers buy-back first (where the endless terrain lets the run
				// go on, and not to a simulation), then a trial bike if one is set, and otherwise
				// ends as crashed. This same priority is used when the bike gets stuck while slowing.
				if (Time.time - stateStartTime > 2.0f)
				{
					if(!doSimulation && endlessTerrain && TFBuyBackIn.CanBuyBackIn())
					{
						SetState(GameState.buyBackIn);
					}
					else if(useTrialBike && trialBikeDef)
					{
						SetState(GameState.buyTrialBike);
					}
					else
					{
						SetState(GameState.crashed);
					}
				}
			}
			break;

		case GameState.crashed:

			Record();

			DoAnotherSimulationIfSimulating();

			// were not simulating (a simulation has moved on to its next run or ended): the run,
			// however it ended and however often it was bought back in, is scored here once
			if (gameState == GameState.crashed)
			{
				float height = 0;
				if (rampAdjust)
					height = rampAdjust.Height;
				// Failure score with the revs still on the counter and the ramp height.
				UtilsMonoSceneSingleton<TFJumpStats>.Instance.SetScores(false, GetRevs(), height);
				SetState(GameState.showGoals);
			}
			break;

		// On the first step with a visible current path, and when previousPath exists, the replay
		// buffer is swapped with lastShotPoints and shown as the previous path. The current path
		// is then hidden, so the swap happens once.
		case GameState.leaveEndGameScreen:
			if(replay && replay.numPoints > 0 && currentPath && currentPath.Visible)
			{
			    lastShotPoints = replay.SwapPositions(lastShotPoints);

			    if (previousPath)
			    {
			        previousPath.sampleDelta = Time.fixedDeltaTime;
			        previousPath.NumPoints = replay.numPoints;
			        previousPath.samples = lastShotPoints;
			        previousPath.Visible = true;
			        previousPath.anim = currentPath.anim;

			        currentPath.Visible = false;
			    }
			}
			
			// With timeScale at 0 from RestartLevel no fixed step runs, so this state waits for
			// BackgroundShown.
			transitionOutTime += Time.deltaTime;

			if (transitionOutTime > 1.0f)
			{
				hudBtns.HideHudButtons();
				TFGameHUD.Hide();
				UtilsMonoSceneSingleton<UIUpdate>.Instance.Enable();
				DoRestart(true);
			}
			break;

		default:
			break;
		}
	}

	/// <summary>
	/// Shows what the replay has gathered so far on the current path, then records this step.
	/// NumPoints is therefore taken before this step's sample is added.
	/// </summary>
	public void Record()
	{
        if (replay.numPoints > 0 && currentPath)
        {
            currentPath.sampleDelta = Time.fixedDeltaTime;
            currentPath.samples = replay.Positions;
            currentPath.NumPoints = replay.numPoints;
            currentPath.Visible = true;
        }

        replay.Record();
	}

	/// <summary>
	/// Adjusts the target revs during the run, then eases motorInput toward the target by at most
	/// motorInputDampening per second. For example, 0.5 toward 0.8 at 0.6 and a 0.02 s step becomes
	/// 0.512.
	/// </summary>
	public void UpdateRevs()
	{
		if (newBike != null)
		{
			// Speed along the bike's own forward axis, so a bike moving backwards reads negative.
			float mySpeed = Vector3.Dot(newBike.rigidbody.velocity, newBike.transform.forward);

			// Over the speed clamp, the target falls by maxSpeedDampenRate per second but not
			// below minRevs.
			if (mySpeed > maxSpeedClamp && idealRevs > minRevs)
			{
				idealRevs = Mathf.Max (minRevs, idealRevs - maxSpeedDampenRate * Time.deltaTime);
			}
			else if (useMinAcceleration)
			{
				// Acceleration is measured against lastSpeed. When it is under 0.5 while
				// motorInput sits within -0.05 to +0.2 of the target, the target rises by 0.05 up
				// to 1; otherwise the baseline speed is updated.
				float acceleration = ((mySpeed - lastSpeed) / Time.deltaTime);

				if(acceleration < 0.5 && newBike.motorInput >= idealRevs - 0.05 && newBike.motorInput < idealRevs + 0.2f && idealRevs < 1.0f)
				{
					idealRevs = Mathf.Min(1.0f, idealRevs + 0.05f);
				}
				else
				{
					lastSpeed = mySpeed;
				}
			}
		}
		
		newBike.motorInput = Mathf.MoveTowards(newBike.motorInput, idealRevs, motorInputDampening * Time.deltaTime);
	}

	private float timeSinceBothWheelsOnFloor = 0.0f;
	
	/// <summary>
	/// Counts the time with both tested wheels down and turns it into scaleBreaks. For example,
	/// with a delay of 0.5 and a ramp of 1.0, one second grounded gives 0.5, and 1.5 s or more
	/// gives 1.
	/// </summary>
	private void UpdateTimeSinceBothWheelsOnFloor()
	{
		if (IsBikeGrounded())
		{
			timeSinceBothWheelsOnFloor += Time.deltaTime;
		}
		else
		{
			timeSinceBothWheelsOnFloor = 0.0f;
		}

		scaleBreaks = 0;
		if (timeSinceBothWheelsOnFloor > startBreakingDelay)
		{
			float timeWithBothWheels = timeSinceBothWheelsOnFloor - startBreakingDelay;
			scaleBreaks = Mathf.Min(1.0f, timeWithBothWheels / timeToFullBreaking);
		}
	}

	/// <summary>
	/// Grounded means both the front-left and rear-left wheel colliders touch; the result is false
	/// when there is no bike.
	/// </summary>
	public bool IsBikeGrounded()
	{
		if(newBike != null && newBike.WheelFL.getWheelCollider().isGrounded && newBike.WheelRL.getWheelCollider().isGrounded )
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Either of the same two wheels is enough here.
	/// </summary>
	public bool IsEitherBikeWheelGrounded()
	{
		if(newBike != null && (newBike.WheelFL.getWheelCollider().isGrounded || newBike.WheelRL.getWheelCollider().isGrounded) )
			return true;
		return false;
	}

	// Simulator making sure it scores correctly
	public void RunNewSimulation(float revs)
	{
		// Holds the bike on the starting block with the run's revs and arms a 2 s release in the
		// simulate state; collision checks count from the start.
		rider.SetCheckingForCollision(true);
		SetState(GameState.simulate);
		startingBlock.Add();
		newBike.HoldBike();
		newBike.motorInput = revs;
		simulateRevs = revs;
		releaseTimer = 2.0f;
		timeInJump = 0;
		riderBailed = false;
	}

	/// <summary>
	/// Asks the simulation for another run. If there is one, the level restarts and the run is set
	/// up; otherwise the bike is held, time is restored unless paused, and the state becomes
	/// endOfSimulation. The ragdoll is allowed only outside simulation.
	/// </summary>
	public void DoAnotherSimulationIfSimulating()
	{
		// simulating another jump, so we fiddle about with the rev counter and get another score added
		if (doSimulation)
		{
			doSimulation = sim.AddNewRun();
			if (doSimulation)
			{
				DoRestart(false);
				sim.SetUpRun(sim.currentRun);
			}
			else
			{
				rider.SetCheckingForCollision(false);
				if(!IsPaused())
					Time.timeScale = 1.0f;
				simulateRevs = 0;
				newBike.motorInput = 0;
				newBike.HoldBike();
				SetState(GameState.endOfSimulation);
			}
		}
		rider.allowRagDoll = !doSimulation;
	}

	/// <summary>
	/// Steps the state machine, then in simulation records one sample per fixed step into the
	/// current run unless that run is read-only.
	/// </summary>
	private void FixedUpdate()
	{
		DoStateMachine();

		if (doSimulation && sim.currentRun != null && !sim.currentRun.readOnly)
		{
			float velocity = newBike.rigidbody.velocity.magnitude;

			TFSimulation.Run.Sample sample
				= sim.currentRun.Add(Time.fixedTime,
									 newBike.gameObject.transform.position,
									 newBike.gameObject.transform.rotation,
									 newBike.WheelRL.getForwardSlipRatio(),
									 velocity,
									 newBike.motorInput);
			
			// Extra slots filled after Add: brake input, then velocity along world up and along
			// world x.
			sample.variable[4] = newBike.brakeInput;
			sample.variable[5] = Vector3.Dot(newBike.rigidbody.velocity, new Vector3(0.0f,1.0f,0.0f));
			sample.variable[6] = Vector3.Dot(newBike.rigidbody.velocity, new Vector3(1.0f,0.0f,0.0f));

		}	// doSimulation
	}

	private bool HasBikeReachedTarget(Vector3 targetPos)
	{
		if (newBike != null)
		{
			return newBike.HasBikeReachedTarget(targetPos);
		}
		return false;
	}

	public float GetBikeDistanceToTarget( Vector3 targetPos )
	{
		if( newBike != null )
			return newBike.GetBikeDistanceToTarget( targetPos );
		return 0.0f;
	}

	private bool HasBikeStoppedSucessfuly()
	{
		if(newBike == null)
			return false;
		
		return newBike.HasBikeStoppedSucessfuly();
	}

	public bool IsBikeStuck()
	{
		if(newBike == null)
			return false;
		
		return newBike.IsBikeStuck();
	}

	private bool IsBikeMovingFwd()
	{
		if(newBike == null)
			return false;
		
		return newBike.IsBikeMovingFwd();
	}

	/// <summary>
	/// Counts only world x velocity above 0.15, whatever way the bike faces.
	/// </summary>
	public bool IsSleighMovingAtSpeed()
	{
		if(newBike == null)
			return false;
		
		if(newBike.BikeRigidBody().velocity.x > 0.15f) // only forward
			return true;

		return false;
	}

	/// <summary>
	/// A bike or rider crash report counts as a bail, and each bail sets riderBailed. No bail is
	/// reported while restarting after a buy-back or while the starting block's collider is
	/// enabled. A rider crash also zeroes the bike's revs.
	/// </summary>
	private bool HasBikeBailed()
	{
		if(gameState == GameState.waitForGroundedRestart)
			return false;

		if (startingBlock && startingBlock.collider.enabled)
			return false;

		if (newBike != null && newBike.HasBikeBailed())
		{
			riderBailed = true;
			return true;
		}

		if (rider != null && rider.HasRiderCrashed())
		{
			newBike.SetRevs(0);
			riderBailed = true;
			return true;
		}
		return false;
	}

	public GameState GetState()
	{
		return gameState;
	}

	/// <summary>
	/// Only loading and power-up selection count as out of game.
	/// </summary>
	public bool IsInGame()
	{
		if(gameState == GameState.restartPowerUpSelect || gameState == GameState.loading)
			return false;

		return true;
	}

	/// <summary>
	/// Applies a transition in this order: the end-screen lock, and set-up work that runs even when
	/// re-entering the same state. Then come the early return for no change, sound and results side
	/// effects, the switch of entry actions, and the event broadcast.
	/// </summary>
	public void SetState(GameState state)
	{
		// player has clicked leave after a jump
		if(!IsInTutorial() &&
			gameState == GameState.leaveEndGameScreen &&
		    state != GameState.restartPowerUpSelect)
		{
			// Outside the tutorial, once the state is leaveEndGameScreen only a move to power-up
			// selection is accepted; other requests are dropped.
			return;
		}

		// Run start: the start revs are read from the bike's motorInput, idealRevs and
		// maxSpeedClamp are derived from them, and replay recording starts, even if the state was
		// already performingStunt.
		if (state == GameState.performingStunt)
		{
			playerStartRevs = newBike.motorInput;
			float deltaRevWindow = Mathf.Abs(perfectRevs - playerStartRevs);

			if (useBell == true)
			{
				idealRevs = Mathf.Pow(bellPower, -(deltaRevWindow*deltaRevWindow/bellWidth));
			}
			else
			{
				idealRevs = playerStartRevs;
			}

			maxSpeedClamp = Mathf.Lerp(minAccelSpeed, maxAccelSpeed, playerStartRevs) / mpstomph;

			replay.StartRecording();
		}

		if (state == GameState.waitForGrounded)
		{
			// turn off until the bike is standing on the ground
			rider.SetCheckingForCollision(false);
		}

		// Re-entering the current state stops here, so its entry actions and broadcast do not
		// repeat.
		if (gameState == state)
			return;

		if( state == GameState.waitingForDramaticPause )
		{
			UtilsMonoSceneSingleton<TFSoundMgr>.Instance.ReduceBikeSounds();
		}

		// The results screen is shown only for a normal player run, outside the tutorial and
		// simulations.
		if(state == GameState.waitingToContinue && !stuntTutorial.IsInTutorial() && !doSimulation)
		{
			UtilsMonoSceneSingleton<TFSoundMgr>.Instance.AddDistortTVAudio();			// must call before ReduceBikeSounds so that volume in DistortTVAudio starts small

			UtilsMonoSceneSingleton<TFSoundMgr>.Instance.ReduceBikeSounds();

			UtilsMonoSceneSingleton<FEResultsScreen>.Instance.DisplayResults();
			PlayMakerFSM.BroadcastEvent("GameMgrtransitionIn");										// show TV and hand etc
		}

		stateStartTime = Time.time;
		gameState = state;

		// Some entries chain straight into the next state: startup to waitingForLights, prestart
		// to startup in the tutorial, showGoals to waitingForDramaticPause, and doRestart to
		// waitForGroundedRestart.
		switch (gameState)
		{
		case GameState.startup:
			if (TFLevelManager.Instance.CurrentLevel.GetAmbience() != null)
			{
				UtilsMonoSceneSingleton<TFSoundMgr>.Instance.StartInGameSounds(TFLevelManager.Instance.CurrentLevel.GetAmbience(), TFLevelManager.Instance.CurrentLevel.alterAmbienceWithHeight, this.newBike, TFLevelManager.Instance.CurrentLevel.GetReduceAmbienceInAir());
			}
			if(stuntTutorial.IsInTutorial())
			{
				stuntTutorial.ShowIntro();
			}
			else
			{
				hudCountdown.StartCountdown();
			}

			UtilsMonoSceneSingleton<TFJumpStats>.Instance.Reset();
			
			// play the gameplay
			if (newBike != null)
			{
				newBike.HoldBike();
			}

			revCounter.ResetRevCounter(false);

			SetState(GameState.waitingForLights);
			break;

		case GameState.prestart:

			TDPlayerPrefsTimer.Paused = true;
			if (restarting != null)
			{
				UtilsMonoSingleton<TFLevelAnnouncer>.Instance.LevelStart(restarting.Value);
			}

			if (TFLevelManager.Instance.CurrentLevel.GetAmbience() != null)
			{
				UtilsMonoSceneSingleton<TFSoundMgr>.Instance.StartInGameSounds(TFLevelManager.Instance.CurrentLevel.GetAmbience(), TFLevelManager.Instance.CurrentLevel.alterAmbienceWithHeight, this.newBike, TFLevelManager.Instance.CurrentLevel.GetReduceAmbienceInAir());
			}

			if (newBike)
			{
				newBike.HoldBike();
			}

			if (riderAnims != null && !stuntTutorial.IsInTutorial())
			{
	            riderAnims.PlayAnim(TFRiderAnims.RiderAnims.intro);
			}

			// are we in stunt school mode?
			if (stuntTutorial.IsInTutorial())
			{
				float defaultRampHeight = stuntTutorial.GetDefaultRampHeight();
				if( rampAdjust && defaultRampHeight!=0.0f )
				{
					rampAdjust.Height = defaultRampHeight;
				}

				PlayMakerFSM.BroadcastEvent("GameMgrstuntSchoolStart");
				SetState(GameState.startup);
			}
			
			break;

		case GameState.jumpCompleted:
			break;

		// When the rider has not crashed, as after a stall or a declined buy-back, collision
		// checks stop. The animation is success if the distance beats the level score and failure
		// otherwise.
		case GameState.crashed:
			if (rider != null && !rider.HasRiderCrashed())
			{
				rider.SetCheckingForCollision(false);

					if (bikeJump.GetCurrentDistance() > TFLevelManager.Instance.CurrentLevel.GetScore())
						riderAnims.PlayAnim(TFRiderAnims.RiderAnims.success);
					else
	 	                riderAnims.PlayAnim(TFRiderAnims.RiderAnims.failure);
			}

			break;

		case GameState.showGoals:
			if (UtilsMonoSceneSingleton<FEHUDRequirements>.InstantiateIfSceneExists())
			{
				UtilsMonoSceneSingleton<FEHUDRequirements>.Instance.HideRequirements(false);
			}
			SetState(GameState.waitingForDramaticPause);
			break;

		// Plays the fail animation, then tweens the goals out. The callback carries the current
		// state, so it moves to waitingToContinue only if nothing has changed the state in the
		// meantime.
		case GameState.hideGoals:
		{
			TweenStateTransition tweenStateTransition;
			tweenStateTransition.currentState = gameState;
			tweenStateTransition.destinationState = GameState.waitingToContinue;
			object parms = tweenStateTransition;

			UtilsMonoSceneSingleton<FEHUDRequirements>.Instance.AnimateFail();
			UtilsMultiTransform.BroadcastTweenTo("GoalsHide", SetStateCallback, parms, 1.5f, GoEaseType.QuartOut, 0.5f);
		}
			break;

		case GameState.buyBackIn:
			pauseHud.DisplayBuyBackIn();
			break;

		case GameState.buyTrialBike:
		    AskPurchaseBike();
		break;

		case GameState.waitingToContinue:
			TDPlayerPrefsTimer.Paused = false;
			break;

		// Buy-back restart: restores the stored state and resets the rider, bike and effects
		// without a full DoRestart, then waits for the bike to be grounded.
		case GameState.doRestart:
			// turn off until the bike is standing on the ground
			rider.SetCheckingForCollision(false);

			if (UtilsMonoSceneSingleton<FEHUDRequirements>.InstantiateIfSceneExists())
			{
				UtilsMonoSceneSingleton<FEHUDRequirements>.Instance.HideRequirements(false);
			}

			// reset terrain
			levelCreator.ResetBikeVelocity(bikeJump.gameObject);
			// restore initial config
			initialState.Restore();

			rider.ResetSteve();
			riderBailed = false;

			rider.SetCheckingForCollision(true);

            if (levelCreator)
                levelCreator.ResetBike(true);

            BuoyancyForBike buoyancy = UnityEngine.Object.FindObjectOfType(typeof(BuoyancyForBike)) as BuoyancyForBike;
            if (buoyancy != null)
            {
                GameObject.Destroy(buoyancy);
            }

			if(newBike != null)
			{
				newBike.HoldBike();
			}

			if(bikeEngine!=null)
			{
				bikeEngine.StartBikeEngine();
			}
			
			if(carVisuals!=null)
			{
				carVisuals.ClearSmoke();
				carVisuals.EnableSmoke(true);
			}

			if (bikePetrol)
			{
				bikePetrol.Reset();
			}

			PlayMakerFSM.BroadcastEvent("GameMgrbikeMoving");     // send message to anim to reset it's self

			SetState(GameState.waitForGroundedRestart);
		break;

		default:
			break;
		}

		// A chained entry action may already have moved on. Each call broadcasts only if its own
		// state is still current, so intermediate states raise no "GameMgr" event from this call.
		if (gameState == state)
		{
			string stateName = "GameMgr" + state.ToString();
			PlayMakerFSM.BroadcastEvent(stateName);     // send message to anim to reset it's self
		}
	}

	/// <summary>
	/// Boxed into the tween's user data and unboxed in SetStateCallback.
	/// </summary>
	private struct TweenStateTransition
	{
		public GameState currentState;
		public GameState destinationState;
	}

	/// <summary>
	/// Ignores null data, and applies the destination only if the game is still in the state the
	/// tween was started from.
	/// </summary>
	public void SetStateCallback(object userData)
	{
		if (userData == null)
			return;

		TweenStateTransition tst = (TweenStateTransition)userData;
		if(tst.currentState == gameState)
		{
			SetState(tst.destinationState);
		}
	}


	/// <summary>
	/// Sends the history to the loading screen for a game load, then after 0.3 s of scaled time
	/// leaves the level and marks it for retry.
	/// </summary>
	public void RestartLevelEndless()
	{
		UtilsMonoSceneSingleton<FELoadingScreen>.Instance.loader = FELoadingScreen.Loaders.Game;
		UtilsMonoSingleton<UtilsHistory>.Instance.GoTo("Loading", 0, 0);
		StartCoroutine(Delay());
	}
    
	
	public delegate void RestartLevelDelegate();
	/// <summary>
	/// Optional hook invoked near the end of a full DoRestart, after the level and terrain are
	/// reset.
	/// </summary>
	public RestartLevelDelegate restartLevelCallBack = null;

	//hack
	IEnumerator Delay()
	{
		yield return new WaitForSeconds(0.3f);
		TFGameMgr.Instance.LeaveLevel();
		TFLevelManager.Instance.SetRetryLevel();
	}

	/// <summary>
	/// Ends the current run for a restart. From the pause screen, time is frozen while the
	/// background scales on, and leaveEndGameScreen waits for it. After a crash, time runs normally
	/// and the restart follows after 1 s.
	/// </summary>
	public void RestartLevel(bool fromPauseScreen)
	{
		Debug.Log("RestartLevel(" + fromPauseScreen);
		if (levelCreator)
			levelCreator.StopSlowMo();

		FEInfoBar.ConsiderRestartAdvert();

		UtilsMonoSceneSingleton<UIUpdate>.Instance.Disable();
			
		// stop Goals from being evaluated
		UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentLevel.EndRun();

		if (fromPauseScreen)
		{
			CancelRampAdjustHint();
			if (revCounter)
			{
				revCounter.HideRevs(true, 0f);
			}
			if(UtilsMonoSceneSingleton<FEBackToSteve>.InstantiateIfSceneExists())
			{
				UtilsMonoSceneSingleton<FEBackToSteve>.Instance.ShowHide(false);
			}
			AllowRampAdjust(false);
			UtilsMonoSceneSingleton<FECommonBackground>.Instance.ScaleOn(BackgroundShown);
			UtilsMonoSceneSingleton<TFSoundMgr>.Instance.StopInGameSounds();
			transitionOutTime = 0.0f;

			// turn off any goals running on screen
			if (UtilsMonoSceneSingleton<FEHUDRequirements>.InstantiateIfSceneExists())
			{
				UtilsMonoSceneSingleton<FEHUDRequirements>.Instance.HideRequirements(true);
			}
			
			TFGameHUD.Hide();
			Time.timeScale = 0.0f;		// roll out screen takes a tweensecond
		}
		else
		{
			transitionOutTime = 0.0f;
			Time.timeScale = 1.0f;		// just crashed
		}

		TDPlayerPrefsTimer.Paused = false;
		SetState(GameState.leaveEndGameScreen);
		StopPowerUps();
	}

	/// <summary>
	/// Callback once the background has scaled on: it restores time and sets transitionOutTime
	/// above its 1 s threshold, so the restart happens on the next step.
	/// </summary>
	private void BackgroundShown(AbstractGoTween tween)
	{
		Time.timeScale = 1.0f;
		this.transitionOutTime = 10.75f;	//force next state on next frame
	}

	/// <summary>
	/// Full restart of the level: stops sounds and recording, restores the stored state and picks
	/// the bike to ride. It then derives the bike's forces from the normalized stats, resets the
	/// rider, HUD, pickups and level components, and either enters power-up selection or completes
	/// the restart.
	/// </summary>
	private void DoRestart(bool selectPowerUps)
	{
		UtilsMonoSceneSingleton<TFSoundMgr>.Instance.StopInGameSounds();
		UtilsMonoSceneSingleton<TFSoundMgr>.Instance.RemoveDistortTVAudio();

		int series = TFLevelManager.Instance.CurrentSeriesNum;
		var area = TFLevelManager.Instance.CurrentArea;
		// Checkpoint string built from the series number, the group name and the level number.
		RenrivanTF.PassCheckpoint("DoRestartS" + series
			+ "_" + TFLevelManager.Instance.GetGroupName(series, area)
			+ "_" + TFLevelManager.Instance.CurrentLevelNum);

		// The during-jump camera becomes the game camera and is passed to the sound manager; the
		// render camera is switched off.
		currentGameCamera = duringJumpCamera;
		UtilsMonoSceneSingleton<TFSoundMgr>.Instance.SetCamera(currentGameCamera);
		renderCameraPos.EnableCam(false);

		if (Everyplay.SharedInstance != null)
		{
			Everyplay.SharedInstance.StopRecording();
		}

		// The level creator resets the bike velocity here only when the rider bailed.
		if (riderBailed && levelCreator)
		{
			levelCreator.ResetBikeVelocity(bikeJump.gameObject);
		}

		initialState.Restore();
		popUpNum = 0;
		timeInJump = 0;
		if (handleBars)
		{
			handleBars.SetupHandleBars();
		}
		lastSpeed = 0;

		if (rider != null)
		{
			if (stuntTutorial.IsInTutorial())
			{
				TFBikeManager.Instance.SetBikeToTrainingBike();
			}
			else
			{
				if(useTrialBike && trialBikeDef)
				{
					TFBikeManager.Instance.SetBikeToTrialBike(trialBikeDef.definition);
				}
				else
				{
					TFBikeManager.Instance.SetBikeToSavedBike();

					// Falls back to the bike with ID 0 when no saved bike is set.
					if (TFBikeManager.Instance.CurrentBike == null)
					{
						TFBikeDefinition bike = TFBikeManager.Instance.GetBikeByID(0);
						TFBikeManager.Instance.CurrentBike = bike;
					}
				}
			}

			float minMotorForce;
			float maxMotorForce;
			float minBrakeForce;
			float maxBrakeForce;
			float minMaxAccelSpeed;
			float maxMaxAccelSpeed;
			float minBoostForce;
			float maxBoostForce;

			//stunt school bikes are more bouncy / agile
			float factor;
			if (stuntTutorial.IsInTutorial())
			{
				factor = 1.0f;
			}
			else
			{
				factor = 1.5f;
			}

			//particular settings for current bike gearbox and boost - more bouncy for stunt school
			minMotorForce = bikeRangeMinMotorForceFactor * factor;
			maxMotorForce = bikeRangeMaxMotorForceFactor * factor;
			minBrakeForce = bikeRangeMinBrakeForceFactor * factor;
			maxBrakeForce = bikeRangeMaxBrakeForceFactor * factor;
			minMaxAccelSpeed = bikeRangeMinMaxAccelSpeed * factor;
			maxMaxAccelSpeed = bikeRangeMaxMaxAccelSpeed * factor;
			minBoostForce = bikeRangeMinBoostForce * factor;
			maxBoostForce = bikeRangeMaxBoostForce * factor;

			TFBikeDefinition.BikeStats fittedStats = TFBikeManager.Instance.GetNormalizedStats();

			// Example with factor 1.5 and bounds 1 and 2, so a range of 1.5 to 3: power 0.6 and
			// weight 0.4 average 0.5, giving a motor force factor of 2.25.
			newBike.motorForceFactor = minMotorForce + (maxMotorForce - minMotorForce) * (fittedStats.power + fittedStats.weight) / 2;
			// Brake force uses the product of weight and grip, so weight 0.5 and grip 0.5 put it a
			// quarter of the way up its range.
			newBike.brakeForceFactor = minBrakeForce + (maxBrakeForce - minBrakeForce) * (fittedStats.weight * fittedStats.grip);
			maxAccelSpeed = minMaxAccelSpeed + (maxMaxAccelSpeed - minMaxAccelSpeed) * fittedStats.power;

			// Boost force uses (power + grip) * weight / 2; for example, power 0.6, grip 0.4 and
			// weight 1 give the midpoint.
			boostForce = minBoostForce + (maxBoostForce - minBoostForce) * ((fittedStats.power + fittedStats.grip) * fittedStats.weight / 2);

			Time.timeScale = 1.0f;
			rider.SetCheckingForCollision(false);
			UtilsMonoSceneSingleton<FEResultsScreen>.Instance.Reset();			// if we have just finished a level and restarted basically
			rider.ResetSteve();
			stuntInput.Reset();
			riderExpression.reset();
			riderBailed = false;
			startingBlock.Add();
			bikeJump.Reset();
			bikeBoost.Reset();
			hudBtns.Reset();

			if (mphMessage)
			{
				mphMessage.Reset();
			}

			riderAnims.StopAllAnims();

			if (slowMo != null)
			{
				slowMo.SetHasCrashed(false);
			}

			if (rocks)
			{
				// Rocks are reset only when a RigidbodySleep exists somewhere under them.
				RigidbodySleep rockSleep = rocks.GetComponentInChildren<RigidbodySleep>();
				if(rockSleep != null)
				{
					rocks.BroadcastMessage("Reset");
				}
			}

			if (pigeons)
			{
				pigeons.BroadcastMessage("Reset");
			}

			if (cameraFlashes)
			{
				cameraFlashes.Reset();
			}

			// reset textures etc
			bikeSetup.SetBike(TFBikeManager.Instance.CurrentBike);
			bikeSetup.SetSteve(ShopItemOutfit.CurrentOutfit());
			bikeEngine.Reset();
			// reset rev counter
			if (revCounter != null)
			{
				revCounter.ResetRevCounter(true);
			}

			// Series 1 in group7 is treated as the bonus level: the rev counter gets a notify
			// threshold of 6.5 and warns through RevsOutOfRange.
			bool currentLevelIsBonus = series == 1 && area == TFLevelManager.AreaType.group7;
			if (currentLevelIsBonus)
			{
				revCounter.notifyMinRevs = 6.5f;
				revCounter.notifyRevsOutOfRange = RevsOutOfRange;
			}
			
			// Setup the special release rev button
			FEReleaseRevsNow.Setup(currentLevelIsBonus);

			stuntTutorial.Reset();

			newBike.motorInput = 0.0f;

			newBike.HoldBike();

			if (levelCreator)
			{
				levelCreator.Reset();
			}

			UtilsMonoSingleton<TFPickupMgr>.Instance.Reset();
			UtilsMonoSceneSingleton<TFJumpStats>.Instance.Reset();
			UtilsMonoSingleton<TFNearMissMgr>.Instance.Reset();

			// Destroy any water emulation
			BuoyancyForBike buoyancy = UnityEngine.Object.FindObjectOfType(typeof(BuoyancyForBike)) as BuoyancyForBike;
			if (buoyancy != null)
			{
				GameObject.Destroy(buoyancy);
			}

			if (carVisuals != null)
			{
				carVisuals.ClearSmoke();
				carVisuals.EnableSmoke(true);
			}

			UtilsMonoSceneSingleton<TFChallengeMgr>.Instance.FindAndEnableActiveChallenges();
			UtilsMonoSceneSingleton<TFLevelManager>.Instance.DisableAllLevelChallengesExceptCurrent();

			if (ResetLevelEvent != null)
				ResetLevelEvent();

			// Reset terrain
			endlessTerrain = UnityEngine.Object.FindObjectOfType(typeof(TFEndlessTerrainMgr)) as TFEndlessTerrainMgr;
			// The endless terrain is looked up anew on each restart, and its presence is what
			// enables buy-back.
			if (endlessTerrain)
			{
				endlessTerrain.ResetTerrain();
			}

			UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentLevel.DoRestart();

			if (bikePetrol)
			{
				bikePetrol.Reset();
			}

			if (crowdBleacher != null)
			{
				crowdBleacher.Reset();
			}

			if (restartLevelCallBack != null)
			{
				restartLevelCallBack();
			}

			ClearRiderPowerUps();
		}

		if (inputAreas)
		{
			inputAreas.SetAlpha(0f);
		}

		// Power-up selection happens only when power-ups are in use, the caller asked for it and
		// no leave is pending. In the tutorial, the restart completes straight away instead.
		if (FEPowerUpScreen.UsePowerUps() && selectPowerUps && !leaveLevelWhenLoadFinished)
		{
			if (IsInTutorial())
			{
				SetState(GameState.waitForGrounded);
				TFGameHUD.Hide();
				CompleteRestart();
			}
			else
			{
				// we want the still to remain in the background but just black until we transiton it away again
				commonBackground.stripesVisible = true;
				SetState(GameState.restartPowerUpSelect);
				TFGameHUD.Hide();
				UtilsMonoSingleton<UtilsHistory>.Instance.GoTo("PowerUpSelect", 0.15f, 0.5f);
			}
		}
		else
		{
			CompleteRestart();
		}
	}

	/// <summary>
	/// Coach warning raised by the rev counter on the bonus level.
	/// </summary>
	private void RevsOutOfRange(float revs)
	{
		UtilsMonoSceneSingleton<FEQuestion>.Instance.Ask(Language.Get("DontWreckMyBike"), Language.Get("Ok"), string.Empty, null, null, true, FEQuestion.Characters.Coach);
	}

	public void OnLeave()
	{
		TFGameHUD.Hide();
	}

	/// <summary>
	/// Second half of a restart, run from DoRestart or by outside callers: sets bounce from
	/// suspension, restarts sounds and HUD, and re-arms ramp adjust and the requirements. It then
	/// enters waitForGrounded and fits the chosen power-ups.
	/// </summary>
	public void CompleteRestart()
	{
		//Choose bounce depending on the suspension
		if (bounceMaterial != null)
		{
			float susp = UtilsMonoSceneSingleton<TFBikeManager>.Instance.CurrentBike.fittedStats.suspension;

			if (susp > maxSuspension)
				susp = maxSuspension;
			if (susp < minSuspension)
				susp = minSuspension;
			// For example, min 2, max 6 and suspension 5 become 3, then 0.75. Equal bounds skip
			// the division and leave 0.
			susp -= minSuspension;
			if (maxSuspension != minSuspension)
				susp /= (maxSuspension - minSuspension);
			bounceMaterial.bounciness = minBounce + (maxBounce - minBounce) * susp;
		}

		RenderSettings.ambientLight = ambientLight;	//restore light that was affected by explosion
		UtilsMonoSceneSingleton<TFSoundMgr>.Instance.RestartLevel();
		if (bikeEngine != null)
		{
			bikeEngine.StartBikeEngine();
		}

		TFGameHUD.Show();

		if (rampAdjust)
		{
			rampAdjust.EnableRampAdjust();
			rampAdjust.DisplayPBMarker(false, 0f);
        }
        UtilsMonoSceneSingleton<TFSoundMgr>.Instance.SetCamera(currentGameCamera);
				
		if(UtilsMonoSceneSingleton<FEHUDRequirements>.InstantiateIfSceneExists())
		{
			UtilsMonoSceneSingleton<FEHUDRequirements>.Instance.AddRequirements();
		}

		if( !stuntTutorial.IsInTutorial() )
		{
			hudBtns.ShowHudButtons();
		}

		SetState(GameState.waitForGrounded);

		if (rampHighlight)
		{
			rampHighlight.Reset();
		}

		System.GC.Collect();

		//Bring transition back off
		if (commonBackground)
		{
			commonBackground.TransitionOffWithScreen();
		}

		// Returns the history to this screen unless it is already current or the level is about to
		// be left.
		if (!leaveLevelWhenLoadFinished && UtilsMonoSingleton<UtilsHistory>.Instance.CurrentHistory() != this)
		{
			UtilsMonoSingleton<UtilsHistory>.Instance.GoTo(gameObject, 0, 0.5f);
		}


		UtilsMonoSceneSingleton<FEInfoBar>.Instance.Visible = false;
		FECommonBackground.Hide();

		PowerUpRider();


		// leave level before finished loading
		if (leaveLevelWhenLoadFinished)
		{
			// The pending leave is carried out last, after the level has been fully set up.
			leaveLevelWhenLoadFinished = false;
			Debug.Log("TFGameMgr leaveLevelWhenLoadFinished - Do");
			LeaveLevel();
		}
	}

	/// <summary>
	/// Outside the tutorial, any step in a bike state other than air calls HitEndOfRunUp; reaching
	/// the EndRunUp marker calls it in any mode.
	/// </summary>
	private void SetBikeJumpInProgress()
	{
		if(!stuntTutorial.IsInTutorial() && newBike && newBike.GetBikeState() != BikeState.air)
		{
			newBike.HitEndOfRunUp();
		}

		//fake being in stunt state so that player has the ability to control their jump
		if (endOfRunUpMarket != null && HasBikeReachedTarget(endOfRunUpMarket.position) && newBike != null)
		{
				newBike.HitEndOfRunUp();
		}
	}

	/// <summary>
	/// Gathers the distance to the stop target, the speed in mph and the height, and passes them to
	/// the rider's face.
	/// </summary>
	private void UpdateRiderExpression()
	{
		float speedInMPH = 0;
		float currentDistance = 0;
		bool bikeOffTheGround = false;

		if (newBike != null)
		{
			if (target)
			{
				currentDistance = newBike.GetBikeDistanceToTarget(target.transform.position);
			}

			bikeOffTheGround = newBike.IsBikeOffTheGround();

			if( bikeOffTheGround )
			{
				realBikeHeight = bikeJump.GetRealHeightFromSurface();//this also updates the recording this frame
				// Less than 8 above the surface still counts as on the ground for the expression.
				if( realBikeHeight < 8 )
					bikeOffTheGround = false;
			}
		}

		if (telemetry != null)
		{		
			speedInMPH = telemetry.GetSpeedMPH();
		}

		if (riderExpression != null)
		{
			riderExpression.UpdateFace(newBike.GetBikeState(), realBikeHeight, speedInMPH, currentDistance, bikeOffTheGround);
		}
	}

	/// <summary>
	/// True in every state except waitForGrounded.
	/// </summary>
	public bool HasBikeReachedStartingPosition()
	{
		if (gameState == GameState.waitForGrounded)
			return false;
		else
			return true;
	}

	/// <summary>
	/// Resets only activated power-ups on both objects, then refreshes the power-up button.
	/// </summary>
	private void ResetPowerUps(GameObject rider, GameObject magnetCenter)
	{
		TFPowerUpBase[] comps = rider.gameObject.GetComponents<TFPowerUpBase>();
		foreach (TFPowerUpBase component in comps)
		{
			if (component.IsActivated())
				component.Reset();
		}

		TFPowerUpBase[] comps2 = magnetCenter.gameObject.GetComponents<TFPowerUpBase>();
		foreach (TFPowerUpBase component in comps2)
		{
			if (component.IsActivated())
				component.Reset();
		}

		SetUpPowerUpBtn();
	}

	/// <summary>
	/// Stops each active TFPowerUpBase found in the scene, then removes those attached to the bike
	/// and the rider center.
	/// </summary>
	private void StopPowerUps()
	{
		//Find all the power up instances and reset them (as well as turning them off)
		UnityEngine.Object[] powerups = UnityEngine.Object.FindObjectsOfType(typeof(TFPowerUpBase));
		foreach (UnityEngine.Object powerup in powerups)
		{
			TFPowerUpBase powerUpBase = powerup as TFPowerUpBase;
			powerUpBase.Stop();
		}

        ClearRiderPowerUps();
	}

	public void SetUpPowerUpBtn()
	{
		if (hudBtns)
		{
			hudBtns.SetUpPowerUpBtn();
		}
	}

    /// <summary>
    /// The tutorial's default throttle overrides the rev counter when it is non-zero.
    /// </summary>
    private float GetRevs()
    {
        if( stuntTutorial.IsInTutorial() && stuntTutorial.GetDefaultThrottlePercentage() != 0.0f )
        {
            return stuntTutorial.GetDefaultThrottlePercentage();
        }
        else
        {
            return revCounter.GetCurrentRevsAsPercent();
        }
    }

    /// <summary>
    /// True while the tutorial has stopped time or the pause HUD is paused.
    /// </summary>
    public bool IsPaused()
	{
		if( stuntTutorial.HasStoppedTime() || pauseHud.IsPaused() )
			return true;
		return false;
	}

	// Check to see if the bike has left the ram highlight, user has crashed on the incline before landing on the ramp
	private bool HasBikeLeftRampHighlight()
	{
		// Uses the rear-left wheel's ground hit; in the air there is no hit collider, so this
		// returns false.
		WheelHit hit;
		WheelCollider leftRearWheel = newBike.WheelRL.getWheelCollider();

		if (leftRearWheel != null)
		{
			leftRearWheel.GetGroundHit(out hit);

			if (hit.collider != null && hit.collider.gameObject.GetComponent<RampHighlight>() == null) {
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Deactivates and destroys the power-up components on the bike, and on the rider center when
	/// one exists.
	/// </summary>
	private void ClearRiderPowerUps()
	{
	    TFPowerUpBase[] comps = newBike.gameObject.GetComponents<TFPowerUpBase>();
	    foreach (TFPowerUpBase component in comps)
	    {
	        component.Activate(false);
	        UnityEngine.Object.Destroy(component);
	    }
        
        if( rider.GetCenter() )
	    {
	        TFPowerUpBase[] comps2 = rider.GetCenter().GetComponents<TFPowerUpBase>();
	        foreach (TFPowerUpBase c in comps2)
	        {
	            c.Activate(false);
	            UnityEngine.Object.Destroy(c);
	        }
        }
	}

	private void PowerUpRider()
	{
		// check all existing
		TFPowerUpBase[] existing = newBike.gameObject.GetComponents<TFPowerUpBase>();
		// Rebuilds the power-ups from TFPowerUpManager's list. Existing ones on the bike are
		// removed first, then magnet goes on the rider center and rocket, slow-mo and stabilize go
		// on the jump object. Each one is activated, and finally the activated ones are reset.
		foreach (TFPowerUpBase component in existing)
		{
			component.Activate(false);
			UnityEngine.Object.Destroy(component);
		}

		foreach (TFPowerUpBase.powerUpType type in TFPowerUpManager.Instance.powerupsInUse)
		{
			TFPowerUpBase powerUpBase = null;
			switch (type)
			{
			case TFPowerUpBase.powerUpType.magnet:
				powerUpBase = rider.GetCenter().AddComponent<TFPowerUpMagnet>();
				break;
			case TFPowerUpBase.powerUpType.rocket:
				powerUpBase = scooterSteve.AddComponent<TFPowerUpRocket>();
				break;
			case TFPowerUpBase.powerUpType.slowmo:
				powerUpBase = scooterSteve.AddComponent<TFPowerUpSlowMo>();
				break;
			case TFPowerUpBase.powerUpType.stabalize:
				powerUpBase = scooterSteve.AddComponent<TFPowerUpStabilize>();
				break;
			default:
				break;
			}

			if (powerUpBase != null)
				powerUpBase.Activate(true);
		}

		ResetPowerUps(scooterSteve, rider.GetCenter());
    }

	/// <summary>
	/// Shows personal-best markers on the rev counter and the ramp adjuster when they are present.
	/// </summary>
	public void SetPBMarkers(float revs, float ramp)
	{
		if(revCounter)
		{
			revCounter.SetPBNeedleRotation(revs);
		}
		if(rampAdjust)
		{
			rampAdjust.DisplayPBMarker(true, ramp);
		}
	}

	/// <summary>
	/// At touch-down, reaching the slow-mo point resets the short-fall streak, while falling short
	/// at over 0.95 revs extends it.
	/// </summary>
	public void BikeTouchedDown()
	{
		if (slowMoPoint)
		{
			bool hasBikeReachedSlowMoPoint = HasBikeReachedTarget(slowMoPoint.transform.position);

			if (hasBikeReachedSlowMoPoint)
			{ 
				UtilsMonoSceneSingleton<TFJumpStats>.Instance.ResetConsecutiveShortFalls();
			}
			else if (GetRevs() > 0.95f)
			{
				UtilsMonoSceneSingleton<TFJumpStats>.Instance.IncConsecutiveShortFalls();
			}
		}
	}

	//Check if we're a bit early for the target.
	public void CrashedStatsUpdate()
  {
    // Counts a short fall when, at over 0.95 revs, the bike has passed 5 back from the slow-mo
    // point but not 3 ahead of it. For example, a point at x 100 gives a window of 95 to 103.
    float distBack = 5f;
    float damnLit = 3f;

    if (slowMoPoint)
    {
      Vector3 tempPos = slowMoPoint.transform.position;
      tempPos.x = tempPos.x - distBack;
      bool hasBikeReachedTargetBack = HasBikeReachedTarget(tempPos);
      tempPos.x = tempPos.x + distBack + damnLit;
      bool hasBikeReachedTargetFront = HasBikeReachedTarget(tempPos);

      if (GetRevs() > 0.95f && hasBikeReachedTargetBack && !hasBikeReachedTargetFront)
      {
        UtilsMonoSceneSingleton<TFJumpStats>.Instance.IncConsecutiveShortFalls();
      }
    }
  }

	public Camera GetCurrentGameCamera()
	{
		return currentGameCamera;
	}

	public bool IsInTutorial()
	{
		if (stuntTutorial != null)
		{
			return stuntTutorial.IsInTutorial();
		}
		return false;
	}

	public void SetScoreGUIColour(Color colour)
	{
		if (scoreGuiFlash != null)
		{
			scoreGuiFlash.newColor = colour;
		}
	}

	public PlayMakerFSM GetScoreFSM()
	{
		return scoreFsm;
	}

	public GameObject GetScoreSpawnPoint(int idx)
	{
		return scoreSpawnPoint[idx];
	}

	public int GetNumScoreSpawnPoints()
	{
		return scoreSpawnPoint.Length;
	}

	public void SetWaitingForStuntSwipe(TFStunts.Stunts stunt, bool stage2)
	{
		stuntInput.SetWaitingForStuntSwipe(stunt, stage2);
	}

	public void SetWaitingForRotationSwipe(TFBikeRotation.RotationType rotation)
	{
		stuntInput.SetWaitingForRotationSwipe(rotation);
	}

	/// <summary>
	/// Returns null when the cached areas are missing or destroyed.
	/// </summary>
	public FEInputAreas GetInputAreas()
	{
		if (inputAreas)
		{
			return inputAreas;
		}
		return null;
	}

	public int GetNumRotationSwipes(TFBikeRotation.RotationType rotType)
	{
		if( stuntInput )
			return stuntInput.GetNumRotationSwipes(rotType);
		return 0;
	}

	public GameObject GetSteveCenter(){
		if(rider)
			return rider.GetCenter();
		return null;
	}

	public void ApplyBikeBoost()
	{
		if (bikeBoost)
		{
			bikeBoost.ApplyForwardsBoost();
		}
	}

	public void GoalsRewardTriggered()
	{
		if (bikeBoost)
		{
			bikeBoost.GoalRewardsTriggered();
		}
	}

	public float GetRealHeightOffTheGround()
	{
		return realBikeHeight;
	}


	/// <summary>
	/// Buying back restarts from the crash. Declining moves on to the trial bike offer through
	/// waitForBuyBackInClosed when a trial bike is set.
	/// </summary>
	public void BuyBackInAnswer(bool buyBackIn)
	{
		if(buyBackIn)
		{
			TFBuyBackIn.BoughtBackIn();
			SetState(TFGameMgr.GameState.doRestart);
		}
		else
		{
			if(useTrialBike && trialBikeDef)
			{
				SetState(TFGameMgr.GameState.waitForBuyBackInClosed);
			}
			else
			{
				// Declining buy-back with no trial bike ends the run as crashed, where it is scored.
				SetState(TFGameMgr.GameState.crashed);
			}
		}
	}

	public bool IsInStuntTutorial()
	{
		return stuntTutorial.IsInTutorial();
	}

	public float GetTimeInJump()
	{
		return timeInJump;
	}

	/// <summary>
	/// Fixed name, matching the object that ShowGameScoreItem activates.
	/// </summary>
	public static string GetScoreItemName()
	{
		return "Score Item Endless";
	}

    private void ShowGameScoreItem()
    {
	    GameObject endless =  GameObject.Find("Score Item Endless");
        GameObject story = GameObject.Find("Score Item");        
        
        if (endless)
        {
			endless.SetActive(true);
        }

        if (story)
        {
            story.SetActive(false);
        }        
    }

   /// <summary>
   /// A null or destroyed bike clears both trial fields.
   /// </summary>
   public void SetTrialBike(ShopItemBike bike)
   {
       if(bike)
       {
            useTrialBike = true;
            trialBikeDef = bike;
       }
       else
       {
            useTrialBike = false;
            trialBikeDef = null;
       }
   }
   
   /// <summary>
   /// Shows the info bar and asks whether to buy the trial bike; the answer comes back to
   /// OnPurchaseBike.
   /// </summary>
   public void AskPurchaseBike()
   {
	   UtilsMonoSceneSingleton<FEInfoBar>.Instance.Visible = true;
       UtilsMonoSceneSingleton<FEShopAreYouSure>.Instance.Ask(trialBikeDef, OnPurchaseBike);
   }
   
   private void OnPurchaseBike(bool purchased)
   {
       // A purchase makes the trial bike the current bike and clears the trial, so the next
       // DoRestart takes the saved-bike path.
       if(purchased)
       {
		   TFBikeManager.Instance.ForceCurrentBikeToNewBike(trialBikeDef.definition);
           SetTrialBike(null);
       }
       // The run ends as crashed, where it is scored, whether or not the trial bike was bought.
       SetState(TFGameMgr.GameState.crashed);
   }
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using HutongGames.PlayMaker;

// A run through the game manager's state machine in a level scene built by the test as the level
// and HUD scenes hold it; the test plays physics' part (wheel contacts, the bike's position and
// speed).
[Collection("Engine")]
public class RideLevelTests
{
	public RideLevelTests()
	{
		EngineLoop.Reset();
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(Path.GetTempPath(), "ridelvl-" + Guid.NewGuid().ToString("N")));
		TDPlayerPrefs.filename = Path.Combine(Application.persistentDataPath, "TDPlayerPrefs.dat");
		TDPlayerPrefs.DeleteAll();
		Time.timeScale = 1f;
	}

	static PlayMakerFSM Fsm(GameObject go, params string[] bools)
	{
		PlayMakerFSM fsm = go.AddComponent<PlayMakerFSM>();
		foreach (string b in bools)
			fsm.FsmVariables.Add(new FsmBool(b));
		return fsm;
	}

	static FEHUDPowerUpBtn PowerUpButton(string name)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		go.AddComponent<TDQStretch>();
		go.AddComponent<BoxCollider>();
		FEHUDPowerUpBtn btn = go.AddComponent<FEHUDPowerUpBtn>();
		btn.btnImage = TestScene.Child<TDQStretch>(go, "Image");
		go.SetActive(true);
		return btn;
	}

	// A HUD slider bar: a stretched container with its inner bar.
	static FESliderBar Slider(string name)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		go.AddComponent<TDQStretch>();
		FESliderBar bar = go.AddComponent<FESliderBar>();
		bar.InnerBar = TestScene.Child<TDQStretch>(go, "Inner");
		go.SetActive(true);
		return bar;
	}

	// The launch ramp with its adjuster, the angle dial and the HUD's angle display.
	static TFRampAdjust Ramp()
	{
		GameObject anglesGo = new GameObject("Angles");
		anglesGo.SetActive(false);
		FEHUDAngles angles = anglesGo.AddComponent<FEHUDAngles>();
		angles.startCollider = angles.largeCollider = TestScene.Child<BoxCollider>(anglesGo, "Collider");
		angles.goToRamp = angles.setToDefaultButton = angles.pbHideObject = TestScene.Child<Transform>(anglesGo, "Parts").gameObject;
		angles.pbArrow = TestScene.Child<TDQStretch>(anglesGo, "PBArrow");
		angles.fiveDegrees = TestScene.Child<Transform>(anglesGo, "FiveDegrees");
		angles.anglesButtonText = TestScene.Child<CCText>(anglesGo, "Text");
		angles.pbMaxAngleOffset = 1000f;
		angles.revHint = TestScene.Child<FERevHint>(anglesGo, "RevHint");
		anglesGo.SetActive(true);
		TestScene.Child<AnglesSpinner>(null, "AnglesSpinner").anglesPivots = new Transform[0];

		RageSpline spline = new GameObject("LaunchRamp").AddComponent<RageSpline>();
		spline.AddPoint(0, new Vector3(0, 0, 0), new Vector3(-2, 0, 0), new Vector3(2, 0, 0), 1f, false);
		spline.AddPoint(1, new Vector3(10, 2, 0), new Vector3(-2, -0.66f, 0), new Vector3(2, 0.66f, 0), 1f, false);
		GameObject go = new GameObject("RampAdjust");
		go.SetActive(false);
		go.AddComponent<BoxCollider>();
		TFRampAdjust ramp = go.AddComponent<TFRampAdjust>();
		ramp.ramp = spline.gameObject;
		ramp.particles = TestScene.Child<ParticleSystem>(go, "Particles");
		ramp.aimPath = TestScene.Child<ParticleSystem>(go, "AimPath").gameObject.AddComponent<TFAimPath>();
		ramp.aimPath.samples = new Vector2[0];
		go.SetActive(true);
		return ramp;
	}

	// The pause screen (its own scene) on the pop-up.
	static void PauseHUD()
	{
		GameObject u = new GameObject("UIUser");
		u.AddComponent<UIUser>();
		u.AddComponent<UtilsPrefabSingleton>();
		GameObject popUps = new GameObject("PopUp");
		popUps.SetActive(false);
		popUps.AddComponent<UtilsScene>();
		UIPopUp popUp = popUps.AddComponent<UIPopUp>();
		popUp.topBoarder = popUp.bottomBoarder = popUp.topAlpha = popUp.bottomAlpha = TestScene.Child<TDQuad>(popUps, "Boarder");
		popUp.popUpBackgroundCamera = TestScene.Child<Camera>(popUps, "PopUpCamera");
		popUps.SetActive(true);

		GameObject pause = new GameObject("PauseHUD");
		pause.SetActive(false);
		FEPauseHUD p = pause.AddComponent<FEPauseHUD>();
		p.scene = pause.AddComponent<UtilsScene>();
		p.noMessageButtons = p.withMessageButtons = p.buyBackInButtons = p.missions = p.message = p.distanceSummary = TestScene.Child<Transform>(pause, "Parts").gameObject;
		p.messageChallengeTitle = p.messageChallengeNumber = p.messageJumpDistanceTitle = p.messageJumpDistanceNumber = p.messagePBTitle = p.messagePBNumber
			= p.screenTitle = p.buyInText = p.buyInAmount = p.currentDistance = p.bestDistance = TestScene.Child<CCText>(pause, "Text");
		p.messageChallengePic = p.buyInCurrency = TestScene.Child<TDQStretch>(pause, "Pic");
		p.missionText = new CCText[] { p.screenTitle, p.screenTitle, p.screenTitle };
		p.activeMissionStars = p.completedMissionStars = new Transform[3];
		p.missionsProgress = new FESliderBar[3];
		pause.SetActive(true);
	}

	internal class Scene
	{
		public TFGameMgr mgr;
		public CarControl bike;
		public TFRider rider;
		public Collider road;
		public TFLevelDefinition level;
		public TFRagdollHead head;
		public TFStunts stunts;
		public FEHUDBoostBar bars;
	}

	// The level, HUD and common scenes' objects the game manager works with.
	internal static Scene Level(Action<TFGameMgr> configure = null)
	{
		Scene s = new Scene();
		TFLevelArea area = TestScene.Area(1, TFLevelManager.AreaType.group1, 50, 50);
		UtilsMonoSceneSingleton<TFLevelManager>.Instance.SetCurrentLevel(1, TFLevelManager.AreaType.group1, 1);
		s.level = UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentLevel;
		UtilsMonoSceneSingleton<TFBikeManager>.Instance.CurrentBike = TestScene.Bike(0, 1, true);
		RideGameTests.PowerUps();

		// Common: the GUI camera, the striped background and the info bar
		GameObject background = new GameObject("CommonBackground");
		background.SetActive(false);
		FECommonBackground common = background.AddComponent<FECommonBackground>();
		common.background = TestScene.Child<Transform>(background, "Stripes").gameObject;
		common.triangleParent = TestScene.Child<Transform>(background, "Triangles").gameObject;
		common.rootStripesRageSpline = TestScene.Child<RageSpline>(background, "Root");
		background.SetActive(true);
		GameObject cam = new GameObject("GUI_Camera");
		cam.AddComponent<Camera>().orthographic = true;
		cam.AddComponent<UtilsCamera>();
		cam.AddComponent<UtilsPrefabSingleton>();
		GameObject bar = new GameObject("InfoBar");
		bar.SetActive(false);
		FEInfoBar infoBar = bar.AddComponent<FEInfoBar>();
		infoBar.coinsCount = infoBar.cashCount = infoBar.petrolCount = TestScene.Child<CCText>(bar, "Count");
		infoBar.activeInactiveObject = infoBar.petrolSegmentContainer = infoBar.petrolSegmentContainer2 = infoBar.secondTank = infoBar.coins2Container = new GameObject("Tank");
		infoBar.petrolSegments = new System.Collections.Generic.List<RageSpline>();
		infoBar.fromGainCoins = infoBar.gainCoins = infoBar.spendCoins = infoBar.fromGainCash = infoBar.gainCash = infoBar.spendCash = infoBar.gainPetrol = infoBar.spendPetrol = TestScene.Child<ParticleSystem>(bar, "Particles");
		infoBar.coinBadge = infoBar.petrolBadge = TestScene.Child<FEBadge>(bar, "Badge");
		infoBar.coins2Container = TestScene.Child<Transform>(bar, "Coins2").gameObject;
		bar.SetActive(true);
		UtilsMonoSceneSingleton<TFSoundMgr>.Instance.audioListener = TestScene.Child<AudioListener>(null, "AudioListener");
		TestScene.OfferPopUp();

		// The results screen the score goes to
		TestScene.ResultsScreen();

		// HUD
		TestScene.Child<TFGameHUD>(null, "GameHUD").gameObject.AddComponent<UtilsShowHide>();
		PlayMakerFSM score = Fsm(new GameObject(TFGameMgr.GetScoreItemName()));
		score.FsmVariables.Add(new FsmInt("currentMultiplier"));
		score.FsmVariables.Add(new FsmFloat("scoreToAdd"));
		TestScene.Child<FEHUDPauseBtn>(null, "Pause");
		PauseHUD();
		FEHUDButtons buttons = TestScene.Child<FEHUDButtons>(null, "HUDButtons");
		buttons.powerUpBtn1 = PowerUpButton("PowerUp1");
		buttons.powerUpBtn2 = PowerUpButton("PowerUp2");
		buttons.rotationButtons = TestScene.Child<FEHUDRotationBtns>(null, "RotationButtons");
		buttons.rotationButtons.fwdRotation = TestScene.Child<FERotationBtn>(null, "Fwd");
		buttons.rotationButtons.bwdRotation = TestScene.Child<FERotationBtn>(null, "Bwd");
		Fsm(TestScene.Child<FEHUDCountdown>(null, "Countdown").gameObject, "isCounting");
		FEHUDBoostBar bars = TestScene.Child<FEHUDBoostBar>(null, "BoostBar");
		s.bars = bars;
		bars.petrolSliderBar = Slider("PetrolBar");
		bars.nitroSliderBar = Slider("NitroBar");
		bars.showHide = bars.boostBarTweenTo = new GameObject("BarsShowHide");
		bars.crowdIcon = TestScene.Child<TDQStretch>(null, "CrowdIcon");
		bars.crowdBitmaps = new TDBitmap[] { null, null, null };
		bars.crowdStar = new GameObject("CrowdStar");
		bars.iconPulsingScale = TestScene.Child<PulsingScale>(null, "IconPulse");
		bars.edgeGlowBad = TestScene.Child<TDQStretch>(null, "EdgeGlow");
		bars.crowdOverlayFull = bars.crowdOverlayFull2 = bars.crowdOverlayDanger = bars.boostEmitter1 = bars.boostEmitter2 = TestScene.Child<ParticleSystem>(null, "CrowdOverlay");
		TestScene.Child<TFRevCounter>(null, "RevCounter");
		TestScene.Child<TFThrottle>(null, "Throttle");
		TestScene.Child<TFStuntTutorial>(null, "StuntTutorial");
		TestScene.Child<TFStartingBlock>(null, "StartingBlock").gameObject.AddComponent<BoxCollider>();

		// The bike and its rider
		s.bike = RideTests.Bike();
		GameObject b = s.bike.gameObject;
		b.AddComponent<TFBikeRotation>();
		b.AddComponent<TFAirScore>();
		b.AddComponent<CarTelemetry>();
		b.AddComponent<CarVisuals>();
		TFBikeBoost boost = b.AddComponent<TFBikeBoost>();
		boost.landingMessage = new GameObject("LandingMessage").transform;
		boost.landingMessageText = TestScene.Child<CCText>(null, "LandingText");
		boost.fallParticles = TestScene.Child<ParticleSystem>(null, "Fall");
		boost.boostParticles = TestScene.Child<ParticleSystem>(null, "Boost");
		boost.slamParticles = TestScene.Child<ParticleSystem>(null, "Slam");
		boost.bikeSpecificBoostEmitters = new ParticleSystem[0];
		boost.bikeSpecificSmokeEmitters = new ParticleSystem[0];
		b.AddComponent<TFBikePetrol>();
		b.AddComponent<TFBikeEngineSoundsAndSkids>();
		TFBikeSetup setup = b.AddComponent<TFBikeSetup>();
		setup.scooterSteveBoneAnim = b.AddComponent<SmoothMoves.BoneAnimation>();
		setup.ragdollBike = setup.ragdollWheelFront = setup.ragdollWheelBack = setup.ragdollBody = TestScene.Child<SmoothMoves.Sprite>(null, "RagdollSprite");
		setup.frontWheelCollider = s.bike.WheelFL.wheelCollider;
		setup.backWheelCollider = s.bike.WheelRL.wheelCollider;
		setup.frontSphereCollider = TestScene.Child<SphereCollider>(b, "FrontSphere");
		setup.backSphereCollider = TestScene.Child<SphereCollider>(b, "BackSphere");
		SmoothMoves.TextureAtlas atlas = ScriptableObject.CreateInstance<SmoothMoves.TextureAtlas>();
		atlas.material = new Material((Shader)null);
		setup.steveAtlases = setup.headAtlases = new SmoothMoves.TextureAtlas[] { atlas, atlas, atlas, atlas, atlas, atlas };
		TFBikeJump jump = b.AddComponent<TFBikeJump>();
		jump.bikeSpeed = TestScene.Child<CCText>(null, "BikeSpeed");
		b.AddComponent<TFJumpStats>();

		GameObject steve = new GameObject("Steve");
		steve.transform.parent = b.transform;
		steve.AddComponent<SmoothMoves.BoneAnimation>();
		steve.AddComponent<Animation>();
		TestScene.Child<Transform>(steve, "Wheel Front");
		TestScene.Child<Transform>(steve, "Wheel Back");
		Fsm(steve).FsmVariables.Add(new FsmFloat("CarAcceleration"));
		steve.AddComponent<TFRiderAnims>();
		steve.AddComponent<TFRiderFace>();
		TFStunts stunts = steve.AddComponent<TFStunts>();
		steve.AddComponent<TFStuntInput>();
		GameObject message = new GameObject("ScoreMessage");
		MessageObject mo = message.AddComponent<MessageObject>();
		mo.textMesh = mo.multiplierText = message.AddComponent<CCText>();
		stunts.scoreMessagePrefab = message;
		stunts.stuntIconBitmap = stunts.stuntStage2IconBitmap = new TDBitmap[4];
		stunts.frontWheel = setup.frontSphereCollider;
		stunts.backWheel = setup.backSphereCollider;
		s.rider = steve.AddComponent<TFRider>();
		s.stunts = stunts;
		s.rider.riderCenter = new GameObject("RiderCenter");
		s.rider.cameraFsm = Fsm(new GameObject("Camera"));
		s.rider.cameraFsm.FsmVariables.Add(new FsmGameObject("Bike"));
		s.rider.disconnectCameraFromRider = new GameObject("CameraAnchor");
		GameObject ragdoll = new GameObject("Ragdoll");
		s.rider.ragDoll = ragdoll.transform;
		s.head = TestScene.Child<TFRagdollHead>(ragdoll, "Head");
		s.head.gameObject.AddComponent<Rigidbody>();

		GameObject gm = new GameObject("GameMgr");
		gm.SetActive(false);
		s.mgr = gm.AddComponent<TFGameMgr>();
		s.mgr.renderCameraPos = TestScene.Child<RenderCamera>(null, "RenderCamera");
		s.mgr.duringJumpCamera = TestScene.Child<Camera>(null, "JumpCamera");
		if (configure != null)
			configure(s.mgr);
		gm.SetActive(true);

		s.road = RideTests.Block("Road", new Vector3(0, -1, 0), new Vector3(1000, 1, 1));
		RideTests.Ground(s.bike, s.road);
		EngineLoop.Step(2);
		return s;
	}

	// Loaded, started and released; the bike rides 60 m along the run-up.
	static Scene Released(Action<Scene> beforeLoad = null)
	{
		Scene s = Level();
		if (beforeLoad != null)
		{
			beforeLoad(s);
			EngineLoop.Step(1);
		}
		s.mgr.FinishLoad();
		RideOff(s, 0f);
		return s;
	}

	// Started and released; the bike rides (climbing at the given speed) 60 m along the run-up.
	static void RideOff(Scene s, float climb)
	{
		EngineLoop.Step(5);
		s.mgr.SetState(TFGameMgr.GameState.startup);
		EngineLoop.Step(5);
		s.bike.rigidbody.velocity = new Vector3(30, climb, 0);
		s.bike.transform.position = new Vector3(60, 0, 0);
		EngineLoop.Step(2);
	}

	// The level scene's level creator (the plain one: ramps, bike start, obstacles) and the
	// camera's left limit marker it moves with the bike.
	static TFLevelCreatorBase Creator()
	{
		new GameObject("MinX").transform.position = new Vector3(-10, 0, 0);
		return TestScene.Child<TFLevelCreatorCanyon>(null, "LevelCreator");
	}

	// The endless terrain: four ground pieces 100 m long, each with a respawn point and a fuel can.
	static TFEndlessTerrainMgr Terrain()
	{
		GameObject go = new GameObject("EndlessTerrain");
		go.SetActive(false);
		TFEndlessTerrainMgr t = go.AddComponent<TFEndlessTerrainMgr>();
		TestScene.Child<Transform>(go, "BikeStartPosition");
		t.starterTerrain = TestScene.Child<Transform>(null, "StarterTerrain");
		t.background = TestScene.Child<Transform>(null, "Background");
		t.backgroundTextures = new TDQStretch[0];
		t.harsherTerrain = new GameObject[0];
		t.terrain = new GameObject[4];
		for (int i = 0; i < 4; i++)
		{
			RageSpline piece = TestScene.Child<RageSpline>(go, "Terrain" + i);
			piece.AddPoint(0, Vector3.zero, new Vector3(-1, 0, 0), new Vector3(1, 0, 0), 1f, false);
			piece.AddPoint(1, new Vector3(100, 0, 0), new Vector3(-1, 0, 0), new Vector3(1, 0, 0), 1f, false);
			TestScene.Child<Transform>(piece.gameObject, "Respawn Point").localPosition = new Vector3(20, 1, 0);
			TestScene.Child<EndlessFuel>(TestScene.Child<EndlessCollectables>(piece.gameObject, "Collectables").gameObject, "Fuel");
			t.terrain[i] = piece.gameObject;
		}
		go.SetActive(true);
		return t;
	}

	static void CrashAndSettle(Scene s)
	{
		s.rider.CollisionTriggered("colliderCrash", null);
		EngineLoop.Step(3);
		s.head.rigidbody.velocity = Vector3.zero;
		EngineLoop.Step(30);
	}

	// A run on the given level crashes x m along (a score of x / 2); the buy-back is declined, the
	// run ends and its results come up.
	internal static Scene FinishedRun(TFLevelDefinition level, float x)
	{
		Scene s = Released(r => UtilsMonoSceneSingleton<TFLevelManager>.Instance.SetCurrentLevel(level.LevelSeries, level.LevelArea, level.LevelNumber));
		FEHUDBuyBackInCancel cancel = TestScene.Child<FEHUDBuyBackInCancel>(null, "BuyBackInCancel");
		cancel.pauseHUD = FEPauseHUD.Instance;
		s.bike.transform.position = new Vector3(x, 0, 0);
		CrashAndSettle(s);
		EngineLoop.Step(70);
		cancel.SendMessage("OnRelease", null);
		EngineLoop.Step(30);
		return s;
	}

	// The player goes to a level and rides n jumps: each leaves the ramp, lands and ends with the
	// rider falling, scored once the run has ended; the next is a restart through the power-up
	// screen. Then the front end is loaded.
	internal static void Jumps(int n)
	{
		Application.LoadLevel("Game");
		EngineLoop.Step(1);
		Scene s = Level();
		s.mgr.FinishLoad();
		GameObject play = TestScene.PowerUpSelectButton("OnPlay");
		for (int i = 0; i < n; i++)
		{
			RideOff(s, 5f);
			RideTests.Ground(s.bike, null);
			s.bike.transform.position = new Vector3(120, 20, 0);
			EngineLoop.Step(2);
			s.bike.transform.position = new Vector3(150, 0, 0);
			RideTests.Ground(s.bike, s.road);
			EngineLoop.Step(2);
			CrashAndSettle(s);
			EngineLoop.Step(70);
			s.mgr.RestartLevel(false);
			EngineLoop.Step(80);
			play.SendMessage("OnRelease", null);
		}
		EngineLoop.Step(60);
		Application.LoadLevel("MainMenu");
		EngineLoop.Step(1);
	}

	[Fact]
	public void Crash_DeclineTheBuyBackIn_EndsTheRun_ThenRestart()
	{
		// After a crash on an endless level the game pauses on the offer to buy back in for
		// 500 coins.
		Scene s = Released(x => { Creator(); Terrain(); });
		FEHUDBuyBackInCancel cancel = TestScene.Child<FEHUDBuyBackInCancel>(null, "BuyBackInCancel");
		cancel.pauseHUD = FEPauseHUD.Instance;
		int coins = FEInfoBar.GetCoins();
		CrashAndSettle(s);
		EngineLoop.Step(70);
		Assert.Equal(TFGameMgr.GameState.buyBackIn, s.mgr.GetState());
		Assert.True(FEPauseHUD.Instance.IsPaused());
		Assert.Equal(500, TFBuyBackIn.GetCost());

		// Declined: nothing is spent, the run is scored once and ends.
		cancel.SendMessage("OnRelease", null);
		Assert.Equal(coins, FEInfoBar.GetCoins());
		EngineLoop.Step(30);
		Assert.Equal(TFGameMgr.GameState.waitingToContinue, s.mgr.GetState());
		Assert.True(s.level.GetScore() > 0);
		Assert.Equal(s.level.GetScore(), (int)TFPlayerStats.GetStat(TFPlayerStats.StatType.distance));

		// Restart: the recording stops, the bike is held at the start again and the power-up
		// screen comes up, though every power-up is locked; its go-on readies the next try.
		Assert.True(Everyplay.SharedInstance.IsRecording);
		s.mgr.RestartLevel(false);
		EngineLoop.Step(80);
		Assert.False(Everyplay.SharedInstance.IsRecording);
		Assert.Equal(BikeState.RUNUP, s.bike.GetBikeState());
		Assert.Equal(0f, s.bike.motorInput);
		Assert.Equal(TFGameMgr.GameState.restartPowerUpSelect, s.mgr.GetState());
		TestScene.PowerUpSelectButton("OnPlay").SendMessage("OnRelease", null);
		EngineLoop.Step(2);
		Assert.Equal(TFGameMgr.GameState.prestart, s.mgr.GetState());
	}

	[Fact]
	public void Crash_TheBuyBackInOfferUnanswered_TimesOut_AndEndsTheRun()
	{
		Scene s = Released(x => { Creator(); Terrain(); });
		CrashAndSettle(s);
		EngineLoop.Step(70);
		Assert.Equal(TFGameMgr.GameState.buyBackIn, s.mgr.GetState());

		// Left unanswered for ten seconds, the offer closes and the run ends as if declined.
		EngineLoop.Step(320);
		Assert.False(FEPauseHUD.Instance.IsPaused());
		Assert.Equal(TFGameMgr.GameState.waitingToContinue, s.mgr.GetState());
		Assert.True(s.level.GetScore() > 0);
	}

	[Fact]
	public void ReplayVideo_TagsTheRunsRecordingAndPlaysIt()
	{
		// The run is recorded from the release; on the results after the crash, the replay
		// button stops the recording, tags it with the level, score and attempts, and plays it.
		Scene s = Released();
		Assert.True(Everyplay.SharedInstance.IsRecording);
		CrashAndSettle(s);
		EngineLoop.Step(100);
		int plays = Everyplay.SharedInstance.PlaybackRequests;

		FEResultsScreen.Instance.SendMessage("OnReplayVideo", null);
		Assert.False(Everyplay.SharedInstance.IsRecording);
		Assert.Equal(TFLevelManager.GetLevelName(s.level), Everyplay.SharedInstance.Metadata["level_name"]);
		Assert.Equal(s.level.GetScore(), Convert.ToInt32(Everyplay.SharedInstance.Metadata["score"]));
		Assert.Equal(s.level.GetNumAttempts(), Everyplay.SharedInstance.Metadata["attempts"]);
		Assert.Equal(plays + 1, Everyplay.SharedInstance.PlaybackRequests);
	}

	[Fact]
	public void Crash_BuyBackIn_CostsMoreEachTime_AtMostThreeARun_AndTheRunGoesOn()
	{
		// An endless level; accepting the offer pays, respawns the bike on the terrain and
		// releases it again.
		TDPlayerPrefs.SetInt("Coins", 7000);
		Scene s = Released(x => { Creator(); Terrain(); });
		FEHUDBuyBackInBtn accept = TestScene.Child<FEHUDBuyBackInBtn>(null, "BuyBackInBtn");
		accept.pauseHUD = FEPauseHUD.Instance;
		int coins = 7000;
		foreach (int cost in new[] { 500, 1500, 4500 })
		{
			CrashAndSettle(s);
			EngineLoop.Step(70);
			Assert.Equal(TFGameMgr.GameState.buyBackIn, s.mgr.GetState());
			accept.SendMessage("OnRelease", null);
			coins -= cost;
			Assert.Equal(coins, FEInfoBar.GetCoins());
			EngineLoop.Step(2);
			// Respawned at a terrain piece's respawn point, 20 m into the 100 m piece; once the
			// pause screen has gone and the bike stands on the ground, it rides off again.
			Assert.Equal(20f, s.bike.transform.position.x % 100f, 3);
			RideTests.Ground(s.bike, s.road);
			s.bike.rigidbody.velocity = new Vector3(30, 0, 0);
			EngineLoop.Step(60);
			Assert.Equal(TFGameMgr.GameState.performingStunt, s.mgr.GetState());
			Assert.True(s.bike.motorInput > 0f);
		}

		// A fourth crash is not offered: the run, all four stretches, is scored once and ends.
		CrashAndSettle(s);
		EngineLoop.Step(70);
		Assert.Equal(TFGameMgr.GameState.waitingToContinue, s.mgr.GetState());
		Assert.Equal(coins, FEInfoBar.GetCoins());
		Assert.Equal(s.level.GetScore(), (int)TFPlayerStats.GetStat(TFPlayerStats.StatType.distance));
	}

	[Fact]
	public void EquippedPowerUp_IsOnTheBike_AndUsingItSpendsOne()
	{
		// A slow-mo picked on the power-up screen goes on the bike at the start; play loads the level.
		Scene s = Released(x => {
			TFPowerUpManager.Instance.RewardPowerUps(TFPowerUpBase.powerUpType.slowmo, 2);
			new GameObject("Loading");
			TestScene.PowerUpSelectButton("OnPickSlowMo").SendMessage("OnRelease", null);
			TestScene.PowerUpSelectButton("OnPlay").SendMessage("OnRelease", null);
			EngineLoop.Step(2);
			Assert.Equal("Loading", UtilsHistory.Instance.CurrentHistory().name);
		});
		TFPowerUpSlowMo slowMo = s.bike.GetComponent<TFPowerUpSlowMo>();
		Assert.NotNull(slowMo);
		Assert.True(slowMo.IsActivated());

		// In the air its HUD button comes on; held, time slows and one is spent; let go, time is back.
		RideTests.Ground(s.bike, null);
		s.bike.rigidbody.velocity = new Vector3(30, 5, 0);
		s.bike.transform.position = new Vector3(120, 20, 0);
		EngineLoop.Step(3);
		GameObject button = GameObject.Find("PowerUp1");
		button.SendMessage("OnPress", null);
		Assert.True(Time.timeScale < 1f);
		Assert.Equal(1, TFPowerUpManager.Instance.GetNumPowerUpsOwned(TFPowerUpBase.powerUpType.slowmo));
		button.SendMessage("OnRelease", null);
		Assert.Equal(1f, Time.timeScale);

		// Held again, then the finger slides off the button: time is back too.
		button.SendMessage("OnPress", null);
		Assert.True(Time.timeScale < 1f);
		button.SendMessage("OnCancel", null);
		EngineLoop.Step(2);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void StuntSchoolPoint_SlowsTimeNearIt_UntilTheAskedSwipeIsDone()
	{
		// A goal's help flagged the teaching point 15 m ahead of the bike.
		TutorialSlowMo point = null;
		Scene s = Released(x => {
			GameObject level = new GameObject("Foreground");
			level.AddComponent<UtilsScene>();
			point = TestScene.Child<TutorialSlowMo>(level, "TutorialSlowMo");
			point.transform.position = new Vector3(75, 0, 0);
			point.stunt = TFStunts.Stunts.superman;
			point.stage = 1;
		});
		TutorialSlowMo.FlagAsSetupRequired();

		s.bike.transform.position = new Vector3(68, 0, 0);
		EngineLoop.Step(1);
		Assert.True(Time.timeScale < 1f && Time.timeScale > point.howSlow);

		// At minDist the player is asked for the swipe, and time stays slow until it is done.
		s.bike.transform.position = new Vector3(74, 0, 0);
		EngineLoop.Step(2);
		Assert.Equal(point.howSlow, Time.timeScale);
		Assert.True(s.mgr.StuntInput.DisplayingStuntHelp());
		EngineLoop.Step(5);
		Assert.Equal(point.howSlow, Time.timeScale);
		s.mgr.StuntInput.RestoreState();
		EngineLoop.Step(1);
		Assert.Equal(1f, Time.timeScale);

		// Taught once per flag.
		s.bike.transform.position = new Vector3(70, 0, 0);
		EngineLoop.Step(2);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void LoadLevel_LoadsTheLevelScene_BuildsItsObstacles_AndWaitsAtTheStart()
	{
		// The loading screen asks the manager for the level; its scene loads additively. The
		// level asks for a bus 40 m past the ramp lip, on the ground under it.
		Scene s = Level();
		s.level.levelScene = "ForegroundUrban";
		s.mgr.showHide = s.mgr.gameObject.AddComponent<UtilsShowHide>();
		new GameObject("AllLoaded").AddComponent<UtilsScene>();
		TFLevelCreatorBase creator = Creator();
		RideTests.Block("Terrain", new Vector3(0, -3, 0), new Vector3(1000, 1, 1));
		GameObject bus = new GameObject("Bus");
		bus.AddComponent<BoxCollider>().isTrigger = true;
		bus.AddComponent<TFNearMissTrigger>();
		TFPlaceObjectInLevel place = s.level.gameObject.AddComponent<TFPlaceObjectInLevel>();
		place.objectPrefab = bus;
		place.worldSpace = false;
		place.position = new Vector3(40, 0, 0);
		s.mgr.LoadLevel();
		EngineLoop.Step(20);
		Assert.Equal(TFGameMgr.GameState.prestart, s.mgr.GetState());
		Assert.True(s.mgr.LevelLoaded());
		Assert.Equal(BikeState.RUNUP, s.bike.GetBikeState());
		Assert.Equal(1, creator.transform.childCount);
		Transform built = creator.transform.GetChild(0);
		Assert.Equal(new Vector3(40, -2.5f, 0), built.position);
		Assert.NotNull(built.GetComponent<TFNearMissTrigger>());
	}

	[Fact]
	public void StuntInTheAir_ChangesTheBikesAirDrag_AndScores()
	{
		// The swipe input sits on the rider in the bike's scene (woken with the other scenes; the
		// rider's body bone is the camera's target); the HUD pop-up turns it on. Superman is bought.
		TFStunts.UnlockStunt(TFStunts.Stunts.superman, 1);
		TFStunts.UnlockStunt(TFStunts.Stunts.superman, 2);
		Scene s = Released(x => {
			TestScene.TouchInput();
			x.bike.gameObject.AddComponent<UtilsScene>();
			TestScene.Child<Transform>(TestScene.Child<Transform>(TestScene.Child<Transform>(x.rider.gameObject, "Root").gameObject, "Bike").gameObject, "Body");
		});
		GameObject popUps = new GameObject("HUDPopUps");
		popUps.SetActive(false);
		TestScene.Fill(popUps.AddComponent<FEHUDPopUps>(), "challenge", "coach");
		popUps.SetActive(true);
		popUps.SendMessage("OnEnableStuntInput", null);
		s.bike.airDrag = 0.2f;
		s.bike.ResetAirDrag();
		RideTests.Ground(s.bike, null);
		s.bike.rigidbody.velocity = new Vector3(25, 8, 0);
		s.bike.transform.position = new Vector3(120, 20, 0);
		EngineLoop.Step(2);
		Assert.Equal(0.2f, s.bike.rigidbody.drag);

		// In the air, a finger swipes right across the middle row: a superman.
		foreach (float x in new[] { -300f, -200f, -100f, 0f })
			TestScene.Touch(x, 0);
		TestScene.Lift();
		EngineLoop.Step(10);
		Assert.True(s.stunts.IsInStunt());
		Assert.NotEqual(0.2f, s.bike.rigidbody.drag);
		Assert.True(s.bike.rigidbody.drag > 0f);

		// A tap ends the stunt: the default drag is back and the stunt's points are scored.
		TestScene.Touch(0, 0);
		TestScene.Lift();
		EngineLoop.Step(2);
		Assert.False(s.stunts.IsInStunt());
		Assert.Equal(0.2f, s.bike.rigidbody.drag);
		Assert.True(TFJumpStats.Instance.GetCurrentScore() > 0);

		// Ten seconds on in the long flight, another superman, swiped on up the middle into its
		// second stage, tops up the petrol by more than a unit when it ends as the rider falls
		// back to idle.
		EngineLoop.Step(300);
		foreach (float x in new[] { -300f, -200f, -100f, 0f })
			TestScene.Touch(x, 0);
		TestScene.Lift();
		foreach (float y in new[] { -200f, -100f, 0f, 100f, 200f })
			TestScene.Touch(0, y);
		TestScene.Lift();
		EngineLoop.Step(2);
		Assert.Equal(2, s.stunts.GetCurrentStuntStage());
		TFBikePetrol petrol = s.bike.GetComponent<TFBikePetrol>();
		float before = petrol.Petrol;
		s.rider.GetComponent<SmoothMoves.BoneAnimation>().Play("Idle");
		EngineLoop.Step(1);
		Assert.False(s.stunts.IsInStunt());
		Assert.True(petrol.Petrol > before + 1f);

		// A finger held on the HUD's forward rotation button (shown in the air) pushes the bike to
		// rotate forward.
		FERotationBtn fwd = GameObject.Find("HUDButtons").GetComponent<FEHUDButtons>().rotationButtons.fwdRotation;
		fwd.gameObject.AddComponent<BoxCollider>().size = new Vector3(100, 100, 1);
		Camera gui = UtilsPrefabSingleton.instances["GUI_Camera"].camera;
		fwd.transform.position = gui.ScreenToWorldPoint(new Vector3(640 + 450, 360 - 250, 10));
		TFBikeRotation rotation = s.bike.GetComponent<TFBikeRotation>();
		for (int i = 0; i < 10; i++)
			TestScene.Touch(450, -250);
		Assert.True(fwd.IsPressed());
		Assert.True(rotation.GetForwardRotationSwipes() > 0);
		Assert.Equal(0, rotation.GetBackwardRotationSwipes());
		Assert.False(s.stunts.IsInStunt());
	}

	[Fact]
	public void RidingUsesPetrol_AndAPerfectLandingBoosts()
	{
		// Riding burns petrol, shown on the petrol bar.
		Scene s = Released();
		TFBikePetrol petrol = s.bike.GetComponent<TFBikePetrol>();
		TFBikeBoost boost = s.bike.GetComponent<TFBikeBoost>();
		float full = petrol.Petrol;
		EngineLoop.Step(30);
		Assert.True(petrol.Petrol < full);
		Assert.Equal(petrol.Petrol, s.bars.petrolSliderBar.CurrentValue, 3);

		// Over a second in the air, then both wheels down at once: a perfect landing boosts.
		RideTests.Ground(s.bike, null);
		s.bike.transform.position = new Vector3(120, 20, 0);
		EngineLoop.Step(45);
		Assert.False(boost.IsBoosting());
		RideTests.Ground(s.bike, s.road);
		EngineLoop.Step(2);
		Assert.True(boost.IsBoosting());
		Assert.Equal("Title_PerfectLanding", boost.landingMessageText.Text);
	}

	[Fact]
	public void ShortHops_EachScoreOnlyTheirOwnAirTime()
	{
		// Three equal hops, each with two seconds on the ground after it, score the same give or
		// take one tick of air points.
		Scene s = Released();
		EngineLoop.Step(30);
		int[] gains = new int[3];
		for (int hop = 0; hop < 3; hop++)
		{
			int before = TFJumpStats.Instance.GetCurrentScore();
			RideTests.Ground(s.bike, null);
			s.bike.transform.position = new Vector3(120 + hop * 20, 5, 0);
			EngineLoop.Step(10);
			RideTests.Ground(s.bike, s.road);
			EngineLoop.Step(60);
			gains[hop] = TFJumpStats.Instance.GetCurrentScore() - before;
		}
		Assert.True(gains[0] > 0);
		Assert.All(gains, g => Assert.InRange(g, gains[0] - 5, gains[0] + 5));
	}

	[Fact]
	public void TheShotsPath_IsDrawnWhileRiding_AndKeptAsThePreviousPath()
	{
		// The aim paths of the level; each physics step of the run records the bike's place.
		TFAimPath current = null, previous = null;
		Scene s = Released(x => {
			current = TestScene.Child<ParticleSystem>(null, "CurrentPath").gameObject.AddComponent<TFAimPath>();
			previous = TestScene.Child<ParticleSystem>(null, "PreviousPath").gameObject.AddComponent<TFAimPath>();
			current.samples = previous.samples = new Vector2[0];
		});
		for (int i = 0; i < 10; i++)
		{
			s.bike.transform.position = new Vector3(60 + i * 5, i, 0);
			EngineLoop.Step(1);
		}
		Assert.True(current.Visible);
		Assert.True(current.NumPoints > 10);
		Assert.Contains(new Vector2(100, 8), current.samples.Take(current.NumPoints));
		Assert.False(previous.Visible);

		// After the run, the next attempt shows the last shot as the previous path.
		int points = current.NumPoints;
		s.rider.CollisionTriggered("colliderCrash", null);
		EngineLoop.Step(1);
		s.mgr.RestartLevel(false);
		EngineLoop.Step(2);
		Assert.True(previous.Visible);
		Assert.False(current.Visible);
		Assert.True(previous.NumPoints >= points);
		Assert.Contains(new Vector2(100, 8), previous.samples.Take(previous.NumPoints));
	}

	[Fact]
	public void RampAngle_SetsTheRampHeight_AndTheArrowShowsTheDifferenceFromTheBest()
	{
		// The ramp is set to a steeper angle; its top point rises.
		TFRampAdjust ramp = null;
		Scene s = Released(x => ramp = Ramp());
		RageSpline spline = ramp.ramp.GetComponent<RageSpline>();
		Assert.Equal(2f, ramp.Height, 3);
		ramp.SetAngle(30f);
		Assert.Equal(30f, ramp.Angle, 2);
		Assert.Equal(Mathf.Tan(30f * Mathf.Deg2Rad) * 6f, spline.GetPosition(1).y, 3);

		// With the best shot's ramp shown, the arrow stretches with the angle away from it.
		FEHUDAngles angles = GameObject.Find("Angles").GetComponent<FEHUDAngles>();
		ramp.DisplayPBMarker(true, 2f);
		ramp.SetAngle(30f);
		float at30 = angles.pbArrow.SizeX;
		ramp.SetAngle(35f);
		Assert.NotEqual(at30, angles.pbArrow.SizeX);
	}

	[Fact]
	public void Simulation_RunsTheBikeAtEachRevsAndParameter_AndRecordsSamples()
	{
		// The designer's simulation grid, on an endless level: two rev settings, motor torque
		// offset by 50.
		TFSimulation sim = null;
		Scene s = Level(mgr => {
			Creator();
			Terrain();
			mgr.doSimulation = true;
			sim = TestScene.Child<TFSimulation>(null, "Simulation");
			sim.gameManager = mgr;
			sim.rampAdjust = Ramp();
			sim.bike = FindBike();
			sim.numRunsDimension1 = 2;
			sim.numRunsDimension2 = 1;
			sim.minRevs = 0.5f;
			sim.maxRevs = 1f;
			sim.simulateSpeed = 1f;
			sim.parameter = TFSimulation.Parameters.MotorMax;
			sim.minParameterValue = sim.maxParameterValue = 50f;
			sim.setParams.Add(new TFSimulation.SetParamPair { param = TFSimulation.Parameters.MotorMax, paramValue = 100f });
		});
		EngineLoop.Step(1);
		s.mgr.FinishLoad();
		EngineLoop.Step(5);
		sim.StartSimulation();
		EngineLoop.Step(2);
		Assert.Equal(TFGameMgr.GameState.simulate, s.mgr.GetState());
		Assert.Single(sim.runs);
		Assert.Equal(0.5f, sim.currentRun.revs);
		Assert.Equal(150f, s.bike.motorMax);

		// Released after 2 s with the run's revs; each physics step adds a sample.
		EngineLoop.Step(70);
		Assert.Equal(TFGameMgr.GameState.performingStunt, s.mgr.GetState());
		Assert.True(sim.currentRun.samples.Count > 0);
		TFSimulation.Run.Sample last = (TFSimulation.Run.Sample)sim.currentRun.samples[sim.currentRun.samples.Count - 1];
		Assert.Equal(s.bike.motorInput, last.variable[(int)TFSimulation.Variables.Motor]);

		// The run ends in a crash, the next one (at full revs) standing stuck: each ends as
		// crashed and the grid goes on until all its runs are done, then holds the bike.
		s.rider.CollisionTriggered("colliderCrash", null);
		EngineLoop.Step(300);
		Assert.Equal(TFGameMgr.GameState.endOfSimulation, s.mgr.GetState());
		TFSimulation.Run[] runs = sim.runs.Cast<System.Collections.ArrayList>().Select(r => (TFSimulation.Run)r[0]).ToArray();
		Assert.Equal(new[] { 0.5f, 1f }, runs.Select(r => r.revs));
		Assert.All(runs, r => Assert.NotEmpty(r.samples));
	}

	static CarControl FindBike()
	{
		return GameObject.Find("ScooterSteve").GetComponent<CarControl>();
	}

	[Fact]
	public void EndlessTerrain_IsLaidAheadOfTheBike_AndAReusedPieceShowsItsFuelAgain()
	{
		// At the start, pieces lie at 0, 100 and 200 m around the bike (at 60 m).
		TFEndlessTerrainMgr terrain = null;
		Scene s = Released(x => terrain = Terrain());
		Func<float[]> laid = () => terrain.terrain.Where(p => p.activeSelf).Select(p => Mathf.Round(p.transform.position.x)).OrderBy(x => x).ToArray();
		Assert.Equal(new float[] { 0, 100, 200 }, laid());
		GameObject first = terrain.terrain.First(p => p.activeSelf && Mathf.Round(p.transform.position.x) == 0f);
		Transform can = first.GetComponentInChildren<EndlessFuel>().transform;
		can.SendMessage("OnTriggerEnter", s.bike.collider);
		EngineLoop.Step(30);
		Assert.Equal(Vector3.zero, can.localScale);

		// Riding on, new pieces join the end; the one left behind is re-used, its fuel can back.
		s.bike.transform.position = new Vector3(150, 0, 0);
		EngineLoop.Step(1);
		s.bike.transform.position = new Vector3(250, 0, 0);
		EngineLoop.Step(1);
		Assert.Equal(new float[] { 100, 200, 300, 400 }, laid());
		Assert.Equal(400f, first.transform.position.x, 3);
		Assert.Equal(Vector3.one, can.localScale);
	}

	// An endless run on the endless level, with its goals; the HUD's goal row (its entry prefab and
	// the goal icons it loads from Resources) and the goals-boost panel: three requirement slots,
	// each with its flare and tick.
	static Scene EndlessRun()
	{
		TFLevelDefinition endless = null;
		Scene s = Released(r => {
			endless = SocialRig.Endless();
			endless.gameObject.AddComponent<TFEndlessChallenges>();
			UtilsMonoSceneSingleton<TFLevelManager>.Instance.SetCurrentLevel(endless.LevelSeries, endless.LevelArea, endless.LevelNumber);
			GameObject hud = new GameObject("HUDRequirements");
			hud.SetActive(false);
			FEHUDRequirements requirements = hud.AddComponent<FEHUDRequirements>();
			GameObject prefab = new GameObject("HUDRequirement");
			prefab.SetActive(false);
			requirements.HUDRequirementPreFab = prefab.AddComponent<FEHUDRequirement>();
			prefab.AddComponent<FESendMessageOnRelease>();
			TestScene.Fill(requirements.HUDRequirementPreFab, "tick", "cross", "frameGlow", "timeBar", "payoffEmitter", "remainingTime", "timeBarTDQ");
			requirements.HUDRequirementPreFab.timeBar.InnerBar = TestScene.Child<TDQStretch>(prefab, "Inner");
			foreach (string icon in new[] { "MinimumScore", "Stunt", "Rotation", "ScoreMultiplier", "Obstacle", "Coins" })
			{
				GameObject iconPrefab = new GameObject(icon);
				iconPrefab.AddComponent<TDQStretch>();
				TestScene.Child<CCText>(iconPrefab, "Text");
				Resources.Provide("GoalIcons/" + icon, iconPrefab);
			}
			GameObject panel = TestScene.Child<Transform>(hud, "GoalsBoost").gameObject;
			EndlessGoalsBoost boost = panel.AddComponent<EndlessGoalsBoost>();
			TestScene.Fill(boost, "boostText", "boostButton", "requirementsContainer", "nitroDestination", "iconCrowdDest", "iconNitroDest", "iconCrowd", "iconNitro", "buttonBackground");
			boost.completedRequirements = new Transform[3];
			for (int i = 0; i < 3; i++)
			{
				boost.completedRequirements[i] = TestScene.Child<Transform>(panel, "Requirement" + i);
				TestScene.Child<ParticleSystem>(boost.completedRequirements[i].gameObject, "Flare Emitter");
				TestScene.Child<Transform>(boost.completedRequirements[i].gameObject, "Tick");
			}
			hud.SetActive(true);
			UtilsMonoSceneSingleton<TFChallengeMgr>.Instance.obstacles = new TFChallengeMgr.ObstacleBitmap[0];
			UtilsMonoSceneSingleton<TFChallengeMgr>.Instance.stunts = new TFChallengeMgr.StuntBitmap[0];
		});
		s.level = endless;
		return s;
	}

	// The player rides the endless run on, picking up a fuel can each second, until the given
	// number of goals have come up; returns the seconds without a goal before each.
	static List<float> WaitsForGoals(Scene s, int goals)
	{
		List<float> waits = new List<float>();
		int frames = 0;
		Func<bool> goalOn = () => s.level.GetComponents<TFChallengeBase>().Any(g => g.enabled);
		bool wasOn = goalOn();
		EndlessFuel can = null;
		for (int f = 0; waits.Count < goals; f++)
		{
			if (f % 30 == 0)
			{
				if (can != null)
					UnityEngine.Object.Destroy(can.gameObject);
				can = TestScene.Child<EndlessFuel>(null, "Fuel");
				can.SendMessage("OnTriggerEnter", s.bike.collider);
			}
			s.bike.rigidbody.velocity = new Vector3(30, 0, 0);
			s.bike.transform.position += new Vector3(1, 0, 0);
			EngineLoop.Step(1);
			bool on = goalOn();
			if (on && !wasOn)
				waits.Add(frames * EngineLoop.FrameTime);
			frames = on ? 0 : frames + 1;
			wasOn = on;
		}
		return waits;
	}

	// The endless run's goals come one at a time, each 5 s after the last has ended. A goal that
	// can't be made (a stunt while the player owns none) is tried again 10 s later; with stunts
	// owned, every try makes a goal.
	[Fact]
	public void EndlessGoals_EachFollowsTheLastAfterTheGap()
	{
		Scene s = EndlessRun();
		foreach (float wait in WaitsForGoals(s, 20))
		{
			float retries = (wait - 5f) / 10f;
			Assert.Equal(Mathf.Round(retries), retries, 1);
		}

		for (int stunt = 0; stunt < 4; stunt++)
			TFStunts.UnlockStunt((TFStunts.Stunts)stunt, 1);
		Assert.All(WaitsForGoals(s, 20), wait => Assert.Equal(5f, wait, 1));
	}

	// The pickup prefab TFPickupMgr loads from Resources: a root with the pickup on a child.
	static void PickupPrefab()
	{
		GameObject prefab = new GameObject("Pickup Object 01");
		prefab.SetActive(false);
		TFPickuUp pickup = TestScene.Child<TFPickuUp>(prefab, "Pickup");
		pickup.gameObject.AddComponent<SphereCollider>().isTrigger = true;
		pickup.pickUpImage = TestScene.Child<TDQStretch>(pickup.gameObject, "Image");
		Resources.Provide("Pickup Object 01", prefab);
		prefab.SetActive(true);
	}

	[Fact]
	public void LevelPickups_ComeFromItsPickupFile_AndOneScoresOnce()
	{
		// Level 2's pickup file, saved where the designer's TFPickFile.SavePickUpFile writes it
		// (Bike/Resources/S1group1L2Pickups.txt), places a green pickup at (80, 3) and a red one at (120, 5).
		Scene s = Released(x => {
			UtilsMonoSceneSingleton<TFLevelManager>.Instance.SetCurrentLevel(1, TFLevelManager.AreaType.group1, 2);
			Creator();
			PickupPrefab();
		});
		TFPickuUp[] pickups = UnityEngine.Object.FindObjectsOfType(typeof(TFPickuUp)).Cast<TFPickuUp>().OrderBy(p => p.GetPosition().x).ToArray();
		Assert.Equal(2, pickups.Length);
		Assert.Equal(new Vector3(80, 3, 0), pickups[0].GetPosition());
		Assert.Equal(TFPickuUp.PickUpType.Green, pickups[0].Type);
		Assert.Equal(new Vector3(120, 5, 0), pickups[1].GetPosition());
		Assert.Equal(TFPickuUp.PickUpType.Red, pickups[1].Type);

		// The bike's front wheel and body both touch the green one (worth 500): it scores once.
		int score = TFJumpStats.Instance.GetCurrentScore();
		pickups[0].SendMessage("OnTriggerEnter", s.bike.WheelFL.wheelCollider);
		pickups[0].SendMessage("OnTriggerEnter", s.bike.collider);
		Assert.False(pickups[0].IsActive());
		Assert.Equal(1, TFPickupMgr.Instance.PickupsCollected());
		Assert.Equal(score + 500, TFJumpStats.Instance.GetCurrentScore());
		Assert.Contains("BalloonPop", AudioController.Instance.PlayedAudioIDs);
	}

	[Fact]
	public void LevelPickups_LoadedUnderACommaDecimalCulture_KeepTheirPlace()
	{
		// Level 1's pickup file places a green pickup at (80.5, 3); the level is played on a German
		// machine.
		CultureInfo culture = CultureInfo.CurrentCulture;
		string file = Path.Combine(Application.dataPath, "Bike", "Resources", "S1group1L1Pickups.txt");
		try
		{
			File.WriteAllText(file, "80.5,3,0,1;120,5,0,0;");
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			Released(x => {
				Creator();
				PickupPrefab();
			});
			TFPickuUp[] pickups = UnityEngine.Object.FindObjectsOfType(typeof(TFPickuUp)).Cast<TFPickuUp>().OrderBy(p => p.GetPosition().x).ToArray();
			Assert.Equal(2, pickups.Length);
			Assert.Equal(new Vector3(80.5f, 3, 0), pickups[0].GetPosition());
			Assert.Equal(TFPickuUp.PickUpType.Green, pickups[0].Type);
			Assert.Equal(new Vector3(120, 5, 0), pickups[1].GetPosition());
			Assert.Equal(TFPickuUp.PickUpType.Red, pickups[1].Type);
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
			File.Delete(file);
		}
	}

	[Fact]
	public void PulledThrottle_LetGoAtHalfway_RevsTheHeldBikeAtAboutHalf()
	{
		// The rev counter's dial and the throttle under the GUI camera; the countdown runs.
		Scene s = Level();
		TestScene.TouchInput();
		GameObject.Find("RevCounter").GetComponent<TFRevCounter>().revDial = TestScene.Child<Transform>(null, "RevDial");
		GameObject pedal = GameObject.Find("Throttle");
		pedal.AddComponent<BoxCollider>().size = new Vector3(100, 100, 1);
		pedal.transform.position = new Vector3(-500, 200, 0);
		EngineLoop.Step(1);
		s.mgr.FinishLoad();
		EngineLoop.Step(5);
		GameObject.Find("Countdown").GetComponent<PlayMakerFSM>().FsmVariables.GetFsmBool("isCounting").Value = true;
		s.mgr.SetState(TFGameMgr.GameState.startup);
		EngineLoop.Step(2);

		// Dragged up half the throttle's travel and let go: the held bike revs at about half.
		for (int y = 0; y <= 100; y += 20)
			TestScene.Touch(-500, 200 + y);
		TestScene.Lift();
		EngineLoop.Step(2);
		Assert.Equal(TFGameMgr.GameState.waitingForLights, s.mgr.GetState());
		Assert.InRange(s.bike.motorInput, 0.3f, 0.7f);
	}

	[Fact]
	public void NearMiss_Scores_ThenAKillTriggerThrowsTheRiderIntoTheRagdoll()
	{
		// A shark's near-miss trigger, entered by a trigger on one of the rider's bones; the
		// bike lives on past it, so a near miss is scored.
		Scene s = Released();
		SphereCollider bone = TestScene.Child<SphereCollider>(s.rider.gameObject, "Spine");
		bone.isTrigger = true;
		bone.gameObject.AddComponent<TFTrigger>();
		GameObject shark = new GameObject("Shark");
		shark.AddComponent<BoxCollider>().isTrigger = true;
		shark.AddComponent<TFNearMissTrigger>().type = TFObstacleTriggerBase.ObstacleType.shark;
		EngineLoop.Step(1);
		int score = TFJumpStats.Instance.GetCurrentScore();
		shark.SendMessage("OnTriggerEnter", bone);
		EngineLoop.Step(10);
		Assert.True(TFJumpStats.Instance.GetCurrentScore() > score);
		Assert.Equal(1f, TFPlayerStats.GetStat(TFPlayerStats.StatType.nearMisses, (int)TFObstacleTriggerBase.ObstacleType.shark));

		// A kill trigger the bike runs into: the rider crashes and falls as a ragdoll.
		GameObject wall = new GameObject("Wall");
		wall.AddComponent<BoxCollider>().isTrigger = true;
		wall.AddComponent<SteveKillTrigger>().onTrigger = true;
		EngineLoop.Step(1);
		wall.SendMessage("OnTriggerEnter", s.bike.collider);
		EngineLoop.Step(3);
		Assert.True(s.rider.HasRiderCrashed());
		Assert.Equal(TFGameMgr.GameState.falling, s.mgr.GetState());
		Assert.True(s.head.gameObject.activeInHierarchy);
	}

	[Fact]
	public void Sound_RideMusicAndEffectsVolume_AndTheRidesSoundsPauseWithTheGame()
	{
		// The scene's audio as the toolkit's categories hold it; the released ride plays its music.
		AudioController.AddAudioItem("Music", "StartRide");
		AudioController.AddAudioItem("SoundEffects", "Crash_Standard");
		Scene s = Released();
		Assert.True(AudioController.IsPlaying("StartRide"));

		// The effects volume option (0..100) plays at three quarters, the announcer at full.
		TFSoundMgr.Instance.SetVolume("SoundEffects", 40);
		Assert.Equal(40, TDPlayerPrefs.GetInt("Option_SoundEffects"));
		Assert.Equal(0.3f, AudioController.GetCategoryVolume("SoundEffects"), 3);
		Assert.Equal(0.4f, AudioController.GetCategoryVolume("Announcer"), 3);

		// The pause screen pauses the ride's sounds but not the music; resumed, they play on.
		AudioObject crash = TFSoundMgr.Instance.PlaySound("Crash_Standard", s.bike.transform);
		FEPauseHUD.Instance.Toggle();
		EngineLoop.Step(2);
		Assert.True(FEPauseHUD.Instance.IsPaused());
		Assert.True(crash.IsPaused());
		Assert.True(AudioController.IsPlaying("StartRide"));
		FEPauseHUD.Instance.Toggle();
		EngineLoop.Step(30);
		Assert.False(FEPauseHUD.Instance.IsPaused());
		Assert.True(crash.IsPlaying());
	}

	[Fact]
	public void RideAJump_RevReleaseFlyCrash_ScoresTheDistanceAndSavesTheBest()
	{
		// Loaded, the bike lands on the run-up and the manager waits at the start.
		Scene s = Level();
		s.mgr.FinishLoad();
		EngineLoop.Step(5);
		Assert.Equal(TFGameMgr.GameState.prestart, s.mgr.GetState());

		// The start: revving while the lights count down, then release.
		s.mgr.SetState(TFGameMgr.GameState.startup);
		EngineLoop.Step(5);
		Assert.Equal(TFGameMgr.GameState.performingStunt, s.mgr.GetState());
		Assert.True(s.bike.motorInput > 0f);
		Assert.True(Everyplay.SharedInstance.IsRecording);

		// Physics: the bike rides 60 m, leaves the ramp and flies.
		s.bike.rigidbody.velocity = new Vector3(30, 5, 0);
		s.bike.transform.position = new Vector3(60, 0, 0);
		EngineLoop.Step(2);
		Assert.Equal(BikeState.JUMPING, s.bike.GetBikeState());
		RideTests.Ground(s.bike, null);
		s.bike.transform.position = new Vector3(120, 20, 0);
		EngineLoop.Step(2);
		Assert.True(s.mgr.BikeJump.HasJumpStarted());

		// It lands 90 m on; then the rider hits a wall: he falls and the ragdoll settles. A story
		// level has no endless terrain to go on from, so no buy-back is offered: the jump is scored.
		s.bike.transform.position = new Vector3(150, 0, 0);
		RideTests.Ground(s.bike, s.road);
		EngineLoop.Step(2);
		Assert.True(s.mgr.BikeJump.HasBikeLandedJump());
		s.rider.CollisionTriggered("colliderCrash", null);
		EngineLoop.Step(3);
		Assert.Equal(TFGameMgr.GameState.falling, s.mgr.GetState());
		Assert.True(s.head.gameObject.activeInHierarchy);
		s.head.rigidbody.velocity = Vector3.zero;
		EngineLoop.Step(30);
		Assert.Equal(TFGameMgr.GameState.delayBeforeBuyBackIn, s.mgr.GetState());
		EngineLoop.Step(70);
		Assert.Equal(TFGameMgr.GameState.waitingToContinue, s.mgr.GetState());
		Assert.False(FEPauseHUD.Instance.IsPaused());
		int distance = (int)s.mgr.BikeJump.GetJumpDistance();
		Assert.True(distance > 0);
		Assert.Equal(distance, s.level.GetScore());
		Assert.Contains("Crash_Standard", AudioController.Instance.PlayedAudioIDs);
	}
}

using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using HutongGames.PlayMaker;

// What the test classes share: a fresh start, and the parts of the front-end and level-definition
// scenes as those scenes hold them.
static class TestScene
{
	public static readonly List<string> Errors = new List<string>();

	// The game's server host goes to a closed loopback port until a test serves it (SocialRig),
	// so no request or name lookup leaves the machine.
	[System.Runtime.CompilerServices.ModuleInitializer]
	internal static void LoopbackServerHost()
	{
		Environment.SetEnvironmentVariable("GAME_HOSTS", "scores.example=127.0.0.1:9");
	}

	// A fresh engine with its own data folder and an empty save file in it; the exceptions (and
	// with keepErrors the errors) logged from here on are kept in Errors.
	public static void Fresh(string tag, bool keepErrors = false)
	{
		EngineLoop.Reset();
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(Path.GetTempPath(), tag + "-" + Guid.NewGuid().ToString("N")));
		Errors.Clear();
		Application.RegisterLogCallback((c, s, t) => { if (t == LogType.Exception || (keepErrors && t == LogType.Error)) Errors.Add(c + "\n" + s); });
		TDPlayerPrefs.filename = Path.Combine(Application.persistentDataPath, "TDPlayerPrefs.dat");
		TDPlayerPrefs.DeleteAll();
		TFLevelManager.SetConsecutiveModeProgress(0);
		FELevelStadium.PlayUserChallenge = null;
	}

	public static void NoErrors()
	{
		Assert.True(Errors.Count == 0, string.Join("\n", Errors));
	}

	public static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.parent = parent.transform;
		return go;
	}

	public static T Child<T>(GameObject parent, string name) where T : Component
	{
		return Child(parent, name).AddComponent<T>();
	}

	// Sets each named field of c to a child object of its own (or that child's component of the
	// field's type), as the scene's inspector links them.
	public static void Fill(Component c, params string[] fields)
	{
		foreach (string f in fields)
		{
			System.Reflection.FieldInfo field = c.GetType().GetField(f);
			GameObject go = Child(c.gameObject, f);
			field.SetValue(c, field.FieldType == typeof(GameObject) ? go : field.FieldType == typeof(Transform) ? go.transform : (object)go.AddComponent(field.FieldType));
		}
	}

	// A loaded scene as it holds itself: a root named after the scene with content, a T and UtilsScene.
	public static GameObject SceneRoot<T>(string name) where T : Component
	{
		GameObject root = new GameObject(name);
		Child(root, name + "Content");
		root.AddComponent<T>();
		root.AddComponent<UtilsScene>();
		return root;
	}

	// The GUI camera (one world unit a pixel, centred) and the UI input prefab, as the scenes hold them.
	public static UIUser TouchInput()
	{
		GameObject cam = new GameObject("GUI_Camera");
		Camera c = cam.AddComponent<Camera>();
		c.orthographic = true;
		c.orthographicSize = Screen.height / 2f;
		cam.transform.position = new Vector3(0, 0, -10);
		cam.AddComponent<UICamera>();
		GameObject ui = new GameObject("UIUser");
		UIUser user = ui.AddComponent<UIUser>();
		ui.AddComponent<UIMouseOrTouch>();
		ui.AddComponent<UIUpdate>();
		return user;
	}

	// Screen (640, 360) is the world origin.
	public static void Touch(float x, float y)
	{
		Input.touches = new[] { new Touch { fingerId = 0, position = new Vector2(640 + x, 360 + y), phase = TouchPhase.Moved } };
		EngineLoop.Step(1);
	}

	public static void Lift()
	{
		Input.touches = new Touch[0];
		EngineLoop.Step(1);
	}

	// The GUI camera prefab, found by name through UtilsPrefabSingleton.
	public static void GuiCamera()
	{
		GameObject cam = new GameObject("GUI_Camera");
		cam.AddComponent<Camera>().orthographic = true;
		cam.AddComponent<UtilsPrefabSingleton>();
	}

	// The top info bar with the GUI camera prefab.
	public static FEInfoBar InfoBar()
	{
		GuiCamera();
		GameObject go = new GameObject("InfoBar");
		go.SetActive(false);
		FEInfoBar bar = go.AddComponent<FEInfoBar>();
		Fill(bar, "coinsCount", "cashCount", "petrolCount", "activeInactiveObject", "container", "barGraphic", "coinsContainer", "coins2Container",
			"fuelContainer", "contactContainer", "coinBadge", "petrolBadge", "petrolSegmentContainer", "petrolSegmentContainer2", "secondTank",
			"fromGainCoins", "gainCoins", "spendCoins", "fromGainCash", "gainCash", "spendCash", "gainPetrol", "spendPetrol");
		bar.petrolSegments = new List<RageSpline>();
		go.SetActive(true);
		return bar;
	}

	public static FEInfoBar Bar { get { return UtilsMonoSceneSingleton<FEInfoBar>.Instance; } }

	// The info bar, the input user, the pop-up stack and the question dialog of the front end.
	public static UIUser Dialogs()
	{
		InfoBar();
		GameObject u = new GameObject("UIUser");
		UIUser user = u.AddComponent<UIUser>();
		u.AddComponent<UtilsPrefabSingleton>();
		GameObject pop = new GameObject("PopUp");
		pop.SetActive(false);
		pop.AddComponent<UtilsScene>();
		Fill(pop.AddComponent<UIPopUp>(), "topBoarder", "bottomBoarder", "topAlpha", "bottomAlpha", "popUpBackgroundCamera");
		pop.SetActive(true);
		GameObject go = new GameObject("Question");
		go.SetActive(false);
		go.AddComponent<UtilsShowHide>();
		UIQuestion q = go.AddComponent<UIQuestion>();
		Fill(q, "questionText", "button1Text", "button2AText", "button2BText", "button3AText", "button3BText", "button3CText", "customIcon", "coinQuad", "charactersParent");
		Child(q.charactersParent, "Coach");
		q.hideButtons = new[] { Child(go, "One"), Child(go, "Two"), Child(go, "Three") };
		go.SetActive(true);
		return user;
	}

	// The special offer pop-up, which the local adverts show in the front end and the levels.
	public static void OfferPopUp()
	{
		GameObject go = new GameObject("SpecialOffer");
		go.SetActive(false);
		Fill(go.AddComponent<FESpecialOffer>(), "title", "message", "offer", "overlayText", "note", "visibility", "coinsVisibility", "coins2Visibility", "conditions");
		go.SetActive(true);
	}

	// The question dialog once shown is answered with this button.
	public static void Answer(int answer)
	{
		EngineLoop.Step(30);
		UtilsMonoSceneSingleton<UIQuestion>.Instance.SendMessage("OnAnswer" + answer);
		EngineLoop.Step(30);
	}

	// An area of a series in the level definitions, with a level for each target score.
	public static TFLevelArea Area(int series, TFLevelManager.AreaType type, params int[] targets)
	{
		GameObject s = GameObject.Find("Series" + series);
		if (s == null)
		{
			s = new GameObject("Series" + series);
			s.AddComponent<TFLevelSeries>().seriesNum = series;
		}
		TFLevelArea area = Child<TFLevelArea>(s, type.ToString());
		area.areaType = type;
		for (int i = 0; i < targets.Length; i++)
		{
			GameObject l = Child(area.gameObject, "Level" + (i + 1));
			l.SetActive(false);
			TFLevelDefinition ld = l.AddComponent<TFLevelDefinition>();
			ld.LevelNumber = i + 1;
			ld.targetScore = targets[i];
			l.SetActive(true);
		}
		return area;
	}

	public static TFLevelManager Levels { get { return UtilsMonoSceneSingleton<TFLevelManager>.Instance; } }

	public static TFLevelDefinition LevelOf(TFLevelArea area, int level)
	{
		return Levels.GetLevel(area.transform.parent.GetComponent<TFLevelSeries>().seriesNum, area.areaType, level);
	}

	// A bike with upgradeable parts; level 2 of a part adds power and costs 300 coins.
	public static TFBikeDefinition Bike(int id, int tier, bool owned, int cost = 500)
	{
		TFBikeDefinition b = new GameObject("Bike" + id).AddComponent<TFBikeDefinition>();
		b.id = id;
		b.tier = tier;
		b.sortValue = id;
		b.stats = new TFBikeDefinition.BikeStats { power = 1, grip = 1, suspension = 1, weight = 1, cost = cost };
		b.parts = new TFBikeDefinition.BikePart[4];
		for (int p = 0; p < 4; p++)
		{
			b.parts[p] = new TFBikeDefinition.BikePart { id = (TFBikeDefinition.BikePart.Parts)p, sort = p, levels = new[] {
				new TFBikeDefinition.BikeStats(), new TFBikeDefinition.BikeStats { power = 0.5f, cost = 300 } } };
		}
		b.IsOwned = owned;
		return b;
	}

	public static void Ride(TFBikeDefinition bike)
	{
		UtilsMonoSceneSingleton<TFBikeManager>.Instance.CurrentBike = bike;
	}

	// The level map screen (a scene of its own) with a group for each area of the series given.
	public static FELevelSelectMapScreen Map(int series, params TFLevelManager.AreaType[] areas)
	{
		GameObject map = new GameObject("LevelSelectMap");
		Child(map, "Backdrop").SetActive(false);
		map.SetActive(false);
		map.AddComponent<UtilsScene>();
		FELevelSelectMapScreen screen = map.AddComponent<FELevelSelectMapScreen>();
		screen.scrollMap = new GameObject("ScrollMap").AddComponent<FEScrollMap>();
		screen.mainRoute = new GameObject("Route").AddComponent<RageSpline>();
		screen.mapPoints = new FELevelSelectMapScreen.MapPoint[0];
		screen.shopButton = map.AddComponent<FEMapShopButton>();
		screen.shopButton.badge = Child<FEBadge>(map, "Badge");
		foreach (TFLevelManager.AreaType area in areas)
		{
			FEMapGroup group = Child<FEMapGroup>(map, "Group" + series + area);
			group.series = series;
			group.area = area;
		}
		map.SetActive(true);
		return screen;
	}

	// The challenge list screen (a scene of its own, "SendChallenge") with a row and its setup button.
	public static FESendChallengeScreen ChallengeList()
	{
		GameObject screen = new GameObject("SendChallenge");
		screen.SetActive(false);
		screen.AddComponent<UtilsScene>();
		FESendChallengeScreen list = screen.AddComponent<FESendChallengeScreen>();
		Fill(list, "maskCamera", "pages", "message", "centeredMessage", "title", "tabs", "loginFacebookButton", "untickAll", "tickAll", "challengeButton");
		list.tabs.tabObjects = new FETab[0];
		list.maskCamera.maskArea = list.maskCamera.gameObject.AddComponent<BoxCollider>();
		GameObject row = Child(list.pages.gameObject, "Row");
		FEChallengeListEntry entry = row.AddComponent<FEChallengeListEntry>();
		Fill(entry, "name", "score", "description", "rank", "leaderboardOffset", "setupButton");
		entry.setupButton.AddComponent<BoxCollider>();
		Child<CCText>(entry.setupButton, "Text");
		entry.avatarImage = Child<TDQStretch>(Child(row, "Avatar"), "Image");
		GameObject tick = Child(row, "Tick");
		tick.AddComponent<BoxCollider>();
		entry.tickQuad = Child<TDQStretch>(tick, "Quad");
		screen.SetActive(true);
		return list;
	}

	// The stadium overlay as its scene holds it: the custom-jump screen with its texts, the three
	// obstacle params (busses, fire rings, panes of glass) with their +/- buttons, and the stadium
	// leaderboard with its reward, medals and avatars.
	public static FELevelStadium Stadium()
	{
		GameObject overlay = new GameObject("LevelMapStadiumOverlay");
		overlay.SetActive(false);
		FELevelStadium stadium = overlay.AddComponent<FELevelStadium>();
		Fill(stadium, "challengesBadge", "description", "title", "leaderboard");
		FESeriesLeaderboard board = stadium.leaderboard;
		Fill(board, "avatarPrefab", "us", "reward", "currentScoreTrophyTransform", "leaderboardTrack");
		board.leaderboardTrack.gameObject.AddComponent<RageSpline>();
		Child(board.reward, "From");
		Child<CCText>(board.reward, "Amount");
		board.defaultMedalPositions = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			board.defaultMedalPositions[i] = Child(board.gameObject, "Medal" + i);
			Child(board.defaultMedalPositions[i], "Graphic");
			FEStadiumParam param = stadium.stadiumObjects[i] = Child<FEStadiumParam>(overlay, ((FEStadiumParam.Stats)i).ToString());
			param.stat = (FEStadiumParam.Stats)i;
			param.levelStadium = stadium;
			param.busParam = stadium.stadiumObjects[0];
			Fill(param, "text", "decButton", "incButton");
		}
		overlay.SetActive(true);
		return stadium;
	}

	// A button of the power-up select screen (a scene of its own) that sends the screen message.
	public static GameObject PowerUpSelectButton(string message)
	{
		GameObject screen = GameObject.Find("PowerUpSelect");
		if (screen == null)
		{
			screen = new GameObject("PowerUpSelect");
			screen.AddComponent<UtilsScene>();
			screen.AddComponent<FEPowerUpScreen>();
		}
		FESendMessageOnRelease button = Child<FESendMessageOnRelease>(screen, message);
		button.message = message;
		button.receiver = screen;
		return button.gameObject;
	}

	// The results screen (ScoreHUD2) with the variables its state machines read and its
	// re-challenge dialog, and the series screen with its completed pop-up.
	public static FEResultsScreen ResultsScreen()
	{
		GameObject go = new GameObject("ScoreHUD2");
		go.AddComponent<FEScreenTransition>();
		FEResultsScreen r = go.AddComponent<FEResultsScreen>();
		r.screenFSM = go.AddComponent<PlayMakerFSM>();
		foreach (string f in new[] { "scoreLandingTar", "scoreCurrentTar", "scoreTarget", "scoreCoinsTar", "bonusCoinsTar" })
			r.screenFSM.FsmVariables.Add(new FsmFloat(f));
		foreach (string b in new[] { "newPersonalBest", "showStars", "showMultiplier", "scoreValid", "backToScreen", "showScoreHUD", "scoreFinishedAddingElements" })
			r.screenFSM.FsmVariables.Add(new FsmBool(b));
		r.starsFsm = new GameObject("Stars").AddComponent<PlayMakerFSM>();
		foreach (string f in new[] { "score1Star", "score2Star", "score3Star" })
			r.starsFsm.FsmVariables.Add(new FsmFloat(f));
		r.challengeButton = new GameObject("Challenge");
		Fill(r, "challenges", "tv");
		r.rechallengeDialog = Child<FERechallengeDialog>(go, "Rechallenge");
		Fill(r.rechallengeDialog, "message", "fbButtons", "gcButtons");
		r.rechallengeDialog.avatars = new[] { Child<TDQStretch>(go, "Avatar1"), Child<TDQStretch>(go, "Avatar2") };
		GameObject series = new GameObject("SeriesScreen");
		series.AddComponent<FESeriesScreen>().tourCompleted = Child<FETourCompleted>(series, "TourCompleted");
		return UtilsMonoSceneSingleton<FEResultsScreen>.Instance;
	}
}

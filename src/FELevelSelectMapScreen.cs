/*
 * Builds the map's group markers and drives the level-select map. It creates a group from
 * mapGroupPrefab for each route point whose series and area have a level 1 but no group yet, then
 * fits the scroll map bounds around every group. OnEnter restores the highlight saved in the
 * MapSeries, MapArea and MapZoom prefs, plays pending unlocks, and may auto-click a level queued
 * by the static SetUpAutoClickLevel. StartLevel keeps the requested level in the starting* fields,
 * so shop, tutorial and advice callbacks can retry it through ContinueToLevel or
 * CheckCanStartLevelAgain. Unlock animations hook static completion events, and each handler
 * unhooks itself when it fires.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FELevelSelectMapScreen : UtilsMonoSceneSingleton<FELevelSelectMapScreen>
{
	FEScreenTransition transition;

	public FEMapStadiumFriends stadiumFriends;
	
	public GameObject mapGroupPrefab;

	public FEScrollMap scrollMap;

	public RageSpline mainRoute;
	public RageSpline[] subRoutes;
	
	[System.Serializable]
	public class MapPoint
	{
		public int seriesNum;
		public TFLevelManager.AreaType areaType;
	}
	public MapPoint[] mapPoints;
	
	List<FEMapGroup> allMapGroups = new List<FEMapGroup>();

	public FEBadge shopBadge;

	public GameObject encoreVisible;
	public GameObject dailyVisible;
	public CCText dailyCoins;
	public CCText dailyDay;

	public FEMapShopButton shopButton;

	FEMapGroup currentGroup;
	
	public delegate void ShowLevelGroupUnlockingCallback(object userData);
	ShowLevelGroupUnlockingCallback showLevelGroupUnlockingCallback = null;
	object showLevelGroupUnlockingCallbackUserData = null;

	
	/// <summary>
	/// Set by SetUpAutoClickLevel. When it is non-null, WaitThenAutoClick taps this group; when it
	/// is null, the level itself is clicked inside FELevelGroup. Being static, it outlives the
	/// screen's entry and exit.
	/// </summary>
	static FEMapGroup autoClickGroup;
	
	// This needs to have a valid level
	static TFLevelDefinition autoClickLevel = null;
	static bool autoClickDailyChallenge = false;
	
	/// <summary>
	/// The stunt the current level still needs, from CheckStuntsUnlocked; null when nothing is
	/// missing.
	/// </summary>
	TFStunts.StuntDef needToUnlock;
	
	/// <summary>
	/// The level last asked for. Shop, advice and stunt-school callbacks restart this level rather
	/// than receiving it as arguments.
	/// </summary>
	int startingSeries;
	TFLevelManager.AreaType startingArea;
	int startingLevel;
	bool startingWholeSeries;
	
	/// <summary>
	/// Non-null while a start condition is unmet; CanStartLevel returns null once every condition
	/// passes.
	/// </summary>
	FEShop.OpenShopData openShopData = null;
	
	/// <summary>
	/// One-shot flag. ContinueToLevelFromStuntSchool sets it and StartLevel clears it on entry, so
	/// it affects a single call only.
	/// </summary>
	bool jumpFromMainMenu = false;

	/// <summary>
	/// Set only when the learn-rotation question is shown.
	/// </summary>
	static bool shownRotation;

	/// <summary>
	/// The component starts disabled, so Update and LateUpdate stay idle until LevelGroupLoaded has
	/// built the groups; enabled then also marks them as built.
	/// </summary>
	public override void Init()
	{
		base.enabled = false;

		UtilsScene.CallWhenLoaded("AllLoaded", LevelGroupLoaded);

		transition = GetComponent<FEScreenTransition>();
	}
	/// <summary>
	/// Reached from both the AllLoaded callback and OnEnter; the enabled check makes the build run
	/// only once.
	/// </summary>
	void LevelGroupLoaded(object userData)
	{
		if(enabled)
			return;
		
		UtilsMonoSceneSingleton<FELevelGroup>.Instance.mapCamera = scrollMap.GetComponent<Camera>();
		UtilsMonoSceneSingleton<FELevelGroup>.Instance.scrollMap = scrollMap;
		
		// Count the number of levels in the route
		int routeLength = mainRoute.GetPointCount();
		
		// FindObjectsOfTypeAll also returns inactive objects, so the walk up the parents keeps
		// only groups under this screen's transform.
		foreach (FEMapGroup mapGroup in Resources.FindObjectsOfTypeAll(typeof(FEMapGroup)))
		{
			Transform parent = mapGroup.transform;
			while(parent != null && parent != transform)
				parent = parent.parent;
			if(parent == transform)
				allMapGroups.Add(mapGroup);
		}
		
		// Bounds start inverted so the first Min/Max takes that group's position. If there are no
		// groups, they stay inverted.
		scrollMap.minX = float.MaxValue;
		scrollMap.minY = float.MaxValue;
		scrollMap.maxX = float.MinValue;
		scrollMap.maxY = float.MinValue;
		
		// Capped by both the route's point count and mapPoints, so any extra entries in either are
		// ignored.
		for(int point = 0; point < routeLength && point < mapPoints.Length; ++point)
		{
			FEMapGroup group = FindMapGroup(mapPoints[point].seriesNum, mapPoints[point].areaType);
			
			// A group is made only when none matches and the series/area has a level 1. Groups
			// already in the scene keep their own positions.
			if(group == null && UtilsMonoSceneSingleton<TFLevelManager>.Instance.GetLevel(mapPoints[point].seriesNum, mapPoints[point].areaType, 1) != null)
			{
				GameObject newGroup = Instantiate(mapGroupPrefab) as GameObject;
				
				// Route points are used in reverse order. With 10 route points, map point 0 sits
				// on route point 9 and map point 9 on route point 0.
				Vector3 pos = mainRoute.GetPositionWorldSpace(routeLength - point - 1);
				pos.z = mapGroupPrefab.transform.position.z;
				
				newGroup.name = "Group" + point;
				newGroup.transform.parent = transform;
				newGroup.transform.position = pos;
			
				group = newGroup.GetComponent<FEMapGroup>();
				
				group.series = mapPoints[point].seriesNum;
				group.area = mapPoints[point].areaType;
				
				allMapGroups.Add(group);
			}
		}
		
		// Bounds cover every group, whether found in the scene or just created.
		foreach(FEMapGroup mapGroup in allMapGroups)
		{
			scrollMap.minX = Mathf.Min(mapGroup.transform.position.x, scrollMap.minX);
			scrollMap.minY = Mathf.Min(mapGroup.transform.position.y, scrollMap.minY);
			
			scrollMap.maxX = Mathf.Max(mapGroup.transform.position.x, scrollMap.maxX);
			scrollMap.maxY = Mathf.Max(mapGroup.transform.position.y, scrollMap.maxY);
		}
		
		enabled = true;
	}
	
	/// <summary>
	/// Linear search that returns the first match. It skips destroyed entries via Unity's bool
	/// conversion and returns null when nothing matches.
	/// </summary>
	FEMapGroup FindMapGroup(int series, TFLevelManager.AreaType area)
	{
		foreach(FEMapGroup mapGroup in allMapGroups)
		{
			if(mapGroup && mapGroup.series == series && (int)mapGroup.area == (int)area)
				return mapGroup;
		}
		
		return null;
	}
	
	/// <summary>
	/// In a non-freestyle area whose level 1 is unlocked, the group is cleared, MapZoom is saved as
	/// 1, and the level is clicked inside the zoomed group. Otherwise, the group itself is tapped
	/// with zoom off. MapSeries and MapArea are saved so that RecallHighlight in OnEnter centres on
	/// this group.
	/// </summary>
	public static void SetUpAutoClickLevel(TFLevelDefinition level, bool isDailyChallenge)
	{
		bool isUnLocked = false;
		autoClickGroup = UtilsMonoSceneSingleton<FELevelSelectMapScreen>.Instance.FindMapGroup(level.LevelSeries, level.LevelArea);
		
		if(level.LevelArea != TFLevelManager.AreaType.freestyle)
		{
			TFLevelDefinition firstLevel = UtilsMonoSceneSingleton<TFLevelManager>.Instance.GetLevel(level.LevelSeries, level.LevelArea, 1);
			
			isUnLocked = firstLevel.GetUnlocked();
			
			if (isUnLocked)
				autoClickGroup = null;
		}
		
		TDPlayerPrefs.SetInt("MapZoom", isUnLocked ? 1 : 0);
		
		TDPlayerPrefs.SetInt("MapSeries", level.LevelSeries);
		TDPlayerPrefs.SetInt("MapArea", (int)level.LevelArea);
		
		autoClickLevel = level;
		autoClickDailyChallenge = isDailyChallenge;
		
		// Leave any half done screens and enter the root screen
		UtilsMonoSingleton<UtilsHistory>.Instance.ResetAndTransitionTo("MainMenu/LevelSelectMap");
	}
	
	/// <summary>
	/// Zooms out, then sends the group for series 5, arena, the same OnPress/OnRelease pair a tap
	/// would.
	/// </summary>
	public static void GoToStadium()
	{
		UtilsMonoSceneSingleton<FELevelSelectMapScreen>.Instance.scrollMap.ZoomOut();
		FEMapGroup stadiumMapGroup = UtilsMonoSceneSingleton<FELevelSelectMapScreen>.Instance.FindMapGroup(5, TFLevelManager.AreaType.arena);
		UIUser user = FindObjectOfType(typeof(UIUser)) as UIUser;
		stadiumMapGroup.gameObject.SendMessage("OnPress", user);
		stadiumMapGroup.gameObject.SendMessage("OnRelease", user);
	}
	
	/// <summary>
	/// With nothing saved, it falls back to series 1, area value 5, zoomed out.
	/// </summary>
	public void RecallHighlight(bool instant)
	{
		FEMapGroup mapGroup = FindMapGroup(TDPlayerPrefs.GetInt("MapSeries", 1), (TFLevelManager.AreaType)TDPlayerPrefs.GetInt("MapArea", 5));
		
		Highlight(mapGroup, instant, TDPlayerPrefs.GetInt("MapZoom", 0) == 0 ? false : true);
	}
	
	public void Highlight(FEMapGroup mapGroup)
	{
		Highlight(mapGroup, false, true);
	}
	
	/// <summary>
	/// Moves the shared FELevelGroup under this screen and saves the selection to prefs. It then
	/// slides the scroll map to the group's centre, measured relative to the screen and keeping the
	/// map's own z, over 0.5 s with QuadInOut easing, or jumps there when instant.
	/// </summary>
	public void Highlight(FEMapGroup mapGroup, bool instant, bool zoomIn)
	{
		UtilsMonoSceneSingleton<FELevelGroup>.Instance.transform.parent = transform;

		currentGroup = mapGroup;

		TDPlayerPrefs.SetInt("MapSeries", currentGroup.series);
		TDPlayerPrefs.SetInt("MapArea", (int)currentGroup.area);
		TDPlayerPrefs.SetInt("MapZoom", zoomIn ? 1 : 0);

		Vector3 pos = mapGroup.GetCenter();
		pos -= transform.position;
		pos.z = scrollMap.transform.localPosition.z;
		
		if(!instant)
			Go.to(scrollMap, 0.5f, new GoTweenConfig().vector3Prop("Position", pos).setEaseType(GoEaseType.QuadInOut));
		else
			scrollMap.Position = pos;
		
		UtilsMonoSceneSingleton<FELevelGroup>.Instance.Show(currentGroup, true);

		if (zoomIn)
		{
			scrollMap.ZoomIn(instant);
		}
		else
		{
			scrollMap.ZoomOut(instant);
		}
	}

	/// <summary>
	/// Clears the selection, which Update then keeps pushing to FELevelGroup as null.
	/// </summary>
	public void UnHighlight()
	{
		currentGroup = null;

		UtilsMonoSceneSingleton<FELevelGroup>.Instance.Show(null);
	}

	/// <summary>
	/// Reapplies the selection each frame. It runs only once LevelGroupLoaded has enabled the
	/// component.
	/// </summary>
	public void Update()
	{
		UtilsMonoSceneSingleton<FELevelGroup>.Instance.Show(currentGroup);
		shopButton.UpdateState(currentGroup);
	}
	
	public void OnScreenTransitionEnterComplete()
	{
		UtilsMonoSceneSingleton<FECommonBackground>.Instance.stripesVisible = false;
	}
	
	/// <summary>
	/// Shows the stripes again, which OnScreenTransitionEnterComplete hid, and resets their offset.
	/// </summary>
	public void OnBeginLeave()
	{
		UtilsMonoSceneSingleton<FECommonBackground>.Instance.stripesVisible = true;
		UtilsMonoSceneSingleton<FECommonBackground>.Instance.StripesOffset = 0;
	}
	
	/// <summary>
	/// Also detaches the shared FELevelGroup that Highlight attached to this screen.
	/// </summary>
	public void OnLeaveCompleted()
	{
		UtilsMonoSceneSingleton<FELevelGroup>.Instance.transform.parent = null;

		UtilsMonoSceneSingleton<FECommonBackground>.Instance.stripesVisible = true;
		UtilsMonoSceneSingleton<FECommonBackground>.Instance.StripesOffset = 0;
	}
	
	/// <summary>
	/// While the first child is active, the stripe offset follows the screen's slide. With Width
	/// 100, x = -30 gives 70, x = 40 gives -60, and x = 0 gives -100.
	/// </summary>
	public void LateUpdate()
	{
		if(!transform.GetChild(0).gameObject.active)
			return;
		
		float cornerWidth = transition.Width;
		if(transform.position.x < 0)
			cornerWidth += transform.position.x;
		else
			cornerWidth = transform.position.x - cornerWidth;
		
		UtilsMonoSceneSingleton<FECommonBackground>.Instance.StripesOffset = cornerWidth;
	}

	/// <summary>
	/// When the scene was opened directly rather than through UtilsLoadScene, it waits for the
	/// background and level data scenes before navigating to this screen.
	/// </summary>
	void Start()
	{
		if(!UtilsLoadScene.LoadedByUtilsLoadScene(this.name))
		{
			// Make sure other scenes are loaded
			UtilsScene.CallWhenLoaded(new string[] { "CommonBackground", "LevelDefinitions" }, EnterScreenFromEditor, null);
		}
	}
	
	void EnterScreenFromEditor(object userData)
	{
		UtilsMonoSingleton<UtilsHistory>.Instance.GoTo("LevelSelectMap");
	}
	
	/// <summary>
	/// Removes the handler OnEnter added, so repeated entries do not stack subscriptions.
	/// </summary>
	void OnLeave()
	{
		DLeaderboard leaderboard = DLeaderboard.GetLeaderboard("leaderboard0");
		leaderboard.scoresUpdatedEvent -= stadiumFriends.Setup;		
	}
	/// <summary>
	/// Order matters here. LevelGroupLoaded must fill allMapGroups before RecallHighlight searches
	/// it, and ShowUnlocks must run before the auto-click decision because pending unlocks cancel
	/// autoClickLevel.
	/// </summary>
	void OnEnter()
	{
		TFPlayerChallengeMgr.IncTimesBackToMap();
		FEMapGroup.cameraTransform = scrollMap.transform;

		LevelGroupLoaded(null);
		
		RecallHighlight(true);

		UtilsMonoSceneSingleton<TFSoundMgr>.Instance.SetCamera(UtilsMonoSceneSingleton<FELevelGroup>.Instance.mapCamera);

		UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayMusic("MainTheme", false);
		
		UtilsMonoSceneSingleton<FEInfoBar>.Instance.Visible = true;
		
		UpdateState();

		if (shopBadge)
			shopBadge.Number = FEShop.GetNumForBadge();
		
		FECommonBackground.Show();
		
		foreach(FEMapGroup mapGroup in allMapGroups)
		{
			if(mapGroup != null)
				mapGroup.UpdateStatus(false);
		}
		
		// Consistency check for a zoomed multi-level group: it logs only the first newly unlocked
		// level it finds.
		if(scrollMap.CurrentZoomInState && currentGroup != null && !currentGroup.singleLevel && !currentGroup.wholeSeries)
		{
			int numLevels = UtilsMonoSceneSingleton<TFLevelManager>.Instance.GetNumLevels(currentGroup.series, currentGroup.area);
			for(int level = 1; level <= numLevels; ++level)
			{
				if(UtilsMonoSceneSingleton<TFLevelManager>.Instance.IsLevelNewlyUnLocked(currentGroup.series, currentGroup.area, level))
				{
					Debug.LogError("Nothing should be in the newly unlocked state at this point BUG! - Unlocking S" + currentGroup.series + " G" + currentGroup.area + " L" + level);
					break;
				}
			}
		}
		
		bool hasPendingUnlocks = false;
		hasPendingUnlocks = ShowUnlocks();
		
		DLeaderboard leaderboard = DLeaderboard.GetLeaderboard("leaderboard0");
		leaderboard.scoresUpdatedEvent += stadiumFriends.Setup;
		stadiumFriends.Setup(leaderboard);
		
		bool dailyChallengeAvailable = UtilsMonoSingleton<TFPlayerChallengeMgr>.Instance.IsDailyChallangeAvaiable();
		dailyVisible.SetActive(dailyChallengeAvailable);
		encoreVisible.SetActive(!dailyChallengeAvailable);

		dailyCoins.Text = FEDailyChallenge.GetReward().ToString();
		dailyDay.Text = FEDailyChallenge.GetDay();		
		
		// A queued auto-click wins. Otherwise, only when no unlocks are pending and the last
		// history move was forward, the stadium is offered first and the purchase prompt is the
		// fallback.
		if(autoClickLevel)
			StartCoroutine(WaitThenAutoClick());
		else if(!hasPendingUnlocks && UtilsMonoSingleton<UtilsHistory>.Instance.LastMoveDirection > 0)
		{
			if(!UtilsMonoSingleton<TFPlayerChallengeMgr>.Instance.ConsiderTakingUserToStadium())
				FEShop.ConsiderPurchasePrompt();
		}
		
		UtilsMonoSingleton<Advertising>.Instance.CheckForCurrency();
	}
	
	/// <summary>
	/// Unhooks itself from the static event and re-enables UI updates.
	/// </summary>
	void UnlockCompleted(FEMapGroup unlocked)
	{
		FEMapGroup.UnlockAnimCompleteCallBacks -= UnlockCompleted;
		Debug.Log("Remove UnlockLevelCompleted");
		UtilsMonoSceneSingleton<UIUpdate>.Instance.Enable();
	}
	
	/// <summary>
	/// Blocks UI input for 0.5 s before clicking. Clearing autoClickLevel at the end makes the
	/// auto-click happen once.
	/// </summary>
	IEnumerator WaitThenAutoClick()
	{
		UtilsMonoSceneSingleton<UIUpdate>.Instance.Disable();
		yield return new WaitForSeconds(0.5f);
		
		UtilsMonoSceneSingleton<UIUpdate>.Instance.Enable();
		
		if(autoClickGroup)
		{
			UIUser user = FindObjectOfType(typeof(UIUser)) as UIUser;
			autoClickGroup.gameObject.SendMessage("OnPress", user);
			autoClickGroup.gameObject.SendMessage("OnRelease", user);
			autoClickGroup = null;
		}
		else
		{
			UtilsMonoSceneSingleton<FELevelGroup>.Instance.AutoClick(autoClickLevel, autoClickDailyChallenge);
		}
		
		autoClickLevel = null;
	}

	void ScoresUpdated(DLeaderboard leaderboard)
	{
		UpdateState();
	}
	
	void UpdateState()
	{		
	}
	
	/// <summary>
	/// Returns true when unlocks are pending, which also cancels any auto-click, or else whatever
	/// UnlockingFinished reports.
	/// </summary>
	bool ShowUnlocks()
	{
		UtilsMonoSceneSingleton<TFLevelManager>.Instance.CheckUnlocks();

		bool hasPendingUnlocks = false;
		if(UtilsMonoSceneSingleton<TFLevelManager>.Instance.AreUnlocksPending())
		{
			hasPendingUnlocks = true;
			autoClickLevel = null;
			UtilsMonoSceneSingleton<TFLevelManager>.Instance.ShowUnlock();
		}
		else
		{
			hasPendingUnlocks = UtilsMonoSceneSingleton<TFLevelManager>.Instance.UnlockingFinished();
		}
		
		return hasPendingUnlocks;
	}

	/// <summary>
	/// A level-1 unlock animates the map group while zoomed out. Any other level number zooms in
	/// and waits for the level icon animation instead. The stored callback is called once, by
	/// whichever completion handler fires.
	/// </summary>
	public void ShowLevelGroupUnlocking(TFLevelDefinition level, ShowLevelGroupUnlockingCallback callback, object userData)
	{
		showLevelGroupUnlockingCallback = callback;
		showLevelGroupUnlockingCallbackUserData = userData;
		UtilsMonoSceneSingleton<UIUpdate>.Instance.Disable();
		
		FEMapGroup mapGroup = FindMapGroup(level.LevelSeries, level.LevelArea);
		
		bool noSeries = false;
		
		// Only need to zoom if we're unlocking level 2 or 3
		if(level.LevelNumber != 1)
		{
			if(mapGroup.wholeSeries || mapGroup.singleLevel)
			{
				// In this case noSeries stays false, so the group-animation path is taken.
				Debug.LogError("Bug! Should not be able to unlock anything other than level 1 of this group");			
			}
			else
			{
				noSeries = true;
			}
		}
			
		Highlight(mapGroup, false, noSeries);
		
		Debug.Log("Add ShowLevelGroupUnlockingCompleted");
		
		// The handler is hooked before mapGroup.UpdateStatus(true), so completion from that call
		// is not missed.
		if(noSeries)
		{
			FELevelIcon.UnlockAnimCompleteCallBacks += ShowLevelIconUnlockingCompleted;
			UtilsMonoSceneSingleton<FELevelGroup>.Instance.Show(UtilsMonoSceneSingleton<FELevelGroup>.Instance.currentGroup, true);
		}
		else
		{
			FEMapGroup.UnlockAnimCompleteCallBacks += ShowLevelGroupUnlockingCompleted;
		}
		
		mapGroup.UpdateStatus(true);
	}
	
	/// <summary>
	/// The stored callback and data are cleared before the call, so a callback that starts another
	/// unlock keeps its new values.
	/// </summary>
	void ShowLevelIconUnlockingCompleted(FELevelIcon unlocked)
	{
		FELevelIcon.UnlockAnimCompleteCallBacks -= ShowLevelIconUnlockingCompleted;
		Debug.Log("Remove ShowLevelGroupUnlockingCompleted");
		UtilsMonoSceneSingleton<UIUpdate>.Instance.Enable();
		
		ShowLevelGroupUnlockingCallback callback = showLevelGroupUnlockingCallback;
		showLevelGroupUnlockingCallback = null;
		object userData = showLevelGroupUnlockingCallbackUserData;
		showLevelGroupUnlockingCallbackUserData = null;
		callback(userData);
	}
	
	/// <summary>
	/// Same as the level-icon handler, but for the map-group animation.
	/// </summary>
	void ShowLevelGroupUnlockingCompleted(FEMapGroup unlocked)
	{
		FEMapGroup.UnlockAnimCompleteCallBacks -= ShowLevelGroupUnlockingCompleted;
		Debug.Log("Remove ShowLevelGroupUnlockingCompleted");
		UtilsMonoSceneSingleton<UIUpdate>.Instance.Enable();
		
		ShowLevelGroupUnlockingCallback callback = showLevelGroupUnlockingCallback;
		showLevelGroupUnlockingCallback = null;
		object userData = showLevelGroupUnlockingCallbackUserData;
		showLevelGroupUnlockingCallbackUserData = null;
		callback(userData);
	}

	/// <summary>
	/// Fixed start: series 1, group7, level 1 on bike ID 6. It marks the level in progress without
	/// StartLevel's checks.
	/// </summary>
	public void StartFirstLevel0()
	{
		// Street Hop 1
		TFStuntTutorial.didEnterStuntSchoolFromClickingOnLevel = false;
		startingSeries = 1;
		startingArea = TFLevelManager.AreaType.group7;
		startingLevel = 1;
		startingWholeSeries = false;
		needToUnlock = null;
		
		UtilsMonoSceneSingleton<TFBikeManager>.Instance.CurrentBike = UtilsMonoSceneSingleton<TFBikeManager>.Instance.GetBikeByID(6);
		
		// Set the current level
		UtilsMonoSceneSingleton<TFLevelManager>.Instance.SetCurrentLevel(startingSeries, startingArea, startingLevel);
		TFLevelManager.SetLevelInProgress(startingSeries, startingArea, startingLevel);
	}
	/// <summary>
	/// With no bike or bike ID 6, the player is asked to buy one and the shop returns to
	/// ContinueToLevel. Otherwise, the level's conditions are checked: a failure leaves
	/// CheckCanStartLevelAgain as the shop's return path, and a pass starts a whole series, a
	/// stadium overlay or a single level.
	/// </summary>
	public void StartLevel(UIUser user, int series, TFLevelManager.AreaType area, int level, bool wholeSeries)
	{
		bool jumpStraightToP = jumpFromMainMenu;
		jumpFromMainMenu = false;
		
		TFStuntTutorial.didEnterStuntSchoolFromClickingOnLevel = false;
		
		startingSeries = series;
		startingArea = area;
		startingLevel = level;
		startingWholeSeries = wholeSeries;
		needToUnlock = null;
		
		// What if we don't have a bike?
		if(UtilsMonoSceneSingleton<TFBikeManager>.Instance.CurrentBike == null || UtilsMonoSceneSingleton<TFBikeManager>.Instance.CurrentBike.id == 6)
		{
			openShopData = new FEShop.OpenShopData();
			openShopData.root = FEShop.ShopAreas.Bikes;
			openShopData.user = user;
			openShopData.needed = FEShop.GetTierBikes(1);
			// The "or this" option is enabled only when more than one tier-1 bike exists.
			openShopData.orThisEnabled = openShopData.needed.Count > 1;
			openShopData.neededCallback = ContinueToLevel;
			openShopData.neededUserData = user;
			openShopData.answer = 1;
			
			bool hadInitialCoins = TDPlayerPrefs.GetInt("HadInitialCoins", 0) != 0;
			
			// The first-time coin gift applies only below 900 coins. The flag is set in both
			// branches, so the gift is offered once.
			if(FEInfoBar.GetCoins() < 900 && !hadInitialCoins)
			{
				UtilsMonoSceneSingleton<FEQuestion>.Instance.Ask(Language.Get("NeedABike2"), Language.Get("ButtonThanks"), string.Empty, FEShop.GoToShop, openShopData, true, FEQuestion.Characters.Coach);
				
				TDPlayerPrefs.SetInt("HadInitialCoins", 1);
				UtilsMonoSceneSingleton<FEInfoBar>.Instance.Visible = true;
				FEInfoBar.SetInitialPetrol();
				FEInfoBar.SetInitialCoins2();
				FEInfoBar.SetInitialCoins();
			}
			else
			{
				UtilsMonoSceneSingleton<FEQuestion>.Instance.Ask(Language.Get("NeedABike3"), Language.Get("Ok"), string.Empty, FEShop.GoToShop, openShopData, true, FEQuestion.Characters.Coach);
				TDPlayerPrefs.SetInt("HadInitialCoins", 1);
			}

			return;
		}
		
		TDPlayerPrefs.SetInt("HadInitialCoins", 1);
		
		// Check our conditions
		TFLevelManager levelManager = UtilsMonoSceneSingleton<TFLevelManager>.Instance;
		
		// Set the current level
		levelManager.SetCurrentLevel(series, area, wholeSeries ? 1 : level);
		
		openShopData = TFLevelConditionBase.CanStartLevel(user);
		
		if(openShopData == null)
		{
			if(wholeSeries)
			{
				levelManager.StartConsecutiveMode(series, area);
				UtilsMonoSingleton<UtilsHistory>.Instance.GoTo("LevelSelectHUD3", 0.0f, 1f);
			}
			else	// Single level
			{
				levelManager.QuitConsecutiveMode();
				
				// Is it a stadium figure?
				TFLevelConfigurable stadiumFigure = levelManager.CurrentLevel.GetComponent<TFLevelConfigurable>();
				
				if(stadiumFigure != null)
				{
					UtilsMonoSingleton<UtilsHistory>.Instance.GoTo("LevelMapStadiumOverlay", 0.0f, 1f);
				}
				else
				{
					needToUnlock = UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentLevel.CheckStuntsUnlocked();
					
					if(needToUnlock != null)
					{
						// Ok, time to unlock this
						// And ask to go to the shop
						openShopData = new FEShop.OpenShopData();
						openShopData.root = FEShop.ShopAreas.Stunts;
						openShopData.user = user;
						openShopData.needed = new List<ShopItem>();
						openShopData.needed.Add(FEShop.GetStunt(needToUnlock));
						// Only the stage-1 superman stunt gets the affordability check when the
						// shop opens.
						if(needToUnlock.stunt == TFStunts.Stunts.superman && !needToUnlock.Stage2)
						{
							openShopData.callOnOpen = TestIfWeCanAffordSuperman;
						}
						openShopData.stunt = needToUnlock;
						
						string question = string.Format(Language.Get("UnlockStuntRequired"), SpecialChars.MakeRed(TFStunts.GetStuntString(needToUnlock)));
						
						// Set the current level
						UtilsMonoSceneSingleton<TFLevelManager>.Instance.SetCurrentLevel(series, area, level);
						TFStuntTutorial.continueLevel = level;
						TFStuntTutorial.continueArea = area;
						TFStuntTutorial.continueSeries = series;
						TFStuntTutorial.continueUser = user;
						
						UtilsMonoSceneSingleton<FEQuestion>.Instance.Ask(question, Language.Get("Cancel"), Language.Get("Ok"), FEShop.GoToShop, openShopData, true, FEQuestion.Characters.Coach);
					}
					else
					{
						bool playTheLevel = true;
						
						// Is this level 1 of level 1, first time here ever?
						if(series == 1 && area == TFLevelManager.AreaType.group1 && level == 1 && ServerStats.GetInt("LearnRotationInStuntSchool", 1) == 1 &&
							levelManager.CurrentLevel.GetNumAttempts() == 0 && TDPlayerPrefs.GetInt("LearntRotation", 0) == 0)
						{
							shownRotation = true;

							// Ask them if they want to learn to rotate
							TFStuntTutorial.continueLevel = level;
							TFStuntTutorial.continueArea = area;
							TFStuntTutorial.continueSeries = series;
							TFStuntTutorial.continueUser = user;
							
							TDPlayerPrefs.SetInt("LearntRotation", 1);
							UtilsMonoSceneSingleton<TFLevelManager>.Instance.SetCurrentLevel(series, area, level);
							playTheLevel = false;
							UtilsMonoSceneSingleton<FEQuestion>.Instance.Ask(Language.Get("LearnRotation"), Language.Get("Ok"),string.Empty,LearnRotation,null, true, FEQuestion.Characters.Coach);
						}
						
						FEAdviceDlg.RequiredHelp required = UtilsMonoSingleton<FEAdviceDlg>.Instance.DoesPlayerNeedHelpDlg(UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentLevel);
						
						if(required != null)
						{
							UtilsMonoSingleton<FEAdviceDlg>.Instance.ShowHelpDlg(required, OnAnswerMechanic, user);
						}
						else if(playTheLevel)
						{
							// Set the current level
							TFLevelManager.SetLevelInProgress(series, area, level);
                            
							// Resetting history to the full path keeps the map beneath the
							// power-up screen.
							if(jumpStraightToP)
							{
								UtilsMonoSingleton<UtilsHistory>.Instance.ResetAndTransitionTo("MainMenu/LevelSelectMap/PowerUpSelect");
							}
							else
							{
								UtilsMonoSingleton<UtilsHistory>.Instance.GoTo("PowerUpSelect", 0.0f, 0.5f);
							}
						}
					}
				}
			}
		}
		else
		{
			// The shop returns here, retrying the conditions with the same data.
			openShopData.neededCallback = CheckCanStartLevelAgain;
		}
	}
	
	/// <summary>
	/// Ignores the answer. It leaves the level, selects series 1, challenges, level 11, and loads
	/// stunt school.
	/// </summary>
	void LearnRotation(int answer, object userData)
	{
		UtilsMonoSceneSingleton<TFGameMgr>.Instance.LeaveLevel();
		UtilsMonoSceneSingleton<TFLevelManager>.Instance.SetCurrentLevel(1, TFLevelManager.AreaType.challenges, 11);
		
		UtilsMonoSceneSingleton<FELoadingScreen>.Instance.loader = FELoadingScreen.Loaders.StuntSchool;
		UtilsMonoSceneSingleton<FEInfoBar>.Instance.allowPress = false;
		UtilsMonoSingleton<UtilsHistory>.Instance.GoTo("Loading", 0.0f, 0.5f);
		
		TFStuntTutorial.didEnterStuntSchoolFromClickingOnLevel = true;
	}
	
	
	/// <summary>
	/// Always returns false, after passing the item's cost to CanWeAfford.
	/// </summary>
	bool CantAffordSuperman(ShopItem item)
	{
		UtilsMonoSceneSingleton<FEInfoBar>.Instance.CanWeAfford(item.CurrentCost,"Su");
		return false;
	}
	
	/// <summary>
	/// Offered once while SupermanOffer is 0 and coins are under 500. It shows the shortfall to
	/// 550, so 300 coins shows 250.
	/// </summary>
	void TestIfWeCanAffordSuperman()
	{
		if(TDPlayerPrefs.GetInt("SupermanOffer", 0) == 0 && UtilsMonoSceneSingleton<FEInfoBar>.Instance.Coins < 500)
		{
			int diff = 550 - UtilsMonoSceneSingleton<FEInfoBar>.Instance.Coins;
			string line = string.Format(Language.Get("CantAffordSuperman"), SpecialChars.MakeYellow(SpecialChars.CoinDyslexic(false) + diff));
			
			UtilsMonoSceneSingleton<FEQuestion>.Instance.Ask(line, Language.Get("ButtonThanks"), string.Empty, SupermanOfferResponse, null, true, FEQuestion.Characters.Sponser);
		}
	}
	
	/// <summary>
	/// Awards the gap to 550 at answer time, whatever the answer; 300 coins earns 250.
	/// </summary>
	public void SupermanOfferResponse(int Answer, object userData)
	{
		TDPlayerPrefs.SetInt("SupermanOffer", 1);
		FEInfoBar.AwardCoins(550 - UtilsMonoSceneSingleton<FEInfoBar>.Instance.Coins);
	}
	
	/// <summary>
	/// Starts from the starting* fields set by the check; startingWholeSeries keeps its earlier
	/// value.
	/// </summary>
	public void ContinueToLevelFromStuntSchool(UIUser user, int series, TFLevelManager.AreaType area, int level)
	{
		if(CanContinueToLevelFromStuntSchool(user, series, area, level))
		{
			jumpFromMainMenu = true;
			StartLevel(user, startingSeries, startingArea, startingLevel, startingWholeSeries);
		}
	}
	
	/// <summary>
	/// True only when no shop need remains and no stunt is missing. openShopData is re-checked only
	/// if already set, and the current level is changed as a side effect.
	/// </summary>
	public bool CanContinueToLevelFromStuntSchool(UIUser user, int series, TFLevelManager.AreaType area, int level)
	{
		startingSeries = series;
		startingArea = area;
		startingLevel = level;
		
		if(openShopData != null)
		{
			openShopData = TFLevelConditionBase.CanStartLevel(user, openShopData);
		}
		
		if(openShopData != null)
		{
			return false;
		}
		
		UtilsMonoSceneSingleton<TFLevelManager>.Instance.SetCurrentLevel(series, area, level);
		needToUnlock = UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentLevel.CheckStuntsUnlocked();
		
		if(needToUnlock == null)
			return true;
		
		return false;
	}
	
	/// <summary>
	/// userData is expected to be the UIUser passed as neededUserData.
	/// </summary>
	public void CheckCanStartLevelAgain(object userData)
	{
		UIUser user = userData as UIUser;
		openShopData = TFLevelConditionBase.CanStartLevel(user, openShopData);
		if(openShopData != null)
		{
			FEShop.SetMoreNeeded();
		}
		else
		{
			ContinueToLevel(userData);
		}
	}
	
	public void ContinueToLevel(object userData)
	{
		UIUser user = userData as UIUser;
		
		// Attempt to start the level that was called from before
		StartLevel(user, startingSeries, startingArea, startingLevel, startingWholeSeries);
	}
	
	public void OnGotoShop(UIUser user)
	{
		openShopData = new FEShop.OpenShopData();
		openShopData.root = FEShop.ShopAreas.Home;
		openShopData.user = user;
		FEShop.GoToShop(openShopData);
	}
	
	/// <summary>
	/// Answer 2 opens the bike shop; any other answer starts the remembered level.
	/// </summary>
	void OnAnswerMechanic(int answer, object userdata)
	{
		if(answer == 2)
		{
			openShopData = new FEShop.OpenShopData();
			openShopData.root = FEShop.ShopAreas.Bikes;
			openShopData.user = userdata as UIUser;
			FEShop.GoToShop(answer, openShopData);
		}
		else
		{
			TFLevelManager.SetLevelInProgress(startingSeries, startingArea, startingLevel);
			UtilsMonoSingleton<UtilsHistory>.Instance.GoTo("PowerUpSelect", 0.0f, 0.5f);
		}
	}
	
	/// <summary>
	/// Back first undoes a zoom-in, and only leaves the screen when already zoomed out.
	/// </summary>
	void OnBack(UIUser user)
	{
		// If we are currently zoomed in, then zoom out, otherwise treat as back
		if(scrollMap.CurrentZoomInState)
		{
			scrollMap.ZoomOut();
		}
		else
		{
			UtilsMonoSingleton<UtilsHistory>.Instance.GoBack(0.0f, 0.5f);
		}
	}
}

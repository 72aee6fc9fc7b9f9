/*
 * Lets the player choose counts for three stadium obstacle parameters, or shows a daily or user
 * challenge with fixed counts, then builds the current level's obstacle layout and moves on to
 * power-up selection. OnEnter sets up the parameter buttons, restores the last chosen counts from
 * static packed bits, sets the texts, starts a score tween on the leaderboard view and subscribes
 * to score and challenge events, which OnLeave removes. OnPlay packs the chosen counts into the
 * static PackedSettings, so later entries restore them, and hands them to PlayLevel. PlayLevel
 * strips old challenge and placement components from the level, computes a jump arc from the jump
 * distance and adds ring or glass placement components along it.
 */
using UnityEngine;

public class FELevelStadium : MonoBehaviour {
	// System functions
	
	void OnEnter() 
	{
		// Editing stays allowed unless the server sends 0, because the default is 1.
		allowUserToEditDailyChallenge = ServerStats.GetInt ("AllowUserToEditDailyChallenge", 1) != 0;

		// PlayUserChallenge is static, so another screen can set it before this one is entered.
		isChallenge = UtilsMonoSingleton<TFPlayerChallengeMgr>.Instance.IsDailyChallangeAvaiable() 
			|| (PlayUserChallenge != null);
			
		foreach (FEStadiumParam stadiumObj in stadiumObjects) 
		{
			// Buttons are hidden only in challenge mode when the server forbids editing.
			stadiumObj.ShowIncDecButtons = !isChallenge || allowUserToEditDailyChallenge;
		}
		
		
		// Zero means nothing has been packed yet. This runs before the daily challenge values
		// below, so those values replace the restored counts.
		if (PackedSettings != 0) {
			UnPack(PackedSettings);
		}
		
		if (isChallenge)
		{
			if (PlayUserChallenge != null) {
				title.Text = Language.Get("ChallengeTitle");
				description.Text = string.Format(Language.Get("BeatScoreOf"), PlayUserChallenge.GetChallenger().name, PlayUserChallenge.GetScore());
			} else {
				title.Text = Language.Get("TodaysShowTitle");
				int num;
				// Each entry becomes the count of the object at the same index. num is the target
				// score shown here and later passed to PlayLevel.
				int[] chal = UtilsMonoSingleton<TFPlayerChallengeMgr>.Instance.GetGeneratedChallange(out num);
				for (int i = 0; i < chal.Length; i++) {
					stadiumObjects[i].NumItems = chal[i];
				}
				description.Text = string.Format(Language.Get("DailyChallengeGoal"), num);
			}
		} else {	
			description.Text = Language.Get("CreateYourJump");
			title.Text = Language.Get("EncoreTitle");
		}		

		SuggestLoginToFaceBook();
		
		UtilsMonoSceneSingleton<FEInfoBar>.Instance.Visible = true;
		
		UtilsMonoSceneSingleton<TFSoundMgr>.Instance.SetCamera( UtilsPrefabSingleton.instances["GUI_Camera"].gameObject.GetComponent<Camera>());
		UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayMusic("MainTheme", false);		
		
		TFLevelDefinition stadiumLevelDef = UtilsMonoSceneSingleton<TFLevelManager>.Instance.GetLevel(5, TFLevelManager.AreaType.arena, 1);
		int stadiumLevelScore = stadiumLevelDef.GetScore();
		// A negative stored score is treated as 0.
		if(stadiumLevelScore < 0)
		{
			stadiumLevelScore = 0;
		}
		
		if (leaderboard) 
		{
			// The previous visit's score is read before it is overwritten, so the avatar starts
			// from the old value. The tween target is the highest of the local, server and
			// previous scores. Example: previous 1200, local 1500, server 1000 gives an avatar
			// score of 1200 and a tween to 1500.
			string prevScoreKey = stadiumLevelDef.GetLevelNameKey() + "PrevScore";
			int prevScore = TDPlayerPrefs.GetInt(prevScoreKey, 0);
			TDPlayerPrefs.SetInt(prevScoreKey, stadiumLevelScore);
			
			leaderboard.Setup(5, TFLevelManager.AreaType.arena, 0);
			leaderboard.AddAvatars();
	        leaderboard.setAvatarScoreWhenCurrentIsSetToMore = true;		
			leaderboard.getAvatarScoreFromLeaderboard = false;		
			leaderboard.ourAvatarScore = prevScore;
			int serverScore = leaderboard.leaderboard.GetOurScore();
			if(serverScore > stadiumLevelScore)
			{
				leaderboard.ourAvatarScore = serverScore;	
				stadiumLevelScore = (int)(leaderboard.ourAvatarScore);			
			}
			
			if(stadiumLevelScore < prevScore)
			{
				stadiumLevelScore = prevScore;						
			}
			
			TweenScoreTo(stadiumLevelScore);
			
			// Added on every entry and removed in OnLeave, so each OnEnter needs a matching
			// OnLeave to avoid double handlers.
			leaderboard.leaderboard.scoresUpdatedEvent += new DLeaderboard.ScoresUpdated(ScoresUpdated);
		}
		
		DChallengeBase.challengesChanged += UpdateNumChallenges;
		
		UpdateNumChallenges();
		
		// Object 0 is set up before the others, and the loop below skips it.
		if(stadiumObjects[0] != null)
		{
			stadiumObjects[0].SetupBtn();
		}
		for(int i = 0; i < 3; i++)
		{
			if(stadiumObjects[i] != null)
			{
				if (i != 0)
				{
					stadiumObjects[i].SetupBtn();
				}			
			}
		}
	}
	
	/// <summary>
	/// Answer 2 connects to Facebook and is logged as 1. Any other answer is logged as 0.
	/// </summary>
	void LoginToFaceBook(int answer, System.Object userData)
	{
		TFMetrics.LogEvent("FBAskStadium", false, "Answer", answer == 2 ? 1 : 0);
		if(answer == 2)
		{		
			UtilsMonoSingleton<SocialSystemManager>.Instance.ConnectToFaceBook(true, "Stadium", null, null, null);
		}
	}
	
	void SuggestLoginToFaceBook()
	{
		if(!UtilsMonoSingleton<SocialSystemManager>.Instance.IsFBLoggedIn())
		{
			// The flag is set as soon as the question is asked, so the prompt appears at most once
			// whatever the answer.
			if(TDPlayerPrefs.GetInt("StadiumAskedFBLogin", 0) == 0)
			{
				UtilsMonoSceneSingleton<FEQuestion>.Instance.Ask(Language.Get("Sponsor_FacebookLogin"), Language.Get("Cancel"), Language.Get("ButtonLogin"), LoginToFaceBook, null, true, FEQuestion.Characters.Sponser);			
				TDPlayerPrefs.SetInt("StadiumAskedFBLogin", 1);
			}			
		}
	}
	
	public void UpdateNumChallenges()
	{
		// The badge count comes from the leaderboard's badge value, not from the challenge list
		// itself.
		int numChallenges = leaderboard.leaderboard.GetBadgeValue();
		
		challengesBadge.Number = numChallenges;
	}
	
	void TweenScoreTo(float score)
	{
		
		destScore = score;
		// The duration is the score gap divided by 2000 and clamped to 0–6 seconds. Example: 1000
		// to 5000 takes 2 s, and a gap of 20000 is capped at 6 s.
		float duration = Mathf.Abs(score - leaderboard.OurCurrentScore);
		duration /= 2000.0f;
		duration = Mathf.Max(0, duration);
		duration = Mathf.Min(6, duration);
		destScore = score;
		// With no gap, the score is set directly and no tween or sound is started.
		if (duration == 0)
		{
			leaderboard.OurCurrentScore = score;
		}
		else 
		{
			tween = Go.to( leaderboard, duration, new GoTweenConfig().floatProp("OurCurrentScore", score, false).setEaseType(GoEaseType.QuadInOut));
			// The count sound runs for the same duration as the tween.
			UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayFEScoreLoop("ScoreCount", duration);
		}		
	}
	
	/// <summary>
	/// Server score updates only take effect while this screen is active. The avatar score is
	/// lowered to the server score, and the tween is restarted only when the server score is above
	/// the current target.
	/// </summary>
	void ScoresUpdated(DLeaderboard dlead)
	{
		if(gameObject.active && enabled)
		{
			int serverScore = leaderboard.leaderboard.GetOurScore();
			if(leaderboard.ourAvatarScore > serverScore)
			{
				leaderboard.ourAvatarScore = serverScore;
			}
			if(serverScore > destScore)
			{
				TweenScoreTo(serverScore);
			}
		}
	}
	
	public void OnLeave()
	{
		// The tween is destroyed so it stops writing to the leaderboard after the screen is left.
		if (tween != null)
		{
			tween.destroy();
			tween = null;
		}
		leaderboard.leaderboard.scoresUpdatedEvent -= ScoresUpdated;
		DChallengeBase.challengesChanged -= UpdateNumChallenges;
	}
	
	public void OnChallengeGC(UIUser user)
	{
		UtilsMonoSceneSingleton<TFSoundMgr>.Instance.ChangeScreen();
		DGameCenter.Challenge(leaderboard.leaderboard);
	}
	
	public void OnChallengeFB(UIUser user)
	{
		UtilsMonoSceneSingleton<TFSoundMgr>.Instance.ChangeScreen();
		UtilsMonoSceneSingleton<FESendChallengeScreen>.Instance.Open(leaderboard.leaderboard, FESendChallengeScreen.Modes.SendChallengeFB);
	}
	
	public void OnListChallenges(UIUser user)
	{
		UtilsMonoSceneSingleton<TFSoundMgr>.Instance.ChangeScreen();
		UtilsMonoSceneSingleton<FESendChallengeScreen>.Instance.Open(leaderboard.leaderboard, FESendChallengeScreen.Modes.ReceivedChallenge);
	}
	
	public void OnLeaderboard( UIUser user )
	{
		UtilsMonoSceneSingleton<TFSoundMgr>.Instance.ChangeScreen();
		UtilsMonoSceneSingleton<FESendChallengeScreen>.Instance.Open(leaderboard.leaderboard, FESendChallengeScreen.Modes.Leaderboard);
	}
	
	void PostTestScores(int start, int end, int numFriends, int offset)
	{		
	}
	
	public static void OnPlayDailyChallenge(UIUser user)
	{
		int obstacles;
		int[] obs = UtilsMonoSingleton<TFPlayerChallengeMgr>.Instance.GetGeneratedChallange(out obstacles);
		// Clearing the user challenge makes the stadium screen treat the play as the daily
		// challenge.
		PlayUserChallenge = null;
		UtilsMonoSingleton<UtilsHistory>.Instance.GoTo("LevelMapStadiumOverlay");		
	}
	
	// Accessors
	public static ulong PackedSettings {
		get {
			return packedSettings;
		}
		set {
			packedSettings = value;
		}
	}
	
	public static int NumBits {
		get {
			return numBits;
		}
	}
	
	/// <summary>
	/// Each object uses its own NumBits width, from the low bits upward in index order. Example:
	/// widths 3, 3 and 2 with packed 157 (binary 10011101) give counts 5, 3 and 2.
	/// </summary>
	void UnPack(ulong packed) {
		packedSettings = packed;
		numBits = 0;
		for (int i = 0; i < 3; i++) {
			int objectBits = stadiumObjects[i].NumBits;
			stadiumObjects[i].NumItems = (int) ((long)(packed >> numBits) & ((1 << objectBits) - 1));
			numBits += objectBits;			
		}
	}
		
	void OnPlay(UIUser user) {
		int[] obs;
		
		
		// A daily challenge that cannot be edited plays its generated counts and target directly.
		if (isChallenge && (PlayUserChallenge == null) && !allowUserToEditDailyChallenge) 
		{
			int num;
			obs = UtilsMonoSingleton<TFPlayerChallengeMgr>.Instance.GetGeneratedChallange(out num);
			UtilsMonoSceneSingleton<TFSoundMgr>.Instance.ChangeScreen();
			PlayLevel(user, obs, num);
		}
		else 
		{
			// Packing mirrors UnPack. Example: counts 5, 3 and 2 with widths 3, 3 and 2 give 5 |
			// 3<<3 | 2<<6 = 157.
			PackedSettings = 0;
			numBits = 0;
			obs = new int[3];
			for (int i = 0; i < 3; i++) {
				obs[i] = stadiumObjects[i].NumItems;
				PackedSettings |= (ulong)(obs[i] << numBits);
				numBits += stadiumObjects[i].NumBits;
			}		
			
			UtilsMonoSceneSingleton<TFSoundMgr>.Instance.ChangeScreen();
			int num = 0;
			// Only a daily challenge gets a target score. For a user challenge or a free jump, num
			// stays 0, so PlayLevel adds no daily challenge component.
			if (isChallenge && (PlayUserChallenge == null)) 
			{
				UtilsMonoSingleton<TFPlayerChallengeMgr>.Instance.GetGeneratedChallange(out num);
			}
			
			PlayLevel(user, obs, num);
		}
	}
	
	/// <summary>
	/// Works on the level manager's current level and ends by navigating to power-up selection.
	/// </summary>
	static void PlayLevel(UIUser user, int[] levelObstacles, int score = 0) {
		TFLevelDefinition level = UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentLevel;
		TFChallengeBase[] challenges = level.GetComponents<TFChallengeBase>();
		// Challenge components from earlier plays are removed, so only the one added below
		// applies.
		if(challenges.Length > 0)
		{
			for(int i = 0; i < challenges.Length; i++)
			{
				DestroyImmediate(challenges[i]);
			}
		}
		
		if (score != 0) 
		{
			TFDailyChallange chal = level.gameObject.AddComponent<TFDailyChallange>();
			chal.targetScore = score;
		}
		
		// Goals are updated after the challenge component is added, so they include it.
		level.UpdateLevelGoals();
		
		TFFillGapWithObjects	  fillStadium = level.GetComponent<TFFillGapWithObjects>();
		
		float[] points;
		// The count at index 0 sets the jump distance, and points receives candidate x positions
		// along the jump.
		level.jumpDistance = fillStadium.SizeNeededForNumObjects(levelObstacles[0], out points);		
		
		// Set positions of each object
		FEStadiumParam.Stats[] itemsToAdd = new FEStadiumParam.Stats[levelObstacles[(int) FEStadiumParam.Stats.PanesOfGlass] + levelObstacles[(int) FEStadiumParam.Stats.FireRings]];
			
		// First, calc angle from jumpDistance and offset.
		float startingAngle = 35.0f + Mathf.Cos(level.jumpDistance * Mathf.Deg2Rad) * 10.0f;
		// The launch angle is 35° plus 10 times the cosine of the distance read as degrees, so it
		// stays between 25° and 45°.
		startingAngle = Mathf.Deg2Rad * startingAngle;
			
		float dist = level.jumpDistance;
		
		// Calc velocity of jump.
		float gravity = Mathf.Abs(Physics.gravity.y);
		// This inverts the range formula R = v²·2·sinθ·cosθ / g. Example: θ = 45°, g = 9.81 and R
		// = 20 give v ≈ 14.0.
		float startingVelocity = Mathf.Sqrt((gravity * dist) / (2.0f * Mathf.Cos(startingAngle) * Mathf.Sin(startingAngle)));
		
		Vector2 velocity = new Vector2(startingVelocity * Mathf.Cos(startingAngle), startingVelocity * Mathf.Sin(startingAngle));
			
		// Iterate placing.
		for (int i = 0; i < itemsToAdd.Length; i++) {
			// Every slot starts as a fire ring, and glass panes then overwrite some slots.
			itemsToAdd[i] = FEStadiumParam.Stats.FireRings;
		}
			
		if (levelObstacles[(int) FEStadiumParam.Stats.PanesOfGlass] == 1) {
			// A single pane goes to the middle slot: (5−1)/2 = slot 2 of 5.
			itemsToAdd[(itemsToAdd.Length - 1) / 2] = FEStadiumParam.Stats.PanesOfGlass;
		}
		else if (levelObstacles[(int) FEStadiumParam.Stats.PanesOfGlass] > 1) {
			for (int i = 0; i < levelObstacles[(int) FEStadiumParam.Stats.PanesOfGlass]; i++) {
				// Panes are spread from the first slot to the last. Example: 2 panes in 5 slots go
				// to slots 0 and 4, giving G R R R G.
				float pos = (float) i / (levelObstacles[(int) FEStadiumParam.Stats.PanesOfGlass] - 1);
				int index = Mathf.RoundToInt(pos * (itemsToAdd.Length - 1));
				itemsToAdd[index] = FEStadiumParam.Stats.PanesOfGlass;
			}
		}

		
		// Add objects.
		
		// Destroy old items.
		TFStadiumLevelDefinition oldflsd = level.GetComponent<TFStadiumLevelDefinition>();	
		if (oldflsd != null) {
			// Destroy is deferred, so the old and new definitions briefly coexist in this frame.
			Destroy(oldflsd);
		}
		
		TFStadiumLevelDefinition flsd = level.gameObject.AddComponent(typeof(TFStadiumLevelDefinition)) as TFStadiumLevelDefinition;
		for(int i=0; i<3; i++)
		{
			flsd.SetNumObjects((FEStadiumParam.Stats)i, levelObstacles[i]);
		}
		
		TFPlaceRingObjectInJump[] rjs = level.GetComponents<TFPlaceRingObjectInJump>();
		TFPlaceRingObjectInJump selectedRingJump = null;
		if (rjs.Length > 0) {
			for (int i = 0; i < rjs.Length; i++) {
				// One template per type is kept and disabled: the last disabled component, or the
				// last component if none was disabled before it. Enabled ones are destroyed.
				// Example: enabled A, disabled B, enabled C keeps B.
				if (rjs[i].enabled && (i < rjs.Length - 1 || selectedRingJump != null)) {
					Destroy(rjs[i]);
				}
				else {
					selectedRingJump = rjs[i];
					selectedRingJump.enabled = false;
				}
			}
		}
		
		TFPlaceObjectInLevel[] ols = level.GetComponents<TFPlaceObjectInLevel>();
		TFPlaceObjectInLevel selectedObjectLevel = null;
		if (ols.Length > 0) {
			for (int i = 0; i < ols.Length; i++) {
				// The same template selection is applied to the glass pane placers.
				if (ols[i].enabled && (i < ols.Length - 1 || selectedObjectLevel != null)) {
					Destroy(ols[i]);
				}
				else {
					selectedObjectLevel = ols[i];
					selectedObjectLevel.enabled = false;
				}
			}
		}

		
		for (int i = 0; i < itemsToAdd.Length; i++) {
			float pointsIndex;
			// A single item takes the middle point using integer division, e.g. 11 points give
			// index 5.
			if (itemsToAdd.Length == 1) {
				pointsIndex = points.Length / 2;
			}
			else {
				// Items map evenly onto the points. Example: 3 items over 11 points use indices 0,
				// 5 and 10.
				pointsIndex = (float) i / (itemsToAdd.Length - 1);
				pointsIndex *= points.Length - 1;		
			}
			
			Vector3 off = new Vector3(points[Mathf.RoundToInt(pointsIndex)], 0, 0);
			
			// X gives us time
			float time = off.x / velocity.x;
			// The arc height at x is vy·t − ½·g·t², with t taken from the horizontal velocity.
			off.y = velocity.y * time - 0.5f * gravity * time * time;
			
			// This is the item's fraction of the jump distance, used to place rings.
			float positionAlong = off.x / level.jumpDistance;
			
			switch (itemsToAdd[i]) {
			case FEStadiumParam.Stats.FireRings:
				TFPlaceRingObjectInJump ringJump = level.gameObject.AddComponent(typeof(TFPlaceRingObjectInJump)) as TFPlaceRingObjectInJump;
				// Rings copy the template's values and are raised by the arc height. Panes below
				// are offset from the template's position by the full point.
				ringJump.height = selectedRingJump.height + off.y;
				ringJump.hoopHeight = selectedRingJump.hoopHeight;
				ringJump.objectPrefab = selectedRingJump.objectPrefab;
				ringJump.positionAlong = positionAlong;
				ringJump.enabled = true;
				break;
			case FEStadiumParam.Stats.PanesOfGlass:
				TFPlaceObjectInLevel placeObjectInLevel = level.gameObject.AddComponent(typeof(TFPlaceObjectInLevel)) as TFPlaceObjectInLevel;
				placeObjectInLevel.position = selectedObjectLevel.position + off;
				placeObjectInLevel.objectPrefab = selectedObjectLevel.objectPrefab;
				placeObjectInLevel.worldSpace = selectedObjectLevel.worldSpace;
				placeObjectInLevel.enabled = true;
				break;
			}		
		}
		
		UtilsMonoSingleton<UtilsHistory>.Instance.GoTo("PowerUpSelect", 0, 0.5f);	
	}
	
	public void UpdateAllParams()
	{
		for(int i = 0; i < 3; i++)
		{
			if(stadiumObjects[i] != null)
			{
				// Objects at indices 0 to 2 are refreshed, skipping null entries.
				stadiumObjects[i].UpdateState();			
			}
		}
	}

	// Public member data
	public FESeriesLeaderboard leaderboard;
	public FEBadge challengesBadge;
	/// <summary>
	/// Code here indexes exactly three entries, matching the three obstacle stats.
	/// </summary>
	public FEStadiumParam[] stadiumObjects = new FEStadiumParam[3];
	public CCText description;
	public CCText title;
	
	/// <summary>
	/// A static field, so it can be set before the screen is entered. Null means no user challenge.
	/// </summary>
	public static DChallengeBase PlayUserChallenge = null;

	// Private member data
	private AbstractGoTween tween;
	/// <summary>
	/// The current tween target. ScoresUpdated compares new server scores against it.
	/// </summary>
	private float destScore;
	private bool allowUserToEditDailyChallenge = true;
	private bool isChallenge;
	
	/// <summary>
	/// Static, so the last packed layout outlives this component for later entries.
	/// </summary>
	static private ulong packedSettings = 0;
	
	/// <summary>
	/// The total bit width used by the last pack or unpack.
	/// </summary>
	static private int numBits = 0;
}
